/*
 * Extension methods that show or hide a game object, or a component's game object, and do nothing
 * for a null target. Unity's overloaded null check also treats destroyed objects as null, so those
 * are skipped too.
 */
using UnityEngine;

namespace ChaseGame
{
    public static class VisibleSupport
    {
        public static void Activate(this GameObject go)
        {
            if (go != null)
            {
                go.SetActive(true);
            }
        }

        public static void Deactivate(this GameObject go)
        {
            if (go != null)
            {
                go.SetActive(false);
            }
        }

        public static void Activate(this Component component)
        {
            if (component != null)
            {
                component.gameObject.SetActive(true);
            }
        }

        public static void Deactivate(this Component component)
        {
            if (component != null)
            {
                component.gameObject.SetActive(false);
            }
        }
    }
}
