/*
 * Maps each enum value to the string key used by GlobalEvent.
 */
using UnityEngine;

public static class GlobalEventList
{
	public static string EventName(Event ev)
	{
		return "EnumEvent" + ev.ToString ();
	}
	public enum Event
	{
		CUSTOM_NAMED,
		PlayerVisionInterrupted
	}
}
