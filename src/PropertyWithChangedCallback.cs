/*
 * Wraps a value so that assigning a different value fires OnChanged, and reading converts
 * implicitly to T.
 */
using System;

public struct PropertyWithChangedCallback<T>
{
	private T _value;

	public T Value 
	{ 
		get
		{
			return _value;
		}
		set
		{
			// Equal assignments are ignored, so OnChanged fires only on a real change.
			if (_value.Equals(value) == false)
			{
				_value = value;
				if (OnChanged != null)
				{
					OnChanged();
				}
			}
		}
	}

	public Delegates.VoidCallback OnChanged;

	public static implicit operator T(PropertyWithChangedCallback<T> value)
	{
		return value.Value;
	}
}
