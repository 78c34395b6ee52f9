// Stand-ins for Final IK's InteractionTarget, HandPoser and LookAtIK (RootMotion.FinalIK); they hold what the game sets.
using UnityEngine;

namespace RootMotion.FinalIK
{
    public class InteractionTarget : MonoBehaviour
    {
    }

    public class HandPoser : MonoBehaviour
    {
        public Transform poseRoot;
        public float weight;
    }

    public class LookAtIK : MonoBehaviour
    {
        public IKSolverLookAt solver = new IKSolverLookAt();
    }

    public class IKSolverLookAt
    {
        public Vector3 IKPosition;
    }
}
