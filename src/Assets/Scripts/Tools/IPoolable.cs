/*
 * An object kept in a pool: told when it is taken out and when it is put back.
 */
namespace Assets.Scripts.Tools
{
    public interface IPoolable
    {
        void OnGetFromPool();
        void OnPutToPool();
    }
}
