/*
 * Keeps one TCP connection to a game server and turns it into queued game events for the main
 * thread. Connect resolves the host and blocks up to five seconds for the asynchronous connect. It
 * then builds a NetworkReader and NetworkWriter over the socket stream and starts two coroutines:
 * one hands the incoming queue to EventsReceived every 0.1 s, the other pings and watches for
 * silence. Outgoing events pass through Send to the writer thread, and incoming ones arrive
 * through OnEvent. A lost connection goes through OnConnectionLost, which either starts
 * ReconnectCoroutine or raises ConnectionLost.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

public class NetworkWorker : MonoBehaviour {
    private const int MaxIdleTime = 120;
    private const int TimeoutMSec = 5000;
    private const string PingCoroutineName = "PingCoroutine";
    private const string ReconnectHost = "game-server.example";

    private static NetworkWorker _instance;
    private Queue<ClientGameEvent> _incoming;
    private TcpClient _socket;
    private int _timeout;
    private bool _sending;

    private string _host;
    private int _port;
    private int _recvTimeout;
    private int _connectionCount;
    private float _lastSendTime;
    private bool _pingResponseReceived;
    private float _lastUsefulEvSendTime;
    private bool _canReconnect = true;
    private bool _processEvents = true;
    private SslStream _sslStream;
    private string _ip;
    private bool _reconnecting;
    private readonly Multiplayer _multiplayer = Multiplayer.Instance;
    private NetworkReader _networkReader;
    private NetworkWriter _networkWriter;

    /// <summary>
    /// Static, so every instance shares it. Connect resets it, and CallBackMethod sets it whether
    /// the connect succeeded or threw.
    /// </summary>
    private static readonly ManualResetEvent TimeoutObject = new ManualResetEvent(false);
    public static int PingTimeout = 30;
    public static int ConnectTimeout = 40;

    public event Action<Queue<ClientGameEvent>> EventsReceived;

    public event Action ConnectionLost;

    public event Action Reconnected;

    public event Action EventReceived;

    public bool IsConnected { get; private set; }

    public int ReadEventsCount {
        get { return _incoming.Count; }
    }

    /// <summary>
    /// Reconnect increments _connectionCount before each attempt, so this allows four attempts: at
    /// 3 a fourth attempt raises it to 4, and the next failure finds 4 &gt; 3 and falls through to
    /// ConnectionLost.
    /// </summary>
    public bool CanReconnect {
        get {
            return
                _canReconnect &&
                !string.IsNullOrEmpty(_multiplayer.JoinedRoomName) &&
                _connectionCount <= 3 && 
                Globals.IsGameMode;
        }
    }

    /// <summary>
    /// True while the last event that UsefullGameEvents.Contains accepted in Send went out under
    /// 120 s ago; an idle client is not reconnected.
    /// </summary>
    public bool HasUsefullGameEventsDueIdleTime {
        get { return Time.time - _lastUsefulEvSendTime < MaxIdleTime; }
    }

    public Queue<ClientGameEvent> Incoming {
        get { return _incoming; }
    }

    public bool ProcessEvents {
        get { return _processEvents; }
        set { _processEvents = value; }
    }

    void DoEventReceived()
    {
        if (EventsReceived != null)
        {
            EventsReceived(_incoming);
        }
    }

    /// <summary>
    /// HardDisconnect stores withReconnect in _canReconnect, so a call with false while still
    /// connected (the ping timeout path) also rules out reconnecting and clears the queue. The
    /// writer thread passes true. _connectionCount is reset only when ConnectionLost has a
    /// subscriber.
    /// </summary>
    public virtual void OnConnectionLost(bool withReconnect = false) {
        Logger.Log("OnConnectionLost ", withReconnect.ToString());
        if (IsConnected)
        {
            HardDisconnect(withReconnect);
        }
        if (CanReconnect && HasUsefullGameEventsDueIdleTime)
        {
            if (!_reconnecting) Reconnect();
            return;
        }
        if (ConnectionLost != null)
        {
            _connectionCount = 0;
            ConnectionLost();
        }
    }

    /// <summary>
    /// Keeps one instance alive across scene loads; a later duplicate destroys its own GameObject.
    /// </summary>
    private void Awake() {
        if (_instance != null && _instance != this) {
            Destroy(gameObject);
            return;
        }
        _instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public int BufferEnd { get; private set; }

    /// <summary>
    /// Skipped until the player has an id. The activity flag is cleared after sending, so the next
    /// ping reports only activity since this one.
    /// </summary>
    private void Ping() {
        if (_multiplayer.PlayerId == -1) return;
        Send(EventFactory.Ping(_multiplayer.PlayerId, _multiplayer.IsUserActive));
        _multiplayer.IsUserActive = false;
        Logger.Log(Logger.LogComponents.Network, "Ping send");
    }

    /// <summary>
    /// Blocks the caller for up to TimeoutMSec (5000 ms) whatever the timeout arguments are. Those
    /// become the socket's receive and send timeouts, and the send timeout also goes to the writer
    /// thread.
    /// </summary>
    public void Connect(string host, int port = 12530, int recvTimeout = 2000, int timeout = 2000) {
        if (string.IsNullOrEmpty(host)) {
            throw new ArgumentNullException("host");
        }

        _host = host;
        _port = port;
        _recvTimeout = recvTimeout;
        _timeout = timeout;

        TimeoutObject.Reset();

        _ip = Dns.GetHostAddresses(_host)[0].ToString();
        if(string.IsNullOrEmpty(_host))
        {
            throw new NullReferenceException("_host");
        }
        _socket = new TcpClient {
            ReceiveTimeout = _recvTimeout,
            SendTimeout = _timeout,
            NoDelay = true,
            LingerState = new LingerOption(true, 0),
            Client =
            {
                Blocking = true
            }
        };

        Debug.Log("Begin connect");
        _socket.BeginConnect(_ip, _port, CallBackMethod, _socket);
        // The wait also ends when the connect failed, because CallBackMethod signals in any case,
        // so Connected is checked before the socket is used.
        if (TimeoutObject.WaitOne(TimeoutMSec, false)) {
            Debug.Log("Timeout not reached");
            if (!_socket.Connected)
            {
                _socket.Close();
                throw new Exception("Failed to connect server.");
            }
        }
        else {
            Debug.Log("Timeout!!!");
            _socket.Close();
            throw new TimeoutException("TimeOut Exception");
        }
        IsConnected = true;

        _incoming = new Queue<ClientGameEvent>();

        _pingResponseReceived = true;
        // Stops any reader and writer left from an earlier connection before new ones wrap this
        // socket's stream.
        StopIO();
        _networkReader = new NetworkReader(this, _socket.GetStream());
        _networkWriter = new NetworkWriter(this, _socket.GetStream(), _timeout);
        StartCoroutine(ProcessReadEvents());
        StartPing();
    }

    /// <summary>
    /// EndConnect surfaces the connect error, which is only logged; the finally always releases
    /// Connect's wait.
    /// </summary>
    private static void CallBackMethod(IAsyncResult asyncResult) {
        try {
            var tcpClient = asyncResult.AsyncState as TcpClient;

            if (tcpClient != null && tcpClient.Client != null)
                tcpClient.EndConnect(asyncResult);
        }
        catch (Exception e) {
            Debug.LogException(e);
        }
        finally {
            TimeoutObject.Set();
        }
    }

    public void StopIO() {
        if(_networkReader != null) _networkReader.Stop();
        if(_networkWriter != null) _networkWriter.Stop();
    }

    /// <summary>
    /// Resets the ping clock so the first ping comes PingTimeout seconds later. Starting by name
    /// lets StopPing's StopCoroutine(string) stop it.
    /// </summary>
    public void StartPing() {
        _lastSendTime = Time.time;
        _pingResponseReceived = true;
        StartCoroutine(NetworkWorker.PingCoroutineName);
    }

    public void StopPing() {
        StopCoroutine(NetworkWorker.PingCoroutineName);
    }

    /// <summary>
    /// Checked once a second. _lastSendTime moves on every Send, so a ping goes out only after 30 s
    /// with no outgoing event. Once a ping is pending, 40 s from the last send with no
    /// PingResponseEvent counts as loss. Example: ping at t=100, no reply and no other sends, so
    /// loss comes at the first check after t=140.
    /// </summary>
    private IEnumerator PingCoroutine() {
        while (IsConnected) {
            if (_pingResponseReceived && Time.time - _lastSendTime > PingTimeout) {
                _pingResponseReceived = false;
                Ping();
            }
            else {
                if (!_pingResponseReceived && Time.time - _lastSendTime > ConnectTimeout) {
                    OnConnectionLost();
                }
            }

            yield return new WaitForSeconds(1);
        }
    }

    public void Disconnect() {
        StopCoroutine("ReconnectCoroutine");
        StartCoroutine(DisconnectCoroutine());
    }

    public void HardDisconnect(bool canReconnect = false) {
        StopAllCoroutines();
        // With canReconnect true, queued events are kept rather than cleared.
        if(!canReconnect && _incoming != null) {
            lock (_incoming) {
                _incoming.Clear();
            }
        }
        StopIO();
        GC.Collect();
        _canReconnect = canReconnect;
        IsConnected = false;
        try
        {
            if (_socket != null)
            {
                _socket.Close();
                _socket = null;
            }
        }catch (Exception e)
        {
            Logger.Log(Logger.LogComponents.Network,e.ToString());
            throw;
        }
    }

    private IEnumerator DisconnectCoroutine() {
        var beginTime = Time.time;
        // Polls every 50 ms while _sending is set and gives up after 3 s.
        while (_sending && Time.time - beginTime < 3) {
            yield return new WaitForSeconds(0.05f);
        }
        HardDisconnect();
    }

    /// <summary>
    /// The live queue is passed to EventsReceived, not a copy, and OnEvent enqueues under
    /// lock(_incoming), so handlers that drain it share that lock. While ProcessEvents is false
    /// nothing is raised and events pile up.
    /// </summary>
    private IEnumerator ProcessReadEvents() {
        while (IsConnected) {
            if (ProcessEvents && _incoming.Count > 0) {
                DoEventReceived();
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    public Dictionary<int, PlayerInfo> PlayerInfos
    {
        get { return _networkReader.PlayerInfos; }
        set { _networkReader.PlayerInfos = value; }
    }
    public void Send(ClientGameEvent @event) {
        if (@event == null) {
            throw new ArgumentNullException("event");
        }
        // When disconnected with no reconnect running, the event is dropped and loss handling
        // starts. During a reconnect it still goes to the current writer.
        if (!IsConnected && !_reconnecting) {
            OnConnectionLost();
            return;
        }
        _lastSendTime = Time.time;
        if (UsefullGameEvents.Contains(@event)) _lastUsefulEvSendTime = Time.time;
        _networkWriter.Send(@event);
        _sending = true;
    }

    private void Reconnect() {
        _connectionCount++;
        Logger.Log("Reconnect: ", _connectionCount.ToString());
        StopAllCoroutines();
        StartCoroutine("ReconnectCoroutine");
    }

    /// <summary>
    /// Waits 3 s before each attempt. A false result from _multiplayer.Connect or any exception
    /// counts as failure. _reconnecting is cleared in finally first, so OnConnectionLost(true) can
    /// start the next attempt, repeating until CanReconnect turns false.
    /// </summary>
    private IEnumerator ReconnectCoroutine() {
        _reconnecting = true;
        var failed = false;
        yield return new WaitForSeconds(3f);
        try {
            if (!IsConnected) {
                // Uses ReconnectHost when Constants.GameServer is null, and reuses the port and
                // receive timeout from the last Connect.
                var res = _multiplayer.Connect(Constants.GameServer ?? ReconnectHost, _port, _recvTimeout);
                failed = !res;

                if (res) {
                    OnReconnected();
                }
            }
        }
        catch (Exception e) {
            Logger.Log(e.Message);
            failed = true;
        }
        finally {
            _reconnecting = false;
            Logger.Log(_reconnecting.ToString());
        }
        if (failed) OnConnectionLost(true);
    }

    private void OnReconnected() {
        if (Reconnected != null) {
            Reconnected();
        }
    }

    /// <summary>
    /// Raises EventReceived for every event before queueing it. A PingResponseEvent also clears the
    /// pending ping and is then queued like any other.
    /// </summary>
    public void OnEvent(ClientGameEvent @event) {

        if (EventReceived != null)
        {
            EventReceived();
        }

        if (@event is PingResponseEvent) {
            _pingResponseReceived = true;
            Logger.Log("Ping response");
        }

        lock (_incoming) {
            _incoming.Enqueue(@event);
        }
    }

    private void OnApplicationQuit() {
        HardDisconnect(false);
    }
}
