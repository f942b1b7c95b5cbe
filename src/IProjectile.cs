/// <summary>
/// Sets a projectile's heading from a direction vector, a speed and an accuracy value.
/// </summary>
public interface IProjectile
{
	void SetThrowableHeading(float x, float y, float z, float speed, float accuracy);
}
