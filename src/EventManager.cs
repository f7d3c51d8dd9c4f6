using System;
using System.Collections.Generic;

/// <summary>
/// The game's event bus: listeners per event type (the classes in GameEvents), called in the order
/// they were added.
/// </summary>
public class EventManager
{
	private Dictionary<Type, Delegate> listeners = new Dictionary<Type, Delegate>();

	public void AddListener<T>(Action<T> listener)
	{
		Delegate current;
		listeners.TryGetValue(typeof(T), out current);
		listeners[typeof(T)] = Delegate.Combine(current, listener);
	}

	public void RemoveListener<T>(Action<T> listener)
	{
		Delegate current;
		if (listeners.TryGetValue(typeof(T), out current))
		{
			current = Delegate.Remove(current, listener);
			if (current == null)
			{
				listeners.Remove(typeof(T));
			}
			else
			{
				listeners[typeof(T)] = current;
			}
		}
	}

	public void Raise<T>(T e)
	{
		Delegate current;
		if (listeners.TryGetValue(typeof(T), out current))
		{
			((Action<T>)current)(e);
		}
	}
}
