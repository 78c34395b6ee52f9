// Stand-ins for the Standard Assets image effects Bloom, Tonemapping, Vignetting and BlurEffect; they hold what the game sets.
using UnityEngine;

public class Bloom : MonoBehaviour
{
    public float bloomIntensity;
    public float bloomThreshhold;
    public float sepBlurSpread;
}

public class Tonemapping : MonoBehaviour
{
    public float exposureAdjustment;
}

public class Vignetting : MonoBehaviour
{
    public float intensity;
    public float chromaticAberration;
    public float blur;
    public float blurSpread;
}

public class BlurEffect : MonoBehaviour
{
    public float blurSpread;
}
