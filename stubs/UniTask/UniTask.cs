// Stand-in for UniTask's (Cysharp.Threading.Tasks) await support for the resource manager's operation handles.
using System.Runtime.CompilerServices;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Cysharp.Threading.Tasks
{
    public static class AddressablesAsyncExtensions
    {
        public static TaskAwaiter<T> GetAwaiter<T>(this AsyncOperationHandle<T> handle) => handle.Task.GetAwaiter();
    }
}
