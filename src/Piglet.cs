/// <summary>
/// Young pig that starts with a negative GrowingAge, drops Pig's idle animations, follows its
/// parent, and when its state-change notification fires replaces itself with a new Pig that takes
/// over its position, rotation and motion.
/// </summary>
public class Piglet : Pig
{

    public Piglet()
    {
        SetSize(0.45f, 0.9f * 0.5f);
    }

    protected override void AwakeInternal()
    {
        // Set before base.AwakeInternal so the value is already in place while the base setup
        // runs.
        GrowingAge = -24000;
        base.AwakeInternal();

        // Runs after Pig's setup, so it discards the idle list Pig built.
        _idleAnimations = null;

        Tasks.AddTask(4, new EntityAiFollowParent(this, 0.28f));
        NotifyChangeMobState += OnMobGrows;
    }

    void OnMobGrows()
    {
        var pig = MobGenerator.ForceSpawnMob(EntityList.Instance.GetMobPrefabById("Pig"), Position);
        pig.Rotation = Rotation;
        // The copied rotation and motion let the adult continue where the piglet was heading
        // before the piglet is disposed.
        pig.Motion = Motion;

        Dispose();
    }

    public override int MaxHealth
    {
        get
        {
            return 4;
        }
    }

    public override string Id
    {
        get { return "Piglet"; }
    }
}
