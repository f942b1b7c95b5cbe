/*
 * A breedable, egg-laying mob. AwakeInternal sets its luring item, idle animation, first egg timer
 * and AI tasks. OnLivingUpdate slows its fall and counts the timer down, and when an adult's timer
 * reaches zero, LayEgg drops whatever GetResources returns at its position and the timer restarts.
 * Breeding spawns a Chick, and GetLoot supplies the kill drops.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Mobs
{
    public class Chicken : AnimalEntity
    {
        private int _timeUntilNextEgg;
        
        public Chicken()
        {
            SetSize(0.5f, 0.7f);
        }

        protected override Material[] GetSkinMaterials()
        {
            return MaterialsLibrary.Instance.Chicken;
        }

        protected override void AwakeInternal()
        {
            // Set before base.AwakeInternal; the tempt task below uses the same item id.
            LuringItemId = 153;
            base.AwakeInternal();
            _idleAnimations = new List<IAnimation> { new IdleSimpleFlyAnimation() };
            // Integer Random.Range excludes its upper bound, so the first egg comes after 6000 to
            // 11999 updates.
            _timeUntilNextEgg = UnityEngine.Random.Range(0, 6000) + 6000;
            PathNavigate.AvoidsWater = true;
            Tasks.AddTask(0, new EntityAiSwimming(this));
            Tasks.AddTask(1, new EntityAiPanic(this, 0.48f));
            Tasks.AddTask(2, new EntityAiMate(this, 0.25f));
            Tasks.AddTask(3, new EntityAiTempt(this, 0.25f, 153, false));
            Tasks.AddTask(5, new EntityAiEatGrass(this));
            Tasks.AddTask(6, new EntityAiWander(this, 0.25f));
            Tasks.AddTask(7, new EntityAiWatchClosest(this, typeof(Player), 6f));
            Tasks.AddTask(8, new EntityAiLookIdle(this));
        }

        public override List<ItemStack> GetLoot()
        {
            var loot = new List<ItemStack> { new ItemStack(161, 1) };
            // Adds a second stack only on a non-zero roll.
            if (NGUITools.RandomRange(0, 2) != 0)
                loot.Add(new ItemStack(ItemSet.Instance[163]));
            return loot;
        }

        public override int MaxHealth
        {
            get { return 5; }
        }

        public override string Id
        {
            get { return "Chicken"; }
        }

        public override AgeableEntity CreateChild(AgeableEntity ageableEntity)
        {
            // The partner argument is ignored; the chick spawns at this chicken's position.
            return (AgeableEntity)MobGenerator.ForceSpawnMob(EntityList.Instance.GetMobPrefabById("Chick"), Position);
        }

        public override void OnLivingUpdate()
        {
            base.OnLivingUpdate();
            // Each airborne update scales downward speed by 0.6, so -1 becomes -0.6, giving a slow
            // descent.
            if (!IsGrounded && Motion.y < 0.0f)
                Motion.y *= 0.6f;
            // Only adults decrement the timer, so children never lay. With a timer of 6000, the
            // egg comes on the 6000th adult update.
            if (!IsChild && --_timeUntilNextEgg <= 0)
            {
                LayEgg();
                _timeUntilNextEgg = UnityEngine.Random.Range(0, 6000) + 6000;
            }
        }

        /// <summary>
        /// Empty override, so no base Fall logic runs for chickens.
        /// </summary>
        protected override void Fall(float fallDistance)
        {
        }

        private void LayEgg()
        {
            var resources = GetResources();
            // The null check lets subclasses such as Chick opt out by returning null.
            if (resources == null)
                return;
            foreach (var itemStack in resources)
                Entity.Map.SurvivalController.AddDroppableItem(itemStack, Position, true);
        }

        public override List<ItemStack> GetResources()
        {
            var itemStackList = new List<ItemStack> { new ItemStack(164, 1) };
            return itemStackList;
        }
    }
}
