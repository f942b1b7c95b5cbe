/*
 * Simplex noise in two and three dimensions: a smooth, repeatable value of about -1..1 for any
 * point, used for terrain heights, caves and clouds. The gradients come from a fixed permutation
 * of 0..255, so the same point always gives the same value.
 */
using System;

/// <summary>
/// Turns a point into a repeatable value of about -1..1 by summing the pull of the corners of the
/// simplex cell around it. Each public overload skews the point onto a grid of triangles or
/// tetrahedra, hashes each corner through Perm to one of the twelve Grad3 directions, and adds a
/// falloff-weighted dot product per corner. Both overloads read the same static tables and keep no
/// other state between calls.
/// </summary>
public static class PerlinSimplexNoise
{
    /// <summary>
    /// Twelve gradient directions; a hashed corner picks one by taking the Perm value modulo 12,
    /// and the 2D overload reads only the first two components.
    /// </summary>
    private static readonly int[][] Grad3 =
    {
        new[] { 1, 1, 0 }, new[] { -1, 1, 0 }, new[] { 1, -1, 0 }, new[] { -1, -1, 0 },
        new[] { 1, 0, 1 }, new[] { -1, 0, 1 }, new[] { 1, 0, -1 }, new[] { -1, 0, -1 },
        new[] { 0, 1, 1 }, new[] { 0, -1, 1 }, new[] { 0, 1, -1 }, new[] { 0, -1, -1 }
    };

    /// <summary>
    /// A permutation of 0..255 made once from a fixed seed, doubled so indices can run past 255.
    /// </summary>
    private static readonly int[] Perm = CreatePermutation();

    private const float F2 = 0.36602540378f; // (sqrt(3) - 1) / 2
    private const float G2 = 0.21132486540f; // (3 - sqrt(3)) / 6
    private const float F3 = 1f / 3f;
    private const float G3 = 1f / 6f;

    /// <summary>
    /// Builds the 512-entry table once, when the class is first used.
    /// </summary>
    private static int[] CreatePermutation()
    {
        var p = new int[256];
        for (var i = 0; i < p.Length; i++)
        {
            p[i] = i;
        }
        // A fixed seed makes the shuffle come out the same on every run with the same runtime
        // Random.
        var random = new Random(0);
        for (var i = p.Length - 1; i > 0; i--)
        {
            // j runs over 0..i inclusive, so each of the 256 values has an equal chance of landing
            // at slot i.
            var j = random.Next(i + 1);
            var t = p[i];
            p[i] = p[j];
            p[j] = t;
        }
        // The copy makes Perm[n + 256] equal Perm[n], so nested lookups can index past 255 without
        // wrapping; the largest index reached is 255 + 1 + 255 = 511.
        var perm = new int[512];
        for (var i = 0; i < perm.Length; i++)
        {
            perm[i] = p[i & 255];
        }
        return perm;
    }

    /// <summary>
    /// A cast truncates toward zero, so negative fractions need one subtracted: -1.5 casts to -1,
    /// and since -1.5 &lt; -1 the result is -2, while -2.0 stays -2.
    /// </summary>
    private static int FastFloor(float x)
    {
        var xi = (int)x;
        return x < xi ? xi - 1 : xi;
    }

    private static float Dot(int[] g, float x, float y)
    {
        return g[0] * x + g[1] * y;
    }

    private static float Dot(int[] g, float x, float y, float z)
    {
        return g[0] * x + g[1] * y + g[2] * z;
    }

    public static float noise(float xin, float yin)
    {
        // Skews the input onto the triangle grid and finds the cell's first corner.
        var s = (xin + yin) * F2;
        // i and j name the skewed cell. For (1, 0), s is about 0.366, so i is 1 and j is 0.
        var i = FastFloor(xin + s);
        var j = FastFloor(yin + s);
        // Unskews the cell's origin and takes the point's offset from it. For (1, 0), t is about
        // 0.211, and x0 and y0 are both about 0.211.
        var t = (i + j) * G2;
        var x0 = xin - (i - t);
        var y0 = yin - (j - t);

        int i1, j1;
        // The larger offset decides the triangle, so the middle corner steps along x or along y.
        // Ties, as in the (1, 0) example, step along y.
        if (x0 > y0)
        {
            i1 = 1;
            j1 = 0;
        }
        else
        {
            i1 = 0;
            j1 = 1;
        }

        // Offsets from the middle corner and from the far corner, which is (1, 1) in the skewed
        // grid and hence two G2 away.
        var x1 = x0 - i1 + G2;
        var y1 = y0 - j1 + G2;
        var x2 = x0 - 1f + 2f * G2;
        var y2 = y0 - 1f + 2f * G2;

        // Only the low 8 bits reach the table, so the gradient pattern repeats every 256 cells.
        var ii = i & 255;
        var jj = j & 255;
        var gi0 = Perm[ii + Perm[jj]] % 12;
        var gi1 = Perm[ii + i1 + Perm[jj + j1]] % 12;
        var gi2 = Perm[ii + 1 + Perm[jj + 1]] % 12;

        float n0 = 0, n1 = 0, n2 = 0;
        // A corner adds (0.5 - d²)⁴ times its gradient's dot product with the offset, or nothing
        // when d² is 0.5 or more, so only nearby corners count and each fades out smoothly.
        var t0 = 0.5f - x0 * x0 - y0 * y0;
        if (t0 > 0)
        {
            t0 *= t0;
            n0 = t0 * t0 * Dot(Grad3[gi0], x0, y0);
        }
        var t1 = 0.5f - x1 * x1 - y1 * y1;
        if (t1 > 0)
        {
            t1 *= t1;
            n1 = t1 * t1 * Dot(Grad3[gi1], x1, y1);
        }
        var t2 = 0.5f - x2 * x2 - y2 * y2;
        if (t2 > 0)
        {
            t2 *= t2;
            n2 = t2 * t2 * Dot(Grad3[gi2], x2, y2);
        }
        // Scales the sum of the three corners to about -1..1.
        return 70f * (n0 + n1 + n2);
    }

