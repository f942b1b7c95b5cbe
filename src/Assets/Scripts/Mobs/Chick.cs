/*
 * A Chicken variant that starts young, follows a parent, and yields no loot or eggs; when
 * NotifyChangeMobState fires, it is replaced by a spawned Chicken that keeps its rotation and
 * motion.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Mobs
{
    public class Chick : Chicken
    {
        /// <summary>
        /// The body is empty, but the implicit Chicken constructor still sets the size to 0.5 by
        /// 0.7.
        /// </summary>
        public Chick()
        {
        }
        
        protected override void AwakeInternal()
        {
            GrowingAge = -24000;
            
            base.AwakeInternal();

            // Fills priority slot 4, which Chicken leaves unused.
            Tasks.AddTask(4, new EntityAiFollowParent(this, 0.28f));
            // Replaces the list Chicken built with a new one of the same kind.
            _idleAnimations = new List<IAnimation> { new IdleSimpleFlyAnimation() };
            NotifyChangeMobState += OnMobGrows;
        }

        private void OnMobGrows()
        {
            var bigChicken = MobGenerator.ForceSpawnMob(EntityList.Instance.GetMobPrefabById("Chicken"), Position);
            bigChicken.Rotation = Rotation;
            bigChicken.Motion = Motion;
            Dispose();
        }

        public override List<ItemStack> GetLoot()
        {
            return null;
        }

        public override int MaxHealth
        {
            get { return 3; }
        }
        
        public override string Id
        {
            get { return "Chick"; }
        }
        
        /// <summary>
        /// Returning null makes Chicken.LayEgg return before dropping anything.
        /// </summary>
        public override List<ItemStack> GetResources()
        {
            return null;
        }

        protected override Material[] GetSkinMaterials()
        {
            return MaterialsLibrary.Instance.Chick;
        }
    }
}
