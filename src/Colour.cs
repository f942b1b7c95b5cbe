/*
 * Packs four 8-bit channels into one int and unpacks them, with the byte position of each channel
 * chosen once from the host byte order. The static constructor must set the offsets before it
 * builds the preset colours and alpha masks, because packInt and the masks read them. toBigEndian
 * and fromBigEndian convert between this host layout and a fixed R,G,B,A layout from the high byte
 * to the low byte.
 */
using System;

public static class Colour
{

    private static readonly int redOffset;
    private static readonly int greenOffset;
    private static readonly int blueOffset;
    private static readonly int alphaOffset;

    public static readonly int white;
    public static readonly int black;
    public static readonly int grey;
    public static readonly int darkgrey;
    public static readonly int lightgrey;
    public static readonly int red;
    public static readonly int green;
    public static readonly int blue;
    public static readonly int yellow;
    public static readonly int cyan;
    public static readonly int magenta;
    public static readonly int orange;
    public static readonly int springGreen;
    public static readonly int turquoise;
    public static readonly int ocean;
    public static readonly int violet;
    public static readonly int raspberry;

    static Colour()
    {
        // The flag holds true on little-endian hosts, where red goes in the low byte and alpha in
        // the high byte, so the bytes in memory read R,G,B,A; on big-endian hosts red is the top
        // byte.
        bool bigEndian = BitConverter.IsLittleEndian;
        redOffset = bigEndian ? 0 : 24;
        greenOffset = bigEndian ? 8 : 16;
        blueOffset = bigEndian ? 16 : 8;
        alphaOffset = bigEndian ? 24 : 0;

        white = packFloat(1f, 1f, 1f, 1f);
        black = packFloat(0, 0, 0, 1f);
        grey = packFloat(0.5f, 0.5f, 0.5f, 1f);
        darkgrey = packFloat(0.25f, 0.25f, 0.25f, 1f);
        lightgrey = packFloat(0.75f, 0.75f, 0.75f, 1f);
        red = packFloat(1f, 0, 0, 1f);
        green = packFloat(0f, 1f, 0, 1f);
        blue = packFloat(0, 0, 1f, 1f);
        yellow = packFloat(1f, 1f, 0, 1f);
        cyan = packFloat(0, 1f, 1f, 1f);
        magenta = packFloat(1f, 0, 1f, 1f);
        orange = packFloat(1f, 0.5f, 0, 1f);
        springGreen = packFloat(0.5f, 1f, 0, 1f);
        turquoise = packFloat(0, 1f, 0.5f, 1f);
        ocean = packFloat(0, 0.5f, 1f, 1f);
        violet = packFloat(0.5f, 0, 1f, 1f);
        raspberry = packFloat(1f, 0, 0.5f, 1f);

        // On a little-endian host alphaOffset is 24, giving 0xFF000000 as the mask and 0x00FFFFFF
        // for the colour bits.
        alphaMask = 255 << alphaOffset;
        colourmask = ~alphaMask;
    }

    public static int toBigEndian(int rgba)
    {
        // Always puts red in the top byte and alpha in the bottom byte, whatever the host layout.
        return Colour.redi(rgba) << 24 | Colour.greeni(rgba) << 16 | Colour.bluei(rgba) << 8 | Colour.alphai(rgba);
    }

    public static int fromBigEndian(int rgba)
    {
        int r = (rgba >> 24) & 0xff;
        int g = (rgba >> 16) & 0xff;
        int b = (rgba >> 8) & 0xff;
        int a = (rgba >> 0) & 0xff;

        return packInt(r, g, b, a);
    }

    /// <summary>
    /// A null array is replaced by a new four-element one; a supplied array is filled in place and
    /// must hold at least four floats.
    /// </summary>
    public static float[] toArray(int rgba, float[] array)
    {
        if (array == null)
        {
            array = new float[4];
        }
        array[0] = Colour.redf(rgba);
        array[1] = Colour.greenf(rgba);
        array[2] = Colour.bluef(rgba);
        array[3] = Colour.alphaf(rgba);
        return array;
    }

    public static int packInt(int r, int g, int b, int a)
    {
        // Each channel is masked to its low 8 bits before shifting, so 256 packs as 0 and -1 as
        // 255.
        r = ((r & 0xff) << redOffset);
        g = ((g & 0xff) << greenOffset);
        b = ((b & 0xff) << blueOffset);
        a = ((a & 0xff) << alphaOffset);
        return r | g | b | a;
    }

    public static int packFloat(float r, float g, float b, float a)
    {
        // Values are scaled by 255 and truncated, so 0.5 gives 127, and values outside 0 to 1 wrap
        // through packInt's masking.
        return packInt((int)(r * 255), (int)(g * 255), (int)(b * 255), (int)(a * 255));
    }

    public static float redf(int rgba)
    {
        return redi(rgba) / 255f;
    }

    public static float greenf(int rgba)
    {
        return greeni(rgba) / 255f;
    }

    public static float bluef(int rgba)
    {
        return bluei(rgba) / 255f;
    }

    public static float alphaf(int rgba)
    {
        return alphai(rgba) / 255f;
    }

    public static int redi(int rgba)
    {
        return (rgba >> redOffset) & 0xff;
    }

    public static int greeni(int rgba)
    {
        return (rgba >> greenOffset) & 0xff;
    }

    public static int bluei(int rgba)
    {
        return (rgba >> blueOffset) & 0xff;
    }

    public static int alphai(int rgba)
    {
        return (rgba >> alphaOffset) & 0xff;
    }

    private static int alphaMask;

    private static int colourmask;

    public static int withAlphai(int colour, int alpha)
    {
        // Clears the existing alpha byte before or-ing in the new one, keeping only the low 8 bits
        // of alpha.
        colour &= colourmask;
        alpha = (alpha & 0xff) << alphaOffset;
        colour |= alpha;
        return colour;
    }

    public static void withAlphai(int[] colours, int alpha)
    {
        // Rewrites each element in place.
        for (int i = 0; i < colours.Length; i++)
        {
            colours[i] = withAlphai(colours[i], alpha);
        }
    }

    public static string toString(int rgba)
    {
        return redi(rgba) + ":" + greeni(rgba) + ":" + bluei(rgba) + ":" + alphai(rgba);
    }
}
