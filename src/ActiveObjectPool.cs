/*
 * Hands out pooled components like the base pool, but also records every item handed out in a list
 * so callers can reach live items by position and return them by index or all at once. Pop and
 * PopInactive take an instance from the base pool and then append it to that list. Push, PushAt
 * and PushAll return items through the base Push and then drop them from the list.
 */
using UnityEngine;
using System.Collections.Generic;


public class ActiveObjectPool<T> : ObjectPool<T> where T : Component
{
    List<T> activeItems;

    public ActiveObjectPool(string name, T go, int capacity, bool worldPositionStays = true) : base(name, go, capacity, worldPositionStays)
    {
        activeItems = new List<T>(capacity);
    }

    public T this[int key] { get { return activeItems[key]; } }

    public override T Pop()
    {
        T res = base.Pop();
        activeItems.Add(res);
        return res;
    }

    public override T PopInactive()
    {
        T res = base.PopInactive();
        activeItems.Add(res);
        return res;
    }

    /// <summary>
    /// Returns the item and removes it from the active items.
    /// </summary>
    public override void Push(T item)
    {
        // Finds the item with a linear search, so returning items costs time in proportion to how
        // many are out.
        int index = activeItems.IndexOf(item);
        if(index < 0)
        {
            Logger.LogErrorFormat(null, "Pushed item {0} is not an active item of this pool", item.name);
            return;
        }

        PushAt(index);
    }

    public void PushAt(int index)
    {
        if(index >= activeItems.Count)
        {
            Logger.LogErrorFormat(null, "PushAt index out of range. Count: {0}, Index: {1}", activeItems.Count, index);
            return;
        }

        // The base Push deactivates the item and lowers the in-use count. RemoveAt then shifts
        // every later entry down one place, so any index a caller kept for those items moves by
        // one.
        base.Push(activeItems[index]);
        activeItems.RemoveAt(index);
    }

    public void PushReparentAt(int index)
    {
        if(index >= activeItems.Count)
        {
            Logger.LogErrorFormat(null, "PushReparentAt index out of range. Count: {0}, Index: {1}", activeItems.Count, index);
            return;
        }

        PushReparent(activeItems[index]); // Push removes it from the active items
    }

    public override void PushAll()
    {
        // The count is read once before the loop because each base.Push lowers InUse. A bound that
        // was read again on every pass would shrink and leave later items out.
        int inUse = InUse;
        for(int i = 0; i < inUse; ++i) base.Push(activeItems[i]);

        activeItems.Clear();
    }
}
