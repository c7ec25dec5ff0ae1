namespace misc
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Keeps released objects for reuse; a new one is made by the factory (or the default
    /// constructor) only when none is free.
    /// </summary>
    public class ObjectPool<T>
    {
        private readonly Stack<T> _free = new Stack<T>();
        private readonly Func<T> _factory;

        public ObjectPool() : this(() => Activator.CreateInstance<T>())
        {
        }

        public ObjectPool(Func<T> factory)
        {
            _factory = factory;
        }

        public T getObject()
        {
            return _free.Count > 0 ? _free.Pop() : _factory();
        }

        public void releaseObject(T obj)
        {
            _free.Push(obj);
        }

        /// <summary>
        /// Makes objects ahead until at least count are free.
        /// </summary>
        public void reserve(int count)
        {
            while (_free.Count < count)
            {
                _free.Push(_factory());
            }
        }
    }
}
