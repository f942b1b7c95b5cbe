/// <summary>
/// Axis choice: X alone, Y alone, or both at once.
/// </summary>
internal enum Axis
{
	X,
	Y,
	X_AND_Y,
}
