// Stand-in for the Unity engine's object pools (UnityEngine.Pool): IObjectPool<T> and ObjectPool<T>, as Unity's.
using System;
using System.Collections.Generic;

namespace UnityEngine.Pool
{
    public interface IObjectPool<T> where T : class
    {
        int CountInactive { get; }
        T Get();
        void Release(T element);
        void Clear();
    }

    /// <summary>A stack of released items: Get takes the last one released or creates one; beyond maxSize released items are destroyed.</summary>
    public class ObjectPool<T> : IDisposable, IObjectPool<T> where T : class
    {
        private readonly List<T> _stack;
        private readonly Func<T> _create;
        private readonly Action<T> _onGet;
        private readonly Action<T> _onRelease;
        private readonly Action<T> _onDestroy;
        private readonly int _maxSize;
        private readonly bool _collectionCheck;

        public ObjectPool(Func<T> createFunc, Action<T> actionOnGet = null, Action<T> actionOnRelease = null, Action<T> actionOnDestroy = null,
            bool collectionCheck = true, int defaultCapacity = 10, int maxSize = 10000)
        {
            if (maxSize <= 0)
                throw new ArgumentException("Max Size must be greater than 0", nameof(maxSize));
            _create = createFunc ?? throw new ArgumentNullException(nameof(createFunc));
            _stack = new List<T>(defaultCapacity);
            _onGet = actionOnGet;
            _onRelease = actionOnRelease;
            _onDestroy = actionOnDestroy;
            _maxSize = maxSize;
            _collectionCheck = collectionCheck;
        }

        public int CountAll { get; private set; }
        public int CountActive => CountAll - CountInactive;
        public int CountInactive => _stack.Count;

        public T Get()
        {
            T element;
            if (_stack.Count == 0)
            {
                element = _create();
                CountAll++;
            }
            else
            {
                element = _stack[_stack.Count - 1];
                _stack.RemoveAt(_stack.Count - 1);
            }
            _onGet?.Invoke(element);
            return element;
        }

        public void Release(T element)
        {
            if (_collectionCheck && _stack.Exists(e => ReferenceEquals(e, element)))
                throw new InvalidOperationException("Trying to release an object that has already been released to the pool.");
            _onRelease?.Invoke(element);
            if (CountInactive < _maxSize)
            {
                _stack.Add(element);
            }
            else
            {
                CountAll--;
                _onDestroy?.Invoke(element);
            }
        }

        public void Clear()
        {
            if (_onDestroy != null)
                foreach (var item in _stack)
                    _onDestroy(item);
            _stack.Clear();
            CountAll = 0;
        }

        public void Dispose() => Clear();
    }
}
