/*
 * Handles the player's gaze grabbing, held item, teleporting, health and death. Update raycasts
 * along PlayerHead.HeadRay, highlights the active GravItem under gaze and on Fire1 starts
 * GravGrab, which flies the item into the right hand and only then stores it in heldItem, mirrored
 * into the PlayMaker global HeldItem. Hurt plays a hurt clip or picks a death clip and runs Die,
 * whose coroutine turns a DeathCam render into points, loads the Death level and emits them.
 */
using UnityEngine;
using System.Collections;
using HutongGames.PlayMaker;
using System.Collections.Generic;

public class PlayerInteraction : MonoBehaviour
{
    public float Health;

    public Transform rightHandPosition;
    public AudioSource gravAttractSound, gravThrowSound;
    public AudioSource mouthSound;
    public List<AudioClip> HurtSounds, DeathSounds;
    public bool BodyVisible
    {
        get { return _bodyVisible; }
        set
        {
            _bodyVisible = value;
            // Looked up by name on every set; the child must be called Body.
            transform.Find("Body").gameObject.SetActive(value);
        }
    }
    bool _bodyVisible;

    /// <summary>
    /// Set in Awake, so the last awakened instance wins.
    /// </summary>
    public static PlayerInteraction Current;

    [HideInInspector]
    public Transform TeleportTarget;

    public enum InteractionMode { GravGlove }
    InteractionMode interactionMode;

    PlayerControl control;
    CharacterAnimator animator;
    CameraEffects camEffects;
    CharacterMovement movement;

    public GravItem HeldItem
    {
        get { return heldItem; }
    }

    public Vector3 Position
    {
        get { return transform.position; }
    }

    GravItem _heldItem;

    bool gravGrabbing;
    GravItem heldItem
    {
        get { return _heldItem; }
        // Every assignment, null included, is copied into the PlayMaker global so state machines
        // see the same item.
        set
        {
            _heldItem = value;
            var v = FsmVariables.GlobalVariables.GetFsmGameObject("HeldItem");
            v.Value = value == null ? null : value.gameObject;
        }
    }


    GravItem highlightedItem;
    float specialAxis;

    UnityExtend.RigidbodySetting rigidbodySave;

    void Awake()
    {
        control = GetComponent<PlayerControl>();
        animator = GetComponent<CharacterAnimator>();
        camEffects = GetComponentInChildren<CameraEffects>();
        movement = GetComponent<CharacterMovement>();
        GetComponentInChildren<CameraEffects>().OnCameraEvent += OnCameraEvent;

        Current = this;

        var v = FsmVariables.GlobalVariables.GetFsmGameObject("PlayerObject");
        v.Value = gameObject;


        Health = 100;
    }

    void Update()
    {
        RaycastHit hit;
        highlightedItem = Physics.Raycast(PlayerHead.HeadRay, out hit) ? hit.collider.GetComponentInParent<GravItem>() : null;
        // Without an active item under gaze, Fire1 is ignored this frame.
        if (highlightedItem == null || !highlightedItem.Active)
            return;
        highlightedItem.Highlight = true;
        // gravGrabbing blocks a second grab while one is in flight, because heldItem is only set
        // when the item arrives.
        if (Input.GetButtonDown("Fire1") && heldItem == null && !gravGrabbing)
        {
            gravGrabbing = true;
            StartCoroutine(GravGrab(highlightedItem));
        }
    }

    void OnCameraEvent(string e)
    {
        switch(e)
        {
            case "Teleport":
                // TeleportTarget must be assigned before this event fires; stopping movement keeps
                // old velocity from carrying over.
                transform.position = TeleportTarget.transform.position;
                movement.StopMovement();
                GlobalEvent.Trigger(GlobalEventList.Event.PlayerVisionInterrupted);
                break;
        }
    }

    public void SecondaryAction()
    {
        
    }
    
    public void SpecialAction()
    {
        
    }

    static Dictionary<string, int> fs;

