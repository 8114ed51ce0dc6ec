using UnityEngine;


public partial class ObjectPool<T> where T : Component
{
    /// <summary>
    /// Form used with named arguments: poolCapacityInc instances are made up front, as capacity
    /// does in the main constructor. Pooled instances are always kept inactive, so untouched ones
    /// are hidden whatever hideUntouched says.
    /// </summary>
    public ObjectPool(string name, T go, int poolCapacityInc, bool hideUntouched, bool worldPositionStays = true)
        : this(name, go, poolCapacityInc, worldPositionStays)
    {
    }

    void LogObjectInactiveError(T item)
    {
        Logger.LogErrorFormat(item, "ObjectPool<{0}>: tried to pool inactive object {1}; it counts as already pooled", typeof(T).Name, item.name);
    }

    void LogTriedToPoolWhileNoActiveObjects(T item)
    {
        Logger.LogErrorFormat(item, "ObjectPool<{0}>: tried to pool {1} while no object is in use", typeof(T).Name, item.name);
    }
}
