/*
 * Pools clones of a prefab component. The constructor makes capacity clones, deactivates them and
 * parents them under an optional holder object. Pop and PopInactive take clones from a stack and
 * make a new one when the stack is empty. Push deactivates an item and puts it back on the stack.
 * inUse counts items that are out, so Capacity is the items out plus the items stacked. PushAll is
 * left for subclasses to provide.
 */
using UnityEngine;
using System.Collections.Generic;


public partial class ObjectPool<T> where T : Component
{
    Stack<T> items;

	GameObject parentGO;
	Transform parentGOTransform;
	T originalGO;
	bool worldPositionStays;

    int inUse = 0;

    public ObjectPool(string name, T go, int capacity, bool worldPositionStays = true)
    {
		this.worldPositionStays = worldPositionStays;
        items = new Stack<T>(capacity);
		originalGO = go;

		// A null name creates no holder. parentGOTransform then stays null, so SetParent leaves
		// clones at the scene root.
		if(name != null)
		{
			parentGO = new GameObject(name);
			parentGOTransform = parentGO.transform;
		}
		
		T instance = null;

		var position = go.transform.position;
		var rotation = go.transform.rotation;
		var scale = go.transform.localScale;
		bool disabled = !go.gameObject.activeSelf;

        for (int i = 0; i < capacity; i++)
        {
			instance = (T)Object.Instantiate(go, position, rotation);
			// A clone of a disabled prefab starts inactive. It is switched on once before being
			// switched off, so it goes through activation once, including Awake, before it is
			// pooled.
			if(disabled) instance.gameObject.SetActive(true);

			instance.gameObject.SetActive(false);
			instance.transform.localScale = scale;
			instance.transform.SetParent(parentGOTransform, worldPositionStays);
			items.Push(instance);
        }

    }

    public int Capacity { get { return inUse + items.Count; } }

    public int InUse { get { return inUse; } }
		
    public virtual void Push(T item)
    {
        // Only active items are taken back. The inUse guard stops the count from going below zero.
        if(!item.gameObject.activeSelf)
		{
			LogObjectInactiveError(item);
		    return;
		}

        if(inUse < 1)
        {
            LogTriedToPoolWhileNoActiveObjects(item);
            return;
        }

        item.gameObject.SetActive(false);
        items.Push(item);
        --inUse;
    }

    public virtual void PushReparent(T item)
    {
        Push(item);
        item.transform.SetParent(parentGOTransform, worldPositionStays);
    }

	public virtual void PushAll()
	{
		throw new System.NotImplementedException("ObjectPool does not implement PushAll method");
	}

    public virtual T Pop()
    {
        if(items.Count == 0)
        {
            AddInstance();
        }

        var res = items.Pop();

        res.gameObject.SetActive(true);
        ++inUse;

        return res;
    }

    /// <summary>
    /// This counts the item as in use but leaves it inactive for the caller to activate. Push
    /// rejects the item while it is still inactive.
    /// </summary>
    public virtual T PopInactive()
    {
        if(items.Count == 0)
        {
            AddInstance();
        }

        var res = items.Pop();

        ++inUse;

        return res;
    }

	/// <summary>
	/// Repeats the constructor's setup for one extra clone, using the prefab's current transform.
	/// </summary>
	void AddInstance()
	{
		var t = originalGO.transform;
		var res = (T)Object.Instantiate(originalGO, t.position, t.rotation);
		res.gameObject.SetActive(true);
		res.gameObject.SetActive(false);
		res.transform.localScale = t.localScale;
		res.transform.SetParent(parentGOTransform, worldPositionStays);
		items.Push(res);
	}
}
