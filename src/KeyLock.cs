/*
 * Captures a key of RequiredKey and unlocks once it has been held in the block while visible for
 * long enough. OnTriggerEnter takes a matching key, turns off its GravItem and sets its
 * BlockChange flag. FixedUpdate then pulls the key to the block's center and raises activation
 * while the visibility detector reports visible, lowering it otherwise. When activation reaches
 * zero, the key is released. A PlayerVisionInterrupted event drops activation at once.
 */
using UnityEngine;

public class KeyLock : MonoBehaviour
{
	public VisibilityDetector visibility;
	public string RequiredKey;
	public float PowerUpTime;
	public float PowerDownTime;
	public AudioSource sound;

	public bool Unlocked = false;

	/// <summary>
	/// Clamped to 0 to 1; with PowerUpTime 2, two visible seconds take it from 0 to 1.
	/// </summary>
	private float activation;
	private float unlockActivation;
	private GameObject key;
	private GravItem gravItem;

	void Awake()
	{
		GlobalEvent.Register(OnPlayerVisionInterrupted, GlobalEventList.Event.PlayerVisionInterrupted);
	}

	// Clean up the listeners before destroyed
	void OnDestroy()
	{
		GlobalEvent.Unregister(OnPlayerVisionInterrupted, GlobalEventList.Event.PlayerVisionInterrupted);

		if (key != null)
			Destroy(key);
	}

	void OnPlayerVisionInterrupted()
	{
		// A value below zero clamps to zero on the next step, which releases any held key.
		activation = -1.0f;
	}

	void FixedUpdate()
	{
		bool addup = false;

		if (key != null)
		{
			// pull the key inside the block
			if (visibility.Visible)
				addup = true;

			key.transform.position = Vector3.Lerp(key.transform.position, transform.position, 0.05f);
			key.GetComponent<Rigidbody>().velocity = Vector3.zero;
		}

		activation += Time.deltaTime * (addup ? 1.0f / PowerUpTime : -1.0f / PowerDownTime);
		activation = Mathf.Clamp01(activation);

		if (Mathf.Approximately(activation, 1))
		{
			// After full activation, Unlocked turns true about half a second later, because
			// unlockActivation grows at twice real time.
			unlockActivation += Time.deltaTime * 2;
		}
		else
		{
			unlockActivation = 0;
		}

		unlockActivation = Mathf.Clamp01(unlockActivation);

		Unlocked = Mathf.Approximately(unlockActivation, 1);

		if (activation == 0 && key != null)
		{
			// The key's swap control is locked while inside the block
			// Unlock it before handing back to player
			var control = key.GetComponentInChildren<PlayMakerFSM>();
			control.FsmVariables.GetFsmBool("BlockChange").Value = false;
			control.SendEvent("Swap");
			// The key is restored before it is flung: swapping is enabled again, a Swap event is
			// sent and its GravItem is turned back on.
			key.GetComponent<Rigidbody>().AddForce((Vector3.one * 500).Random(true));
			gravItem.Active = true;
			gravItem = null;
			key = null;
		}

		GetComponent<Renderer>().material.SetFloat("_Highlight", activation);

		sound.pitch = activation;
	}

	// Collsion with key
	void OnTriggerEnter(Collider c)
	{
		if (c.tag != "Key")
			return;

		SwappableObject swap = c.attachedRigidbody.GetComponentInChildren<SwappableObject>();

		if (swap == null || c.attachedRigidbody.gameObject == key)
			return;

		// if we aren't holding the correct key
		// Repel it away
		if (swap.Key != RequiredKey || key != null)
		{
			// A wrong key, or any key while one is already held, is pushed outward with a small
			// random jitter.
			c.attachedRigidbody.AddForce(((c.attachedRigidbody.position - transform.position) + (Vector3.one * 0.1f).Random(true)).normalized * 500);
			return;
		}

		key = c.attachedRigidbody.gameObject;

		gravItem = key.GetComponentInChildren<GravItem>();
		gravItem.Active = false;

		// Lock the key's swap control
		var control = key.GetComponentInChildren<PlayMakerFSM>();
		control.FsmVariables.GetFsmBool("BlockChange").Value = true;
	}
}
