/*
 * Moves the character by writing Rigidbody velocity directly, with built-in gravity off in favour
 * of a custom gravity value. Update turns motionSource's root-motion delta into the desired speed
 * while grounded; FixedUpdate refreshes grounding with sphere casts against Ground-tagged
 * colliders, updates gravity and ground distance, and applies the smoothed speed rotated onto the
 * surface. Jump clears grounded, and only OnCollisionEnter sets it again, raising Landed for
 * CharacterAnimator.
 */
using UnityEngine;

public class CharacterMovement : MonoBehaviour
{
    public Animator motionSource;

    public bool GravityOn;
    public float MaxSlope;
    public float GravityStrength;
    public float JumpStrength;
    public float JumpSpeed;
    public float MaxSpeed;
    public float Radius;
    public float Height;
    public float MovSpeedFilterTime, RunSpeedFilterTime;
    public float bodyRotDiff;
    public float rotation;
    public float RunRatio;

    public Vector2 Speed;
    
    bool jumpstart;
    public bool Landed;

    float distanceToGround;

    float distanceToGroundSmooth;
    
    bool grounded;
    public float gravity;

	public bool Grounded 
	{
		get { return grounded; }
	}
    
    Vector3 surfaceNormal;
    bool maxSlope;

    Vector3 movSpeed, movSpeedFiltered, movSpeedVelocity;
    
    /// <summary>
    /// Maps gravity to 0..1: -5 or lower gives 0, 0 gives 0.5, 5 or higher gives 1.
    /// </summary>
    public float Yspeed { get { return Mathf.Clamp01(0.5f + Mathf.Clamp(gravity / 5, -1, 1) / 2); } }
    /// <summary>
    /// Scaled down right after a sudden change: a jump from 0 to 10 first reads 10 * 0.08 = 0.8,
    /// then rises toward 10 as the factor decays.
    /// </summary>
    public float DistanceToGround { get { return Mathf.Max(0, distanceToGround * (1 - distanceToGroundSmooth)); } }

    void Awake()
    {
        GetComponent<Rigidbody>().useGravity = false;
        var capsule = GetComponent<CapsuleCollider>();
        // Inspector values of Height and Radius are overwritten by the capsule's.
        Height = capsule.height;
        Radius = capsule.radius;
        gravity = GravityStrength;
        surfaceNormal = transform.up;
    }

    public void StopMovement()
    {
        if(GetComponent<Rigidbody>())
            GetComponent<Rigidbody>().velocity = Vector3.zero;
        movSpeed = Vector3.zero;
        movSpeedFiltered = Vector3.zero;
        movSpeedVelocity = Vector3.zero;
    }

    public bool IsGrounded(out RaycastHit hitInfo, ref float slope)
    {
        // Returns the first Ground-tagged hit in array order; slope is its angle from up in
        // degrees, and with no such hit slope stays 0.
        var hits = Physics.SphereCastAll(transform.position, Radius, -transform.up, (Height * 0.25f) + 0.1f);
        slope = 0;
        hitInfo = new RaycastHit();
        foreach (var hit in hits)
        {
            if (hit.collider.tag == "Ground")
            {
                slope = Vector3.Angle(transform.up, hit.normal);
                hitInfo = hit;
                return true;
            }
        }

        return false;
    }

	void FixedUpdate () 
	{
		float slope = 0;
		
		//gravity stuff
		if(!grounded)
		{
            // Airborne gravity moves 2 percent per step toward GravityStrength, so the negative
            // value set by Jump first lifts, then turns into a fall.
            gravity = Mathf.Lerp(gravity, GravityStrength, 0.02f);
            jumpstart = false;
            surfaceNormal = transform.up; 
		}
		else
		{
            gravity = GravityStrength * 0.1f;

            RaycastHit hitinfo;
            grounded = IsGrounded(out hitinfo, ref slope);
            if (grounded)
                surfaceNormal = hitinfo.normal;
            else
                surfaceNormal = transform.up;
        }

        var oldDistance = distanceToGround;
        if (grounded)
        { 
            distanceToGround = 0;
        }
        else
        {
            RaycastHit hitinfo;
            if (Physics.SphereCast(transform.position, Radius, -transform.up, out hitinfo))
                distanceToGround = Mathf.Max(0, hitinfo.distance - (Height * 0.26f + 0.02f));
            else
                distanceToGround = 10;
        }

        if (Mathf.Abs(distanceToGround - oldDistance) > 0.2f)
        {
            distanceToGroundSmooth = 1;
        }

        distanceToGroundSmooth *= 0.92f;
        
        
        Quaternion surfaceRot = Quaternion.FromToRotation(transform.up, surfaceNormal);
        maxSlope = slope > MaxSlope;

        // Smoothing time blends from the walking to the running filter time as RunRatio goes from
        // 0 to 1.
        movSpeedFiltered = Vector3.SmoothDamp(movSpeedFiltered, movSpeed, ref movSpeedVelocity, Mathf.Lerp(MovSpeedFilterTime, RunSpeedFilterTime, RunRatio));

        if (GetComponent<Rigidbody>())
            GetComponent<Rigidbody>().velocity =
                surfaceRot * movSpeedFiltered +
                (grounded && !maxSlope || !GravityOn ? 0 : gravity) * -transform.up;
	}
	void Update()
    {
        if (grounded)
            movSpeed = motionSource.deltaPosition / Time.deltaTime;
    }
	
	public void Jump()
	{
		if(grounded && !jumpstart && !maxSlope)
		{
            jumpstart = true;
            grounded = false;
            gravity = -JumpStrength;
            // Slow movement jumps straight up; otherwise speed becomes JumpSpeed, doubled when the
            // absolute Speed.y exceeds 0.5, so JumpSpeed 4 gives 8.
            if (movSpeed.magnitude < 0.5f)
                movSpeed = Vector3.zero;
            else
                movSpeed = movSpeed.normalized * JumpSpeed * (Mathf.Abs(Speed.y) > 0.5f ? 2 : 1);
		}
	}

    void OnCollisionEnter()//trigger landing behaviour
    {
        bool oldgrounded = grounded;
        
        RaycastHit hitinfo;
        float slope = 0;

        grounded = IsGrounded(out hitinfo, ref slope);

        if (!oldgrounded && grounded)
            Landed = true;
    }
}
