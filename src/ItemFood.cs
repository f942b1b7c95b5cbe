/*
 * Food items that restore food level and saturation and may apply a potion effect. OnEaten first
 * runs the overridable OnFoodEaten. It then raises FoodLevel, capped at 20, and saturation, capped
 * at the new food level, and finally takes one item from the current stack.
 */
using UnityEngine;

public class ItemFood : Item
{
    private readonly short _healAmount;
    private readonly float _saturationModifier;
    private byte _potionId;
    private int _potionDuration;
    private byte _potionAmplifier;
    private float _potionEffectProbability;
    public bool IsWolfsFavoriteMeat { get; private set; }

    public ItemFood(byte id, short healAmount, float saturationModifier, bool isWolfFavoriteMeat = false) : base(id)
    {
        _healAmount = healAmount;
        _saturationModifier = saturationModifier;
        IsWolfsFavoriteMeat = isWolfFavoriteMeat;
    }

    /// <summary>
    /// Returns this so the effect can be chained onto the constructor call. A potion id of 0 leaves
    /// the effect off.
    /// </summary>
    public ItemFood SetPotionEffect(byte potionId, int duration, byte amplifier, float probability)
    {
        _potionId = potionId;
        _potionDuration = duration;
        _potionAmplifier = amplifier;
        _potionEffectProbability = probability;
        return this;
    }

    public override ItemStack OnEaten(ItemStack itemStack, PlayerEntity playerEntity)
    {
        OnFoodEaten(itemStack, playerEntity);
        playerEntity.FoodLevel = (short)Mathf.Min(playerEntity.FoodLevel + _healAmount, 20);
        // Example: heal 4, modifier 0.3, food 18 and saturation 5 give food 20 and saturation
        // min(5 + 4*0.3*2, 20) = 7.4.
        playerEntity.FoodSaturationLevel = Mathf.Min(playerEntity.FoodSaturationLevel + _healAmount * _saturationModifier * 2f, playerEntity.FoodLevel);
        playerEntity.Inventory.CurrentItem.DecreaseItemCount(1);
        playerEntity.Inventory.CheckInventoryItems();
        return itemStack;
    }

    public virtual void OnFoodEaten(ItemStack itemStack, PlayerEntity playerEntity)
    {
        // The effect applies only when a uniform draw in [0,1] falls below the probability.
        if (_potionId > 0 && Random.Range(0f, 1f) < _potionEffectProbability)
        {
            playerEntity.AddPotionEffect(new PotionEffect(_potionId, _potionDuration * 20, _potionAmplifier));
            playerEntity.DoNotifyAddPotionEffect(Potion.GetPotion(_potionId));
        }
    }
}
