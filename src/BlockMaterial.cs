/// <summary>
/// Defines the shared block materials, each a set of flags: burnable, replaceable, mobility, tool
/// requirement, transparency, liquid and solid. Block classes receive a material through their base
/// constructor, and other code compares materials by reference, as FarmlandBlock does with Water
/// and Plants. The static constructor builds each shared instance from the defaults set in the
/// instance constructor by chaining private setters. Each setter changes one flag and returns the
/// same instance. The setters are private and the fields readonly, so the shared instances keep
/// their flags once type initialization ends.
/// </summary>
public class BlockMaterial
{
    public bool CanBurn { get; private set; }

    public bool Replaceable { get; private set; }

    /// <summary>
    /// Mobility level is 0 by default, 1 after SetNoPushMobility and 2 after SetImmovableMobility.
    /// If both setters were chained, whichever ran last would decide the value.
    /// </summary>
    public int MobilityFlag { get; private set; }

    public bool RequiresTool { get; private set; }

    public bool Transparent { get; private set; }

    public bool Liquid { get; private set; }

    /// <summary>
    /// True unless SetLiquid ran, because SetLiquid clears it. In the static constructor only Water
    /// and Lava call SetLiquid, so they are the only materials here that are not solid.
    /// </summary>
    public bool Solid { get; private set; }

    public static readonly BlockMaterial Air;

    public static readonly BlockMaterial Grass;

    public static readonly BlockMaterial Ground;

    public static readonly BlockMaterial Wood;

    public static readonly BlockMaterial WoodDoor;

    public static readonly BlockMaterial Rock;

    public static readonly BlockMaterial Iron;

    public static readonly BlockMaterial IronDoor;

    public static readonly BlockMaterial Anvil;

    public static readonly BlockMaterial Water;

    public static readonly BlockMaterial Lava;

    public static readonly BlockMaterial Leaves;

    public static readonly BlockMaterial Plants;

    public static readonly BlockMaterial Vine;

    public static readonly BlockMaterial Sponge;

    public static readonly BlockMaterial Cloth;

    public static readonly BlockMaterial Bed;

    public static readonly BlockMaterial Fire;

    public static readonly BlockMaterial Sand;

    public static readonly BlockMaterial Circuits;

    public static readonly BlockMaterial Torch;

    public static readonly BlockMaterial Ladder;

    public static readonly BlockMaterial Glass;

    public static readonly BlockMaterial RedStoneLight;

    public static readonly BlockMaterial Tnt;

    public static readonly BlockMaterial Coral;

    public static readonly BlockMaterial Unused;

    public static readonly BlockMaterial Ice;

    public static readonly BlockMaterial Snow;

    public static readonly BlockMaterial CraftedSnow;

    public static readonly BlockMaterial Cactus;

    public static readonly BlockMaterial Clay;

    public static readonly BlockMaterial Pumpkin;

    public static readonly BlockMaterial DragonEgg;

    public static readonly BlockMaterial Portal;

    public static readonly BlockMaterial Cake;

    public static readonly BlockMaterial Web;

    public static readonly BlockMaterial Piston;

    public static readonly BlockMaterial Fence;

