// Stand-in for Unity's UnityEngine.ResourceManagement.AsyncOperations (AsyncOperationHandle<T>,
// AsyncOperationStatus): an operation that the stand-ins finish at once (nothing is loaded from disk), so
// Completed runs as soon as a listener is added.
using System;
using System.Threading.Tasks;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None,
        Succeeded
    }

    public struct AsyncOperationHandle<TObject>
    {
        private readonly Operation _op;

        private AsyncOperationHandle(Operation op)
        {
            _op = op;
        }

        public TObject Result => _op != null ? _op.Result : default;

        public AsyncOperationStatus Status => _op != null ? _op.Status : AsyncOperationStatus.None;

        public Exception OperationException => _op?.Exception;

        public Task<TObject> Task => System.Threading.Tasks.Task.FromResult(Result);

        public bool IsValid() => _op != null && !_op.Released;

        // The operation is already done, so the listener runs now, with this handle.
        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add { value?.Invoke(this); }
            remove { }
        }

        internal void MarkReleased()
        {
            if (_op != null) _op.Released = true;
        }

        internal static AsyncOperationHandle<TObject> FromResult(TObject result)
        {
            return new AsyncOperationHandle<TObject>(new Operation
            {
                Result = result,
                Status = AsyncOperationStatus.Succeeded
            });
        }

        private sealed class Operation
        {
            public TObject Result;
            public AsyncOperationStatus Status;
            public Exception Exception;
            public bool Released;
        }
    }
}
