// Stand-in for Final IK's FullBodyBipedIK (RootMotion.FinalIK); holds the solver's targets and weights, no solving.
using UnityEngine;

namespace RootMotion.FinalIK
{
    public class FullBodyBipedIK : MonoBehaviour
    {
        public IKSolverFullBodyBiped solver = new IKSolverFullBodyBiped();

        // As the plug-in does before solving: an effector with a target takes its position and rotation.
        void LateUpdate()
        {
            solver.leftHandEffector.ReadTarget();
            solver.rightHandEffector.ReadTarget();
        }
    }

    public class IKSolverFullBodyBiped
    {
        public IKEffector leftHandEffector = new IKEffector();
        public IKEffector rightHandEffector = new IKEffector();
        public FBIKChain leftArmChain = new FBIKChain();
    }

    public class IKEffector
    {
        public Transform target;
        public float positionWeight, rotationWeight;
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;

        internal void ReadTarget()
        {
            if (target == null) return;
            position = target.position;
            rotation = target.rotation;
        }
    }

    public class FBIKChain
    {
        public IKConstraintBend bendConstraint = new IKConstraintBend();
    }

    public class IKConstraintBend
    {
        public Transform bendGoal;
    }
}
