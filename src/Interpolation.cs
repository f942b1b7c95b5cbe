/// <summary>
/// Interpolation helpers. Lerp15 blends over a fixed 15-step span (x 0 gives q00, x 15 gives q01),
/// and Lerp blends between x1 and x2. TriLerp uses Lerp15 along x, then along z, and Lerp along y.
/// </summary>
public static class Interpolation
{
    public const float Fftn = 1F / 15F;

    public static float Lerp15(int x, float q00, float q01)
	{
		return q00 - x*(q00 - q01)*Fftn;
	}

	public static float Lerp(int x, int x1, int x2, float q00, float q01)
	{
		return ((x2 - x) * q00 + (x - x1) * q01) / (x2 - x1);
	}

    // See explanation at http://en.wikipedia.org/wiki/Trilinear_Interpolation
	public static float TriLerp(
		int x, int y, int z,
		float q000, float q001, float q010, float q011, 
		float q100, float q101, float q110, float q111, 
		int y1, int y2)
	{
		float z00 = Lerp15(x,  q000, q100);
		float z01 = Lerp15(x,  q010, q110);
		float z10 = Lerp15(x,  q001, q101);
		float z11 = Lerp15(x, q011, q111);
		float z0 = Lerp15(z,  z00, z10);
		float z1 = Lerp15(z,  z01, z11);
		return Lerp(y, y1, y2, z0, z1);
	}
}
