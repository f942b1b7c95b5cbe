/*
 * Wraps the single active NetworkWorker. Connect finds that worker and subscribes to it once, and
 * later calls reuse it. Incoming event queues are drained into OnReceived, which subclasses
 * override and which raises ErrorReceived for negative error codes. Send, the ping calls and the
 * ProcessEvents setter use the worker directly, so Connect must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;


public abstract class Client
{
	private NetworkWorker _worker;
	private bool _processEvents = true;

	public virtual bool Connect(string host, int port, int recvTimeout = 2000)
	{
		if (_worker == null)
		{
			// Single throws unless exactly one active NetworkWorker exists; the handlers are
			// attached only here, so reconnecting adds no duplicates.
			_worker = NGUITools.FindActive<NetworkWorker>().Single();
			_worker.EventsReceived += WorkerOnEventReceived;
			_worker.ConnectionLost += WorkerOnConnectionLost;
			_worker.Reconnected += WorkerOnReconnected;
		}

		_worker.Connect(host, port, recvTimeout, 2000);

		// Returns true whatever the worker's connect does; IsConnected reports the actual state.
		return true;
	}

	protected abstract void WorkerOnConnectionLost();

	protected abstract void WorkerOnReconnected();

	public virtual void Disconnect()
	{
		if (_worker != null)
			_worker.Disconnect();

	}
	public virtual void HardDisconnect()
	{
		if (_worker != null)
			_worker.HardDisconnect(false);
	}

	private void WorkerOnEventReceived(Queue<ClientGameEvent> clientGameEvents)
	{
		if (!_processEvents || clientGameEvents == null)
			return;

		while (clientGameEvents.Count > 0)
		{
			ClientGameEvent ev;
			// Only the Dequeue is done under the queue's lock, and OnReceived runs outside it, so
			// handlers don't hold the lock.
			lock (clientGameEvents) ev = clientGameEvents.Dequeue();
			OnReceived(ev);
		}
	}

	public void Send(ClientGameEvent @event)
	{
		_worker.Send(@event);
	}

	public bool IsConnected
	{
		get
		{
			return _worker != null && _worker.IsConnected;
		}
	}

	public bool ProcessEvents
	{
		get
		{
			return _processEvents;
		}
		set
		{
			_processEvents = value;
			_worker.ProcessEvents = value;

			// Turning processing back on first delivers any PlayerInfos the worker holds as one
			// PlayersInfoEvent. It then clears them so they aren't delivered twice, and drains the
			// worker's Incoming queue.
			if (_processEvents)
			{
				if (_worker.PlayerInfos != null)
					OnReceived(new PlayersInfoEvent(_worker.PlayerInfos.Values.ToList()));

				_worker.PlayerInfos = null;
				WorkerOnEventReceived(_worker.Incoming);
			}
		}
	}

	protected virtual void OnReceived(ClientGameEvent @event)
	{
		// An override that skips this base call stops ErrorReceived from firing.
		var error = @event.GetError();
		if (error < 0)
			DoErrorReceived(@event);
	}

	public event Action<ClientGameEvent> ErrorReceived;

	private void DoErrorReceived(ClientGameEvent ev)
	{
		if (ErrorReceived != null)
			ErrorReceived(ev);
	}

	public void StartPing()
	{
		_worker.StartPing();
	}

	public void StopPing()
	{
		_worker.StopPing();
	}
}