    public void SwapHeldItem(GameObject target = null)
    {
        // Acts only with no target: destroys the held item's root, silences the attract sound and
        // triggers GravOff.
        if(heldItem != null && target == null)
        {
            Destroy(heldItem.ItemRoot.gameObject);
            gravAttractSound.Stop();
            animator.TriggerAnimation("GravOff");
        }
    }

    IEnumerator GravGrab(GravItem item)
    {
        gravAttractSound.pitch = 0;
        gravAttractSound.Play();

        animator.TriggerAnimation("GravAttract");

        var t = item.ItemRoot;

        item.Held = true;

        var origpos = t.position;
        var origrot = t.localRotation;
        // Flight time scales with distance, floored at 2: f grows by deltaTime / distance * 10 per
        // frame, so 5 units takes about 0.5 seconds and anything within 2 takes 0.2.
        var distance = Mathf.Max(Vector3.Distance(origpos, rightHandPosition.position), 2);

        yield return new WaitForSeconds(0.2f);

        for(float f = 0; f < 1;)
        {
            gravAttractSound.pitch = CurveShape.Exp(f) * 5;
            // The offset goes through TransformDirection, so the target moves with the hand
            // while in flight.
            t.position = Vector3.Lerp(origpos, rightHandPosition.position + rightHandPosition.TransformDirection(item.offset), CurveShape.Exp(f));
            t.localRotation = Quaternion.Lerp(origrot, rightHandPosition.rotation, CurveShape.Exp(f));

            yield return new WaitForEndOfFrame();
            f += Time.deltaTime / distance * 10f;
        }
        // After the loop the item is snapped exactly to the hand offset, whatever value f overshot
        // to.
        t.parent = rightHandPosition;

        t.localPosition = item.offset;
        t.localRotation = Quaternion.identity;
        animator.TriggerAnimation("GravGrab");

        gravGrabbing = false;
        heldItem = item;

        // The attract sound falls from pitch 5 to 2.5 over about one second, then stays at 2.5.
        for(float f = 1; f > 0.5f;)
        {
            gravAttractSound.pitch = f * 5;
            yield return new WaitForEndOfFrame();
            f -= Time.deltaTime * 0.5f;
        }
        gravAttractSound.pitch = 2.5f;
    }
    
    public void Hurt(float damage)
    {
        Health -= damage;
        
        if (Health <= 0)
        {
            // Random.Range with int bounds excludes Count, so any clip can be chosen; both lists
            // must be non-empty.
            mouthSound.clip = DeathSounds[Random.Range(0, DeathSounds.Count)];
            Die();
        }
        else
        {
            mouthSound.clip = HurtSounds[Random.Range(0, HurtSounds.Count)];
            CameraEffects.TriggerAnimation("Hurt");
        }
        mouthSound.pitch = Random.Range(0.9f, 1.1f);
        mouthSound.Play();

        
    }

    public void Die()
    {
        // Health is restored before the death sequence starts, so later damage counts from 100.
        Health = 100;

        StartCoroutine(DieSequence());
    }

    public void OnLevelInit()
    {
        // Called without a target, so any held item is destroyed.
        SwapHeldItem();

        // Clear particles
        foreach (var particle in GetComponentsInChildren<ParticleSystem>())
            particle.Clear();
    }

    IEnumerator DieSequence()
    {
        var emit = GetComponentInChildren<EmitWorldspacePointsParticles>();
        var rend = GetComponentInChildren<RenderWorldspacePoints>();

        rend.SourceCamera = camEffects.DeathCam;
        var points = rend.Render(1.25f);

        CameraEffects.TriggerAnimation("Die");

        yield return new WaitForEndOfFrame();
        var offset = rend.transform.position;

        // Once the frame has ended, the points are made relative to the renderer's position.
        for (int i = 0; i < points.Length; i++)
        {
            points[i].position -= offset;
        }

        LevelSwapper.StartLoadingLevel("Death", string.Empty);
        // Polls every physics step until LevelSwapper reports the load finished.
        while (LevelSwapper.LevelLoading)
            yield return new WaitForFixedUpdate();

        emit.Emit(points);//spawn points along with the level
        MusicComposer.GlitchMusic();
    }
}
