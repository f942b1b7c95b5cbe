/// <summary>
/// Gives the plant id and plant type for a map position.
/// </summary>
public interface IPlantable
{
	int GetPlantId(Map map, int x, int y, int z);
	EnumPlantType GetPlantType(Map map, int x, int y, int z);
}
