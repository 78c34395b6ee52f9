using UnityEngine;
/*
 * Convert a value [0;1] nonlinear to another space [0;1]
 */
public class CurveShape
{
    static float e = Mathf.Exp(1);
    static float ediv = Mathf.Exp(2) - e;

    /// <summary>
    /// Smooth the value -- slow at start and end
    /// </summary>
    /// <param name="val"></param>
    /// <returns></returns>
    public static float Smooth(float val)
    {
        return Mathf.SmoothStep(0f, 1f, Mathf.Clamp01(val));
    }

    /// <summary>
    /// slow at start, fast at end
    /// </summary>
    /// <param name="val"></param>
    /// <returns></returns>
    public static float Exp(float val)
    {
        // Maps 0 to 0 and 1 to 1: (e^(v+1) - e) / (e^2 - e); v = 0.5 gives about 0.38.
        return (Mathf.Exp(Mathf.Clamp01(val) + 1) - e) / ediv;
    }
}
