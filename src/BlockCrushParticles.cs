/*
 * Turns digging into block particles. Dig and select input store the player's aim ray, and each
 * ItemGO.HitTargetBlock event casts that ray into the map, plays the block's hit sound, and sprays
 * three small chips from the separate BlockHit emitter. The public ShowCrashParticles overloads
 * instead burst seven larger chips from this object's own emitter, textured from the block or item
 * atlas. Both paths crop the atlas to a small patch of the target's face and tint particles grey
 * by light level. Awake sets the singleton and atlas texture before Start subscribes to
 * PlayerInput.Instance, which must exist by then.
 */
using System;
using UnityEngine;
using Random = System.Random;

public class BlockCrushParticles : MonoBehaviour
{
	public GameObject BlockHit;
	public Texture BlocksTexture;
	public Texture ItemsTexture;
	
	/// <summary>
	/// Fraction of the texture a particle shows: 0.0125 for hit chips, 0.0225 for crush chips, so
	/// each chip displays a tiny patch of the face.
	/// </summary>
	private const float SmallParticle = 0.0125f;
	private const float LargeParticle = 0.0225f;

	private static readonly Random Rnd = new Random();

	public static BlockCrushParticles Instance { get; set; }

	private Map _map;
	/// <summary>
	/// Holds the ray from DigStart or a Select with state true; DigStop clears it, and while it is
	/// null hits emit nothing.
	/// </summary>
	private Ray? _lastHitRay;
	private Material _material;
	/// <summary>
	/// Material copy created for each hit and owned here; it is destroyed before being replaced and
	/// in OnDestroy so copies do not pile up.
	/// </summary>
	private Material _hitMaterial;

	/// <summary>
	/// Lazily caches the renderer's sharedMaterial, so changes to it apply to every renderer
	/// sharing that material.
	/// </summary>
	private Material ParticlesMaterial
	{
		get
		{
			if (_material == null)
			{
				_material = Instance.gameObject.GetComponent<Renderer>().sharedMaterial;
			}

			return _material;
		}
	}

	private void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
		else
		{
			throw new InvalidOperationException("Duplicate BlockData Crush Particles");
		}

		_map = (Map) FindObjectOfType(typeof(Map));

		// Replaces any inspector value with the current opaque atlas texture; OnAtlasUpdated keeps
		// it current after atlas rebuilds.
		BlocksTexture = AtlasResources.Instance.OpaqueAtlas.GetMaterial().mainTexture;

