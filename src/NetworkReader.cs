/*
 * Reads a NetworkStream on a background thread, adds the bytes to a MemoryStream, and splits them
 * into length-prefixed events that EventParser parses. Each event starts with two Int32 values
 * read through BEBinaryReader: the first is skipped and the second is the event length. When the
 * controller's ProcessEvents is set, each event goes to OnEvent; otherwise only PlayerConnected is
 * passed on, and player-info and leave events update PlayerInfos. Read or parse failures queue
 * OnConnectionLost on the main thread through ThreadProcessor and end the thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Assets.Scripts.Tools;
using System.IO;

public class NetworkReader
{
	NetworkWorker _controller;
	NetworkStream _stream;
	Thread _thread;

	/// <summary>
	/// Holds the bytes from one Stream.Read call, at most 8096.
	/// </summary>
	byte[] _byteBuffer = new byte[8096];
	BEBinaryReader _reader;
	/// <summary>
	/// Collects received bytes: BufferEnd marks how far they have been written, and Position marks
	/// how far parsing has got.
	/// </summary>
	MemoryStream _readBuffer;

	/// <summary>
	/// Checked by both read loops; Stop clears it.
	/// </summary>
	bool _shouldRun = true;

	/// <summary>
	/// Count of bytes written into _readBuffer; it goes back to 0 once everything has been parsed.
	/// </summary>
	public int BufferEnd { get; private set; }

	/// <summary>
	/// Filled only while the controller's ProcessEvents is false, keyed by PlayerInfo.Id.
	/// </summary>
	public Dictionary<int, PlayerInfo> PlayerInfos { get; set; }

	public NetworkReader( NetworkWorker controller, NetworkStream stream )
	{
		_controller = controller;
		_stream = stream;

		_readBuffer = new MemoryStream();
		_reader = new BEBinaryReader( _readBuffer );
        // The thread starts in the constructor, so reading begins as soon as the object exists.
        _thread = new Thread(Read);
		_thread.Start();
	}

	void Read( object item )
	{
		// eventLength and eventReady are kept across passes, so a header that was read before its
		// body arrived is not read again.
		var eventLength = 0;
		var eventReady = false;

		BufferEnd = 0;

		while ( _shouldRun )
		{
			// Saves the parse position so that, after new bytes are written at BufferEnd, Position
			// goes back to the first unparsed byte.
			var readIndex = _readBuffer.Position;
			try
			{
				int numBytesGet;
				while ( ( numBytesGet = _stream.Read(_byteBuffer, 0, _byteBuffer.Length) ) > 0 )
				{
					if ( numBytesGet == -1 )
					{
						throw new InvalidOperationException( "Socket.Receive() received -1 bytes" );
					}
					_readBuffer.Position = BufferEnd;
					
					// write new bytes at end
					_readBuffer.Write( _byteBuffer, 0, numBytesGet );
					BufferEnd += numBytesGet;

					// Keeps reading while more data is already waiting, so one pass can collect
					// several chunks.
					if ( !_stream.DataAvailable )
					{
						break;
					}
				}
				// A Read that returns 0 means the remote side closed the connection, which the
				// catch below treats as a lost connection.
				if ( numBytesGet == 0 )
				{
					throw new IOException( "Connection closed by remote host" );
				}
				_readBuffer.Position = readIndex;

			}
			catch (Exception e)
			{
				Logger.LogError( e.ToString() );
				// Connection loss is reported only while the stream can still be read; either way
				// the thread leaves its loop.
				if ( _stream.CanRead )
				{
					ThreadProcessor.AddTask( () => _controller.OnConnectionLost(true), ThreadProcessor.Priority.MainThread );
				}
				break;
			}

			//here we try to read event from buffer. We can catch no data in buffer when breaking from the loop above
			//because we reach end of socket only when connection lost or data corrupted
			var leaveSocketReadingLoop = false;
			
			// The for loop parses up to ten events, and the while loop repeats it until data runs
			// short, so a pass parses every complete event in the buffer.
			while ( !leaveSocketReadingLoop && _shouldRun )
			{
				const int maxTries = 10;

				for ( var i = 0; i < maxTries; i++ )
				{
					//wait for total event length
					if ( !eventReady )
					{
						// Needs 8 header bytes. E.g. 20 buffered bytes with a length field of 12:
						// the header moves Position to 8, 12 bytes remain, and the event is
						// parsed. A length of zero or less is only logged, and the next 8 bytes
						// are read as a new header.
						if ( ( BufferEnd - _readBuffer.Position ) >= 8 )
						{
							_reader.ReadInt32();
							eventLength = _reader.ReadInt32();
							if ( eventLength > 0 )
							{
								eventReady = true;
							}
							else
							{
								Logger.LogWarning("Zero size event! readBuffer pos ", _readBuffer.Position.ToString(), ", read buffer length " + _readBuffer.Length, ", buf length " + BufferEnd );
							}
						}
						else
						{
							leaveSocketReadingLoop = true;
							break;
						}
					}
					
					if ( eventReady )
					{
						if ( ( BufferEnd - _readBuffer.Position ) >= eventLength )
						{
							ClientGameEvent message;
							try
							{
								message = EventParser.Parse( _reader );
							}
							catch (Exception e)
							{
								Logger.Log( ( BufferEnd - _readBuffer.Position ).ToString(), " >= ", eventLength.ToString() );
								Logger.LogError( e.ToString() );
								if ( _stream.CanRead )
								{
									ThreadProcessor.AddTask( () => _controller.OnConnectionLost(true), ThreadProcessor.Priority.MainThread );
								}
								// A parse failure ends the thread outright, after connection loss
								// has been queued if the stream is still readable.
								return;
							}
							
							// A null message leaves eventReady set, so the next try parses again
							// with the same length.
							if ( message != null )
							{
								if (_controller.ProcessEvents)
								{
									_controller.OnEvent(message);
								}
								else
								{
									switch ((GameEventType)message.EventType)
									{
										case GameEventType.PlayerConnected:
											_controller.OnEvent(message);
											break;
										case GameEventType.PlayersInfoResponse:
										case GameEventType.PlayerInfoUpdated:
											var playersInfo = ( (PlayersInfoEvent)message ).PlayersInfo;
											// The first list creates the dictionary; later lists
											// replace or add entries by Id.
											if (PlayerInfos == null)
											{
												PlayerInfos = playersInfo.ToDictionary( pl => pl.Id );
                                        }
											else
											{
												for (int j = 0; j < playersInfo.Count; j++)
												{
													if (PlayerInfos.ContainsKey(playersInfo[j].Id))
													{
														PlayerInfos[playersInfo[j].Id] = playersInfo[j];
                                                    }
													else
													{
														PlayerInfos.Add(playersInfo[j].Id, playersInfo[j]);
													}
												}
											}
											break;
										case GameEventType.PlayerDisconnected:
										case GameEventType.PlayerLeftRoom:
											// Both event types are cast to
											// PlayerDisconnectedEvent, and the leaving player's
											// info is removed if present.
											var id = ( (PlayerDisconnectedEvent)message ).getEnemyId();
											if (PlayerInfos != null && PlayerInfos.ContainsKey(id))
											{
												PlayerInfos.Remove(id);
                                            }
											break;
									}
								}
								// Done reading event, reset ready flag
								eventReady = false;
							}
							
						}
						else
						{
							leaveSocketReadingLoop = true;
							break;
						}
					}
				}
			}
			
			// buffer is empty now, reset index
			if ( _readBuffer != null && BufferEnd != 0 && _readBuffer.Position == BufferEnd )
			{
				_readBuffer.Position = BufferEnd = 0;
			}
		}
	}
	
	/// <summary>
	/// Closes the reader and the stream before clearing _shouldRun; the CanRead checks in Read
	/// decide whether a failure this causes is reported as connection loss.
	/// </summary>
	public void Stop()
	{
		if ( _reader != null )
		{
			_reader.Close();
		}

		if ( _stream != null )
		{
			_stream.Close();
		}

		_shouldRun = false;
	}
}
