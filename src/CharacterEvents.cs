using UnityEngine;

/// <summary>
/// Relays animation events from the model up to the parent CharacterAnimator.
/// </summary>
public class CharacterEvents : MonoBehaviour
{
    CharacterAnimator characterAnim;

    private void Awake()
    {
        characterAnim = gameObject.GetComponentInParent<CharacterAnimator>();
    }

    /// <summary>
    /// Any foot name other than "Left" counts as the right foot.
    /// </summary>
    public void StepDown(string foot)//as it seems unity events only support one parameter of type string
    {
        characterAnim.StepDown(foot == "Left");
    }
}
