/*
 * Singleton game clock that turns frame time into fixed 0.05-second ticks. Each tick increments
 * Ticks, raises Tick, runs custom subscribers whose period divides Ticks, and on even ticks raises
 * RedStoneTick. DayTicks folds Ticks into a 24000-tick day. The static phase checks read it
 * through Instance, so they need an instance whose Awake has run.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Tools;
using UnityEngine;

public class TimeController : MonoBehaviour
{
	private const int DayStart = 0;
	private const int EveningStart = 12000;
	private const int NightStart = 13800;
	private const int MorningStart = 22200;

	public const int TickPerSecond = 20;

	public const int SecondsToTicksRatio = 20;

	private const float TickDuration = 0.05f;

	private float _currentTime;

	public bool Paused;

	/// <summary>
	/// Maps each period to its callbacks. _customTickKeys mirrors the keys as a list rebuilt on
	/// every subscribe and unsubscribe, and emptied lists keep their key.
	/// </summary>
	private Dictionary<int, List<Action>> _tickCustomSubscribers;
	private List<int> _customTickKeys;

	public float ElapsedPartialTicks;
	
	public event Action Tick;

	public event Action RedStoneTick;

	public static TimeController Instance { get; private set; }

	// Use this for initialization
	private void Awake()
	{
		_customTickKeys = new List<int>();
		// Instance is set before ResumeTime, which acts only through Instance; a second instance
		// throws.
		if (Instance == null)
		{
			Instance = this;
		}
		else
		{
			throw new InvalidOperationException("Duplicate TimeController");
		}

		ResumeTime();
		Ticks = 0;

		_tickCustomSubscribers = new Dictionary<int, List<Action>>();
	}

	public void Init(long ticks)
	{
		Ticks = ticks;
	}

	private void OnDestroy()
	{
		// ResumeTime must run before Instance is cleared or it does nothing.
		ResumeTime();
		Instance = null;
	}

	// Update is called once per frame
	private void Update()
	{
		// Runs even while paused.
		AABB.AABBPool.CleanPool();

		if (Paused)
		{
			return;
		}

		_currentTime += Time.deltaTime;

		// Frame fraction of a tick, capped at 1; example: deltaTime 0.03 gives 0.6.
		ElapsedPartialTicks = Time.deltaTime * TickPerSecond;

		if (ElapsedPartialTicks > 1)
		{
			ElapsedPartialTicks = 1;
		}

		// Example: 0.12 accumulated seconds runs two ticks and keeps 0.02 for the next frame.
		while (_currentTime >= TickDuration)
		{
			Ticks++;
			DoTick();
			DoTickCustom();

			if(Ticks % 2 == 0) // We need red stone next tick period is 0.1 sec
				DoRedStoneTick();

			_currentTime -= TickDuration;
		}
	}

	public long Ticks { get; private set; }

	public int DayTicks
	{
		// Example: Ticks 50000 gives 2000.
		get { return (int)(Ticks % 24000); }
	}

	public TimeDate Now
	{
		get { return new TimeDate((uint)Ticks); } 
	}

	private void DoTick()
	{
		if (Tick != null)
		{
			Tick();
		}
	}

	public void SubscribeToTicksCustom(Action action, int period)
	{
		if (period <= 0)
		{
			throw new ArgumentException("Period argument should be greater than 0.");
		}

		if (!_tickCustomSubscribers.ContainsKey(period))
		{
			_tickCustomSubscribers[period] = new List<Action>();
		}

		_tickCustomSubscribers[period].Add(action);
		_customTickKeys = new List<int>(_tickCustomSubscribers.Keys);
	}

	/// <summary>
	/// A period with no list, such as the default -1, removes the action from every period.
	/// </summary>
	public void UnsubscribeFromTicksCustom(Action action, int period = -1)
	{
		if (_tickCustomSubscribers.ContainsKey(period))
		{
			_tickCustomSubscribers[period].Remove(action);
		}
		else
		{
			foreach (var currentKey in _tickCustomSubscribers.Keys)
			{
				if (_tickCustomSubscribers[currentKey].Contains(action))
				{
					_tickCustomSubscribers[currentKey].Remove(action);
				}
			}
		}

		_customTickKeys = new List<int>(_tickCustomSubscribers.Keys);
	}

	private void DoTickCustom()
	{
		if (_tickCustomSubscribers == null)
		{
			return;
		}

		int key;
		for (int i = 0; i < _customTickKeys.Count; i++)
		{
			key = _customTickKeys[i];
			// Example: period 5 runs on ticks 5, 10 and 15.
			if (Ticks % key == 0)
			{
				for (int j = 0; j < _tickCustomSubscribers[key].Count; j++)
				{
					_tickCustomSubscribers[key][j]();
				}
			}
		}
	}

	private void DoRedStoneTick()
	{
		if (RedStoneTick != null)
		{
			RedStoneTick();
		}
	}

	public static void PauseTime()
	{
		if (Instance != null)
		{
			Instance.Paused = true;
		}
	}

	public static void ResumeTime()
	{
		if (Instance != null)
		{
			Instance.Paused = false;
		}
	}

	public static bool IsSunRise()
	{
		return Instance.DayTicks >= MorningStart && Instance.DayTicks < 24000;
	}

	public static bool IsNight()
	{
		return Instance.DayTicks >= NightStart && Instance.DayTicks < MorningStart;
	}

	public static bool IsSunSet()
	{
		return Instance.DayTicks >= EveningStart && Instance.DayTicks < NightStart;
	}

	public static bool IsDay()
	{
		return Instance.DayTicks >= DayStart && Instance.DayTicks < EveningStart;
	}

	public static bool CanSleep()
	{
		// True for DayTicks 12541 through 23398 inclusive.
		return Instance.DayTicks >= 12541 && !(Instance.DayTicks > 23398);
	}
}
