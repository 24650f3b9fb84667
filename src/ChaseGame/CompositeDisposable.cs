/*
 * Gathers disposables and disposes them together, in the order they were added.
 */
using System;
using System.Collections.Generic;

namespace ChaseGame
{
    // Disposables disposed together; one added after the disposal is disposed at once.
    public class CompositeDisposable : IDisposable
    {
        readonly List<IDisposable> m_Disposables = new List<IDisposable>();
        bool m_IsDisposed;

        public void Add(IDisposable disposable)
        {
            if (m_IsDisposed)
            {
                disposable.Dispose();
                return;
            }
            m_Disposables.Add(disposable);
        }

        public void Dispose()
        {
            // The flag is set first, so an Add made during this loop disposes its item at once
            // instead of changing the list being iterated.
            m_IsDisposed = true;
            foreach (var disposable in m_Disposables)
            {
                disposable.Dispose();
            }
            // Cleared so that a second Dispose disposes nothing again.
            m_Disposables.Clear();
        }
    }
}
