/*
 * Gives list helpers for items keyed by an integer Id: a linear search, a lookup that falls back
 * to a fresh item, and an upsert. IdBasedList wraps the same helpers as instance methods.
 */
using System.Collections.Generic;

public class IdBased
{
	public int Id;

	/// <summary>
	/// Returns the first item whose Id matches, or null; cost grows linearly with the list.
	/// </summary>
	public static T Find<T>(List<T> list, int id) where T : IdBased
	{
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].Id == id)
			{
				return list[i];
			}
		}
		return null;
	}

	/// <summary>
	/// A missing id yields a new item with that Id, but the item is not added to the list; call Set
	/// to keep it.
	/// </summary>
	public static T Get<T>(List<T> list, int id) where T : IdBased, new()
	{
		var item = Find<T>(list, id);
		if (item == null)
		{
			item = new T();
			item.Id = id;
			return item;
		}
		return item;
	}

	/// <summary>
	/// Every entry with a matching Id is replaced, not only the first; the item is appended only
	/// when none match.
	/// </summary>
	public static void Set<T>(List<T> list, T item) where T : IdBased
	{
		bool updated = false;
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].Id == item.Id)
			{
				list[i] = item;
				updated = true;
			}
		}
		if (updated == false)
		{
			list.Add(item);
		}
	}
}

public class IdBasedList<T> : List<T> where T : IdBased, new()
{
	public T Find(int id)
	{
		return IdBased.Find<T>(this, id);
	}

	public void Set(T item)
	{
		IdBased.Set<T>(this, item);
	}

	public T Get(int id)
	{
		return IdBased.Get<T>(this, id);
	}

	public T Last
	{
		get
		{
			// On an empty list this indexes -1 and throws ArgumentOutOfRangeException.
			return this[this.Count - 1];
		}
	}
}
