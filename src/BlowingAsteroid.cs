/*
 * Drives one asteroid through its life. It is sized at start and held kinematic with no collider
 * until it has "appeared". It drifts from a small impulse, and while clumping it is pulled toward
 * a target under rising drag. Each frame, interactive asteroids within 25 of the view's minimum
 * angle enter a shared static dictionary, and one LateUpdate picks a single winner to burn.
 * Burning drives a shader value and two looping sounds; at full burn the asteroid explodes, pushes
 * every listed asteroid and spawns a hidden replacement at its start position. The static list and
 * dictionary must exist before any interactive asteroid's Start or Update runs.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class BlowingAsteroid : MonoBehaviour
{
    public bool NotInteractive;

    private bool _appeared;
    /// <summary>
    /// Setting either value applies a fresh random impulse and torque. True makes the body dynamic
    /// and enables the collider; false makes it kinematic and disables the collider.
    /// Non-interactive asteroids get a large random spin and push (unit sphere times 2000 and
    /// 30000).
    /// </summary>
    bool appeared
    {
        get
        {
            return _appeared;
        }
        set
        {
            GetComponent<Rigidbody>().isKinematic = !value;
            GetComponent<Rigidbody>().AddForce(
                NotInteractive
                ? UnityEngine.Random.onUnitSphere * 2000
                : (UnityEngine.Vector3.one * 0.1f).Random(true), ForceMode.Impulse);
            GetComponent<Rigidbody>().AddTorque(
                NotInteractive
                ? UnityEngine.Random.onUnitSphere * 30000
                : (UnityEngine.Vector3.one * 0.05f).Random(true), ForceMode.Impulse);
            GetComponent<Collider>().enabled = value;
            _appeared = value;
        }
    }

    public AudioClip LavaBlubSFX;
    public AudioClip KettleSFX;

    /// <summary>
    /// Explode sets this to false on the replacement before its Start runs, so replacements stay
    /// hidden until they next leave view.
    /// </summary>
    private bool AppearInstantly = true;

    public float ClumpingDrag = 1;
    public float ClumpTime = 10;

    public Transform GravityTarget;

    /// <summary>
    /// Runs from 0 to 1 while clumping and scales both the drag and the pull toward GravityTarget.
    /// </summary>
    private float clumpLevel;

    public bool Clumping;

    private VisibilityDetector visibilityDetector;
    private SwapObjects swapObjects;

    /// <summary>
    /// The prefab is static, so the first asteroid without one fetches it from the parent control,
    /// and every later respawn reuses it.
    /// </summary>
    IEnumerator Start()
    {
        if (AsteroidPrefab == null)
        {
            AsteroidPrefab = GetComponentInParent<BlowingAsteroidControl>().Prefab;
        }

        initPosition = transform.position;

        if (!NotInteractive)
        {
            // One random value sets both scale and mass, so bigger asteroids are heavier: rnd 0.5
            // gives scale 1.25 and mass 1.25.
            var rnd = UnityEngine.Random.value;
            transform.localScale = Mathf.Lerp(0.5f, 2, rnd) * UnityEngine.Vector3.one;
            GetComponent<Rigidbody>().mass = Mathf.Lerp(0.5f, 2, rnd);
            // This throws if the static list has not been created yet.
            asteroids.Add(this);
        }

        swapObjects = GetComponent<SwapObjects>();

        visibilityDetector = GetComponent<VisibilityDetector>();
        visibilityDetector.OnVisibilityChange += BlowingAsteroid_OnVisibilityChange;

        renderers = GetComponentsInChildren<Renderer>(true);

        // Appearance waits until the end of the first frame, after the object and its components
        // exist.
        yield return new WaitForEndOfFrame();

        if (AppearInstantly || NotInteractive)
        {
            swapObjects.Trigger();
            appeared = true;
        }
        else
        {
            appeared = false;
        }

        // The two child objects carry separate 3D looping sources at the asteroid's position, so
        // pitch and volume can be set on each independently.
        var lavaSFX_go = new GameObject();
        lavaSFX_go.transform.parent = transform;
        lavaSFX_go.transform.localPosition = UnityEngine.Vector3.zero;
        lavaSFX_go.transform.localRotation = UnityEngine.Quaternion.identity;

        var kettleSFX_go = new GameObject();
        kettleSFX_go.transform.parent = transform;
        kettleSFX_go.transform.localPosition = UnityEngine.Vector3.zero;
        kettleSFX_go.transform.localRotation = UnityEngine.Quaternion.identity;

        lavaBlubSound = lavaSFX_go.AddComponent<AudioSource>();
        kettleSound = kettleSFX_go.AddComponent<AudioSource>();

        lavaBlubSound.playOnAwake = false;
        lavaBlubSound.loop = true;
        lavaBlubSound.clip = LavaBlubSFX;
        lavaBlubSound.rolloffMode = AudioRolloffMode.Logarithmic;
        lavaBlubSound.minDistance = 4;
        lavaBlubSound.spatialBlend = 1;

        kettleSound.playOnAwake = false;
        kettleSound.loop = true;
        kettleSound.clip = KettleSFX;
        kettleSound.rolloffMode = AudioRolloffMode.Logarithmic;
        kettleSound.minDistance = 4;
        kettleSound.spatialBlend = 1;
    }

    /// <summary>
    /// Only a reliable "now hidden" report acts. An interactive asteroid that is off-screen and has
    /// moved more than 30 from its start (any distance while clumping) is silently respawned.
    /// Otherwise a hidden asteroid is made to appear and swap its objects while unseen.
    /// </summary>
    void BlowingAsteroid_OnVisibilityChange(bool visible, VisibilityDetector source)
    {
        if (!visible && source.VisibilityInfoReliable)
        {
            if (!NotInteractive)
            {
                if (UnityEngine.Vector3.Distance(transform.position, initPosition) > (Clumping? 0 : 30))
                {
                    // kabooom
                    Explode(false);
                    return;
                }
            }

            appeared = true;
            swapObjects.Trigger();
        }
    }

    void LateUpdate()
    {
        if (NotInteractive)
        {
            GetComponent<Rigidbody>().drag = 0;
            return;
        }

        if (!appeared) return;

        // Example: with ClumpTime 10, five seconds of clumping gives clumpLevel 0.5 and drag
        // ClumpingDrag × 0.5; turning clumping off drops it straight to 0.
        if (Clumping)
        {
            clumpLevel += Time.deltaTime / ClumpTime;
        }
        else
        {
            clumpLevel = 0;
        }

        clumpLevel = Mathf.Clamp01(clumpLevel);

        GetComponent<Rigidbody>().drag = ClumpingDrag * clumpLevel;

        // find smallest angle
        if (minAngles.Count > 0 && !calculated)
        {
            float min = float.MaxValue;
            BlowingAsteroid best = null;
            foreach (var item in minAngles)
            {
                // Entries whose asteroid has been destroyed test false and are skipped.
                if (!item.Key) continue;
                var angleScore = item.Value + item.Key.Distance() * 10;
                if (angleScore < min)
                {
                    min = angleScore;
                    best = item.Key;
                }
            }

            best.Burn = true;
            minAngles.Clear();
            calculated = true;
        }
    }

    private float Distance()
    {
        return Vector3.Distance(transform.position, PlayerHead.Position);
    }

    public static bool calculated = false;
    public static Dictionary<BlowingAsteroid, float> minAngles;

    public static List<BlowingAsteroid> asteroids;

    private static GameObject AsteroidPrefab;

    private Renderer[] renderers;

    private AudioSource lavaBlubSound;
    private AudioSource kettleSound;

    void Update()
    {
        if (NotInteractive) return;
        if (!appeared) return;

        // The first entrant of a new frame sees calculated still set from the previous LateUpdate,
        // so it resets the flag and empties the dictionary before the new round.
        if (visibilityDetector.MinAngle < 25 && appeared)
        {
            if (calculated)
            {
                calculated = false;
                if (minAngles.Count > 0)
                {
                    minAngles.Clear();
                }
            }

            minAngles.Add(this, visibilityDetector.MinAngle);
        }

        bool changed = false;

        // Burn is set by LateUpdate and consumed here on the next frame. Selection every frame
        // fills burnLevel in about two seconds; once selection stops it drains at half that rate.
        if (Burn)
        {
            burnLevel += Time.deltaTime * 0.5f;
            changed = true;
            Burn = false;

            if (burnLevel >= 1)
            {
                Explode();
            }
        }
        else if (burnLevel > 0)
        {
            burnLevel -= Time.deltaTime * 0.25f;
            changed = true;
        }

        if (changed)
        {
            burnLevel = Mathf.Clamp01(burnLevel);

            foreach (var renderer in renderers)
            {
                renderer.material.SetFloat("_Burn", burnLevel);
            }

            if (burnLevel > 0)
            {
                // At burnLevel 0.75, the lava pitch is 3, the kettle volume is 0.4 and the kettle
                // pitch is 1.025. The kettle is silent below 0.5.
                lavaBlubSound.pitch = burnLevel * 4;
                kettleSound.volume = Mathf.Clamp01((burnLevel - 0.5f) * 2) * 0.8f;
                kettleSound.pitch = Mathf.Lerp(0.9f, 1.15f, Mathf.Clamp01((burnLevel - 0.5f) * 2));
                if (!lavaBlubSound.isPlaying)
                    lavaBlubSound.Play();

                if (!kettleSound.isPlaying)
                    kettleSound.Play();
            }
            else
            {
                lavaBlubSound.Stop();
                kettleSound.Stop();
            }
        }
    }

    void FixedUpdate()
    {
        if (Clumping && !NotInteractive)
        {
            // The pull grows with distance to the target and with clumpLevel, like a spring that
            // strengthens over time.
            GetComponent<Rigidbody>().AddForce(
                (GravityTarget.transform.position - transform.position) * clumpLevel
                );
        }
    }

    /// <summary>
    /// Passing false skips the blast, effect and callback but still respawns. The blast also
    /// reaches this asteroid, which is only removed from the list afterwards. Force is 500 or 200
    /// times this mass within radius 15.
    /// </summary>
    void Explode(bool makeEffect = true)
    {
        if (makeEffect)
        {
            foreach (var asteroid in asteroids)
            {
                asteroid.GetComponent<Rigidbody>().AddExplosionForce((Clumping ? 500 : 200) * GetComponent<Rigidbody>().mass, transform.position, 15, 0, ForceMode.Impulse);
            }
            Instantiate(Explosions.PickRandom(), transform.position, Quaternion.identity);

            if (ExplodeCallback != null)
            {
                ExplodeCallback.Exploded();
            }
        }

        asteroids.Remove(this);
        minAngles.Remove(this);

        // The replacement starts at the original spawn point and copies the clumping state, target
        // and callback so the current phase carries on.
        var asteroidGo = Instantiate(AsteroidPrefab, initPosition, Quaternion.identity) as GameObject;
        var asteroidScript = asteroidGo.GetComponent<BlowingAsteroid>();
        asteroidScript.AppearInstantly = false;
        asteroidScript.clumpLevel = clumpLevel;
        asteroidScript.Clumping = Clumping;
        asteroidScript.GravityTarget = GravityTarget;
        asteroidScript.ExplodeCallback = ExplodeCallback;
        asteroidGo.transform.parent = transform.parent;

        Destroy(gameObject);
    }

    public List<GameObject> Explosions;

    [HideInInspector]
    public BlowingAsteroidControl ExplodeCallback = null;
    private float burnLevel = 0;
    private bool Burn = false;
    private Vector3 initPosition;
}
