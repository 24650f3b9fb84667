/*
 * Instantiates the auth dialog prefab under a parent and exposes it through a static property,
 * with a coroutine that waits until that property is set.
 */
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
            // The dialog's prefab, with its digit keys.
            AuthDialogComponent = Object.Instantiate(Resources.Load<AuthDialog>($"AuthDialog_{type}"), mainParent, false);
        }

        /// <summary>
        /// Yields one frame at a time until Create has assigned AuthDialogComponent; it keeps
        /// waiting if Create is never called.
        /// </summary>
        public static IEnumerator CoWaitSettingAuthDialogComponet()
        {
            while (AuthDialogComponent == null)
            {
                yield return null;
            }
        }
    }
}
