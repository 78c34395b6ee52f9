/*
 * Moves forward at twice the Vertical axis, sets Animator speed to that value over speed, and aims
 * a LookAtIK at a target after animation.
 */
using UnityEngine;
using RootMotion.FinalIK;

public class TestingAnim : MonoBehaviour {

    public float speed;
    private float s;

    public Transform something;

    public RootMotion.FinalIK.LookAtIK lookAt;

    void Awake ()
    {
  

    }
    
    void LateUpdate () {
        lookAt.solver.IKPosition = something.position;
	}
    void Update()
    {
        s = Input.GetAxis("Vertical") * 2;
        GetComponent<Animator>().speed = s/speed;
        transform.Translate(Vector3.forward * s * Time.deltaTime); 
    }
}
