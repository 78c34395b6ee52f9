/*
 * Holds an arbitrary object reference inside a ScriptableObject instance.
 */
using UnityEngine;

public class UnityObjectWrapper : ScriptableObject {

	public object obj;
}
