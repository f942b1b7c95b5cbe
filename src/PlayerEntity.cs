/*
 * Runs the player's living entity: health with armor-reduced damage and knockback, a hunger model
 * of food level, saturation and exhaustion, potion effects, and death and resurrection. Each tick
 * OnLivingUpdate runs the base update. In survival mode it then calls UpdateFoodAndLives, which
 * ticks potions, turns accumulated exhaustion into saturation or food loss, and heals or starves
 * on a tick timer. After that come collisions, the attack cooldown and the post-resurrection
 * immunity window. Walking, jumping, destroying blocks and taking damage each add exhaustion, and
 * events report damage, death, respawn and potion or hunger/poison changes to listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerEntity : LivingEntity
{
    public event Action NotifyPlayerDamaged;

    private const int MaxArmorValue = 25;
    private const int MaxHealthPoint = 20;
    private const int MinHungerHealtsPoint = 2;
    public const int MaxFoodLevel = 20;
    private const int HealthyFoodLevel = 17;
    private const int HungryFoodLevel = 0;
    /// <summary>
    /// Number of ticks after Resurrect during which OnLivingUpdate keeps IsImmortal true.
    /// </summary>
    private const int ImmortalPeriod = 100;
    protected const int InitialFoodSaturationLevel = 5;
    /// <summary>
    /// Each whole 4.0 of exhaustion costs one point of saturation, or one point of food once
    /// saturation is zero.
    /// </summary>
    private const float MaxFoodExhaustion = 4.0f;
    /// <summary>
    /// Qualifying ticks needed before one point of healing or one point of starvation damage is
    /// applied.
    /// </summary>
    private const int UpdateTickCount = 80;

    protected const float JumpExhaustion = 0.2f;
    protected const float DestroyBlockExhaustion = 0.025f;
    protected const float AtackEnemyExhaustion = 0.3f;
    private const float ReceivingDamageExhaustion = 0.3f;
    private const float WalkExhaustion = 0.01f;

    private const float FlySpeed = 0.05f;
    private const float WalkSpeed = 0.1f;

    private long _immortalStartTime;

    protected const short MaxAttackTimeOut = 20;

    public event Action DieAction;

    public event Action<bool, PlayerEntity> NotifyPoisonStateChanged;

    public event Action<bool, PlayerEntity> NotifyHungerStateChanged;

    public event Action NotifyRemovePotionEffect;

    public event Action<Potion> NotifyAddPotionEffect;

    public event Action RespawnAction;

    /// <summary>
    /// Distance the bounding box centre moved in the last MoveEntityWithHeading call;
    /// UpdateFoodAndLives consumes it and resets it to zero.
    /// </summary>
    protected float ExhaustionWalkDistance;
    private short _foodLevel;
    protected short CurrentAttackTicks;
    protected long LastAttackTick;

    public Vector3i SpawnWorldPosition { get; set; }
    public Vector3i SpawnBedPosition { get; set; }
    public InventoryPlayer Inventory { get; set; }
    public float FoodSaturationLevel { get; set; }
    public float FoodExhaustionLevel { get; set; }
    public int FoodTickTimer { get; set; }

    public override float LandMovementFactor
    {
        get
        {
            return base.LandMovementFactor * Player.MaxWalkSpeedMultiplier;
        }
    }
    public short FoodLevel
    {
        get { return _foodLevel; }
        set
        {
            // Unchanged values return early, so the HUD is only updated on a real change.
            if (_foodLevel == value)
            {
                return;
            }
            _foodLevel = value;
            HUD.Instance.HungerUI.SetValue(value);
        }
    }

    public override string Id
    {
        get { return "Player"; }
    }

    public override int MaxHealth
    {
        get { return MaxHealthPoint; }
    }

    /// <summary>
    /// Raises NotifyPlayerDamaged, then pushes the player away from the source. The push is the
    /// normalized direction scaled to 0.4, with its vertical part replaced by a fixed 0.3 upward.
    /// </summary>
    public virtual void StandOff(Entity source)
    {
        DoNotifyPlayerDamaged();
        var v = (Position - source.Position).normalized * 0.4f;
        v.Set(v.x, 0.3f, v.z);
        AddVelocity(v);
    }

    public override void DamageEntity(int damage, Entity source = null)
    {
        // Damage is dropped entirely while IsImmortal is set, including starvation damage.
        if (IsImmortal)
        {
            return;
        }

        Audio.PlayPain();

        if (source != null)
        {
            StandOff(source);
        }

        Health -= ApplyArmorCalculations(damage);
        FoodExhaustionLevel += ReceivingDamageExhaustion;
        // The log reports the raw damage, not the armor-reduced amount subtracted from Health.
        Logger.Log(string.Format("Player get {0} damage", damage));
    }

    private void DoNotifyPlayerDamaged()
    {
        if (NotifyPlayerDamaged != null)
        {
            NotifyPlayerDamaged();
        }
    }

    /// <summary>
    /// Scales damage by (25 - armor) / 25 in integers and carries the remainder into the next hit.
    /// Example: armor 10, damage 3, carryover 0 gives 45, so 1 is returned and 20 is carried. A
    /// second hit of 3 gives 65, so 2 is returned and 15 is carried. Armor is worn down by the raw
    /// damage.
    /// </summary>
    protected int ApplyArmorCalculations(int damage)
    {
        var amountTaken = MaxArmorValue - Inventory.TotalArmorValue;

        var intDamage = damage * amountTaken + CarryoverDamage;

        Inventory.DamageArmor(damage);

        damage = (short)(intDamage / MaxArmorValue);

        CarryoverDamage = intDamage % MaxArmorValue;

        return damage;
    }

    protected int CarryoverDamage { get; private set; }

    public bool IsFoodInHand()
    {
        return Inventory.CurrentItem != null && Inventory.CurrentItem.Item is ItemFood;
    }

    /// <summary>
    /// True whenever food is below the maximum of 20, not only when it is low.
    /// </summary>
    public bool IsHungry
    {
        get
        {
            return FoodLevel < MaxFoodLevel;
        }
    }

    private bool ShouldHeal
    {
        get { return Health > 0 && Health < MaxHealth; }
    }

    public override void OnLivingUpdate()
    {
        // A dead player is disabled by Die, so it skips all updates until Resurrect re-enables it.
        if (!Enabled)
        {
            return;
        }

        base.OnLivingUpdate();

        if (Globals.IsSurvival)
        {
            UpdateFoodAndLives();
        }

        // Checked after the food update because that update can kill the player this tick.
        if (Health <= 0)
        {
            return;
        }

        // Every entity within 1 unit horizontally and 0.5 vertically gets OnCollideWithPlayer.
        var list = Map.GetEntitiesWithinAABBExcludingEntity(this, BoundingBox.Expand(1f, 0.5f, 1f));

        for (var i = 0; i < list.Count; i++)
        {
            CollideWithPlayer(list[i]);
        }

        if (CurrentAttackTicks > 0)
        {
            CurrentAttackTicks--;
        }

        // Resurrect sets _immortalStartTime, so immunity lasts ImmortalPeriod ticks after it.
        IsImmortal = TimeController.Instance.Ticks - _immortalStartTime <= ImmortalPeriod;
    }

    public override void MoveEntityWithHeading(float strafe, float forward)
    {
        var position = BoundingBox.Center;

        // When flying, JumpMovementFactor is swapped for the fly speed only for the base call and
        // restored afterwards, so the change never outlives this method.
        if (!IsGravity)
        {
            var factor = JumpMovementFactor;
            JumpMovementFactor = FlySpeed * Player.MaxWalkSpeedMultiplier;

            base.MoveEntityWithHeading(strafe, forward);

            JumpMovementFactor = factor;
        }
        else
        {
            base.MoveEntityWithHeading(strafe, forward);
        }

        // The distance is overwritten, not added, so only the latest move is counted if several
        // happen between food updates.
        ExhaustionWalkDistance = Vector3.Distance(position, BoundingBox.Center);
    }

    public override void DoJump()
    {
        // Only sets the flag; Jump clears it again when gravity applies.
        IsJumping = true;
    }

    /// <summary>
    /// Stops animations, disables the entity, zeroes its motion, marks its chunk changed and raises
    /// DieAction.
    /// </summary>
    public void Die()
    {
        StopAnimations();

        Enabled = false;

        Motion = Vector3.zero;

        Chunk.WasChanged = true;

        if (DieAction != null)
        {
            DieAction();
        }
    }

    protected virtual void StopAnimations()
    {
    }

    private void UpdateFoodAndLives()
    {
        // Die does not return early, so the rest of this tick's food update still runs.
        if (Health <= 0)
        {
            Health = 0;
            RemoveAllPotionEffects();
            Die();
        }

        UpdatePotionEffects();

        FoodExhaustionLevel += ExhaustionWalkDistance * WalkExhaustion;
        ExhaustionWalkDistance = 0f;

        // Example: exhaustion 9.3 gives a count of 2 and leaves 1.3. With saturation above zero,
        // saturation drops by 2, clamped at 0, and any excess is not passed on to food. Otherwise
        // food drops by 2.
        var exhaustionCount = (int)(FoodExhaustionLevel / MaxFoodExhaustion);
        FoodExhaustionLevel -= exhaustionCount * MaxFoodExhaustion;

        if (FoodSaturationLevel > 0f && exhaustionCount > 0)
        {
            FoodSaturationLevel = Mathf.Max(FoodSaturationLevel - exhaustionCount, 0f);
        }
        else
        {
            FoodLevel = (short)Mathf.Max(FoodLevel - exhaustionCount, 0);
        }

        // Food level 17 or more allows healing. Food 0 starves the player only while health is at
        // least 2. The two states exclude each other.
        var healthy = FoodLevel >= HealthyFoodLevel;
        var starved = FoodLevel <= HungryFoodLevel && Health >= MinHungerHealtsPoint;

        if (starved || (healthy && ShouldHeal))
        {
            // The timer advances only on qualifying ticks and is not reset otherwise, so partial
            // progress is kept.
            FoodTickTimer += 1;
        }

        if (FoodTickTimer >= UpdateTickCount)
        {
            FoodTickTimer = 0;

            if (starved)
            {
                // Starvation goes through DamageEntity, so armor, knockback-free pain and immunity
                // all apply.
                DamageEntity(1);
            }
            if (healthy)
            {
                Health += 1;
            }
        }
    }

    private void CollideWithPlayer(Entity entity)
    {
        entity.OnCollideWithPlayer(this);
    }

    protected override void AwakeInternal()
    {
        base.AwakeInternal();

        CanBePushed = false;

        // Writes the backing field directly, bypassing the HUD update in the FoodLevel setter.
        _foodLevel = MaxFoodLevel;
        FoodSaturationLevel = InitialFoodSaturationLevel;
        FoodExhaustionLevel = 0f;
        FoodTickTimer = 0;
    }

    protected bool IsAttackTimeout()
    {
        // OnLivingUpdate decrements CurrentAttackTicks, so an attack is allowed again once it
        // reaches zero.
        return CurrentAttackTicks == 0;
    }

    protected override void Fall(float fallDistance)
    {
        // Without gravity (flying) a fall is not passed to the base handling.
        if (IsGravity)
        {
            base.Fall(fallDistance);
        }
    }

    public override void Jump()
    {
        base.Jump();

        if (IsGravity)
        {
            IsJumping = false;
            Audio.PlayJump();
        }
        // Exhaustion is added even when flying.
        FoodExhaustionLevel += JumpExhaustion;
    }

    private void RemoveAllPotionEffects()
    {
        // Ids are collected first because RemovePotionEffect changes ActivePotions, which cannot
        // be modified while it is being enumerated.
        var result = new List<int>();
        foreach (var potionEffect in ActivePotions.Values)
        {
            result.Add(potionEffect.PotionId);
        }

        for (var i = 0; i < result.Count; i++)
        {
            if (result[i] == Potion.Hunger.Id)
            {
                DoNotifyHungerStateChanged(false);
            }
            if (result[i] == Potion.Poison.Id)
            {
                DoNotifyPoisonStateChanged(false);
            }
            RemovePotionEffect(result[i]);
        }
    }

    protected void UpdatePotionEffects()
    {
        if (!HasPotionEffects)
        {
            return;
        }

        var result = new List<int>();
        foreach (var potionEffect in ActivePotions.Values)
        {
            // OnUpdate returning false marks an effect as finished. Hunger and poison listeners
            // get false before the effect is removed.
            if (!potionEffect.OnUpdate(this))
            {
                result.Add(potionEffect.PotionId);
            }
        }

        for (var i = 0; i < result.Count; i++)
        {
            if (result[i] == Potion.Hunger.Id)
            {
                DoNotifyHungerStateChanged(false);
            }
            if (result[i] == Potion.Poison.Id)
            {
                DoNotifyPoisonStateChanged(false);
            }
            RemovePotionEffect(result[i]);
        }
    }

    protected void DoNotifyPoisonStateChanged(bool poisoned)
    {
        if (NotifyPoisonStateChanged != null)
        {
            NotifyPoisonStateChanged(poisoned, this);
        }
    }

    protected void DoNotifyHungerStateChanged(bool poisoned)
    {
        if (NotifyHungerStateChanged != null)
        {
            NotifyHungerStateChanged(poisoned, this);
        }
    }

    public void AddPotionEffect(PotionEffect potionEffect)
    {
        if (!IsPotionApplicable(potionEffect))
        {
            return;
        }
        // An effect whose id is already active is combined into the existing one. Hunger and
        // poison listeners are told true in both cases.
        if (ActivePotions.ContainsKey(potionEffect.PotionId))
        {
            ActivePotions[potionEffect.PotionId].Combine(potionEffect);
        }
        else
        {
            ActivePotions.Add(potionEffect.PotionId, potionEffect);
        }

        if (potionEffect.PotionId == Potion.Hunger.Id)
        {
            DoNotifyHungerStateChanged(true);
        }
        if (potionEffect.PotionId == Potion.Poison.Id)
        {
            DoNotifyPoisonStateChanged(true);
        }
    }

    public bool IsPotionApplicable(PotionEffect potionEffect)
    {
        return true;
    }

    public void DoNotifyRemoveLastPotionEffect()
    {
        if (NotifyRemovePotionEffect != null)
        {
            NotifyRemovePotionEffect();
        }

    }
    public void DoNotifyAddPotionEffect(Potion potion)
    {
        if (NotifyAddPotionEffect != null)
        {
            NotifyAddPotionEffect(potion);
        }
    }

    public void RemovePotionEffect(int potionId)
    {
        ActivePotions.Remove(potionId);

        // NotifyRemovePotionEffect fires only when this removal leaves no active effects.
        if (ActivePotions.Count == 0)
        {
            DoNotifyRemoveLastPotionEffect();
        }
    }

    public void CurePotionEffects(ItemStack curativeItem)
    {
        var result = new List<int>();
        foreach (var potionEffect in ActivePotions.Values)
        {
            // Only effects whose IsCurativeItem accepts the given stack are removed.
            if (potionEffect.IsCurativeItem(curativeItem))
            {
                result.Add(potionEffect.PotionId);
            }
        }

        for (var i = 0; i < result.Count; i++)
        {
            if (result[i] == Potion.Hunger.Id)
            {
                DoNotifyHungerStateChanged(false);
            }
            if (result[i] == Potion.Poison.Id)
            {
                DoNotifyPoisonStateChanged(false);
            }
            RemovePotionEffect(result[i]);
        }
    }

    public bool HasPotionEffects
    {
        get { return ActivePotions.Count > 0; }
    }

    public void InitInventory(ItemStack[] inventory = null, ItemStack[] armor = null, ItemStack[] hotbar = null)
    {
        // Creative mode ignores the passed arrays. Game types not listed leave Inventory
        // unchanged.
        switch (Globals.GameType)
        {
            case GameType.Creative:
                Inventory = new InventoryCreative(this);
                Inventory.Init();
                break;
            case GameType.Survival:
                Inventory = new InventorySurvival(this);
                Inventory.Init(inventory, armor, hotbar);
                break;
        }
    }

    public void DoPlayerRespawn()
    {
        if (RespawnAction != null)
        {
            RespawnAction();
        }
    }

    public void Respawn()
    {
        // A bed position with negative y counts as unset, so the world spawn is used. The chunk
        // cache is cleared and chunks around the chosen point are loaded; the player itself is not
        // moved here.
        var respawnPoint = SpawnBedPosition.y < 0 ? SpawnWorldPosition : SpawnBedPosition;
        Map.ClearChunkCache();

        Map.GetComponentInChildren<MapOptimizer>().LoadRespawnChunks(respawnPoint);

        Logger.Log(string.Format("SpawnBedPosition {0}, SpawnWorldPosition {1}", SpawnBedPosition, SpawnWorldPosition));
    }

    /// <summary>
    /// Restores full health and food and the initial saturation, clears exhaustion and the food
    /// timer, starts the immunity window, and re-enables the entity.
    /// </summary>
    public void Resurrect()
    {
        Health = MaxHealth;
        FoodLevel = MaxFoodLevel;
        FoodSaturationLevel = InitialFoodSaturationLevel;
        FoodExhaustionLevel = 0f;
        FoodTickTimer = 0;

        _immortalStartTime = TimeController.Instance.Ticks;

        Enabled = true;
    }

    public void OnBlockDestroyed()
    {
        FoodExhaustionLevel += DestroyBlockExhaustion;
    }

    public bool ReadyToEat
    {
        get { return IsHungry && IsFoodInHand(); }
    }

    public void Eat()
    {
        // Delegates to the held item's OnFoodEaten without checking ReadyToEat.
        if (Inventory.CurrentItem != null)
        {
            Inventory.CurrentItem.OnFoodEaten(this);
        }
    }

    public bool CanSleep()
    {
        return TimeController.CanSleep() && !IsEnemyNearby();
    }

    public bool IsEnemyNearby()
    {
        // Searches a box expanded 16 horizontally and 10 vertically. Only non-dead Mob instances
        // that can see the player count as nearby enemies.
        var entities = Map.GetEntitiesWithinAABB(typeof(EntityMob), BoundingBox.Expand(16f, 10f, 16f));

        for (var i = 0; i < entities.Count; i++)
        {
            var mob = entities[i] as Mob;

            if (mob != null && !mob.IsDead && mob.EntitySenses.CanSee(this, true))
            {
                return true;
            }
        }
        return false;
    }

    public override bool CanBeSaved
    {
        get { return false; }
    }

    protected override void DestroyMaterial()
    {
    }

    public override void Dispose()
    {
    }

    public override float EyeHeight
    {
        get { return 1.8f; }
    }
}
