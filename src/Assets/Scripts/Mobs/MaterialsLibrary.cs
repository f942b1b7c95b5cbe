/*
 * Holds the per-mob skin material arrays, filled in the Inspector, behind a static Instance that
 * mobs read in GetSkinMaterials.
 */
using UnityEngine;

namespace Assets.Scripts.Mobs
{
    public class MaterialsLibrary : MonoBehaviour
    {
        public Material[] Cat;
        public Material[] Horse;
        public Material[] Turkey;
        public Material[] Chicken;
        public Material[] Chick;
        public Material[] Pig;
        public Material[] Dog;
        public Material[] Cow;
        public Material[] Sheep;
        public Material[] Wolf;
        public Material[] Zombie;
        public Material[] Spider;
        public Material[] PumpkinHead;
        
        public static MaterialsLibrary Instance { get; private set; }

        private void Awake()
        {
            // The first instance to wake keeps the slot; later ones stay unregistered.
            if (Instance == null)
                Instance = this;
        }

        void OnDestroy()
        {
            // Only the registered instance clears Instance, so destroying any other copy leaves it
            // in place.
            if (Instance == this)
                Instance = null;
        }
    }
}
