/// <summary>
/// One spawn option: a mob prefab, the weight that SpawnList's weighted pick uses, and the minimum
/// and maximum group counts; the weight and counts are fixed after construction.
/// </summary>
public class SpawnListEntry
{
    public Mob MobPrefab;

    public SpawnListEntry(Mob mobPrefab, int weight, int minGroupCount, int maxGroupCount)
    {
        this.ItemWeight = weight;
        this.MobPrefab = mobPrefab;
        this.MinGroupCount = minGroupCount;
        this.MaxGroupCount = maxGroupCount;
    }
    public int ItemWeight { get; private set; }
    public int MinGroupCount { get; private set; }
    public int MaxGroupCount { get; private set; }
}
