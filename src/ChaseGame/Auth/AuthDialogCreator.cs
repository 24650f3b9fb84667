using System.Collections;
using UnityEngine;

namespace ChaseGame.Auth
{
    public static class AuthDialogCreator
    {
        public enum DialogAuthType
        {
            PIN,
        }

        public static AuthDialog AuthDialogComponent { get; private set; }

        public static void Create(DialogAuthType type, Transform mainParent, Transform subParent)
        {
            var go = new GameObject($"AuthDialog_{type}");
            if (mainParent != null)
            {
                go.transform.SetParent(mainParent, false);
            }
            AuthDialogComponent = go.AddComponent<AuthDialog>();
        }

        public static IEnumerator CoWaitSettingAuthDialogComponet()
        {
            while (AuthDialogComponent == null)
            {
                yield return null;
            }
        }
    }
}
