/*
 * Moves and tints the sun across the sky by TimeController's clock. Start loops four coroutines in
 * order: hidden and polled twice a second through the night, a rise over 4:30–6:00, a plain walk
 * through the day, and a set over 18:00–19:30. Each one begins when the previous period ends. The
 * rise and set change scale, colour and alpha on the sun's material instance, and every visible
 * phase places the sun through PlaceSun every second frame.
 */
using System.Collections;
using Assets.Scripts.Sky;
using Assets.Scripts.Tools;
using UnityEngine;


public class SunController : MonoBehaviour
{
    public Transform BackgroundCamera;
    public GameObject Sun;

    private float _angle;
	
	private Material _sunMaterial;
	private Transform _sunTransform;
	private Vector3 _defaultScale;

	private static readonly Color32 SunRedColor = new Color32(255, 165, 0, 255);

	private static readonly float SunZeroAngleTime;

	public void SetActive(bool state)
	{
		gameObject.SetActive(state);
	}

	private static readonly TimeDatePeriod SunAppearsTimePeriod;
	private static readonly TimeDatePeriod DayTimePeriod;
	private static readonly TimeDatePeriod SunDisappearsTimePeriod;
	private static readonly TimeDatePeriod NightTimePeriod;

	private TimeController _timer;
	private static readonly TimeDatePeriod SunVisiblePeriod;

	static SunController()
	{
		var zero = new TimeDate(5, 0, 0);
		SunZeroAngleTime = zero.Ticks;

		SunAppearsTimePeriod = new TimeDatePeriod(new TimeDate(4, 30, 0), new TimeDate(6, 0, 0));
		DayTimePeriod = new TimeDatePeriod(new TimeDate(6, 0, 0), new TimeDate(18, 0, 0));
		SunDisappearsTimePeriod = new TimeDatePeriod(new TimeDate(18, 0, 0), new TimeDate(19, 30, 0));
		NightTimePeriod = new TimeDatePeriod(new TimeDate(19, 30, 0), new TimeDate(4, 30, 0));
		// The periods chain end to start, and only the night period crosses midnight.
		// SunVisiblePeriod joins the three daylight periods with the + operator.
		SunVisiblePeriod = SunAppearsTimePeriod + DayTimePeriod + SunDisappearsTimePeriod;
	}

    IEnumerator Start()
    {
		_sunMaterial = Sun.GetComponent<Renderer>().material;
		_sunTransform = Sun.transform;
		_defaultScale = _sunTransform.localScale;
		_timer = TimeController.Instance;

		while (true)
        {
			yield return StartCoroutine(SunSleep());
			yield return StartCoroutine(SunRise());
			yield return StartCoroutine(SunWalk());
			yield return StartCoroutine(SunSet());
        }
	}

	IEnumerator SunSleep()
	{
		Sun.SetActive(false);
		while (true)
		{
			TimeDate time = _timer.Now;
			if (NightTimePeriod.IsContains(time))
			{
				yield return new WaitForSeconds(0.5f);
			}
			else
			{
				break;
			}
		}
    }

	IEnumerator SunRise()
	{
		Sun.SetActive(true);
		TimeDate time = _timer.Now;
		while (SunAppearsTimePeriod.IsContains(time))
		{
			var timeDatePeriod = SunAppearsTimePeriod;
			float ratio = timeDatePeriod.InverseLerp(time);
			
			Vector3 scale = Vector3.Lerp(_defaultScale * 2, _defaultScale, ratio);
			// Color32.Lerp clamps t, so the sun stays SunRedColor for the first half of the rise
			// and turns white over the second half.
			Color32 color = Color32.Lerp(SunRedColor, Color.white, ratio * 2 - 1f);
			// Mathf.Lerp clamps too, so opacity reaches 255 once ratio passes 0.1, nine minutes
			// into the 90-minute rise.
			byte opacity = (byte)Mathf.Lerp(0, 255, ratio * 10f);
			color.a = opacity;
			_sunTransform.localScale = scale;
			_sunMaterial.color = color;

			PlaceSun(time);

			yield return null;
			yield return null;
			time = _timer.Now;
		}
		// Resets to the exact defaults, since the last loop step can stop short of ratio 1.
		_sunTransform.localScale = _defaultScale;
		_sunMaterial.color = Color.white;
	}

	IEnumerator SunWalk()
	{
		Sun.SetActive(true);
		TimeDate time;
	    TimeDatePeriod timeDatePeriod;
		// The loop runs at least once. Its check uses the time read before the two-frame wait.
		do
		{
			time = _timer.Now;
			PlaceSun(time);
			yield return null;
			yield return null;
		    timeDatePeriod = DayTimePeriod;
		} while (timeDatePeriod.IsContains(time));
    }

	IEnumerator SunSet()
	{
		Sun.SetActive(true);
		TimeDate time = _timer.Now;
		while (SunDisappearsTimePeriod.IsContains(time))
		{
			var timeDatePeriod = SunDisappearsTimePeriod;
			float ratio = timeDatePeriod.InverseLerp(time);
			
			Vector3 scale = Vector3.Lerp(_defaultScale, _defaultScale * 2, ratio);
			// This reverses the rise: the sun is fully red halfway through the set.
			Color32 color = Color32.Lerp(Color.white, SunRedColor, ratio * 2);
			// Opacity holds at 255 until ratio 0.9, then falls. At ratio 0.95, t is 0.5 and the
			// byte is 127.
			byte opacity = (byte) Mathf.Lerp(255, 0, ratio * 10f - 9f);
			color.a = opacity;
			_sunTransform.localScale = scale;
			_sunMaterial.color = color;

			PlaceSun(time);

			yield return null;
			yield return null;
			time = _timer.Now;
		}
		Sun.SetActive(false);
	}

	private void PlaceSun(TimeDate time)
	{
		// Values above 0.75 are shifted down by 1, so evening times continue below 0 instead of
		// jumping. Normalized 0.25 gives 308.6 × 0.2917 ≈ 90°, about (0, 75). Normalized 0.8
		// becomes -0.2, giving about -49°.
		float dayTime = time.Normalized > 0.75 ? time.Normalized - 1 : time.Normalized;
		_angle = 308.6f * (dayTime + (1f / 24f));
		float x = 75f * Mathf.Cos(_angle * Mathf.Deg2Rad);
		float y = 75f * Mathf.Sin(_angle * Mathf.Deg2Rad);
		transform.localPosition = new Vector3(x, y, 0);
		transform.LookAt(BackgroundCamera);
	}
}
