/// <summary>
/// Floors and rounds floats to int by truncating, then stepping down one when truncation rounded
/// up: FastFloor(-1.5) gives -2 and RoundToInt(-1.5) gives -1.
/// </summary>
class MathUtils
{
    public static int FastFloor(float x)
    {
        int xi = (int) x;
        return x < xi ? xi - 1 : xi;
    }

    public static int RoundToInt(float f)
    {
        f += .5f;

        var fi = (int) f;
        return (f < fi) ? fi - 1 : fi;
    }
}
