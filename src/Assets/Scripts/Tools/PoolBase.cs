/*
 * Base of the pools. Put tells the object it is back and caches it while the cache holds fewer
 * than MaxCapacity objects, otherwise destroys it. Objects handed out through OnGet are tracked
 * until put back: PutAll returns them all and enumerating the pool lists them.
 */
using System.Collections;
using System.Collections.Generic;

namespace Assets.Scripts.Tools
{
    public abstract class PoolBase<T> : IEnumerable<T> where T : IPoolable
    {
        private readonly List<T> _used = new List<T>();

        protected PoolBase(uint startCapacity, uint maxCapacity)
        {
            Cache = new Stack<T>((int)startCapacity);
            MaxCapacity = maxCapacity;
        }

        protected Stack<T> Cache { get; private set; }

        public uint MaxCapacity { get; private set; }

        /// <summary>
        /// Number of objects waiting in the cache.
        /// </summary>
        public int Count
        {
            get { return Cache.Count; }
        }

        public abstract T Get();

        public void Put(T obj)
        {
            _used.Remove(obj);
            obj.OnPutToPool();
            if (Cache.Count < MaxCapacity)
            {
                Cache.Push(obj);
            }
            else
            {
                Destroy(obj);
            }
        }

        public void PutAll()
        {
            for (var i = _used.Count - 1; i >= 0; i--)
            {
                Put(_used[i]);
            }
        }

        protected void OnGet(T obj)
        {
            _used.Add(obj);
        }

        protected virtual void Destroy(T obj)
        {
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _used.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
