/// <summary>
/// Tells whether a moving object is a tile or an entity.
/// </summary>
public enum EnumMovingObjectType
{
	Tile,
	Entity,
}
