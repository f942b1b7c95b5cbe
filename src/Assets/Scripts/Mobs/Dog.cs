/*
 * A non-breeding mob with one idle animation, Dog skin materials, seven health, a 0.9 by 1.2 size
 * and the same five AI tasks as Cat.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Mobs
{
    public class Dog : Mob
    {
        public Dog()
        {
            SetSize(0.9f, 1.2f);
        }

        public override int MaxHealth
        {
            get { return 7; }
        }

        public override string Id
        {
            get { return "Dog"; }
        }

        protected override Material[] GetSkinMaterials()
        {
            return MaterialsLibrary.Instance.Dog;
        }

        protected override void AwakeInternal()
        {
            // Set before base.AwakeInternal, so it is already assigned during the base setup.
            _idleAnimations = new List<IAnimation> { new ComplexIdleAnimation("Idle") };
            base.AwakeInternal();
            // Unlike Cat and the farm animals, a dog's paths are allowed through water.
            PathNavigate.AvoidsWater = false;
            Tasks.AddTask(0, new EntityAiSwimming(this));
            Tasks.AddTask(1, new EntityAiPanic(this, 0.48f));
            Tasks.AddTask(2, new EntityAiWander(this, 0.25f));
            Tasks.AddTask(3, new EntityAiWatchClosest(this, typeof(Player), 6f));
            Tasks.AddTask(4, new EntityAiLookIdle(this));
        }
    }
}
