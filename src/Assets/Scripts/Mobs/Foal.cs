
/*
 * A Horse variant that starts young and follows a parent in the free slot 4; when
 * NotifyChangeMobState fires, it is swapped for a spawned Horse with the same rotation and motion.
 */
namespace Assets.Scripts.Mobs
{
    public class Foal : Horse
    {
        public Foal()
        {
            // Replaces the 1.65 by 1.75 size that the Horse constructor sets first.
            SetSize(0.8f, 1.3f);
        }

        protected override void AwakeInternal()
        {
            // Set before base setup, so Horse's AwakeInternal already sees it.
            GrowingAge = -24000;
            
            base.AwakeInternal();

            Tasks.AddTask(4, new EntityAiFollowParent(this, 0.25f));
            NotifyChangeMobState += OnMobGrows;
        }

        private void OnMobGrows()
        {
            var bigHorse = MobGenerator.ForceSpawnMob(EntityList.Instance.GetMobPrefabById("Horse"), Position);
            bigHorse.Rotation = Rotation;
            bigHorse.Motion = Motion;
            Dispose();
        }

        public override int MaxHealth
        {
            get { return 6; }
        }

        public override string Id
        {
            get { return "Foal"; }
        }
    }
}
