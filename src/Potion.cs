/*
 * Registers potion effect kinds in a static table and applies their per-tick effects: Poison deals
 * damage and Hunger raises food exhaustion. The constructor stores each potion at PotionTypes[id],
 * so ids must be below 32, and a repeated id replaces the earlier entry.
 */
using UnityEngine;

public class Potion
{
    public static readonly Potion[] PotionTypes = new Potion[32];

    public static Potion Hunger = new Potion(1).SetColor(new Color(0.48f, 0.53f, 0.21f)).SetPotionName(Language.Get("Potion_Hunger"));
    public static Potion Poison = new Potion(2).SetColor(new Color(0.31f, 0.58f, 0.19f)).SetPotionName(Language.Get("Potion_Poison"));

    protected Potion(byte id)
    {
        Id = id;
        PotionTypes[id] = this;
    }

    public byte Id { get; private set; }

    public string Name { get; set; }

    public Color Color { get; set; }

    private Potion SetColor(Color color)
    {
        Color = color;
        return this;
    }

    /// <summary>
    /// Scans the table for a matching Id and returns null when the id is not registered.
    /// </summary>
    public static Potion GetPotion(byte id)
    {
        for (int i = 0; i < PotionTypes.Length; i++)
        {
            if (PotionTypes[i] != null && id == PotionTypes[i].Id)
            {
                return PotionTypes[i];
            }
        }
        return null;
    }

    private Potion SetPotionName(string name)
    {
        Name = name;
        return this;
    }

    /// <summary>
    /// Poison is ready when duration is a multiple of 25 shifted right by amplifier. Amplifier 0
    /// gives every 25 ticks, amplifier 1 every 12, and amplifier 5 or more gives 0, which means
    /// every tick. Hunger is always ready and other ids never are.
    /// </summary>
    public bool IsReady(int duration, int amplifier)
    {
        if (Id == Poison.Id)
        {
            int j = 25 >> amplifier;
            return j <= 0 || duration%j == 0;
        }
        return Id == Hunger.Id;
    }

    /// <summary>
    /// Poison damages only while health is above 1, so it never lowers health below 1. Hunger
    /// affects only players, adding 0.025 per amplifier step, e.g. 0.075 at amplifier 2.
    /// </summary>
    public void PerformEffect(LivingEntity livingEntity, int amplifier)
    {
        if (Id == Poison.Id)
        {
            if (livingEntity.Health > 1)
            {
                livingEntity.DamageEntity(1, null);
            }
        }
        else if (Id == Hunger.Id && livingEntity is PlayerEntity)
        {
            var player = (PlayerEntity) livingEntity;
            player.FoodExhaustionLevel += 0.025f*(amplifier + 1);
        }
    }
}
