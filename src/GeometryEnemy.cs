/*
 * Drives an enemy that, once Trigger is called, hovers near the player, dodges and fires
 * projectiles, and takes damage only from a thrown item whose active key matches its own. Update
 * rebuilds the list of keys the enemy's SwapObjects may use. It drops the key active on the
 * player's held item, adds K, and records that item in lastHeldItem. FixedUpdate pushes the body
 * toward PlayerOffset, and FiringRoutine, started in Start, fires at random intervals.
 * OnCollisionEnter counts a hit only from the body stored in lastHeldItem.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GeometryEnemy : MonoBehaviour, IEventTarget
{
	public int Health = 10;
	public float MinFiringDelay = 2.0f;
	public float MaxFiringDelay = 4.0f;
	public float FireballSpeed = 7.0f;
	public GameObject Fireball;
	public GameObject HitEffect;
	public AudioSource audioMove;
	public AudioSource audioHurt;
	public float Speed = 100.0f;
	public float MinReactionTime = 2.0f;
	public float MaxReactionTime = 4.0f;

	private bool Activated;
	/// <summary>
	/// Cooldown before the next dodge. It counts down in Update and is reset to zero whenever the
	/// player holds nothing, so a match right after a pickup dodges at once.
	/// </summary>
	private float lastMatchTimeout;
	private Rigidbody lastHeldItem;
	private SwapObjects swap;

	public List<string> OverrideAllowedKeys;
	public string activeKey = string.Empty;
	public Vector3 PlayerOffset;

	// Use this for initialization
	void Start()
	{
		swap = this.GetComponentInChildren<SwapObjects>();

		// Until activated, FixedUpdate steers the enemy back toward its spawn position.
		PlayerOffset = transform.position;

		StartCoroutine(FiringRoutine());
	}

	// Update is called once per frame
	void Update()
	{
		if (Activated)
		{
			lastMatchTimeout -= Time.deltaTime;

			List<string> list;

			// With an override from the battle controller, the allowed keys are those plus K; for
			// example, an override of [C, Y] gives [C, Y, K].
			if (OverrideAllowedKeys != null && OverrideAllowedKeys.Count > 0)
			{
				list = new List<string>(OverrideAllowedKeys);
				list.Add("K");
			} else
			{
				list = new List<string>()
				{
					"C", "M", "Y", "K"
				};
			}



			activeKey = string.Empty;

			// Find the key that is currently active on this enemy
			foreach (var key in swap.GetComponentsInChildren<SwappableObject>())
			{
				if (key.Active)
				{
					activeKey = key.Key;
					break;
				}
			}

			var heldItem = PlayerInteraction.Current.HeldItem;
			if (heldItem != null)
			{
				lastHeldItem = heldItem.ItemRoot.GetComponent<Rigidbody>();

				// Iterate any swappable objects that are attached.
				// Remove them from the current functioning list
				foreach (var key in heldItem.ItemRoot.GetComponentsInChildren<SwappableObject>())
				{
					if (key.Active)
					{
						// Only the first active key on the held item is used, because of the break
						// below.
						list.Remove(key.Key);

						Debug.Log("Removing key: " + key.Key);

						// Do the dodging
						if (key.Key == activeKey && lastMatchTimeout < 0)
						{
							// A dodge needs the held item's key to match this enemy's key and the
							// cooldown to have expired. The new cooldown lies between
							// MinReactionTime and MaxReactionTime.
							RandomizeOffset();
							lastMatchTimeout = Random.Range(MinReactionTime, MaxReactionTime);
						}
						break;
					}
				}
			}
			else
			{
				lastMatchTimeout = 0;
			}

			// Set swappable list
			swap.SetKeys(list);
		}

		// The movement sound's pitch follows speed; at 5 units per second the pitch is 1.
		audioMove.pitch = GetComponent<Rigidbody>().velocity.magnitude / 5.0f;
	}

	void FixedUpdate()
	{
		GetComponent<Rigidbody>().AddForce((PlayerOffset - transform.position).normalized * Speed);

		// If we're too far from player
		// Mainly for when player transports away
		if (Activated && Vector3.Distance(PlayerInteraction.Current.Position, transform.position) > 15)
		{
			// While the enemy is more than 15 units from the player, a new offset is picked every
			// physics step.
			RandomizeOffset();
		}
	}

	void RandomizeOffset()
	{
		float d = Random.Range(5f, 8f);
		// Scaling a unit-sphere point by (d, 0.5, d) keeps the horizontal distance within d (5 to
		// 8) and the height within half a unit, around a point one unit above the player.
		Vector3 Offset = Random.onUnitSphere.MultiplyComponents(new Vector3(d, 0.5f, d));

		PlayerOffset = PlayerInteraction.Current.Position + new Vector3(0, 1, 0) + Offset;
	}

	IEnumerator FiringRoutine()
	{
		for (;;)
		{
			yield return new WaitForSeconds(Random.Range(MinFiringDelay, MaxFiringDelay));

			if (!Activated)
				continue;

			FireFireball();
		}
	}

	void FireFireball()
	{
		GameObject fb = GameObject.Instantiate(Fireball);

		Vector3 dir = (PlayerInteraction.Current.Position - transform.position).normalized;

		fb.transform.position = transform.position + dir;

		fb.GetComponent<Rigidbody>().AddForce(dir * FireballSpeed, ForceMode.Impulse);
	}

	void OnCollisionEnter(Collision c)
	{
		if (c.collider.attachedRigidbody == null)
			return;

		// If we're hit by the item the player was last holding
		if (c.collider.attachedRigidbody == lastHeldItem)
		{
			// Cleared so one throw counts at most once; Update sets it again the next time the
			// player holds an item.
			lastHeldItem = null;

			foreach (var key in c.collider.attachedRigidbody.GetComponentsInChildren<SwappableObject>())
			{
				if (key.Active)
				{
					if (key.Key == activeKey)
					{
						audioHurt.pitch = Random.Range(0.8f, 1.2f);
						audioHurt.Play();


						// Health drops before the check, so the enemy explodes when it reaches
						// zero and adds one to DestroyedEnemies in the parent HierarchyVariables.
						if (--Health == 0)
						{
							GetComponent<ExploderObject>().Explode();
							var bx = base.gameObject.GetComponentInParent<HierarchyVariables>();
							bx.SetVal<int>("DestroyedEnemies", bx.GetVal<int>("DestroyedEnemies") + 1);
						} else {
							// Particle effect
							GameObject effect = GameObject.Instantiate(HitEffect);
							effect.transform.position = c.contacts[0].point;

							var system = effect.GetComponent<ParticleSystem>();

							// Hit particles take the color of the matched key; a K match keeps the
							// prefab's start color.
							switch (activeKey)
							{
							case "Y":
								system.startColor = Color.yellow;
								break;

							case "C":
								system.startColor = Color.cyan;
								break;

							case "M":
								system.startColor = Color.magenta;
								break;
							}

							system.Emit(Health == 0 ? 500 : 100);
						}
					}
					break;
				}
			}
		}
	}

	public void Trigger()
	{
		// Until this runs, Update skips its key and dodge logic, and FiringRoutine skips firing.
		Activated = true;
	}
}
