/*
 * Builds and owns one registry of items, indexed by byte id in a 256-slot array. On Awake the
 * first instance claims the static Instance and gathers four atlases and their materials in a
 * fixed order. It then fills the registry: first an item for each palette block in BlockSet, then
 * a hand-written list of tools, doors, food, armor and materials. AddItem refuses an id that is
 * already taken, so the hand-written ids must not overlap any block id filled earlier. Lookups go
 * by id or by name, and enumeration yields only the filled slots, in id order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Enums;
using UnityEngine;

/// <summary>
/// Both foreach and LINQ over an ItemSet see only the non-null slots, through GetEnumerator below;
/// the rest of the game reaches the set through the static Instance.
/// </summary>
public class ItemSet : MonoBehaviour, IEnumerable<Item>
{
    /// <summary>
    /// Atlas for item icons; its material fills slot 3 of the materials array, and OnEnable reads
    /// it again for GetMaterial.
    /// </summary>
    public Atlas AtlasItem;
    public Atlas AtlasTransparent;
    public Atlas AtlasTranslucent;
    public Atlas AtlasOpaque;

    /// <summary>
    /// One slot per possible byte id, so any Item.Id indexes in range; a null slot means that id is
    /// unregistered.
    /// </summary>
    private Item[] _items = new Item[256];
    /// <summary>
    /// Filled in Awake in the same order as _atlases: opaque, transparent, translucent, item.
    /// </summary>
    private Material[] _materials;
    private Atlas[] _atlases;
    private BlockSet _blockSet;
    /// <summary>
    /// Set from AtlasItem in OnEnable and returned by GetMaterial; it stays null until the first
    /// OnEnable.
    /// </summary>
    private Material _material;
	
    public ItemSet()
    {
	}

    /// <summary>
    /// The non-generic enumeration forwards to the generic one, so it also skips empty slots.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    private void Awake()
    {
        // The first ItemSet to wake becomes the shared Instance; a later one destroys its own
        // GameObject and returns before any setup, so the existing registry is left untouched.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        // Order matters: index i of this array and index i of _materials describe the same atlas,
        // opaque at 0 through item at 3.
        _atlases = new[]
        {
            AtlasOpaque, AtlasTransparent, AtlasTranslucent, AtlasItem
        };

        _materials = new Material[4];
        _materials[0] = AtlasOpaque.GetMaterial();
        _materials[1] = AtlasTransparent.GetMaterial();
        _materials[2] = AtlasTranslucent.GetMaterial();
        _materials[3] = AtlasItem.GetMaterial();

        // BlockSet.Instance must already exist here, because AddBlockSet reads slot 44 and
        // enumerates every block; if it is null, those calls throw.
        _blockSet = BlockSet.Instance;
        Init();
    }

    /// <summary>
    /// Set only by Awake and cleared only by OnDestroy of the same instance.
    /// </summary>
    public static ItemSet Instance { get; private set; } 

    private void OnDestroy()
    {
        // After the array is dropped, any index access on this object throws, so a destroyed set
        // must not be used. Instance is cleared only when this object owns it, so destroying a
        // duplicate does not unset the live registry.
        _items = null;
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private void Init()
    {
        // Block items go in first, so any AddItem call below throws if its id matches a block item
        // that is already placed.
        AddBlockSet();

        // Each AddItem stores the item with two face values passed to SetFaces; SetItemName and
        // SetDontAddToPallete are chained on the item it returns.
        AddItem(new ItemShears(71), 13, 5).SetItemName(LangResources.Items.Shears).SetDontAddToPallete();

        // In the tool rows, the first face value follows the material (0 Wood, 1 Stone, 2 Iron, 3
        // Emerald, 4 Gold) and the second follows the tool kind (4 sword, 5 shovel, 6 pickaxe, 7
        // axe, 8 hoe).
        AddItem(new ItemSword(26, ToolMaterial.Wood), 0, 4).SetItemName(LangResources.Items.WoodSword).SetDontAddToPallete();
        AddItem(new ItemShovel(27, ToolMaterial.Wood), 0, 5).SetItemName(LangResources.Items.WoodShovel).SetDontAddToPallete();
        AddItem(new ItemPickaxe(28, ToolMaterial.Wood), 0, 6).SetItemName(LangResources.Items.WoodPickAxe).SetDontAddToPallete();
        AddItem(new ItemAxe(29, ToolMaterial.Wood), 0, 7).SetItemName(LangResources.Items.WoodAxe).SetDontAddToPallete();
        AddItem(new ItemHoe(127, ToolMaterial.Wood), 0, 8).SetItemName(LangResources.Items.WoodHoe).SetDontAddToPallete();

        AddItem(new ItemSword(30, ToolMaterial.Stone), 1, 4).SetItemName(LangResources.Items.StoneSword).SetDontAddToPallete();
        AddItem(new ItemShovel(31, ToolMaterial.Stone), 1, 5).SetItemName(LangResources.Items.StoneShovel).SetDontAddToPallete();
        AddItem(new ItemPickaxe(32, ToolMaterial.Stone), 1, 6).SetItemName(LangResources.Items.StonePickAxe).SetDontAddToPallete();
        AddItem(new ItemAxe(33, ToolMaterial.Stone), 1, 7).SetItemName(LangResources.Items.StoneAxe).SetDontAddToPallete();
        AddItem(new ItemHoe(128, ToolMaterial.Stone), 1, 8).SetItemName(LangResources.Items.StoneHoe).SetDontAddToPallete();
     
        AddItem(new ItemSword(34, ToolMaterial.Iron), 2, 4).SetItemName(LangResources.Items.IronSword).SetDontAddToPallete();
        AddItem(new ItemShovel(36, ToolMaterial.Iron), 2, 5).SetItemName(LangResources.Items.IronShovel).SetDontAddToPallete();
        AddItem(new ItemPickaxe(37, ToolMaterial.Iron), 2, 6).SetItemName(LangResources.Items.IronPickAxe).SetDontAddToPallete();
        AddItem(new ItemAxe(38, ToolMaterial.Iron), 2, 7).SetItemName(LangResources.Items.IronAxe).SetDontAddToPallete();           
        AddItem(new ItemHoe(129, ToolMaterial.Iron), 2, 8).SetItemName(LangResources.Items.IronHoe).SetDontAddToPallete();

        AddItem(new ItemSword(52, ToolMaterial.Emerald), 3, 4).SetItemName(LangResources.Items.DiamondSword).SetDontAddToPallete();
        AddItem(new ItemShovel(53, ToolMaterial.Emerald), 3, 5).SetItemName(LangResources.Items.DiamondShovel).SetDontAddToPallete();
        AddItem(new ItemPickaxe(55, ToolMaterial.Emerald), 3, 6).SetItemName(LangResources.Items.DiamondPickAxe).SetDontAddToPallete();
        AddItem(new ItemAxe(59, ToolMaterial.Emerald), 3, 7).SetItemName(LangResources.Items.DiamondAxe).SetDontAddToPallete();
        AddItem(new ItemHoe(131, ToolMaterial.Emerald), 3, 8).SetItemName(LangResources.Items.DiamondHoe).SetDontAddToPallete();

        AddItem(new ItemSword(39, ToolMaterial.Gold), 4, 4).SetItemName(LangResources.Items.GoldSword).SetDontAddToPallete();
        AddItem(new ItemShovel(40, ToolMaterial.Gold), 4, 5).SetItemName(LangResources.Items.GoldShovel).SetDontAddToPallete();
        AddItem(new ItemPickaxe(50, ToolMaterial.Gold), 4, 6).SetItemName(LangResources.Items.GoldPickAxe).SetDontAddToPallete();
        AddItem(new ItemAxe(51, ToolMaterial.Gold), 4, 7).SetItemName(LangResources.Items.GoldAxe).SetDontAddToPallete();
        AddItem(new ItemHoe(130, ToolMaterial.Gold), 4, 8).SetItemName(LangResources.Items.GoldHoe).SetDontAddToPallete();

        // Unlike the other items in this list, doors, the bed and the fence do not call
        // SetDontAddToPallete.
        AddItem(new ItemDoor(123), 11, 2).SetItemName(LangResources.Items.WoodDoor);
        AddItem(new ItemDoor(124), 12, 2).SetItemName(LangResources.Items.IronDoor);
        AddItem(new ItemDoor(199), 9, 11).SetItemName(LangResources.Items.CellDoor);

        AddItem(new ItemBed(125), 13, 2).SetItemName(LangResources.Items.Bed);
        AddItem(new ItemFence(205), 13, 11).SetItemName(LangResources.Items.Fence);

        AddItem(new ItemRawMaterial(63), 5, 3).SetItemName(LangResources.Items.Stick).SetDontAddToPallete();

        AddItem(new ItemRawMaterial(107), 7, 1).SetItemName(LangResources.Items.IronIngot).SetDontAddToPallete();
        AddItem(new ItemRawMaterial(108), 7, 2).SetItemName(LangResources.Items.GoldIngot).SetDontAddToPallete();
        AddItem(new ItemRawMaterial(111), 7, 3).SetItemName(LangResources.Items.DiamondIngot).SetDontAddToPallete();
        AddItem(new ItemCoal(126), 7, 0).SetItemName(LangResources.Items.Coal).SetDontAddToPallete();

        AddItem(new ItemFood(69, 3, 0.3f, true), 9, 6).SetItemName(LangResources.Items.RawBeef).SetDontAddToPallete();
        AddItem(new ItemFood(68, 3, 0.3f, true), 7, 5).SetItemName(LangResources.Items.RawPorkchop).SetDontAddToPallete();
        // SetPotionEffect is chained inside the argument, so the food is configured before AddItem
        // stores it.
        AddItem(new ItemFood(70, 4, 0.1f, true).SetPotionEffect(Potion.Hunger.Id, 30, 0, 0.8f),
            11, 5).SetItemName(LangResources.Items.RottenFlash).SetDontAddToPallete();
        AddItem(new ItemFood(72, 8, 0.8f, true), 10, 6).SetItemName(LangResources.Items.Steak).SetDontAddToPallete();
        AddItem(new ItemFood(74, 8, 0.8f, true), 8, 5).SetItemName(LangResources.Items.CookedPorkchop).SetDontAddToPallete();
        AddItem(new ItemEgg(164), 9, 9).SetItemName(LangResources.Items.Egg).SetDontAddToPallete();
        AddItem(new ItemMobSpawner(200), 0, 15).SetItemName(LangResources.Items.MobSpawner).SetDontAddToPallete();
        AddItem(new ItemFood(156, 5, 0.6f), 9, 2).SetItemName(LangResources.Items.Bread).SetDontAddToPallete();
        AddItem(new ItemFood(161, 2, 0.3f, true).SetPotionEffect(Potion.Hunger.Id, 30, 0, 0.3f),
            9, 7).SetItemName(LangResources.Items.RawChiken).SetDontAddToPallete();
        AddItem(new ItemFood(162, 6, 0.6f, true), 10, 7).SetItemName(LangResources.Items.CookedChiken).SetDontAddToPallete();
        AddItem(new ItemSeedFood(166, 167, 4, 0.6f), 6, 6).SetItemName(LangResources.Items.Carrot).SetDontAddToPallete();
        AddItem(new ItemSeedFood(168, 169, 1, 0.3f), 6, 7).SetItemName(LangResources.Items.Potato).SetDontAddToPallete();
        AddItem(new ItemFood(171, 6, 0.6f), 7, 7).SetItemName(LangResources.Items.CookedPotato).SetDontAddToPallete();
        AddItem(new ItemFood(170, 2, 0.3f).SetPotionEffect(Potion.Poison.Id, 5, 0, 0.6f), 8, 7).SetItemName(LangResources.Items.PoisonousPotato).SetDontAddToPallete();
        AddItem(new ItemFood(173, 2, 0.8f).SetPotionEffect(Potion.Poison.Id, 5, 0, 1.0f), 13, 7).SetItemName(LangResources.Items.SpiderEye).SetDontAddToPallete();

        // Armor uses a similar grid: the first face value follows the material, and the second
        // follows the slot, from 0 for helmets to 3 for boots.
        AddItem(new ItemArmor(132, ItemArmor.ArmorType.Helmet, ArmorMaterial.Leather), 0, 0).SetItemName(LangResources.Items.LeatherHelmet).SetDontAddToPallete();
        AddItem(new ItemArmor(133, ItemArmor.ArmorType.ChestPlate, ArmorMaterial.Leather), 0, 1).SetItemName(LangResources.Items.LeatherChest).SetDontAddToPallete();
        AddItem(new ItemArmor(134, ItemArmor.ArmorType.Leggins, ArmorMaterial.Leather), 0, 2).SetItemName(LangResources.Items.LeatherLegs).SetDontAddToPallete();
        AddItem(new ItemArmor(135, ItemArmor.ArmorType.Boots, ArmorMaterial.Leather), 0, 3).SetItemName(LangResources.Items.LeatherBoots).SetDontAddToPallete();

        AddItem(new ItemArmor(136, ItemArmor.ArmorType.Helmet, ArmorMaterial.Gold), 4, 0).SetItemName(LangResources.Items.GoldHelmet).SetDontAddToPallete();
        AddItem(new ItemArmor(137, ItemArmor.ArmorType.ChestPlate, ArmorMaterial.Gold), 4, 1).SetItemName(LangResources.Items.GoldChest).SetDontAddToPallete();
        AddItem(new ItemArmor(138, ItemArmor.ArmorType.Leggins, ArmorMaterial.Gold), 4, 2).SetItemName(LangResources.Items.GoldLegs).SetDontAddToPallete();
        AddItem(new ItemArmor(139, ItemArmor.ArmorType.Boots, ArmorMaterial.Gold), 4, 3).SetItemName(LangResources.Items.GoldBoots).SetDontAddToPallete();

        AddItem(new ItemArmor(144, ItemArmor.ArmorType.Helmet, ArmorMaterial.Iron), 2, 0).SetItemName(LangResources.Items.IronHelmet).SetDontAddToPallete();
        AddItem(new ItemArmor(145, ItemArmor.ArmorType.ChestPlate, ArmorMaterial.Iron), 2, 1).SetItemName(LangResources.Items.IronChest).SetDontAddToPallete();
        AddItem(new ItemArmor(146, ItemArmor.ArmorType.Leggins, ArmorMaterial.Iron), 2, 2).SetItemName(LangResources.Items.IronLegs).SetDontAddToPallete();
        AddItem(new ItemArmor(147, ItemArmor.ArmorType.Boots, ArmorMaterial.Iron), 2, 3).SetItemName(LangResources.Items.IronBoots).SetDontAddToPallete();

        AddItem(new ItemArmor(148, ItemArmor.ArmorType.Helmet, ArmorMaterial.Diamond), 3, 0).SetItemName(LangResources.Items.DiamondHelmet).SetDontAddToPallete();
        AddItem(new ItemArmor(149, ItemArmor.ArmorType.ChestPlate, ArmorMaterial.Diamond), 3, 1).SetItemName(LangResources.Items.DiamondChest).SetDontAddToPallete();
        AddItem(new ItemArmor(150, ItemArmor.ArmorType.Leggins, ArmorMaterial.Diamond), 3, 2).SetItemName(LangResources.Items.DiamondLegs).SetDontAddToPallete();
        AddItem(new ItemArmor(151, ItemArmor.ArmorType.Boots, ArmorMaterial.Diamond), 3, 3).SetItemName(LangResources.Items.DiamondBoots).SetDontAddToPallete();

        AddItem(new ItemRawMaterial(152), 7, 6).SetItemName(LangResources.Items.Leather).SetDontAddToPallete();
        AddItem(new ItemSeeds(153, 154), 9, 0).SetItemName(LangResources.Items.Seeds).SetDontAddToPallete();
        AddItem(new ItemRawMaterial(155), 9, 1).SetItemName(LangResources.Items.Wheat).SetDontAddToPallete();
        AddItem(new ItemSeeds(193, 195), 13, 3).SetItemName(LangResources.Items.PumpkinSeeds).SetDontAddToPallete();
        AddItem(new ItemSeeds(194, 196), 14, 3).SetItemName(LangResources.Items.MelonSeeds).SetDontAddToPallete();

        AddItem(new ItemBucket(157, 0), 10, 4).SetItemName(LangResources.Items.BucketEmpty).SetDontAddToPallete();
        AddItem(new ItemBucket(159, 8), 11, 4).SetItemName(LangResources.Items.BucketWater).SetDontAddToPallete();
        AddItem(new ItemBucket(160, 10), 12, 4).SetItemName(LangResources.Items.BucketLava).SetDontAddToPallete();
        AddItem(new ItemBucketMilk(158), 13, 4).SetItemName(LangResources.Items.BucketMilk).SetDontAddToPallete();
        AddItem(new ItemRawMaterial(163), 8, 1).SetItemName(LangResources.Items.Feather).SetDontAddToPallete();
        AddItem(new ItemRawMaterial(172), 8, 0).SetItemName(LangResources.Items.Silk).SetDontAddToPallete();
    }

    private void AddBlockSet()
    {
        // Slot 44 is filled with a slab item before the loop, using block 44's name and 43 as its
        // double-slab block id. The null check in the loop then skips block 44, so a plain
        // ItemBlock does not replace the slab item.
        _items[44] = new ItemSlab(44, 43).SetItemName(_blockSet[44].Name).SetHasSubTypes();

        foreach (Block block in _blockSet)
        {
            // Blocks flagged DontAddToPalette get no item, so an ItemStack with such an id finds a
            // null Item.
            if (_items[block.Id] == null && !block.DontAddToPalette)
            {
                _items[block.Id] = new ItemBlock(block.Id);
                _items[block.Id].SetItemName(block.Name);
            }
        }
    }

    /// <summary>
    /// A duplicate id throws InvalidOperationException instead of overwriting the slot. The same
    /// item is returned so that setters can be chained on it.
    /// </summary>
    private Item AddItem(Item item, params byte[] tc)
    {
        if (_items[item.Id] != null)
        {
            throw new InvalidOperationException("There is already such item id in the set.");
        }

        item.SetFaces(tc);
        _items[item.Id] = item;
        return item;
    }

    /// <summary>
    /// Runs on every enable and, for an enabled object, after Awake, so the item atlas is already
    /// in place when its material is read.
    /// </summary>
    public void OnEnable()
    {
        _material = AtlasItem.GetMaterial();
    }

    /// <summary>
    /// Returns the internal array itself, not a copy; a caller that writes to it changes what every
    /// other caller sees.
    /// </summary>
    public Atlas[] GetAtlases()
    {
        return _atlases;
    }

    /// <summary>
    /// Also the internal array; its order matches GetAtlases.
    /// </summary>
    public Material[] GetMaterials()
    {
        return _materials;
    }

    public Item this[int index]
    {
        get
        {
            // Out-of-range ids, including negative ones, return null instead of throwing, and an
            // in-range but unregistered id also returns null; for example, this[300] and this[-1]
            // are both null.
            if (index >= 0 && index < _items.Length)
            {
                return _items[index];
            }

            return null;
        }
    }

    public Item this[string name]
    {
        get
        {
            // A linear scan of all 256 slots for the first exact, case-sensitive match on Name; a
            // miss logs a warning and returns null.
            for (int i = 0; i < _items.Length; i++)
            {
                if (_items[i] != null && _items[i].Name == name)
                {
                    return _items[i];
                }
            }

            Logger.LogWarning("Unknown tool name: ", name);
            return null;
        }
    }

    public Material GetMaterial()
    {
        return _material;
    }

    public IEnumerator<Item> GetEnumerator()
    {
        // Yields registered items in ascending id order; Where is lazy, so it reads _items as they
        // stand when the enumeration runs.
        return _items.Where(b => b != null).GetEnumerator();
    }
}
