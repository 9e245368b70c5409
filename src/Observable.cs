using System.Collections.Generic;

/// <summary>
/// Holds a value and runs onChange each time the value is set.
/// </summary>
public class Observable<T>
{
	public List<EventDelegate> onChange = new List<EventDelegate>();

	private T _value;

	public Observable(T value)
	{
		_value = value;
	}

	public T Value
	{
		get { return _value; }
		set
		{
			_value = value;
			EventDelegate.Execute(onChange);
		}
	}
}
