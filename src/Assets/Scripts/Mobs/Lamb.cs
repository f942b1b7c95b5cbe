/*
 * A Sheep variant that starts young, follows a parent, is never sheared and yields no loot or
 * resources; when NotifyChangeMobState fires, it is replaced by a spawned Sheep with its rotation
 * and motion.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Mobs
{
    public class Lamb : Sheep
    {
        public Lamb()
        {
            // Runs after the Sheep constructor, so this size replaces the one Sheep sets.
            SetSize(0.7f, 0.7f);
        }

        /// <summary>
        /// Hides the inherited Model with an ImportedModel-typed view of the same object.
        /// </summary>
        protected new ImportedModel Model
        {
            get { return base.Model; }
        }

        protected override void AwakeInternal()
        {
            GrowingAge = -24000;
            base.AwakeInternal();
            // Cleared after base setup, dropping whatever idle animations Sheep assigned.
            _idleAnimations = null;

            Tasks.AddTask(4, new EntityAiFollowParent(this, 0.25f));
            NotifyChangeMobState += OnMobGrows;
        }

        private void OnMobGrows()
        {
            var bigSheep = MobGenerator.ForceSpawnMob(EntityList.Instance.GetMobPrefabById("Sheep"), Position);
            bigSheep.Rotation = Rotation;
            bigSheep.Motion = Motion;
            Dispose();
        }

        public override int MaxHealth
        {
            get { return 4; }
        }

        public override string Id
        {
            get { return "Lamb"; }
        }
        
        public override bool IsSheared
        {
            get { return false; }
        }

        public override List<ItemStack> GetLoot()
        {
            return null;
        }

        public override List<ItemStack> GetResources()
        {
            return null;
        }
    }
}
