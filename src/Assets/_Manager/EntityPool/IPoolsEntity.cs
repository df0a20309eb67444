/*
 * Pooling contract where TakeOne gets an instance for a prefab and PutBack returns an instance.
 */
using Assets._Controllable.BasicEntity;

namespace Assets._Manager.EntityPool
{
    public interface IPoolsEntity
    {
        Entity TakeOne(Entity prefab);
        void PutBack(Entity entityInstance);
    }
}