		ItemGO.HitTargetBlock += ItemOnHitTargetBlock;
		AtlasResources.Instance.UpdateAtlas += OnAtlasUpdated;
	}

	private void OnDestroy()
	{
		if (AtlasResources.Instance != null)
		{
			AtlasResources.Instance.UpdateAtlas -= OnAtlasUpdated;
		}

		ItemGO.HitTargetBlock -= ItemOnHitTargetBlock;
		if (_hitMaterial != null)
		{
			Destroy(_hitMaterial);
		}
		Instance = null;
	}

	private void Start()
	{
		PlayerInput.Instance.DigStart += UserInputOnDigStart;
		PlayerInput.Instance.DigStop += UserInputOnDigStop;
		PlayerInput.Instance.Select += UserInputOnDig;
	}

	private void ItemOnHitTargetBlock()
	{
		// No particles while the player is ready to eat, so eating and hitting effects do not
		// overlap.
		if (_lastHitRay != null && !Player.Instance.ReadyToEat)
		{
			var rayCollision = RayBoxCollision.Raycast(_map, true, _lastHitRay.Value);

			if (!rayCollision.HasValue)
			{
				return;
			}

			var targetBlockData = _map.GetBlockData(rayCollision.Value);

			if (!targetBlockData.IsEmpty)
			{
				Audio.PlayHit(targetBlockData.Id);
			}

			if (!targetBlockData.IsEmpty)
			{
				// The first cast's hit gives the particle position and sound; this second cast,
				// with the flag taken from the block's transparency, only picks the cell whose
				// light tints the chips.
				var targetCollision = RayBoxCollision.Raycast(_map, targetBlockData.IsTransparent || targetBlockData.IsPartlyTransparent, _lastHitRay.Value);

				if (!targetCollision.HasValue)
				{
					return;
				}

				var targetBlock = _map.GetBlockData(targetCollision.Value);

				// Light index is the largest of 1, sky light plus the sun offset, and block light:
				// sky 3 with offset -5 gives -2, raised to 1, and block light 4 then wins with
				// index 4.
				var particlesLight = LightComputer.LightCoef[Mathf.Max(Mathf.Max(1, targetBlock.SkyLight + SunLightController.CurrentLightLevelOffset), (int)targetBlock.BlockLight)];

				if (_hitMaterial != null)
				{
					Destroy(_hitMaterial);
				}

				var material = new Material(AtlasResources.Instance.OpaqueAtlas.GetMaterial())
				{
					mainTextureOffset = GetCrashParticleFace(targetBlockData.Block, targetBlockData.Data),
					mainTextureScale = new Vector2(SmallParticle, SmallParticle)
				};

				_hitMaterial = material;
				BlockHit.GetComponent<Renderer>().material = material;
				// Faces the emitter toward the camera so the flat chips are seen head-on.
				BlockHit.transform.LookAt(Camera.main.transform);
				BlockHit.transform.position = Vector3i.Map2UnityPosition(rayCollision.Value);
				var particle = BlockHit.GetComponent<ParticleSystem>();
				particle.startColor = new Color(particlesLight, particlesLight, particlesLight);
				particle.Emit(3);
			}
		}
	}

	/// <summary>
	/// Stops only this object's emitter; BlockHit particles already emitted play out.
	/// </summary>
	private void UserInputOnDigStop(Ray? ray)
	{
		_lastHitRay = null;
		var particle = GetComponent<ParticleSystem>();
		particle.Stop();
	}

	private void UserInputOnDigStart(Ray worldRay)
	{
		_lastHitRay = worldRay;
	}

	private void UserInputOnDig(bool state, Ray worldRay)
	{
		if (state)
		{
			_lastHitRay = worldRay;
		}
	}

	/// <summary>
	/// Returns without effect when the cell has no block; otherwise it switches the shared material
	/// to the blocks atlas before the face offset is applied.
	/// </summary>
	public virtual void ShowCrashParticles(Vector3i pos, BlockData targetBlockData, float particlesLight)
	{
		if (targetBlockData.Block == null)
		{
			return;
		}

		ParticlesMaterial.mainTexture = BlocksTexture;
		ShowCrashParticles(pos, GetCrashParticleFace(targetBlockData.Block, targetBlockData.Data), particlesLight);
	}

	public virtual void ShowCrashParticles(Vector3i pos, Item target, float particlesLight)
	{
		if (target == null)
		{
			return;
		}

		ParticlesMaterial.mainTexture = ItemsTexture;
		ShowCrashParticles(pos, GetCrashParticleFace(target), particlesLight);
	}

	protected virtual void ShowCrashParticles(Vector3i pos, Vector2 face, float particlesLight)
	{
		ParticlesMaterial.mainTextureOffset = face;
		ParticlesMaterial.mainTextureScale = new Vector2(LargeParticle, LargeParticle);

		// Clear drops any chips still flying, so a new crush replaces the previous one instead of
		// adding to it.
		var particle = Instance.gameObject.GetComponent<ParticleSystem>();
		particle.startColor = new Color(particlesLight, particlesLight, particlesLight);
		particle.Clear();
		Instance.gameObject.gameObject.transform.position = Vector3i.Map2UnityPosition(pos);
		particle.Emit(7);
	}

	private static Vector2 GetCrashParticleFace(Block target, byte metaData = 0)
	{
		// NextDouble/10 - 0.03 spans [-0.03, 0.07) and is clamped to [0, 0.04]: 0.05 gives -0.025,
		// clamped to 0; 0.45 gives 0.015; about 30% of draws land at each bound.
		float rndValue = Mathf.Clamp((float)Rnd.NextDouble() / 10 - 0.03f, 0, 0.04f); 

		if (target is BedBlock)
		{
			Rect face = target.GetPreviewFace(CubeFace.Top, metaData);
			return new Vector2(face.x + rndValue, target.GetPreviewFace(CubeFace.Top, metaData).y + rndValue);
		}

		// Block Id 121 gets a fixed offset into its left face with no random jitter.
		if (target.Id == 121)
		{
			Rect face = target.GetPreviewFace(CubeFace.Left, metaData);
			return new Vector2(face.x + 0.025f, target.GetPreviewFace(CubeFace.Left, metaData).y + 0.015f);
		}

		// Cross blocks use a fixed offset into the left face rather than a random patch.
		if (target is CrossBlock)
		{
			Rect face = target.GetPreviewFace(CubeFace.Left, metaData);
			return new Vector2(face.x + 0.025f, target.GetPreviewFace(CubeFace.Left, metaData).y + 0.025f);
		}

		if (target is TrapDoorBlock)
		{
			Rect face = target.GetPreviewFace(CubeFace.Top, metaData);
			return new Vector2(face.x + rndValue, target.GetPreviewFace(CubeFace.Top, metaData).y + rndValue);
		}

		{
			// Any other block samples a random patch near its left face's corner.
			Rect face = target.GetPreviewFace(CubeFace.Left, metaData);
			return new Vector2(face.x + rndValue, target.GetPreviewFace(CubeFace.Left, metaData).y + rndValue);
		}
	}

	private static Vector2 GetCrashParticleFace(Item item)
	{
		float rndValue = Mathf.Clamp((float)Rnd.NextDouble() / 10 - 0.03f, 0, 0.04f);
		Rect face = item.GetPreviewFace(CubeFace.Left);
		return new Vector2(face.x + rndValue, item.GetPreviewFace(CubeFace.Left).y + rndValue);
	}


	private void OnAtlasUpdated()
	{
		BlocksTexture = AtlasResources.Instance.OpaqueAtlas.GetMaterial().mainTexture;
	}

}
