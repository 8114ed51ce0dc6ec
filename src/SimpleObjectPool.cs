/*
 * Pools plain objects made with new(). A stack holds free items and a list tracks the ones handed
 * out, so InUse and the indexer read the list and Capacity is the sum of both. Pop grows the pool
 * by creating a new item whenever none are free.
 */
using UnityEngine;
using System.Collections.Generic;


public class SimpleObjectPool<T> where T : new()
{
	Stack<T> items;
	List<T> activeItems;

	
	public SimpleObjectPool(int capacity)
	{
		items = new Stack<T>(capacity);
		activeItems = new List<T>(capacity);

		for(int i = 0; i < capacity; ++i)
		{
			items.Push(new T());
		}
		
	}
	

	public int Capacity { get { return items.Count + activeItems.Count; } }

	public int InUse { get { return activeItems.Count; } }

	public int FreeCount { get { return items.Count; } }

	public T this[int key] { get { return activeItems[key]; } }
	

	public void Push(T item)
	{
		// Remove deletes the first entry equal to item. Items that are not in the list are logged
		// and not stacked, which keeps duplicates out of the free stack.
		if(activeItems.Remove(item))
		{
			items.Push(item);
		}
		else
		{
			Logger.LogErrorFormat(null, "SimpleObjectPool: tried to pool object {0}, which is not in list of active objects", item);
		}
	}

	public void PushAt(int idx)
	{
		if(idx >= activeItems.Count)
		{
			Logger.LogErrorFormat(null, "PushAt index out of range. Count: {0}, Index: {1}", activeItems.Count, idx);
			return;
		}
		
		// Removing the entry shifts every later active item down one index.
		items.Push(activeItems[idx]);
		activeItems.RemoveAt(idx);
	}

	public T Pop()
	{
		T item = FreeCount == 0 ? new T() : items.Pop();
		activeItems.Add(item);

		return item;
	}
}