    /// <summary>
    /// Runs once before the type is first used. A material written as a plain new BlockMaterial(),
    /// such as Ground, Sand or Clay, keeps every default: solid, opaque, not burnable, mobility 0,
    /// not replaceable, and no tool required. The order of setters within a chain has no effect
    /// here, because no chain calls two setters that write the same flag.
    /// </summary>
    static BlockMaterial()
    {
        Air = new BlockMaterial().SetReplaceable().SetTransparent();
        Grass = new BlockMaterial().SetTransparent().SetReplaceable();
        Ground = new BlockMaterial();
        Wood = new BlockMaterial().SetBurning();
        WoodDoor = new BlockMaterial().SetBurning().SetTransparent();
        Rock = new BlockMaterial().SetRequiresTool();
        Iron = new BlockMaterial().SetRequiresTool();
        IronDoor = new BlockMaterial().SetRequiresTool().SetTransparent();
        Anvil = new BlockMaterial().SetRequiresTool().SetImmovableMobility();
        // Water and Lava carry identical flags but are separate objects, so reference comparisons
        // still tell them apart.
        Water = new BlockMaterial().SetTransparent().SetLiquid().SetNoPushMobility().SetReplaceable();
        Lava = new BlockMaterial().SetTransparent().SetLiquid().SetNoPushMobility().SetReplaceable();
        Leaves = new BlockMaterial().SetBurning().SetNoPushMobility();
        Plants = new BlockMaterial().SetTransparent().SetNoPushMobility();
        Vine = new BlockMaterial().SetTransparent().SetBurning().SetNoPushMobility().SetReplaceable();
        Sponge = new BlockMaterial();
        Cloth = new BlockMaterial().SetBurning();
        Bed = new BlockMaterial().SetBurning().SetTransparent();
        Fire = new BlockMaterial().SetTransparent().SetNoPushMobility();
        Sand = new BlockMaterial();
        Circuits = new BlockMaterial().SetNoPushMobility();
        Torch = new BlockMaterial().SetNoPushMobility().SetTransparent();
        Ladder = new BlockMaterial().SetNoPushMobility().SetTransparent();
        Glass = new BlockMaterial().SetTransparent();
        RedStoneLight = new BlockMaterial().SetTransparent();
        Tnt = new BlockMaterial().SetBurning();
        Coral = new BlockMaterial().SetNoPushMobility();
        Unused = new BlockMaterial().SetTransparent();
        Ice = new BlockMaterial().SetTransparent();
        Snow = new BlockMaterial().SetTransparent().SetReplaceable().SetNoPushMobility().SetRequiresTool();
        CraftedSnow = new BlockMaterial().SetRequiresTool();
        Cactus = new BlockMaterial().SetTransparent().SetNoPushMobility();
        Clay = new BlockMaterial();
        Pumpkin = new BlockMaterial().SetNoPushMobility();
        DragonEgg = new BlockMaterial().SetNoPushMobility();
        Portal = new BlockMaterial().SetImmovableMobility();
        Cake = new BlockMaterial().SetImmovableMobility();
        Web = new BlockMaterial().SetRequiresTool().SetNoPushMobility();
        Piston = new BlockMaterial().SetImmovableMobility();
        Fence = new BlockMaterial().SetTransparent();
    }

    /// <summary>
    /// Sets the defaults that every setter chain starts from. A material created directly through
    /// this public constructor is a new object and equals none of the shared static instances.
    /// </summary>
    public BlockMaterial()
    {
        RequiresTool = false;
        CanBurn = false;
        Liquid = false;
        Solid = true;
        Transparent = false;
        MobilityFlag = 0;
        Replaceable = false;
    }

    /// <summary>
    /// Each setter below changes a single flag and returns this, which lets the static constructor
    /// chain them in one expression.
    /// </summary>
    private BlockMaterial SetRequiresTool()
    {
        RequiresTool = true;
        return this;
    }

    private BlockMaterial SetBurning()
    {
        CanBurn = true;
        return this;
    }

    private BlockMaterial SetNoPushMobility()
    {
        MobilityFlag = 1;
        return this;
    }

    private BlockMaterial SetImmovableMobility()
    {
        MobilityFlag = 2;
        return this;
    }

    private BlockMaterial SetReplaceable()
    {
        Replaceable = true;
        return this;
    }

    private BlockMaterial SetTransparent()
    {
        Transparent = true;
        return this;
    }

    private BlockMaterial SetOpaque()
    {
        Transparent = false;
        return this;
    }

    /// <summary>
    /// Setting Liquid also clears Solid, so a liquid material is never solid.
    /// </summary>
    private BlockMaterial SetLiquid()
    {
        Liquid = true;
        Solid = false;
        return this;
    }
}
