// Stand-in for the community HSBColor / Colorx helpers: hue-saturation-brightness colours and hue-circle blending.
using UnityEngine;

public struct HSBColor
{
    public float h, s, b, a;

    public HSBColor(float h, float s, float b, float a = 1f)
    {
        this.h = h;
        this.s = s;
        this.b = b;
        this.a = a;
    }

    public static HSBColor FromColor(Color c)
    {
        float max = Mathf.Max(c.r, Mathf.Max(c.g, c.b)), min = Mathf.Min(c.r, Mathf.Min(c.g, c.b)), d = max - min;
        float h = 0f;
        if (d > 0f)
        {
            if (max == c.r) h = (c.g - c.b) / d;
            else if (max == c.g) h = 2f + (c.b - c.r) / d;
            else h = 4f + (c.r - c.g) / d;
            h = Mathf.Repeat(h / 6f, 1f);
        }
        return new HSBColor(h, max > 0f ? d / max : 0f, max, c.a);
    }

    public Color ToColor()
    {
        float v = b, c = v * s, hh = Mathf.Repeat(h, 1f) * 6f;
        float x = c * (1f - Mathf.Abs(hh % 2f - 1f)), m = v - c;
        float r, g, bl;
        switch ((int)hh)
        {
            case 0: r = c; g = x; bl = 0; break;
            case 1: r = x; g = c; bl = 0; break;
            case 2: r = 0; g = c; bl = x; break;
            case 3: r = 0; g = x; bl = c; break;
            case 4: r = x; g = 0; bl = c; break;
            default: r = c; g = 0; bl = x; break;
        }
        return new Color(r + m, g + m, bl + m, a);
    }
}

public static class Colorx
{
    // Blends in HSB, turning the hue the short way round; a grey or black end borrows the other end's hue (and saturation if black).
    public static Color Slerp(Color from, Color to, float t)
    {
        HSBColor x = HSBColor.FromColor(from), y = HSBColor.FromColor(to);
        t = Mathf.Clamp01(t);
        if (x.b == 0f) { x.h = y.h; x.s = y.s; }
        else if (x.s == 0f) x.h = y.h;
        if (y.b == 0f) { y.h = x.h; y.s = x.s; }
        else if (y.s == 0f) y.h = x.h;
        float dh = Mathf.Repeat(y.h - x.h + 0.5f, 1f) - 0.5f;
        return new HSBColor(Mathf.Repeat(x.h + dh * t, 1f), Mathf.Lerp(x.s, y.s, t), Mathf.Lerp(x.b, y.b, t), Mathf.Lerp(x.a, y.a, t)).ToColor();
    }
}
