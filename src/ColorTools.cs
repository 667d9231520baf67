/*
 * Recolors one Color against a reference color. ChangeGrey remaps each channel linearly from 0..1
 * onto the range from the reference's red value up to 1. ChangeHue and ChangeBlack run the same
 * steps: both split the colors into one luma and two chroma values, keep the original's luma and
 * take the reference's chroma. ChangeBlackAndWhite keeps the reference's chroma and uses the given
 * intensity as luma.
 */
using UnityEngine;

public class ColorTools 
{
    /// <summary>
    /// These luma weights add up to 1.0, so a grey input with r = g = b = v gives y = v.
    /// </summary>
    public static readonly float Pr = 0.299f;
    public static readonly float Pg = 0.587f;
    public static readonly float Pb = 0.114f;

    public static Color ChangeGrey(Color original, Color reference)
    {
        // Only the reference's red channel is read, so the reference is treated as grey.
        float intensity = reference.r;
        return new Color(ChangeValue(original.r, 0f, 1f, intensity, 1f), ChangeValue(original.g, 0f, 1f, intensity, 1f), ChangeValue(original.b, 0f, 1f, intensity, 1f));
    }

    /// <summary>
    /// val is scaled by toRange / fromRange and shifted by xx1, with val measured from 0, which
    /// matches the x1 = 0 that ChangeGrey passes; e.g. val 0.5, xx1 0.4, xx2 1 gives 0.5 * 0.6 +
    /// 0.4 = 0.7.
    /// </summary>
    protected static float ChangeValue(float val, float x1, float x2, float xx1, float xx2)
    {
        float fromRange = x2 - x1;
        float toRange = xx2 - xx1;
        return (val / fromRange) * toRange + xx1;
    }

    public static Color ChangeHue(Color original, Color reference)
    {
        float orY = 0f, orU = 0f, orV = 0f, reY = 0f, reU = 0f, reV = 0f, changedR = 0f, changedG = 0f, changedB = 0f;
        rgb2yuv(original.r, original.g, original.b, ref orY, ref orU, ref orV);
        rgb2yuv(reference.r, reference.g, reference.b, ref reY, ref reU, ref reV);
        yuv2rgb(orY, reU, reV, ref changedR, ref changedG, ref changedB);
        return new Color(changedR, changedG, changedB);
    }

    public static Color ChangeBlack(Color original, Color reference)
    {
        float orY = 0f, orU = 0f, orV = 0f, reY = 0f, reU = 0f, reV = 0f, changedR = 0f, changedG = 0f, changedB = 0f;
        rgb2yuv(original.r, original.g, original.b, ref orY, ref orU, ref orV);
        rgb2yuv(reference.r, reference.g, reference.b, ref reY, ref reU, ref reV);
        yuv2rgb(orY, reU, reV, ref changedR, ref changedG, ref changedB);
        return new Color(changedR, changedG, changedB);
    }

    public static Color ChangeBlackAndWhite(Color reference, float intensity)
    {
        // Intensities above 0.9 return the reference unchanged.
        if (intensity > 0.9f)
            return reference;

        float orY = 0f, orU = 0f, orV = 0f, changedR = 0f, changedG = 0f, changedB = 0f;
        rgb2yuv(reference.r, reference.g, reference.b, ref orY, ref orU, ref orV);
        yuv2rgb(intensity, orU, orV, ref changedR, ref changedG, ref changedB);
        return new Color(changedR, changedG, changedB);
    }

    protected static void rgb2yuv(float r, float g,
                                     float b, ref float y, ref float c1, ref float c2)
    {
        y = r * Pr + g * Pg + b * Pb;
        // For grey input the chroma terms cancel: -0.147 - 0.289 + 0.436 = 0 and 0.615 - 0.515 -
        // 0.100 = 0.
        c1 = r * -0.147f - g * 0.289f + b * 0.436f;
        c2 = r * 0.615f - g * 0.515f - b * 0.100f;
    }

    protected static void yuv2rgb(float y, float c1,
                                     float c2, ref float r, ref float g, ref float b)
    {
        // Results are not clamped, so a changed luma under strong chroma can give channels outside
        // 0..1.
        r = y + c2 * 1.14f;
        g = y - c1 * 0.395f - c2 * 0.581f;
        b = y + c1 * 2.032f;
    }
}
