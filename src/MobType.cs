/// <summary>
/// Mob setting stored as a byte: peaceful or normal.
/// </summary>
public enum MobType : byte
{
	Peaceful,
	Normal
}
