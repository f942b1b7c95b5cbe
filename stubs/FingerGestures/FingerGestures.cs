// Stand-in for the finger-gesture input library (FingerGestures): the static finger events that the
// scripts subscribe to, raised from the engine host's one finger (Host.FingerDown/FingerMoved/FingerUp).
// A finger held still is stationary; moved farther than a few pixels from where it went down it drags;
// let go quickly without dragging it taps. Finger index is always 0.
using System;
using UnityEngine;

public static class FingerGestures
{
	private const float DragThreshold = 5f;
	private const float StationaryTolerance = 5f;
	private const float TapMaxDuration = 0.5f;

	public static event Action<int, Vector2> OnFingerDown;
	public static event Action<int, Vector2> OnFingerMove;
	public static event Action<int, Vector2, float> OnFingerUp;
	public static event Action<int, Vector2> OnFingerTap;
	public static event Action<int, Vector2, Vector2> OnFingerDragBegin;
	public static event Action<int, Vector2, Vector2> OnFingerDragMove;
	public static event Action<int, Vector2> OnFingerDragEnd;
	public static event Action<int, Vector2> OnFingerStationaryBegin;
	public static event Action<int, Vector2, float> OnFingerStationary;
	public static event Action<int, Vector2, float> OnFingerStationaryEnd;

	private static bool _down;
	private static Vector2 _position;
	private static Vector2 _startPosition;
	private static float _downTime;
	private static bool _dragging;
	private static bool _stationary;
	private static Vector2 _stationaryPosition;
	private static float _stationaryTime;
	private static int _lastMoveFrame = -1;
	private static Runner _runner;

	/// <summary>
	/// The library reads touch and mouse input through the engine itself; this stub instead gets
	/// its single finger only from the host's events, subscribed here on first use of the class.
	/// </summary>
	static FingerGestures()
	{
		Host.FingerDown += Down;
		Host.FingerMoved += Move;
		Host.FingerUp += Up;
	}

	private static void Down(Vector2 position)
	{
		if (_down)
		{
			Up();
		}
		if (_runner == null)
		{
			var go = new GameObject("FingerGestures");
			UnityEngine.Object.DontDestroyOnLoad(go);
			_runner = go.AddComponent<Runner>();
		}

		_down = true;
		_dragging = false;
		_stationary = false;
		_position = _startPosition = position;
		_downTime = Time.time;
		if (OnFingerDown != null) OnFingerDown(0, position);
	}

	private static void Move(Vector2 position)
	{
		if (!_down || position == _position)
		{
			return;
		}

		var delta = position - _position;
		_position = position;
		_lastMoveFrame = Time.frameCount;
		if (OnFingerMove != null) OnFingerMove(0, position);

		if (_stationary && Vector2.Distance(position, _stationaryPosition) > StationaryTolerance)
		{
			_stationary = false;
			if (OnFingerStationaryEnd != null) OnFingerStationaryEnd(0, position, Time.time - _stationaryTime);
		}

		if (!_dragging && Vector2.Distance(position, _startPosition) > DragThreshold)
		{
			_dragging = true;
			if (OnFingerDragBegin != null) OnFingerDragBegin(0, position, _startPosition);
		}
		if (_dragging)
		{
			if (OnFingerDragMove != null) OnFingerDragMove(0, position, delta);
		}
	}

	private static void Up()
	{
		if (!_down)
		{
			return;
		}

		_down = false;
		if (_stationary)
		{
			_stationary = false;
			if (OnFingerStationaryEnd != null) OnFingerStationaryEnd(0, _position, Time.time - _stationaryTime);
		}
		if (_dragging)
		{
			if (OnFingerDragEnd != null) OnFingerDragEnd(0, _position);
		}

		var heldTime = Time.time - _downTime;
		if (OnFingerUp != null) OnFingerUp(0, _position, heldTime);
		if (!_dragging && heldTime <= TapMaxDuration)
		{
			if (OnFingerTap != null) OnFingerTap(0, _position);
		}
	}

	/// <summary>Once a frame: a finger that did not move this frame is stationary.</summary>
	private static void Tick()
	{
		if (!_down || _lastMoveFrame == Time.frameCount)
		{
			return;
		}

		if (!_stationary)
		{
			_stationary = true;
			_stationaryPosition = _position;
			_stationaryTime = Time.time;
			if (OnFingerStationaryBegin != null) OnFingerStationaryBegin(0, _position);
		}
		if (OnFingerStationary != null) OnFingerStationary(0, _position, Time.time - _stationaryTime);
	}

	private class Runner : MonoBehaviour
	{
		private void Update()
		{
			Tick();
		}
	}
}
