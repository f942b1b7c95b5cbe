/*
 * Builds a dome of stars seeded by the map seed and shows it at night by fading its material alpha
 * in and out against TimeController's clock. Start builds one combined star mesh, then loops four
 * coroutines. The renderer stays off through DayTimePeriod, fades in over 19:00–20:00, holds
 * through the night, and fades out over 4:00–5:00. In every phase but the wait, the dome turns
 * about its vertical axis by the current time.
 */
using System.Collections;
using System.Linq;
using Assets.Scripts.Tools;
using UnityEngine;

public class StarsController : MonoBehaviour
{
	private const int StarsRadius = 77;
	private const int StarsCount = 100;

	public GameObject StarPrefab;

	private MeshFilter _starsMesh;
	private TimeController _timer;
	private Material _starsMaterial;
	private Renderer _starsRenderer;
	private Transform _starsDome;

	private static readonly TimeDatePeriod StarsAppearsTimePeriod = new TimeDatePeriod(new TimeDate(19, 0, 0), new TimeDate(20, 0, 0));
	private static readonly TimeDatePeriod NightTimePeriod = new TimeDatePeriod(new TimeDate(20, 0, 0), new TimeDate(4, 0, 0));
	private static readonly TimeDatePeriod StarsDisappearsTimePeriod = new TimeDatePeriod(new TimeDate(4, 0, 0), new TimeDate(5, 0, 0));
	private static readonly TimeDatePeriod DayTimePeriod = new TimeDatePeriod(new TimeDate(5, 0, 0), new TimeDate(19, 0, 0));

	public void SetActive(bool state)
	{
		gameObject.SetActive(state);
	}

	IEnumerator Start()
	{
		_starsRenderer = GetComponent<Renderer>();
		_starsMesh = GetComponent<MeshFilter>();
		_starsMaterial = _starsRenderer.material;
		_timer = TimeController.Instance;
		_starsDome = transform;
		CreateStars(Map.Instance.Seed);
		RotateStars(_timer.Now);

		while (true)
		{
			yield return StartCoroutine(WaitDay());
			yield return StartCoroutine(AppearStars());
			yield return StartCoroutine(ShowStars());
			yield return StartCoroutine(DissapearStars());
		}
	}

	IEnumerator WaitDay()
	{
		// The renderer is switched off rather than the object, so this coroutine keeps running.
		_starsRenderer.enabled = false;
		while (true)
		{
			TimeDate time = _timer.Now;
			if (DayTimePeriod.IsContains(time))
			{
				yield return new WaitForSeconds(0.5f);
			}
			else
			{
				break;
			}
		}
	}

	IEnumerator AppearStars()
	{
		_starsRenderer.enabled = true;

		TimeDate time = _timer.Now;
		while (StarsAppearsTimePeriod.IsContains(time))
		{
			Color color = _starsMaterial.color;
			// Alpha runs from 0 at 19:00 to 1 at 20:00. DissapearStars mirrors this from 4:00 to
			// 5:00.
			color.a = StarsAppearsTimePeriod.InverseLerp(time);
			_starsMaterial.color = color;

			RotateStars(time);
			yield return null;
			yield return null;
			time = _timer.Now;
		}
	}

	IEnumerator ShowStars()
	{
		TimeDate time = _timer.Now;
		while (NightTimePeriod.IsContains(time))
		{
			RotateStars(time);
			yield return null;
			yield return null;
			time = _timer.Now;
		}
	}

	IEnumerator DissapearStars()
	{
		TimeDate time = _timer.Now;
		while (StarsDisappearsTimePeriod.IsContains(time))
		{
			Color color = _starsMaterial.color;
			color.a = 1f - StarsDisappearsTimePeriod.InverseLerp(time);
			_starsMaterial.color = color;

			RotateStars(time);

			yield return null;
			yield return null;
			time = _timer.Now;
		}
		_starsRenderer.enabled = false;
	}

	private void RotateStars(TimeDate time)
	{
		// Yaw in degrees is Ticks/100, so 36000 ticks make one full turn. The rotation is set from
		// the time each call, not added up.
		float ticks = time.Ticks;
		float actualRotation = ticks / 100f;
		_starsDome.localRotation = Quaternion.Euler(0f, actualRotation, 0f);
	}

	private void CreateStars(int seed)
	{
		// The same seed always gives the same star layout.
		var random = new System.Random(seed);
		var starGameObjects = new GameObject[StarsCount];
		for (int i = 0; i < StarsCount; i++)
		{
			// Whole-degree angles place each star on a sphere of radius 77 around the dome's
			// origin. With phi 90 and theta 0, a star sits at about (77, 0, 0).
			float phi = random.Next(0, 200) * Mathf.Deg2Rad;
			float theta = random.Next(0, 180) * Mathf.Deg2Rad;
			float x = StarsRadius * Mathf.Sin(phi) * Mathf.Cos(theta);
			float y = StarsRadius * Mathf.Sin(phi) * Mathf.Sin(theta);
			float z = StarsRadius * Mathf.Cos(phi);

			var go = Instantiate(StarPrefab);
			go.transform.parent = transform;
			go.transform.localPosition = new Vector3(x, y, z);
			// The child scale is uniform, from 0.2 up to 0.5.
			go.transform.GetChild(0).localScale = Vector3.one * ((float) random.NextDouble() * 0.3f + 0.2f);
			// Removes the dome's world offset. The combined vertices come from each star's world
			// matrix and are drawn again through the dome's transform, so without this step they
			// would be shifted twice.
			go.transform.position -= transform.position;
			go.transform.LookAt(Vector3.zero);
			starGameObjects[i] = go;
		}

		var meshFilters = starGameObjects.Select(s => s.GetComponentInChildren<MeshFilter>()).ToArray();
		var stargroup = new CombineInstance[StarsCount];
		for (var i = 0; i < StarsCount; i++)
		{
			stargroup[i].mesh = meshFilters[i].sharedMesh;
			stargroup[i].transform = meshFilters[i].transform.localToWorldMatrix;
			// Destroy is deferred to the end of the frame, so the mesh filters read in this loop
			// stay valid.
			Destroy(starGameObjects[i]);
		}

		if (_starsMesh.mesh == null)
		{
			_starsMesh.mesh = new Mesh();
		}
		// With both flags true, the result is one submesh with each star baked at its position,
		// size and facing.
		_starsMesh.mesh.CombineMeshes(stargroup, true, true);
	}
}
