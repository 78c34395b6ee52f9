/*
 * Every Delay seconds, counts how many SwapObjects under KeyParent show each of C, M and Y, and
 * treats the least-shown key as blocked. The enemies are then limited to the other two keys, and
 * the swap objects are limited to the blocked key alone. The coroutine started by Start loops
 * forever, so this split is redone each cycle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GeometryBattleController : MonoBehaviour 
{
	public List<GeometryEnemy> Enemies;
	public float Delay;
	public GameObject KeyParent;

	// Use this for initialization
	IEnumerator Start () 
	{
		for (;;)
		{
			List<string> keys = new List<string>()
			{
				"C", "M", "Y"
			};

			Dictionary<string, int> keyCount = new Dictionary<string, int>();

			foreach (var k in keys)
				keyCount.Add(k, 0);

			foreach (var key in KeyParent.GetComponentsInChildren<SwapObjects>())
			{
				string k = key.ActiveKey;

				// Active keys other than C, M and Y are ignored here.
				if (keyCount.ContainsKey(k))
					keyCount[k]++;
			}

			int keyNum = int.MaxValue;
			string blockedKey = string.Empty;

			// The comparison is strict, so on a tie the entry enumerated first wins; for example,
			// counts C=1, M=0, Y=3 block M.
			foreach (var k in keyCount)
			{
				if (k.Value < keyNum)
				{
					keyNum = k.Value;
					blockedKey = k.Key;
				}
			}

			keys.Remove(blockedKey);

			foreach (var e in Enemies)
			{
				if (!e)
					continue;

				e.OverrideAllowedKeys = new List<string>(keys);
			}

			List<string> allowedKeys = new List<string>()
			{
				blockedKey,
			};
			
			foreach (var key in KeyParent.GetComponentsInChildren<SwapObjects>())
			{
				key.SetKeys(allowedKeys);
			}

			yield return new WaitForSeconds(Delay);
		}
	}
}
