// Stand-ins for the Standard Assets image effects Bloom, Tonemapping, Vignetting and BlurEffect; they hold what the game sets.
using UnityEngine;

public class Bloom : MonoBehaviour
{
    public float bloomIntensity = 0.5f;
    public float bloomThreshhold = 0.5f;
    public float sepBlurSpread = 2.5f;
}

public class Tonemapping : MonoBehaviour
{
    public float exposureAdjustment = 1.5f;
}

public class Vignetting : MonoBehaviour
{
    public float intensity = 0.036f;
    public float chromaticAberration = 0.2f;
    public float blur;
    public float blurSpread = 0.75f;
}

public class BlurEffect : MonoBehaviour
{
    public float blurSpread = 0.6f;
}
