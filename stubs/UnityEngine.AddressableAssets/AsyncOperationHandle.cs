// Stand-in for Unity Addressables (UnityEngine.ResourceManagement): operation handles that can be awaited or yielded, and scene instances.
using System;
using System.Collections;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    internal class AsyncOp<T>
    {
        internal T result;
        internal AsyncOperationStatus status;
        internal bool done, released;
        internal Action<AsyncOperationHandle<T>> completed;
        internal readonly TaskCompletionSource<T> tcs = new TaskCompletionSource<T>();

        internal void Complete(T value, bool succeeded)
        {
            result = value;
            status = succeeded ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
            done = true;
            tcs.TrySetResult(value);
            completed?.Invoke(new AsyncOperationHandle<T>(this));
        }
    }

    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        internal readonly AsyncOp<TObject> op;
        internal AsyncOperationHandle(AsyncOp<TObject> op) { this.op = op; }

        public bool IsDone => op != null && op.done;
        public AsyncOperationStatus Status => op != null ? op.status : AsyncOperationStatus.None;
        public TObject Result => op != null ? op.result : default;
        public Task<TObject> Task => op.tcs.Task;
        public bool IsValid() => op != null && !op.released;
        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add { if (op.done) value(this); else op.completed += value; }
            remove => op.completed -= value;
        }

        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => !IsDone;
        void IEnumerator.Reset() { }
    }
}

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    public struct SceneInstance
    {
        internal AsyncOperation operation;
        public Scene Scene { get; set; }
        public AsyncOperation ActivateAsync()
        {
            if (operation != null) operation.allowSceneActivation = true;
            return operation;
        }
    }
}
