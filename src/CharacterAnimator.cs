/*
 * Turns CharacterMovement state into animation: each LateUpdate feeds speed, ground distance and
 * turning into the body Animator, blends the right-hand IK effector and two HandPosers between two
 * chosen interaction targets, and shifts the body model between standing, running and midair
 * offsets. FixedUpdate smooths the ground distance that LateUpdate reads, and consumes
 * CharacterMovement's Landed flag to play footsteps. A coroutine started in Awake reads the moving
 * flag that LateUpdate writes.
 */
using UnityEngine;
using System.Collections;
using RootMotion.FinalIK;

public class CharacterAnimator : MonoBehaviour
{
    public RootMotion.FinalIK.InteractionTarget RightHandGravAttractEffector;
    public RootMotion.FinalIK.InteractionTarget RightHandGravHoldEffector;
    public RootMotion.FinalIK.InteractionTarget RightHandHandHideEffector;
    public RootMotion.FinalIK.InteractionTarget RightHandGravReleaseEffector;

    public Transform BodyModel;
    public Vector3 BodyModelOffset;
    public Vector3 BodyModelOffsetRun;
    public Vector3 BodyModelOffsetMidair;

    public Transform RightHandEffectorPivot;
    public Vector3 RightHandPosOffset;
    public float VerticalAngle, HorizontalAngle;

    public Animator animator;

    public Transform body;

    /// <summary>
    /// Animator on this same object, used only for triggers; it is distinct from the public
    /// animator field, which receives the movement parameters.
    /// </summary>
    Animator EffectorAnimator;
    CharacterMovement charMov;
    FullBodyBipedIK bipedIK;

    public AudioSource leftFootSound, rightFootSound;

    float lastRotation;
    bool moving;

    public float RightHandWeight0, RightHandWeight1;

    public Vector3 Forward { get { return body.forward; } }
    public Vector3 Right { get { return body.right; } }
    public Vector3 Up { get { return body.up; } }

    float distanceToGroundSmooth;
    float handWiggleTime;

    public RootMotion.FinalIK.InteractionTarget RightHandTarget0;
    public RootMotion.FinalIK.InteractionTarget RightHandTarget1;

    public HandPoser RightHandPoser0,
                     RightHandPoser1;

    public enum RightHandTargetType { GravAttract, GravHold, HandHide, GravRelease }

    /// <summary>
    /// Relies on EffectorAnimator, so calls are only valid after Awake has run.
    /// </summary>
    public void TriggerAnimation(string name)
    {
        EffectorAnimator.SetTrigger(name);
    }

    void Awake()
    {
        charMov = GetComponent<CharacterMovement>();
        bipedIK = GetComponentInChildren<FullBodyBipedIK>();
        EffectorAnimator = GetComponent<Animator>();
        animator.stabilizeFeet = true;
        lastRotation = transform.localEulerAngles.y;
        StartCoroutine(FeetStabilizationReset());
    }
    /// <summary>
    /// Checks once per frame end: while not moving, a shift of more than 0.1 units since the last
    /// check switches stabilizeFeet off for exactly one frame, then back on.
    /// </summary>
    IEnumerator FeetStabilizationReset()
    {//not to idle kill feet for small wobbles which get synched and cause sync problem
        Vector3 lastPosition = transform.position;
        while (true)
        {
            if (!moving && Vector3.Distance(transform.position, lastPosition) > 0.1f)
            {
                animator.stabilizeFeet = false;
                yield return new WaitForEndOfFrame();
                animator.stabilizeFeet = true;
            }
            lastPosition = transform.position;
            yield return new WaitForEndOfFrame();
        }
    }
    
    void FixedUpdate()
    {
        // Each physics step closes 20 percent of the gap to the raw distance, so a jump from 0 to
        // 1 reads 0.2, then 0.36.
        distanceToGroundSmooth = Mathf.Lerp(distanceToGroundSmooth, charMov.DistanceToGround, 0.2f);

        // Landed is cleared after use so each landing plays one pair of steps; random delays up to
        // 0.15 seconds keep the feet from sounding together.
        if (charMov.Landed)
        {
            StepDown(false, Random.Range(0f, 0.15f));
            StepDown(true, Random.Range(0f, 0.15f));
            charMov.Landed = false;
        }
    }

    void Update()
    {
        RightHandEffectorPivot.transform.localEulerAngles = new Vector3(VerticalAngle, HorizontalAngle, 0);
    }

