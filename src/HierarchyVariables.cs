/*
 * Stores named values in a separate table per type, so one name can hold a bool and an int
 * independently. Reading a type or name that was never set returns the given default, and the
 * first access for a type creates its empty table.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using HutongGames.PlayMaker;

public class HierarchyVariables : MonoBehaviour {

	Dictionary<Type, Dictionary<string, object>> vars = new Dictionary<Type, Dictionary<string, object>>();
	
	public T GetVal<T>(string name, T def = default(T))
	{
		if (!vars.ContainsKey (typeof(T))) {
			vars.Add (typeof(T), new Dictionary<string, object>());
		}
		Dictionary<string, object> d = vars [typeof (T)];
		if (d.ContainsKey (name)) {
			// The type table only ever holds values written as T, so this cast matches.
			return (T)d [name];
		} else {
			return def;
		}
	}
	public void SetVal<T>(string name, T val)
	{
		if (!vars.ContainsKey (typeof(T))) {
			vars.Add (typeof(T), new Dictionary<string, object>());
		}
		Dictionary<string, object> d = vars [typeof (T)];
		if (d.ContainsKey (name)) {
			d [name] = val;
		} else {
			d.Add(name, val);
		}
	}
}
