// Stand-in for the Messenger community script: named events with one typed argument.
using System;
using System.Collections.Generic;
using UnityEngine;

public delegate void Callback<T>(T arg1);

namespace Messages
{
	// Lets the scripts' "using Messages;" compile; Messenger itself is global.
	internal static class MessengerEvents
	{
	}
}

public static class Messenger
{
	private static Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

	public static void AddListener<T>(string eventType, Callback<T> handler)
	{
		Delegate current;
		eventTable.TryGetValue(eventType, out current);
		eventTable[eventType] = Delegate.Combine(current, handler);
	}

	/// <summary>
	/// Removes one registration of handler; an absent one changes nothing.
	/// </summary>
	public static void RemoveListener<T>(string eventType, Callback<T> handler)
	{
		Delegate current;
		if (!eventTable.TryGetValue(eventType, out current))
			return;
		Delegate rest = Delegate.Remove(current, handler);
		if (rest == null)
			eventTable.Remove(eventType);
		else
			eventTable[eventType] = rest;
	}

	/// <summary>
	/// Calls every listener of eventType with arg1; with no listener nothing happens.
	/// </summary>
	public static void Broadcast<T>(string eventType, T arg1)
	{
		Delegate current;
		if (!eventTable.TryGetValue(eventType, out current))
			return;
		Callback<T> callback = current as Callback<T>;
		if (callback != null)
			callback(arg1);
		else
			Debug.LogError("Messenger: " + eventType + " has listeners of another type than " + typeof(T).Name);
	}

	public static void Cleanup()
	{
		eventTable.Clear();
	}
}
