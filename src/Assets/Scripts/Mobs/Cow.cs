/*
 * A breedable grazing mob that sets its eat and idle animations and luring item before base setup,
 * then registers AI tasks by priority slot. Kills drop a randomly sized first stack plus a
 * possible second one, and breeding spawns a Calf at the parent's position.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Mobs
{
    public class Cow : AnimalEntity
    {
        public Cow()
        {
            SetSize(1.2f, 1.2f);
        }

        protected override void AwakeInternal()
        {
            // These three fields are assigned before base.AwakeInternal, so they are already set
            // while the base setup runs.
            _eatAnimation = new EatAnimation();
            _idleAnimations = new List<IAnimation>() { new SimpleIdleAnimation("Idle1"), new SimpleIdleAnimation("Idle2") };
            LuringItemId = 155;
            base.AwakeInternal();

            PathNavigate.AvoidsWater = true;
            // Slot 4 is left empty here; Calf fills it with its follow-parent task.
            Tasks.AddTask(0, new EntityAiSwimming(this));
            Tasks.AddTask(1, new EntityAiPanic(this, 0.48f));
            Tasks.AddTask(2, new EntityAiMate(this, 0.2f));
            // Tempts with the same item id as LuringItemId.
            Tasks.AddTask(3, new EntityAiTempt(this, 0.25f, 155, false));
            Tasks.AddTask(5, new EntityAiEatGrass(this));
            Tasks.AddTask(6, new EntityAiWander(this, 0.2f));
            Tasks.AddTask(7, new EntityAiWatchClosest(this, typeof(Player), 6f));
            Tasks.AddTask(8, new EntityAiLookIdle(this));
        }

        protected override Material[] GetSkinMaterials()
        {
            return MaterialsLibrary.Instance.Cow;
        }

        public override List<ItemStack> GetLoot()
        {
            // The count comes from NGUITools.RandomRange(1, 3) and is cast to byte for the stack.
            var loot = new List<ItemStack>
            {
                new ItemStack(69, (byte) NGUITools.RandomRange(1, 3))
            };

            // Adds the second stack only on a non-zero roll.
            if (NGUITools.RandomRange(0, 2) != 0)
                loot.Add(new ItemStack(ItemSet.Instance[152]));

            return loot;
        }

        public override int MaxHealth
        {
            get { return 10; }
        }

        public override string Id
        {
            get { return "Cow"; }
        }

        public override AgeableEntity CreateChild(AgeableEntity ageableEntity)
        {
            // The partner argument is unused; the child always appears at this cow's position.
            return (AgeableEntity)MobGenerator.ForceSpawnMob(EntityList.Instance.GetMobPrefabById("Calf"), Position);
        }
    }
}
