/*
 * Pools NGUI prefab instances parented under one container. The constructor pre-creates
 * startCapacity of them, and Get pops a cached one or creates a new one. Destroy removes the
 * GameObject before the base pool's own handling.
 */
using UnityEngine;

namespace Assets.Scripts.Tools
{
    public class GameObjectPool<T> : PoolBase<T> where T : Component, IPoolable
    {
        private readonly GameObject _prefab;
        private readonly GameObject _container;

        public GameObjectPool(GameObject prefab, GameObject container, uint startCapacity, uint maxCapacity)
            : base(startCapacity, maxCapacity)
        {
            _prefab = prefab;
            _container = container;
            if (startCapacity > 0)
            {
                for (uint i = 0; i < startCapacity; i++)
                {
                    var go = NGUITools.AddChild(container, prefab);
                    var comp = go.GetComponent<T>();
                    // Pre-created items get OnPutToPool before they are cached; items made on
                    // demand in Get skip this call and only get OnGetFromPool.
                    comp.OnPutToPool();
                    Cache.Push(comp);
                }
            }
        }

        protected override void Destroy(T obj)
        {
            Object.Destroy(obj.gameObject);
            base.Destroy(obj);
        }

        public override T Get()
        {
            T obj;

            if (Cache.Count > 0)
            {
                obj = Cache.Pop();
            }
            else
            {
                var go = NGUITools.AddChild(_container, _prefab);
                obj = go.GetComponent<T>();
            }

            obj.OnGetFromPool();
            OnGet(obj);

            return obj;
        }
    }
}
