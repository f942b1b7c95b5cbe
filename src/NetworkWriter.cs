/*
 * Serialises queued game events on a dedicated background thread and writes each one as a framed
 * packet to the socket stream. Send enqueues an event and wakes the thread through _waitSync.
 * Under the queue lock, the thread frames the head event in one reused memory buffer, writes it,
 * and only then dequeues it. Stop ends the loop, closes the buffer and stream, and wakes the
 * thread so it can exit.
 */
using System;
using System.Text;
using System.Threading;
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class NetworkWriter {
    private const int ActionPackageHeader = 28;

    private readonly NetworkWorker _controller;
    private readonly Stream _stream;
    private readonly BEBinaryWriter _writer;
    private Thread _thread;
    private readonly Queue<ClientGameEvent> _queue;
    private readonly int _timeout;
    private bool _shouldRun = true;
    private readonly AutoResetEvent _waitSync = new AutoResetEvent(false);

    public NetworkWriter(NetworkWorker controller, Stream stream, int timeout) {
        _controller = controller;
        _stream = stream;
        _writer = new BEBinaryWriter(new MemoryStream(5000), Encoding.UTF8);
        _timeout = timeout;
        _queue = new Queue<ClientGameEvent>();
        _thread = new Thread(Write);
        _thread.Start(null);
    }

    public bool Sending
    {
        get; private set;
    }

    /// <summary>
    /// Frame layout: int 28, then the int length that action.Write returns, then the body. If
    /// action.Write writes and returns 20, pos2 is 28 and the length field holds 20. Bytes past
    /// pos2 left over from a longer earlier packet are not sent.
    /// </summary>
    private void Write(object item) {
        while (_shouldRun) {
            while (true) {
                long pos2;
                lock (_queue) {
                    if (!_shouldRun || _queue.Count == 0) break;
                    var action = _queue.Peek();
                    _writer.BaseStream.Position = 0;
                    _writer.Write(ActionPackageHeader);
                    var pos1 = _writer.BaseStream.Position;
                    _writer.Write(0);
                    var actionLength = action.Write(_writer);
                    pos2 = _writer.BaseStream.Position;
                    _writer.BaseStream.Position = pos1;
                    _writer.Write(actionLength);
                    _writer.BaseStream.Position = 0;
                }

                long written = 0;
                // Packets over 512 bytes are only logged and still sent.
                if (pos2 > 512) Logger.Log(Logger.LogComponents.Network, "PACKET IS TOO BIG!!!");
                DateTime s = DateTime.Now;
                while (written != pos2 && _controller.IsConnected) {
                    try {
                        if ((DateTime.Now - s).TotalMilliseconds > _timeout)
                        {
                            _stream.Close();
                            throw new TimeoutException();
                        }
                        byte[] bytes = new byte[pos2];
                        _writer.BaseStream.Read(bytes, 0, bytes.Length);
                        _stream.Write(bytes, 0, bytes.Length);
                        written += bytes.Length;
                    }
                    catch (Exception e) {
                        Logger.Log(Logger.LogComponents.Network, e.ToString());
                        // Any failure, including the timeout, posts OnConnectionLost(true) to the
                        // main thread and ends this thread for good.
                        ThreadProcessor.AddTask(() => _controller.OnConnectionLost(true), ThreadProcessor.Priority.MainThread);
                        return;
                    }
                }
                lock (_queue) {
                    // Removed only after it was sent, so Sending stays true until the queue is
                    // drained.
                    if (_queue.Count > 0) _queue.Dequeue();
                    if (_queue.Count == 0) Sending = false;
                }
            }
            // Sleeps until Send or Stop sets the event.
            _waitSync.WaitOne();
        }
    }

    public void Stop()
    {
        _shouldRun = false;
        lock (_queue) {
            if(_writer != null) _writer.Close();
        }
        if(_stream != null) _stream.Close();
        lock (_queue) {
            _queue.Clear();
        }
        _waitSync.Set();
    }

    public void Send(ClientGameEvent action) {
        Sending = true;
        lock (_queue) {
            _queue.Enqueue(action);
        }
        _waitSync.Set();
    }
}
