/*
 * Plays eating crumbs. Each ItemGO.Eat event starts a coroutine that emits four particles 0.2 s
 * apart, textured from a random patch of the held item's icon and tinted by the player's light. A
 * flag blocks new bursts until ResetStartParticle runs 1.2 s later, which also turns emission off.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = System.Random;

public class EatParticles : MonoBehaviour
{
	private const float LargeParticle = 0.0225f;

	private static readonly Random Rnd = new Random();
	private bool _canBeStartedNewParticle = true;

	public static EatParticles Instance { get; private set; }

	private void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
		else
		{
			throw new InvalidOperationException("Duplicate Eat Particles");
		}

		ItemGO.Eat += ItemOnEat;
	}

	private void OnDestroy()
	{
		Instance = null;
		ItemGO.Eat -= ItemOnEat;
	}

	private void ItemOnEat()
	{
		if (!_canBeStartedNewParticle)
		{
			return;
		}

		// Light 15 gives full brightness 1.0; light 6 gives 0.4.
		StartCoroutine(ShowEatParticles((Player.Instance.Model.GetLight() / 15f)));

		_canBeStartedNewParticle = false;

		this.DelayedStart(ResetStartParticle, 1.2f);
	}

	public IEnumerator ShowEatParticles(float particlesLight)
	{
		// Nothing is shown when no item is held.
		if (Player.Instance.Inventory.CurrentItem == null)
		{
			yield break;
		}
		
		// Renderer.material returns this renderer's own material instance, so edits here affect
		// only this emitter.
		var material = Instance.gameObject.GetComponent<Renderer>().material;
		material.mainTextureOffset = GetCrashParticleFace(ItemSet.Instance[Player.Instance.Inventory.CurrentItem.ItemId]);
		material.mainTextureScale = new Vector2(LargeParticle, LargeParticle);

		var particle = Instance.gameObject.GetComponent<ParticleSystem>();
		particle.startColor = new Color(particlesLight, particlesLight, particlesLight);
		particle.Emit(1);

		yield return new WaitForSeconds(0.2f);

		particle.Emit(1);

		yield return new WaitForSeconds(0.2f);

		particle.Emit(1);

		yield return new WaitForSeconds(0.2f);

		particle.Emit(1);
	}

	private void ResetStartParticle()
	{
		_canBeStartedNewParticle = true;
		ParticleSystem particle = Instance.gameObject.GetComponent<ParticleSystem>();
		particle.enableEmission = false;
	}

	private static Vector2 GetCrashParticleFace(Item item)
	{
		// Same clamped jitter as block crush: a patch offset from 0 to 0.04.
		float rndValue = Mathf.Clamp((float)Rnd.NextDouble() / 10 - 0.03f, 0, 0.04f);
		Rect face = item.GetPreviewFace(CubeFace.Left);
		return new Vector2(face.x + rndValue, item.GetPreviewFace(CubeFace.Left).y + rndValue);
	}
}
