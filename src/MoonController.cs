/*
 * Runs the moon through a daily cycle read from TimeController. It stays hidden while
 * DayTimePeriod holds, then grows in from twice its size while fading in, and follows a circular
 * path through the night. Before hiding again it scales back up to twice its size while fading
 * out. Start runs the four phase coroutines in a fixed loop, each waiting for the previous one,
 * and the phases after the wait update every second frame.
 */
using System.Collections;
using Assets.Scripts.Tools;
using UnityEngine;

public class MoonController : MonoBehaviour
{
	public Transform BackgroundCamera;
	public GameObject Moon;

	public Material[] MoonPhases;

	private Transform _moonTransform;
	private Renderer _moonRenderer;
	private Vector3 _defaultScale;

	private static readonly float MoonZeroAngleTime;

	private static readonly TimeDatePeriod MoonAppearsTimePeriod;
	private static readonly TimeDatePeriod NightTimePeriod;
	private static readonly TimeDatePeriod MoonDisappearsTimePeriod;
	private static readonly TimeDatePeriod DayTimePeriod;

	private TimeController _timer;
	private int _moonPhase;

	public void SetActive(bool state)
	{
		gameObject.SetActive(state);
	}

	/// <summary>
	/// The periods chain end to start (19:30, 20:30, 4:00, 5:00), so together they cover the whole
	/// day. Only the night period crosses midnight.
	/// </summary>
	static MoonController()
	{
		var angleZero = new TimeDate(19, 0, 0);
		MoonZeroAngleTime = angleZero.Normalized;

		MoonAppearsTimePeriod = new TimeDatePeriod(new TimeDate(19, 30, 0), new TimeDate(20, 30, 0));
		NightTimePeriod = new TimeDatePeriod(new TimeDate(20, 30, 0), new TimeDate(4, 0, 0));
		MoonDisappearsTimePeriod = new TimeDatePeriod(new TimeDate(4, 0, 0), new TimeDate(5, 0, 0));
		DayTimePeriod = new TimeDatePeriod(new TimeDate(5, 0, 0), new TimeDate(19, 30, 0));
	}

	IEnumerator Start()
	{
		_moonTransform = Moon.transform;
		_defaultScale = _moonTransform.localScale;
		_moonRenderer = Moon.GetComponent<Renderer>();
		_timer = TimeController.Instance;

		while (true)
		{
			yield return StartCoroutine(WaitDay());
			yield return StartCoroutine(MoonShow());
			yield return StartCoroutine(MoonWalk());
			yield return StartCoroutine(MoonHide());
		}
	}

	IEnumerator WaitDay()
	{
		// This polls twice a second and leaves as soon as the time falls outside DayTimePeriod.
		Moon.SetActive(false);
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

	IEnumerator MoonShow()
	{
		Moon.SetActive(true);
		// Each night moves to the next phase material, wrapped by RepeatIndex to the length of
		// MoonPhases. The field keeps its value across cycles.
		_moonPhase = NGUIMath.RepeatIndex(++_moonPhase, MoonPhases.Length);
		_moonRenderer.material = MoonPhases[_moonPhase];
		Material moonMaterial = _moonRenderer.material;

		TimeDate time = _timer.Now;
		while (MoonAppearsTimePeriod.IsContains(time))
		{
			PlaceMoon(time);

			var timeDatePeriod = MoonAppearsTimePeriod;
			float ratio = timeDatePeriod.InverseLerp(time);
			// At the start of the period ratio is 0, giving double scale and alpha 0. At its end
			// the moon has default scale and alpha 1.
			Vector3 scale = Vector3.Lerp(_defaultScale * 2f, _defaultScale, ratio);
			float opacity = ratio;
			_moonTransform.localScale = scale;
			Color color = moonMaterial.color;
			color.a = opacity;
			moonMaterial.color = color;

			yield return null;
			yield return null;
			time = _timer.Now;
		}
	}

	IEnumerator MoonWalk()
	{
		TimeDate time;
		TimeDatePeriod timeDatePeriod;
		// The do-while places the moon at least once, even if the night has already ended. The
		// condition tests the time read before the two-frame wait.
		do
		{
			time = _timer.Now;
			PlaceMoon(time);
			yield return null;
			yield return null;
			timeDatePeriod = NightTimePeriod;
		} while (timeDatePeriod.IsContains(time));
	}

	IEnumerator MoonHide()
	{
		TimeDate time = _timer.Now;
		Material moonMaterial = _moonRenderer.material;
		while (MoonDisappearsTimePeriod.IsContains(time))
		{
			PlaceMoon(time);

			var timeDatePeriod = MoonDisappearsTimePeriod;
			float ratio = timeDatePeriod.InverseLerp(time);
			Vector3 scale = Vector3.Lerp(_defaultScale, _defaultScale * 2f, ratio);
			// Fading out mirrors MoonShow: alpha drops from 1 to 0 while the scale doubles.
			float opacity = 1f - ratio;
			_moonTransform.localScale = scale;
			Color color = moonMaterial.color;
			color.a = opacity;
			moonMaterial.color = color;

			yield return null;
			yield return null;
			time = _timer.Now;
		}
		Moon.SetActive(false);
	}

	void PlaceMoon(TimeDate time)
	{
		// At MoonZeroAngleTime the angle is 0, placing the moon at (75, 0). A Normalized value
		// 0.25 later gives 90° and (0, 75). This moves this component's transform, not the Moon
		// object's.
		float angle = 360 * (time.Normalized - MoonZeroAngleTime);
		float x = 75f * Mathf.Cos(angle * Mathf.Deg2Rad);
		float y = 75f * Mathf.Sin(angle * Mathf.Deg2Rad);
		transform.localPosition = new Vector3(x, y, 0);
		transform.LookAt(BackgroundCamera);
	}
}
