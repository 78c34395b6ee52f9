/*
 * Keeps one process-wide table from event names to lists of parameterless callbacks, and provides
 * a PlayMaker action that subscribes its state to one of those names while the state is active.
 * The enum overloads turn an enum value into its name and pass it to the string overloads, so both
 * forms reach the same table entries. The action registers in OnEnter and unregisters in OnExit,
 * and turns each trigger into its OnTriggered FSM event.
 */
using HutongGames.PlayMaker;
using System.Collections.Generic;

[ActionCategory(ActionCategory.Events)]
[Tooltip("Do things on a global event")]
public class GlobalEvent : FsmStateAction
{
	public delegate void GlobalEventEvent();
	/// <summary>
	/// Static, so all callers and all action instances share one table; a name gets its list on the
	/// first Register and keeps it after the list empties.
	/// </summary>
	static Dictionary<string, List<GlobalEventEvent>> events = new Dictionary<string, List<GlobalEventEvent>>();

	public static void Register(GlobalEventEvent obj, GlobalEventList.Event ev)
	{
		Register (obj, GlobalEventList.EventName (ev));
	}

	public static void Unregister(GlobalEventEvent obj, GlobalEventList.Event ev)
	{
		Unregister (obj, GlobalEventList.EventName (ev));
	}

	public static void Trigger(GlobalEventList.Event ev)
	{
		Trigger (GlobalEventList.EventName (ev));
	}

	public static void Register(GlobalEventEvent obj, string eventName)
	{
		if (!events.ContainsKey (eventName)) {
			events.Add (eventName, new List<GlobalEventEvent> ());
		}
		// Duplicates are not checked, so registering the same callback twice makes it run twice
		// per Trigger.
		events [eventName].Add (obj);
	}

	public static void Unregister(GlobalEventEvent obj, string eventName)
	{
		if (!events.ContainsKey (eventName)) {
			return;
		}
		events [eventName].Remove (obj);
	}

	public static void Trigger(string eventName)
	{
		if (!events.ContainsKey (eventName)) {
			return;
		}
		// Callbacks run from a copy, so a callback that registers or unregisters during the loop
		// does not change the list being enumerated.
		List<GlobalEventEvent> l = new List<GlobalEventEvent> (events [eventName]);
		foreach(GlobalEventEvent e in l) {
			e ();
		}
	}

	public GlobalEventList.Event EventEnum;
	public FsmString EventName;
	public FsmEvent OnTriggered;

	public override void OnEnter ()
	{
		// Any enum value but CUSTOM_NAMED overwrites EventName, so a typed-in name is only used
		// with CUSTOM_NAMED.
		if (EventEnum != GlobalEventList.Event.CUSTOM_NAMED) {
			EventName.Value = GlobalEventList.EventName (EventEnum);
		}
		Register (new GlobalEventEvent (OnEvent), EventName.Value);
	}

	public override void OnExit ()
	{
		// A fresh delegate still matches the one added in OnEnter, because delegate equality
		// compares target and method.
		Unregister (new GlobalEventEvent (OnEvent), EventName.Value);
	}

	void OnEvent()
	{
		Fsm.Event (OnTriggered);
	}
}
