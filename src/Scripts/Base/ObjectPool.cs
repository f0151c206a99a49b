//! Pool of small bookkeeping items (pending shots, explosion lists).
//! New() hands out a new item; the items are tiny, so Store only lets the item go.
public class ObjectPool<T> where T : class, new()
{
    public enum PoolGrowPolicy
    {
        E_CanGrow_DoubleCapacity,
    }

    public ObjectPool(int initialCapacity) { }

    public ObjectPool(PoolGrowPolicy growPolicy) { }

    /// <summary>
    /// Every call gives a fresh item; an item passed to Store is never handed out again.
    /// </summary>
    public T New()
    {
        return new T();
    }

    public void Store(T item) { }
}
