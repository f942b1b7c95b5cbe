using System.Collections.Generic;
using UnityEngine;

public abstract class Item
{
	protected static readonly ItemSet ItemSet = ItemSet.Instance;
	private Rect _face;

	protected Item(byte id)
	{
		Id = id;
		CanRepair = true;
		MaxStackSize = 64;
		MaxDurability = 0;
		IsBlock = false;
		HasSubtypes = false;
		Atlas = ItemSet.AtlasItem;
	}

	public Atlas Atlas { get; protected set; }

	public byte Id { get; private set; }

	/// <summary>
	/// Returns the maximum size of the stack for the item
	/// </summary>
	public byte MaxStackSize { get; protected set; }

	/// <summary>
	/// Return the maximum durability of the tool
	/// </summary>
	public short MaxDurability { get; protected set; }

	/// <summary>
	/// Defines if the tool is a block or an item
	/// </summary>
	public bool IsBlock { get; protected set; }

	/// <summary>
	/// Returns the name of the item
	/// </summary>
	public string Name { get; protected set; }

	/// <summary>
	/// True if the item can be repaired on an anvil
	/// </summary>
	public bool CanRepair { get; protected set; }

	/// <summary>
	/// True if the item has subtypes
	/// </summary>
	public bool HasSubtypes { get; protected set; }

	/// <summary>
	/// The index of the two dimensional array of textures for the icon.
	/// </summary>
	public int IconIndex { get; protected set; }

	/// <summary>
	/// Returns the container item that this item will be used on in a recipe (example: fishing rod, thermos)
	/// </summary>
	public Item ContainerItem { get; set; }

	/// <summary>
	/// Do not create block pellettes for this item
	/// </summary>
	public bool DontAddToPalette { get; set; }

	public BlockType BlockType
	{
		get
		{
			if (IsBlock && BlockSet.Instance[Id] != null && BlockSet.Instance[Id].IsCube)
			{
				return BlockType.Cube;
			}

			return BlockType.Item;
		}
	}
	
	public Material[] GetMaterial()
	{
		return IsBlock ? AtlasResources.Instance.GetBlockMaterials() : AtlasResources.Instance.GetItemMaterials();
	}

	// Sets the name of the item
	// PARAM: Name - The new name
	// RETURN: A pointer to the current item
	public Item SetItemName(string name)
	{
		Name = name;
		return this;
	}

	public virtual string GetName(ItemStack itemStack)
	{
		return Name;
	}

	/// <summary>
	/// Items marked by this function will not be added to the pallete
	/// </summary>
	public Item SetDontAddToPallete()
	{
		DontAddToPalette = true;
		return this;
	}

	/// <summary>
	/// Returns the display name of the item
	/// </summary>
	/// <param name="itemStack">The item stack</param>
	/// <returns>The display name</returns>
	public virtual string GetDisplayName(ItemStack itemStack)
	{
		return Name;
	}

	public Item SetNoRepair()
	{
		CanRepair = false;
		return this;
	}

	// Sets the item to rendered full 3D in the item pallete
	// RETURN: A pointer to the current item
	public Item SetFull3D()
	{
		IsBlock = true;
		return this;
	}

	// Sets the item to have subtypes
	// RETURN: A pointer to the current item
	public Item SetHasSubTypes()
	{
		HasSubtypes = true;
		return this;
	}

	/// <summary>
	/// Used to set the item to return an ItemTool when used for a crafting recipe.
	/// </summary>
	public Item SetContainerItem(Item item)
	{
		if (MaxStackSize > 1)
		{
			throw new System.ArgumentException("Max stack size must be 1 for items with crafting results");
		}

		ContainerItem = item;
		return this;
	}

	// Returns the block ID for this item (for cropes, fish, bed, sugarCane)
	// PARAM: Item - The item
	// RETURN: The ID of the block
	protected virtual int GetBlockId(Item item)
	{
		switch (item.Id)
		{
			case 125:
				return 75;
			case 124:
				return 65;
			case 123:
				return 62;
			case 199:
				return 197;
			case 205:
				return 85;
			default:
				return item.Id;
		}
	}

	// Called when the item is used
	// STUB CALL
	// PARAM: ItemStack - The item stack
	//        Map - The map
	// RETURN: True if the item WAS used, false otherwise
	public virtual bool OnItemUse(Map map, ItemStack itemStack, Entity entity)
	{
		return false;
	}

	public virtual void OnItemUse(Map map, ItemStack itemStack, Ray ray)
	{
	}

	// Called when the player holds the button on the item
	// STUB CALL
	// PARAM: ItemStack - The item stack
	//        Map - The map
	// RETURN: True if the item WAS used, false otherwise
	public virtual bool OnItemLongPress(Map map, ItemStack itemStack, Vector3i position)
	{
		return false;
	}

	public virtual bool OnBlockDestroyed(Map map, ItemStack itemStack, byte id, Vector3i position)
	{
		return false;
	}

	// Returns the strength of the block against this tool
	// STUB CALL
	// PARAM: Block - The block
	// RETURN: The strength of the block (usually 1f)
	public virtual float GetStrengthVsBlock(Block block)
	{
		return 1.0f;
	}

