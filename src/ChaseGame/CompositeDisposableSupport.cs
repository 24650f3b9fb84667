/*
 * Extension that hands a disposable to a CompositeDisposable, which then disposes it along with
 * the rest.
 */
using System;

namespace ChaseGame
{
    public static class CompositeDisposableSupport
    {
        public static void BindTo(this IDisposable disposable, CompositeDisposable composite)
        {
            composite.Add(disposable);
        }
    }
}
