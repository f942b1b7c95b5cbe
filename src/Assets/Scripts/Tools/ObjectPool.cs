/*
 * Pool of plain objects: starts with startCapacity new ones, Get pops one or makes a new one.
 * Not thread-safe; callers lock the pool.
 */
namespace Assets.Scripts.Tools
{
    public class ObjectPool<T> : PoolBase<T> where T : IPoolable, new()
    {
        public ObjectPool(uint startCapacity, uint maxCapacity)
            : base(startCapacity, maxCapacity)
        {
            for (uint i = 0; i < startCapacity; i++)
            {
                var obj = new T();
                obj.OnPutToPool();
                Cache.Push(obj);
            }
        }

        public override T Get()
        {
            var obj = Cache.Count > 0 ? Cache.Pop() : new T();
            obj.OnGetFromPool();
            return obj;
        }
    }
}
