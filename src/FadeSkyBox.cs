/*
 * Animates the material's "_Fade" float from its current value to a target over a given number of
 * seconds. A new Fade call stops any running animation so it restarts from wherever the value is.
 */
using UnityEngine;
using System.Collections;

public class FadeSkyBox : MonoBehaviour
{
    private float FadeValue
    {
        get
        {
            return GetComponent<Renderer>().material.GetFloat("_Fade");
        }
        set
        {
            GetComponent<Renderer>().material.SetFloat("_Fade", value);
        }
    }

    public void Fade(float target, float time)
    {
        StopAllCoroutines();
        StartCoroutine(FadeAnim(target, time));
    }

    IEnumerator FadeAnim(float target, float time)
    {
        var source = FadeValue;

        float anim = 0;

        while (anim < 1)
        {
            FadeValue = Mathf.Lerp(source, target, anim);
            yield return new WaitForEndOfFrame();
            anim += Time.deltaTime / time;
        }

        // The loop ends once anim passes 1, so this final set lands exactly on the target.
        FadeValue = target;
    }
}
