/// <summary>
/// Creature kinds that can be spawned: sheep or cow.
/// </summary>
public enum SpawnEntry
{
	Sheep,
	Cow,
}
