/*
 * Plays a five-second death effect for an entity. ShowSoul spawns the prefab at the model, runs
 * SetModel on the new instance and schedules its destruction after 5 seconds, which is the total
 * the coroutine waits (1 + 2 + 2). SetModel emits particles from the body, lifts and fades a copy
 * of the body parts, plays a burst sized to the model's bounds, and then fades the corpse. The
 * cloned material is destroyed in OnDestroy.
 */
using System.Collections;
using System.Linq;

using Assets.Scripts.Tools;

using Holoville.HOTween;
using Holoville.HOTween.Core;

using UnityEngine;

public class SoulFx : MonoBehaviour
{
	public static float ShowSoul(LivingEntity entity)
	{
		var soulFx = (SoulFx)Instantiate(EntityList.Instance.SoulFx, entity.Model.transform.position, Quaternion.identity);
		// The coroutine runs on the spawned object, so it stops when that object is destroyed.
		soulFx.StartCoroutine(soulFx.SetModel(entity.Model));

		Object.Destroy(soulFx.gameObject, 5f);
		// Returns the same 5 seconds that were passed to Destroy.
		return 5f;
	}

	private IEnumerator SetModel(ModelBase model)
	{
		var mesh = model.Mesh;
		var meshFilter = GetComponentInChildren<MeshFilter>();
		// Each mesh entry pairs a First that supplies a position and rotation with a Second mesh;
		// the first entry's mesh fills the effect's own MeshFilter.
		meshFilter.sharedMesh = mesh.First().Second;

		GetComponentInChildren<ParticleEmitter>().transform.rotation =
			model.GetComponentInChildren<Renderer>().transform.rotation;
		GetComponentInChildren<ParticleEmitter>().emit = true;
		this.DelayedStart(() => GetComponentInChildren<ParticleEmitter>().emit = false, 2f);
		yield return new WaitForSeconds(1f);

		// The material is cloned before its color is tweened, so the prefab's shared material
		// isn't faded; the clone is kept so that OnDestroy can free it.
		SoulMaterial = new Material(SoulMaterial);
		soulMaterialInstance = SoulMaterial;
		foreach (var bodyPart in mesh)
		{
			var soulPart = new GameObject();
			soulPart.transform.parent = Soul.transform;
			soulPart.AddComponent<MeshFilter>().sharedMesh = bodyPart.Second;
			soulPart.AddComponent<MeshRenderer>().sharedMaterial = SoulMaterial;
			soulPart.transform.position = bodyPart.First.position;
			soulPart.transform.rotation = bodyPart.First.rotation;

		}
		// The true flag makes the move relative, so the soul rises 2 units over 3 seconds while
		// the next tween takes its alpha to 0.
		HOTween.To(Soul.transform, 3f, new TweenParms().Prop("position", new Vector3(0f, 2f, 0f), true).Ease(EaseType.Linear));
		HOTween.To(SoulMaterial, 3f, new TweenParms().Prop("color", new Color(SoulMaterial.color.r, SoulMaterial.color.g, SoulMaterial.color.b, 0f)).Ease(EaseType.EaseInQuad));

		// The particle system is scaled and centred to the model renderer's bounds, so the burst
		// covers the body.
		SoulParticles.transform.localScale = model.GetComponentInChildren<Renderer>().bounds.size;
		SoulParticles.transform.rotation = model.transform.rotation;
		SoulParticles.transform.position = model.GetComponentInChildren<Renderer>().bounds.center;

		SoulParticles.Play();
		this.DelayedStart(() => SoulParticles.Stop(), 2f);
		yield return new WaitForSeconds(2f);

		// The skin switches to CorpseMaterial's shader before its alpha fades to 0 over 2 seconds.
		model.Skin.shader = CorpseMaterial.shader;
		HOTween.To(model.Skin, 2f, "color",
				   new Color(model.Skin.color.r, model.Skin.color.g, model.Skin.color.b, 0f));
		yield return new WaitForSeconds(2f);
	}

	private void OnDestroy()
	{
		if (soulMaterialInstance != null)
			Object.Destroy(soulMaterialInstance);
	}


		#region Fields

	public Material CorpseMaterial;

	public Material SoulMaterial;

	public Transform Soul;

	public ParticleSystem SoulParticles;

	private Material soulMaterialInstance;

		#endregion
}