	// Returns true if a crafting recipe sets the container item to an item
	// RETURN: True if there is a container item
	public bool HasContainerItem
	{
		get { return !(ContainerItem == null); }
	}

	// Returns true if the item is damageable
	// RETURN: True if the item is damageable
	public bool IsDamageable()
	{
		return MaxDurability > 0 && !HasSubtypes;
	}

	// Returns true if the item is repairable on the anvil
	// RETURN: True if the item is repairable
	public bool IsRepairable
	{
		get { return CanRepair && IsDamageable(); }
	}

	/// <summary>
	/// Returns true if this tool can can harvest a certain block.
	/// </summary>
	/// <param name="block">The block</param>
	/// <returns>True if the item can harvest the block</returns>
	public virtual bool CanHarvestBlock(Block block)
	{
		return false;
	}

	// Returns the enchantability of the tool
	// RETURN: The enchantability as an integr
	public virtual int GetItemEnchantability()
	{
		return 0;
	}

	// Sets the texture face for the item using a 2 dimensional array
	// PARAM: tc - The column and row of the texture on the 2D array
	public void SetFaces(params byte[] tc)
	{
		var textureCoordinates = new byte[] { tc[0], tc[1], tc[0], tc[1], tc[0], tc[1], tc[0], tc[1], tc[0], tc[1], tc[0], tc[1] };

		for (var i = 0; i < CubicBlockBuilder.Faces.Length; i++)
		{
			SetFace(ConvertCoords(Atlas, textureCoordinates[(int)CubicBlockBuilder.Faces[i] * 2],
									textureCoordinates[(int)CubicBlockBuilder.Faces[i] * 2 + 1]));
		}
	}

	// Sets the rect for the face
	// PARAM: Coord - The rect for the face
	void SetFace(Rect coord)
	{
		_face = coord;
	}

	// Returns the face coordinates for the item
	// RETURN: The face coordinates for the item
	public Rect GetFace()
	{
		return _face;
	}

	public Rect GetPreviewFace(CubeFace cubeFace)
	{
		return !IsBlock ? GetFace() : BlockSet.Instance[Id].GetPreviewFace(cubeFace);
	}

	// Converts coordinates of an image in pixels to a Rect with UV's based on the size of the texture (Normalized)
	// PARAM: x - The x pixel coordinate
	//        y - The y pixel coordinate
	//        scaleX - Horizontal scaling
	//        scaleY - Vertical scaling
	// RETURN: The coordinates unsed for the face
	protected Rect ConvertCoords(Atlas atlas, short x, short y, float scaleX = 1, float scaleY = 1)
	{
		return ConvertCoords(atlas, x, y, Vector2.zero, scaleX, scaleY);
	}

	// Converts coordinates of an image in pixels to a Rect with UV's based on the size of the texture (Normalized)
	// PARAM: x - The x pixel coordinate
	//        y - The y pixel coordinate
	//        offset - The offeset for the UV
	//        scaleX - Horizontal scaling
	//        scaleY - Vertical scaling
	// RETURN: The coordinates unsed for the face
	protected Rect ConvertCoords(Atlas atlas, short x, short y, Vector2 offset, float scaleX = 1, float scaleY = 1)
	{
		var width = atlas.GetWidth();
		var height = atlas.GetHeight();
		var sizeX = width / 16;
		var sizeY = height / 16;

		return NGUIMath.ConvertToTexCoords(new Rect((x + offset.x) * sizeX, (y + offset.y) * sizeY, sizeX * scaleX, sizeY * scaleY), width, height);
	}

	public MeshData BuildTool(byte metaData = 0)
	{
		return IsBlock ? BlockSet.Instance[Id].BuildTool(metaData) : ItemBuilder.BuildItem(this, new Vector3(0, 0.5f, 0), new Vector3(0, -280, 210));
	}

	public MeshData BuildDrop(byte metaData = 0)
	{
		return IsBlock ? BlockSet.Instance[Id].BuildTool(metaData) : ItemBuilder.BuildItem(this, new Vector3(0, 0.1f, 0), new Vector3(0, 0, 180));
	}

	public Vector3 DroppabelItemScale
	{
		get { return IsBlock ? BlockSet.Instance[Id].DroppabelItemScale() : new Vector3(0.5f, 0.5f, 0.5f); }
	}

	/// <summary>
	/// Returns the damage vs a given entity.
	/// </summary>
	/// <param name="entity">The entity.</param>
	/// <returns>The amount of damage dealt to that entity.</returns>
	public virtual int GetDamageVsEntity(Entity entity)
	{
		return 1;
	}

	public virtual bool HitEntity(ItemStack itemStack, LivingEntity livingEntity, Player player)
	{
		return false;
	}

	public virtual ItemStack OnEaten(ItemStack itemStack, PlayerEntity playerEntity)
	{
		return itemStack;
	}

	public virtual List<ItemStack> GetSubItems()
	{
		if (IsBlock)
		{
			return BlockSet.Instance[GetBlockId(this)].GetSubBlocks();
		}

		return new List<ItemStack>() { new ItemStack(Id, 1, 0) };
	}
}
