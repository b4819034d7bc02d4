// Stand-in for UniTask (Cysharp.Threading.Tasks), which no registry serves here: UniTask wraps a
// Task, so async UniTask methods run on the thread pool instead of Unity's player loop.
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace Cysharp.Threading.Tasks
{
    public readonly struct UniTask
    {
        private readonly Task task;

        public UniTask(Task task) { this.task = task; }

        /// <summary>
        /// A default UniTask here has a null task, so awaiting it throws, while UniTask's own
        /// default value is already completed.
        /// </summary>
        public TaskAwaiter GetAwaiter() { return task.GetAwaiter(); }

        public static UniTask Delay(TimeSpan delayTimeSpan)
        {
            return new UniTask(Task.Delay(delayTimeSpan));
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        private readonly Task<T> task;

        public UniTask(Task<T> task) { this.task = task; }

        public TaskAwaiter<T> GetAwaiter() { return task.GetAwaiter(); }
    }

    public struct AsyncUniTaskMethodBuilder<T>
    {
        private AsyncTaskMethodBuilder<T> builder;

        public static AsyncUniTaskMethodBuilder<T> Create()
        {
            return new AsyncUniTaskMethodBuilder<T> { builder = AsyncTaskMethodBuilder<T>.Create() };
        }

        public UniTask<T> Task { get { return new UniTask<T>(builder.Task); } }

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            builder.Start(ref stateMachine);
        }

        public void SetStateMachine(IAsyncStateMachine stateMachine) { builder.SetStateMachine(stateMachine); }
        public void SetResult(T result) { builder.SetResult(result); }
        public void SetException(Exception exception) { builder.SetException(exception); }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            builder.AwaitOnCompleted(ref awaiter, ref stateMachine);
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
        }
    }

    public static class Progress
    {
        public static IProgress<T> CreateOnlyValueChanged<T>(Action<T> handler)
        {
            return new OnlyValueChangedProgress<T>(handler);
        }

        private class OnlyValueChangedProgress<T> : IProgress<T>
        {
            private readonly Action<T> handler;
            private bool reported;
            private T last;

            public OnlyValueChangedProgress(Action<T> handler) { this.handler = handler; }

            public void Report(T value)
            {
                if (reported && Equals(last, value))
                    return;
                reported = true;
                last = value;
                handler(value);
            }
        }
    }

    public class UnityWebRequestException : Exception
    {
        public UnityWebRequest UnityWebRequest { get; }

        public UnityWebRequestException(UnityWebRequest request) : base(request.error)
        {
            UnityWebRequest = request;
        }
    }

    public static class UnityAsyncExtensions
    {
        // Ends when the request ends, and throws UnityWebRequestException when it failed.
        public static UniTask<UnityWebRequest> ToUniTask(this UnityWebRequestAsyncOperation asyncOperation, IProgress<float> progress = null)
        {
            return new UniTask<UnityWebRequest>(Finish(asyncOperation, progress));
        }

        public static TaskAwaiter<UnityWebRequest> GetAwaiter(this UnityWebRequestAsyncOperation asyncOperation)
        {
            return asyncOperation.ToUniTask().GetAwaiter();
        }

        private static async Task<UnityWebRequest> Finish(UnityWebRequestAsyncOperation asyncOperation, IProgress<float> progress)
        {
            await asyncOperation.sending;
            UnityWebRequest request = asyncOperation.webRequest;
            if (request.result != UnityWebRequest.Result.Success)
                throw new UnityWebRequestException(request);
            // Progress is reported only once here, as 1 on success, while UniTask's own extension
            // reports it while the request runs.
            progress?.Report(1f);
            return request;
        }
    }
}
