/*
 * Shows the player's active potion as coloured particles. Start subscribes this singleton to the
 * player's add and remove potion events. Adding a potion starts a coroutine that emits groups of
 * four particles, tinted by the potion colour and scaled by the player's light. Removing a potion
 * sets the flag that ends that loop. A second instance throws in Awake, and Start needs
 * Player.Instance to exist already.
 */
using System;
using UnityEngine;
using System.Collections;

namespace Assets.Scripts.Particles
{
    public class PotionEffectParticles : MonoBehaviour
    {

        private static readonly System.Random Rnd = new System.Random();

        public static PotionEffectParticles Instance { get; private set; }

        private Color _currentEffectColor;

        /// <summary>
        /// True while no emission loop is running. EnablePotionEffect clears it to start a loop,
        /// and ResetStartParticle sets it so the running loop exits after its current cycle.
        /// </summary>
        private bool _canBeStartedNewParticle = true;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                throw new InvalidOperationException("Duplicate PotionEffectParticles");
            }
        }

        private void Start()      
        {
            ParticleSystem particle = this.gameObject.GetComponent(typeof(ParticleSystem)) as ParticleSystem;
            // Emission stays off until the first potion loop turns it on.
            particle.enableEmission = false;

            Player.Instance.NotifyRemovePotionEffect += DisablePotionEffect;
            Player.Instance.NotifyAddPotionEffect += EnablePotionEffect;
        }

        private void OnDestroy()
        {
            Instance = null;
        }
 
        public void EnablePotionEffect(Potion potion)
        {
            // The colour is updated even while a loop is running. That loop picks it up on its
            // next cycle, and no second coroutine is started.
            if (_currentEffectColor != potion.Color)
            {
                _currentEffectColor = potion.Color;
            }

            if (!_canBeStartedNewParticle)
            {
                return;
            }
            _canBeStartedNewParticle = false;
            StartCoroutine(ShowPotionParticles());
        }

        public void DisablePotionEffect()
        {
            ResetStartParticle();
        }

        public IEnumerator ShowPotionParticles()
        {
            while (!_canBeStartedNewParticle)
            {
                // Dividing by 15 means a light value of 15 keeps the full potion colour and 7.5
                // halves each channel.
                float particlesLight = Player.Instance.Model.GetLight() / 15f;
                ParticleSystem particle = Instance.gameObject.GetComponent(typeof(ParticleSystem)) as ParticleSystem;
                particle.enableEmission = true;
                particle.startColor = new Color(particlesLight * _currentEffectColor.r,
                                                particlesLight * _currentEffectColor.g,
                                                particlesLight * _currentEffectColor.b);
                particle.Emit(1);

                yield return new WaitForSeconds(0.2f);
                particle.Emit(1);

                yield return new WaitForSeconds(0.2f);
                particle.Emit(1);

                yield return new WaitForSeconds(0.2f);
                particle.Emit(1);

                // After the four 0.2-second steps the loop waits a random 0 to 2 seconds, then
                // rereads the light and colour.
                yield return new WaitForSeconds((float)(Rnd.NextDouble() * 2));
            }
        }

        private void ResetStartParticle()
        {
            _canBeStartedNewParticle = true;
            ParticleSystem particle = Instance.gameObject.GetComponent(typeof(ParticleSystem)) as ParticleSystem;
            particle.enableEmission = false;
        }
    }
}
