/// <summary>
/// Places where a plant can grow, such as plains, desert or cave, plus Crop.
/// </summary>
public enum EnumPlantType
{
	Plains,
	Desert,
	Beach,
	Cave,
	Water,
	Nether,
	Crop
}
