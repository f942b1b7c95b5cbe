/*
 * Play direction: Reverse is -1, Toggle 0 and Forward 1, so the sign gives the direction.
 */
namespace AnimationOrTween
{
	public enum Direction
	{
		Reverse = -1, 
		Toggle, 
		Forward
	}
}