    /// <summary>
    /// Does the same as the 2D overload with four corners, tetrahedral cells and a 0.6 falloff
    /// radius.
    /// </summary>
    public static float noise(float xin, float yin, float zin)
    {
        var s = (xin + yin + zin) * F3;
        var i = FastFloor(xin + s);
        var j = FastFloor(yin + s);
        var k = FastFloor(zin + s);
        var t = (i + j + k) * G3;
        var x0 = xin - (i - t);
        var y0 = yin - (j - t);
        var z0 = zin - (k - t);

        // Picks which of the six tetrahedra of the skewed cube holds the point.
        int i1, j1, k1, i2, j2, k2;
        // Steps go along the axes in order of largest offset. With x0 ≥ y0 ≥ z0, the second corner
        // is (1,0,0) and the third is (1,1,0).
        if (x0 >= y0)
        {
            if (y0 >= z0) { i1 = 1; j1 = 0; k1 = 0; i2 = 1; j2 = 1; k2 = 0; }
            else if (x0 >= z0) { i1 = 1; j1 = 0; k1 = 0; i2 = 1; j2 = 0; k2 = 1; }
            else { i1 = 0; j1 = 0; k1 = 1; i2 = 1; j2 = 0; k2 = 1; }
        }
        else
        {
            if (y0 < z0) { i1 = 0; j1 = 0; k1 = 1; i2 = 0; j2 = 1; k2 = 1; }
            else if (x0 < z0) { i1 = 0; j1 = 1; k1 = 0; i2 = 0; j2 = 1; k2 = 1; }
            else { i1 = 0; j1 = 1; k1 = 0; i2 = 1; j2 = 1; k2 = 0; }
        }

        // Each further corner adds one G3 of unskew: the second corner one G3, the third two G3,
        // and the far corner (1,1,1) three G3.
        var x1 = x0 - i1 + G3;
        var y1 = y0 - j1 + G3;
        var z1 = z0 - k1 + G3;
        var x2 = x0 - i2 + 2f * G3;
        var y2 = y0 - j2 + 2f * G3;
        var z2 = z0 - k2 + 2f * G3;
        var x3 = x0 - 1f + 3f * G3;
        var y3 = y0 - 1f + 3f * G3;
        var z3 = z0 - 1f + 3f * G3;

        var ii = i & 255;
        var jj = j & 255;
        var kk = k & 255;
        // The lookups are nested per axis, so all three coordinates feed the chosen gradient.
        var gi0 = Perm[ii + Perm[jj + Perm[kk]]] % 12;
        var gi1 = Perm[ii + i1 + Perm[jj + j1 + Perm[kk + k1]]] % 12;
        var gi2 = Perm[ii + i2 + Perm[jj + j2 + Perm[kk + k2]]] % 12;
        var gi3 = Perm[ii + 1 + Perm[jj + 1 + Perm[kk + 1]]] % 12;

        float n0 = 0, n1 = 0, n2 = 0, n3 = 0;
        var t0 = 0.6f - x0 * x0 - y0 * y0 - z0 * z0;
        if (t0 > 0)
        {
            t0 *= t0;
            n0 = t0 * t0 * Dot(Grad3[gi0], x0, y0, z0);
        }
        var t1 = 0.6f - x1 * x1 - y1 * y1 - z1 * z1;
        if (t1 > 0)
        {
            t1 *= t1;
            n1 = t1 * t1 * Dot(Grad3[gi1], x1, y1, z1);
        }
        var t2 = 0.6f - x2 * x2 - y2 * y2 - z2 * z2;
        if (t2 > 0)
        {
            t2 *= t2;
            n2 = t2 * t2 * Dot(Grad3[gi2], x2, y2, z2);
        }
        var t3 = 0.6f - x3 * x3 - y3 * y3 - z3 * z3;
        if (t3 > 0)
        {
            t3 *= t3;
            n3 = t3 * t3 * Dot(Grad3[gi3], x3, y3, z3);
        }
        // Scales the four-corner sum to about -1..1, as 70 does in the 2D overload.
        return 32f * (n0 + n1 + n2 + n3);
    }
}
