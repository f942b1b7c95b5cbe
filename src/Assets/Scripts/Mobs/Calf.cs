
/*
 * A Cow variant that starts young and follows a parent; when NotifyChangeMobState fires, a full
 * Cow is spawned in its place with its rotation and motion.
 */
namespace Assets.Scripts.Mobs
{
    public class Calf : Cow
    {
        public Calf()
        {
            // Runs after Cow's constructor has set 1.2 by 1.2, so this smaller size wins.
            SetSize(0.8f, 0.8f);
        }

        protected override void AwakeInternal()
        {
            // Set before base.AwakeInternal, so Cow's setup already sees the starting age.
            GrowingAge = -24000;
            
            base.AwakeInternal();

            // Fills slot 4, the one priority Cow leaves unused.
            Tasks.AddTask(4, new EntityAiFollowParent(this, 0.25f));
            NotifyChangeMobState += OnMobGrows;
        }

        private void OnMobGrows()
        {
            var bigCow = MobGenerator.ForceSpawnMob(EntityList.Instance.GetMobPrefabById("Cow"), Position);
            bigCow.Rotation = Rotation;
            bigCow.Motion = Motion;
            Dispose();
        }

        public override int MaxHealth
        {
            get { return 6; }
        }

        public override string Id
        {
            get { return "Calf"; }
        }
    }
}
