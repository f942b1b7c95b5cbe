/*
 * A breedable grazing mob set up like Cow, with its own idle animation, a faster panic speed of
 * 0.58 and a larger size. Kills drop at most one stack, so GetLoot can return an empty list, and
 * breeding spawns a Foal.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Mobs
{
    public class Horse : AnimalEntity
    {
        public Horse()
        {
            SetSize(1.65f, 1.75f);
        }

        protected override void AwakeInternal()
        {
            LuringItemId = 155;
            // The luring item and both animation fields are set before base.AwakeInternal, so they
            // are in place during the base setup.
            _eatAnimation = new EatAnimation();
            _idleAnimations = new List<IAnimation> { new SimpleIdleAnimation("Idle") };
            base.AwakeInternal();
            PathNavigate.AvoidsWater = true;
            // Slot 4 is skipped; Foal fills it with its follow-parent task.
            Tasks.AddTask(0, new EntityAiSwimming(this));
            Tasks.AddTask(1, new EntityAiPanic(this, 0.58f));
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
            return MaterialsLibrary.Instance.Horse;
        }

        public override List<ItemStack> GetLoot()
        {
            var loot = new List<ItemStack>();
            // The stack is added only on a non-zero roll; otherwise the list stays empty rather
            // than null.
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
            get { return "Horse"; }
        }

        public override AgeableEntity CreateChild(AgeableEntity ageableEntity)
        {
            // The partner argument is ignored; the foal spawns at this horse's position.
            return (AgeableEntity)MobGenerator.ForceSpawnMob(EntityList.Instance.GetMobPrefabById("Foal"), Position);
        }
    }
}
