/// <summary>
/// The basic class for animal mobs.
/// </summary>
public abstract class AnimalEntity : AgeableEntity
{
    #region Fields

    /// <summary>
    /// Id of the item jigger.
    /// </summary>
    protected byte LuringItemId;

    #endregion

    #region Properties

    /// <summary>
    /// "Number of seconds, during which the animal is ready to bear offspring."
    /// </summary>
    public short InLove
    {
        get;
        set;
    }

    #endregion

    #region Methods

    protected override void UpdateAiTick()
    {
        if (GrowingAge != 0)
        {
            InLove = 0;
        }

        base.UpdateAiTick();
    }

    /// <summary>
    /// Calls at every tick of the world.
    /// </summary>
    public override void OnLivingUpdate()
    {
        base.OnLivingUpdate();

        if (GrowingAge != 0)
        {
            InLove = 0;
        }

        if (InLove > 0)
        {
            InLove--;

            if (InLove == 0)
            {
                SetBreedingParticlesEnabled(false);
            }
        }
    }

    /// <summary>
    /// Whether item jigger.
    /// </summary>
    /// <param name="itemStack">Item stack.</param>
    /// <returns>True if item is bait, false otherwise.</returns>
    public virtual bool IsBreedingItem(ItemStack itemStack)
    {
        return itemStack.ItemId == LuringItemId;
    }

    /// <summary>
    /// Resets the timer for breeding.
    /// </summary>
    public void ResetInLove()
    {
        InLove = 0;
    }

    /// <summary>
    /// Whether the animal is ready to bear offspring.
    /// </summary>
    public bool IsInLove
    {
        get
        {
            return InLove > 0;
        }
    }

    /// <summary>
    /// Whether to breed.
    /// </summary>
    /// <param name="animalEntity">Entity.</param>
    /// <returns>True if the animal can breed, false otherwise.</returns>
    public bool CanMateWith(AnimalEntity animalEntity)
    {
        return animalEntity != this && animalEntity.GetType() == GetType() && IsInLove && animalEntity.IsInLove;
    }

    /// <summary>
    /// Damage animal.
    /// </summary>
    /// <param name="damage">Amount of damage.</param>
    /// <param name="source">The entity that caused the damage.</param>
    public override void DamageEntity(int damage, Entity source = null)
    {
        if (Health <= 0)
        {
            return;
        }

        var itemStack = Player.Instance.Inventory.CurrentItem;

        if (itemStack != null && IsBreedingItem(itemStack))
        {
            if (GrowingAge == 0 && InLove <= 0)
            {
                Player.Instance.Inventory.CurrentItem.DecreaseItemCount(1);
                Player.Instance.Inventory.CheckInventoryItems();
                InLove = 600;
                SetBreedingParticlesEnabled(true);
            }

            EntityToAttack = null; //to mob not ran
        }
        else
        {
            InLove = 0;
            base.DamageEntity(damage, source);
        }
    }

    /// <summary>
    /// Used for AI to show mob preference for a particular block.
    /// </summary>
    /// <param name="x">Coordinate position x.</param>
    /// <param name="y">Coordinate position y.</param>
    /// <param name="z">Coordinate position z.</param>
    /// <returns>Preference of entity to go a block.</returns>
    public override float GetBlockPathWeight(int x, int y, int z)
    {
        var blockBelow = Entity.Map.GetBlockData(x, y - 1, z);
        var block = Entity.Map.GetBlockData(x, y, z);
        return blockBelow.Id == 121 ? 10f : (UnityEngine.Mathf.Max(1, block.SkyLight + SunLightController.CurrentLightLevelOffset, block.BlockLight) / 15f - 0.5f);
    }

    #endregion
}
