/// <summary>
/// Nine screen anchor points for an ad, from top, middle or bottom combined with left, centre or
/// right.
/// </summary>
public enum AdPivot
{
	TopCentered,
	TopLeft,
	TopRight,
	BottomCentered,
	BottomLeft,
	BottomRight,
	MiddleCentered,
	MiddleLeft,
	MiddleRight,
}