    // Update is called once per frame
    void LateUpdate()
    {
        // With the body animator inactive, no parameters, IK weights or body offset are updated.
        if (!animator.gameObject.activeInHierarchy)
            return;

        // Any horizontal speed or height above ground makes this positive; Mathf.Lerp clamps its
        // factor, so mval 0.5 gives a speed halfway between 1 and MaxSpeed, and 1 or more gives
        // MaxSpeed.
        float mval = Mathf.Abs(charMov.Speed.y) + Mathf.Abs(charMov.Speed.x) + charMov.DistanceToGround;

        moving = mval > 0;

        float dist = distanceToGroundSmooth / 1.7f;
        bool rot = false;
        // Standing turns accumulate against lastRotation until they pass 20 degrees; turning 5
        // degrees per frame sets IsMoving on the fifth frame, after which the reference resets.
        if(Mathf.Abs(Mathf.DeltaAngle(lastRotation, transform.localEulerAngles.y)) > 20)
        {
            rot = true;
        }
        
        if (mval > 0 || rot)
            lastRotation = transform.localEulerAngles.y;
        
        animator.speed = Mathf.Lerp(1, charMov.MaxSpeed, mval);
        animator.SetBool("IsMoving", mval > 0 || rot);
        animator.SetFloat("X", charMov.Speed.x);
        animator.SetFloat("Z", charMov.Speed.y);
        animator.SetFloat("Y", charMov.Yspeed / 2);
        animator.SetFloat("DistanceToGround", dist);
        

        float rh0weight = CurveShape.Smooth(RightHandWeight0);
        float rh1weight = CurveShape.Smooth(RightHandWeight1);

        // weight is total hand influence and lerp picks the target: smoothed weights 0 and 1 give
        // full influence on target 1, 1 and 1 full on target 0, 0.5 and 0 half on target 0.
        float weight = Mathf.Clamp01(rh0weight + rh1weight);
        float lerp = Mathf.Clamp01(rh1weight - rh0weight);

        bipedIK.solver.rightHandEffector.rotationWeight = weight;
        bipedIK.solver.rightHandEffector.positionWeight = weight;

        // A missing target is replaced by the world origin or identity rotation, so blending still
        // yields a value.
        bipedIK.solver.rightHandEffector.position = Vector3.Lerp(RightHandTarget0 == null ? Vector3.zero : RightHandTarget0.transform.position, RightHandTarget1 == null ? Vector3.zero : RightHandTarget1.transform.position, lerp) + body.TransformDirection(RightHandPosOffset);

        bipedIK.solver.rightHandEffector.rotation = Quaternion.Lerp(RightHandTarget0 == null ? Quaternion.identity : RightHandTarget0.transform.rotation, RightHandTarget1 == null ? Quaternion.identity : RightHandTarget1.transform.rotation, lerp);

        RightHandPoser0.poseRoot = RightHandTarget0 == null ? null : RightHandTarget0.transform;
        RightHandPoser0.weight = rh0weight;

        RightHandPoser1.poseRoot = RightHandTarget1 == null ? null : RightHandTarget1.transform;
        RightHandPoser1.weight = lerp;

        // The running offset blends in with RunRatio, then the midair offset by dist; a smoothed
        // ground distance of 0.85 gives dist 0.5, halfway to BodyModelOffsetMidair.
        BodyModel.transform.localPosition = Vector3.Lerp(Vector3.Lerp(BodyModelOffset, BodyModelOffsetRun, charMov.RunRatio), BodyModelOffsetMidair, Mathf.Clamp01(dist));
    }

    Vector3 Wiggle(ref float time, float speed, float max, float seed)
    {
        time += Time.deltaTime * speed;
        return max * (new Vector3(Mathf.PerlinNoise(time, seed), Mathf.PerlinNoise(time, seed + 1), Mathf.PerlinNoise(time, seed + 2)) * 2 - Vector3.one);
    }

    public void SetRightHandPrimaryTarget(RightHandTargetType type)
    {
        RightHandTarget0 = GetRightHandTarget(type);
    }

    public void SetRightHandSecondTarget(RightHandTargetType type)
    {
        RightHandTarget1 = GetRightHandTarget(type);
    }

    /// <summary>
    /// Values outside the four cases return null, which LateUpdate treats as an absent target.
    /// </summary>
    RootMotion.FinalIK.InteractionTarget GetRightHandTarget(RightHandTargetType type)
    {
        switch (type)
        {
            case RightHandTargetType.GravAttract:
                return RightHandGravAttractEffector;
            case RightHandTargetType.GravHold:
                return RightHandGravHoldEffector;
            case RightHandTargetType.HandHide:
                return RightHandHandHideEffector;
            case RightHandTargetType.GravRelease:
                return RightHandGravReleaseEffector;
        }

        return null;
    }

    /// <summary>
    /// Sounds only while grounded; pitch varies up to 5 percent either way, and a delay of exactly
    /// 0 plays at once.
    /// </summary>
    public void StepDown(bool left, float delay = 0)
    {
        if (charMov.Grounded)
        {
            var f = left ? leftFootSound : rightFootSound;

            f.pitch = Random.Range(0.95f, 1.05f);
            if (delay == 0)
                f.Play();
            else
                f.PlayDelayed(delay);
        }
    }
}
