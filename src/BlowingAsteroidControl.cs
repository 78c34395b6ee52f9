/*
 * Spawns the asteroid field and advances it one phase per Trigger call. The first call resets
 * BlowingAsteroid's shared static collections and instantiates Count prefabs at random positions.
 * The second sets clumping on the asteroids among this object's children, points them at
 * ClumpingTarget and registers itself as their explosion callback. The third stops clumping and
 * makes them non-interactive; later calls do nothing. Exploded forwards each explosion to
 * OnTrigger listeners.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BlowingAsteroidControl : MonoBehaviour, IEventSource, IEventTarget
{
    public Transform ClumpingTarget;
    public int Count;
    public float MinRadius;
    public float MaxRadius;
    public GameObject Prefab;
    public Transform Parent;

    [field: CopyComponent]
    public event EventSourceEvent OnTrigger;

    private void GenerateAsteroids()
    {
        BlowingAsteroid.asteroids = new List<BlowingAsteroid>();
        BlowingAsteroid.minAngles = new Dictionary<BlowingAsteroid, float>();
        BlowingAsteroid.calculated = false;
        for (int i = 0; i < Count; i++)
        {
            var pos = RandomPos();

            // Each position with negative z is rerolled with 30% chance, repeatedly, which thins
            // out the negative-z side.
            while(pos.z < 0 && UnityEngine.Random.value < 0.3f)
            {
                pos = RandomPos();
            }

            var asteroid = Instantiate(Prefab, pos, Quaternion.identity) as GameObject;
            asteroid.transform.parent = Parent;
        }
    }

    private Vector3 RandomPos()
    {
        // In 40% of cases the minimum radius is raised 30% of the way toward MaxRadius: with radii
        // 10 and 50 the range becomes 22 to 50.
        var randomValue = UnityEngine.Random.value;
        return UnityEngine.Random.onUnitSphere * UnityEngine.Random.Range(
            (randomValue > 0.6f) ? Mathf.Lerp(MinRadius, MaxRadius, 0.3f) : MinRadius, 
            MaxRadius);
    }

    public void Exploded()
    {
        if (OnTrigger != null)
        {
            OnTrigger(this);
        }
    }

    int state = 0;
    public void Trigger()
    {
        switch (state++)
        {
            case 0:
                GenerateAsteroids();
                break;
            case 1:
                foreach (var asteroid in GetComponentsInChildren<BlowingAsteroid>())
                {
                    asteroid.GravityTarget = ClumpingTarget;
                    asteroid.Clumping = true;
                    asteroid.ExplodeCallback = this;
                }
                break;
            case 2:
                foreach (var asteroid in GetComponentsInChildren<BlowingAsteroid>())
                {
                    asteroid.Clumping = false;
                    asteroid.NotInteractive = true;
                }
                break;
        }
    }
}
