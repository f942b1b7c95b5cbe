/*
 * Runs only in multiplayer mode as a single scene-wide instance that connects the Multiplayer
 * network layer to the local scene. It shows remote players as pooled Enemy objects keyed by id,
 * applies remote block changes to the Map, and sends local block edits, input actions, profile
 * changes and position updates to the server. Awake builds the dictionary and pool, Start
 * subscribes the handlers, and OnDestroy detaches the Multiplayer and profile handlers and
 * disconnects. Position updates are throttled: a new location goes out only after the previous one
 * was acknowledged or MoveTimeout seconds have passed. The chat, abuse-report and popup windows
 * turn off the HUD and input while open, and their close handlers turn them back on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Enums;
using Assets.Scripts.Tools;
using UnityEngine;

public class MultiplayerGame : MonoBehaviour
{
	#region Constants
	/// <summary>
	/// Seconds Update waits for a PlayerMovedResponse before it sends anyway; e.g. a send at
	/// Time.time 10.0 with no reply allows the next send once Time.time passes 15.0.
	/// </summary>
	private const int MoveTimeout = 5;
	#endregion

	#region Fields
	public Enemy EnemyPrefab;
	private HUD _hud;
	public Map Map;
	public PlayerInput UserInput;
	public MapOptimizer MapOptimizer;
	/// <summary>
	/// Makes the next Update send the location even when GetCurrentPositionAndRotation reports no
	/// change; it is set from that call after the initial map build and cleared once a location is
	/// sent.
	/// </summary>
	public bool IsPlayerLocationChangedFirstTime;
	/// <summary>
	/// Time of the last MyLocationChanged call, used with MoveTimeout in Update.
	/// </summary>
	private float _lastMoveTimeSent;
	/// <summary>
	/// Starts true so the first position can be sent without waiting; each send sets it false, and
	/// InstancePlayerMovedResponse sets it true again.
	/// </summary>
	private bool _moveRespReceived = true;
	/// <summary>
	/// True while the chat input window is open: set in NewMessageWndShow, cleared in
	/// ChatInputWindowOnClosed.
	/// </summary>
	private bool _chatWndIsShowing;
	/// <summary>
	/// True while the report-abuse window is open: set in ShowAbuseWindow, cleared in
	/// ReportAbuseWndOnClosed.
	/// </summary>
	private bool _reportAbuseIsShowing;
	/// <summary>
	/// AddEnemy takes Enemy objects from this pool with Get, and RemoveEnemy returns them with Put.
	/// </summary>
	private GameObjectPool<Enemy> _enemiesCache;
	#endregion

	#region Properties
	/// <summary>
	/// Remote players currently shown, keyed by PlayerInfo.Id; AddEnemy skips ids already present,
	/// so each id has one Enemy.
	/// </summary>
	public Dictionary<int, Enemy> Enemies { get; private set; }

	public static MultiplayerGame Instance { get; private set; }
	#endregion

	#region Events handling
	private void Awake ()
	{
		// Outside multiplayer mode the component destroys itself and returns before Instance,
		// Enemies or the pool are set up.
		if ( !Globals.IsMultiplayerMode )
		{
			Destroy(this);
			return;
		}
		
		// A second instance throws instead of replacing the first, so Instance keeps pointing to
		// the first component to reach this line.
		if ( Instance == null )
		{
			Instance = this;
		}
		else
		{
			throw new InvalidOperationException( "Duplicate MultiplayerGame" );
		}

		NetworkWorker.PingTimeout = 30;
		NetworkWorker.ConnectTimeout = 30;

		Enemies = new Dictionary<int, Enemy>();

		// Creates a scene object named "Enemies" with a UIPanel and hands it to the pool along
		// with the enemy prefab.
		var obj = new GameObject("Enemies", typeof(UIPanel));
		_enemiesCache = new GameObjectPool<Enemy>(EnemyPrefab.gameObject, obj, 0, 40);
	}

	private void OnDestroy ()
	{
		if ( Globals.IsMultiplayerMode )
		{
			// Sets ProcessEvents back to true, the same value MapOptimizerInitialBuildCompleted
			// sets once the map is built.
			Multiplayer.Instance.ProcessEvents = true;
		}
		ChatHistory.Clear();
		Multiplayer.Instance.ChatMsgReceived -= ShowChatMessage;
		Multiplayer.Instance.ChatMsgReceived -= ChatHistory.Add;
		Multiplayer.Instance.PlayerMovedResponse -= InstancePlayerMovedResponse;
		Multiplayer.Instance.PopupMessage -= MultiplayerOnPopupMessage;
		Multiplayer.Instance.PlayersListReceived -= InstanceOnPlayersListReceived;
		Multiplayer.Instance.EnemyMoved -= InstanceOnEnemyMoved;
		Multiplayer.Instance.EnemyActioned -= InstanceOnEnemyActioned;
		Multiplayer.Instance.PlayerJoinedRoom -= InstanceOnPlayerJoinedRoom;
		Multiplayer.Instance.PlayerLeftRoom -= InstanceOnPlayerLeftRoom;
		Multiplayer.Instance.ModifiedBlocks -= InstanceOnModifiedBlocks;
		Multiplayer.Instance.ModifiedBlock -= InstanceOnModifiedBlock;
		Multiplayer.Instance.GraphicsInitializedResponse -= MultiplayerOnGraphicsInitializedResponse;
		Multiplayer.Instance.ConnectionLost -= MultiplayerOnConnectionLost;
		OptionsStorage.ProfileChanged -= OptionsStorageOnProfileChanged;
		Multiplayer.Instance.PlayerInfoUpdated -= MultiplayerOnPlayerInfoUpdated;

		// Closes a connection that is still open when this component goes away.
		if (Multiplayer.Instance.IsConnected)
		{
			Multiplayer.Instance.HardDisconnect();
		}
		Instance = null;
	}


	/// <summary>
	/// RefreshEnemies runs after the subscriptions, so players that Multiplayer.Instance.Enemies
	/// already holds get an Enemy even though no join event will arrive for them.
	/// </summary>
	private void Start ()
	{
		MapOptimizer.InitialBuildCompleted += MapOptimizerInitialBuildCompleted;
		HUD.Instance.ReportAbuseBtnClick += ShowAbuseWindow;
		HUD.Instance.ChatBtnClick += NewMessageWndShow;

		Multiplayer.Instance.ChatMsgReceived += ShowChatMessage;
		Multiplayer.Instance.ChatMsgReceived += ChatHistory.Add;
		Multiplayer.Instance.PlayerMovedResponse += InstancePlayerMovedResponse;
		Multiplayer.Instance.PopupMessage += MultiplayerOnPopupMessage;
		Multiplayer.Instance.PlayersListReceived += InstanceOnPlayersListReceived;
		Multiplayer.Instance.EnemyMoved += InstanceOnEnemyMoved;
		Multiplayer.Instance.EnemyActioned += InstanceOnEnemyActioned;
		Multiplayer.Instance.PlayerJoinedRoom += InstanceOnPlayerJoinedRoom;
		Multiplayer.Instance.PlayerLeftRoom += InstanceOnPlayerLeftRoom;
		Multiplayer.Instance.ModifiedBlocks += InstanceOnModifiedBlocks;
		Multiplayer.Instance.ModifiedBlock += InstanceOnModifiedBlock;
		Multiplayer.Instance.GraphicsInitializedResponse += MultiplayerOnGraphicsInitializedResponse;
		Multiplayer.Instance.ConnectionLost += MultiplayerOnConnectionLost;

		UserInput.Build += UserInputBuild;
		UserInput.DigStart += UserInputDigStart;
		UserInput.DigStop += UserInputDigStop;

		Map.SetBlockEvent += InstanceSetBlock;

		OptionsStorage.ProfileChanged += OptionsStorageOnProfileChanged;
		Multiplayer.Instance.PlayerInfoUpdated += MultiplayerOnPlayerInfoUpdated;

		RefreshEnemies();
		_hud = HUD.Instance;
	}
	#endregion

	#region Private methods

	/// <summary>
	/// When chat is off in options, system messages go to the separate system-messages window; all
	/// other messages, including system messages while chat is on, go to the chat window.
	/// </summary>
	private void ShowChatMessage(string message, bool isSystemMessage)
	{
		if (isSystemMessage && !OptionsStorage.EnableChat)
		{
			HUD.Instance.SystemMessagesWnd.Add(message);
		}
		else
		{
			HUD.Instance.ChatWnd.Add(message);
		}
	}

	/// <summary>
	/// Runs once because it removes its own subscription: it reports the current position through
	/// GraphicsInitialized, and only after that turns on ProcessEvents.
	/// </summary>
	private void MapOptimizerInitialBuildCompleted ()
	{
		MapOptimizer.InitialBuildCompleted -= MapOptimizerInitialBuildCompleted;

		Vector3 position;
		float rotation;
		IsPlayerLocationChangedFirstTime = Player.Instance.GetCurrentPositionAndRotation(out position, out rotation);

		Multiplayer.Instance.GraphicsInitialized(Vector3.one, position, Vector3.up);

		Multiplayer.Instance.ProcessEvents = true;
	}

	/// <summary>
	/// Sends only when graphics are initialized and either the player moved or the first-time flag
	/// is set; the facing direction sent comes from Angles.GetAt(rotation).
	/// </summary>
	private void Update ()
	{
		if ( _moveRespReceived || ( Time.time - _lastMoveTimeSent > MoveTimeout ) )
		{
			if ( Multiplayer.Instance.GraphicsInnited )
			{
				var movingChanged = false;

				Vector3 position;
				float rotation;
				movingChanged = Player.Instance.GetCurrentPositionAndRotation(out position, out rotation);

				if ( movingChanged || IsPlayerLocationChangedFirstTime )
				{
					IsPlayerLocationChangedFirstTime = false;
					var at = Angles.GetAt( rotation );
					Multiplayer.Instance.MyLocationChanged( position, at );
					_lastMoveTimeSent = Time.time;
					_moveRespReceived = false;
				}
			}
		}
	}

	/// <summary>
	/// A repeated join for an id already present keeps the existing Enemy and its old Info.
	/// </summary>
	private void AddEnemy( PlayerInfo enemyInfo )
	{
		if (Enemies.ContainsKey(enemyInfo.Id))
		{
			return;
		}

		var newEnemy = _enemiesCache.Get();
		newEnemy.Info = enemyInfo;
		Enemies.Add(enemyInfo.Id, newEnemy);
	}

	/// <summary>
	/// Ids that are not in Enemies are ignored; otherwise the player's chat history is cleared by
	/// name before the object goes back to the pool.
	/// </summary>
	private void RemoveEnemy( int id )
	{
		Enemy enemyToRemove;
		if ( Enemies.TryGetValue( id, out enemyToRemove ) )
		{
			ChatHistory.Remove(enemyToRemove.Info.Name);
			_enemiesCache.Put(enemyToRemove);
			Enemies.Remove( id );
		}
	}

	/// <summary>
	/// Only players already in Enemies are updated; info for an unknown id is dropped, and no Enemy
	/// is created for it.
	/// </summary>
	private void MultiplayerOnPlayerInfoUpdated(PlayerInfo enemyInfo)
	{
        Enemy enemy;
		if ( Enemies.TryGetValue( enemyInfo.Id, out enemy ) )
		{
			enemy.UpdateInfo(enemyInfo);
		}
	}

	/// <summary>
	/// Removes its own subscription and restores the HUD and input before acting on the button. OK
	/// with a non-empty message sends it with the window's ColorHex in front; any button other than
	/// OK or Cancel throws.
	/// </summary>
	private void ChatInputWindowOnClosed( string message, ChatInputMessageWindow.WindowButtonType result )
	{
		_chatWndIsShowing = false;
		_hud.ChatInputWindow.Closed -= ChatInputWindowOnClosed;
		SetControlsState( true );
		UserInput.Lock = false;
		switch ( result )
		{
		case ChatInputMessageWindow.WindowButtonType.CancelButton:
			break;
		case ChatInputMessageWindow.WindowButtonType.OkButton:
			if ( !string.IsNullOrEmpty( message ) )
			{
				Logger.LogWarning( "SendNewChatMessage: ", message );
				Multiplayer.Instance.SendChatMessage( _hud.ChatInputWindow.ColorHex + message );
			}
			break;
		default:
			throw new ArgumentOutOfRangeException( "result" );
		}
	}

	private void SetControlsState(bool state)
	{
		HUD.Instance.Enabled = state;
		SetInputState(state);
	}

	/// <summary>
	/// Turning input on is delayed by 0.01 s through DelayedStart, while turning it off is
	/// immediate and also sets strafing and forward to zero, so the player stops instead of
	/// carrying on with the last movement.
	/// </summary>
	private void SetInputState(bool state)
	{
		HUD.Instance.MediaShare.Enabled = state;
		if (state)
		{
			this.DelayedStart(() => UserInput.Enabled = true, 0.01f);
		}
		else
		{
			UserInput.Enabled = false;
			Player.Instance.SetStrafingAndForward(0, 0);
		}
	}

	/// <summary>
	/// Actions from ids that are not in Enemies are ignored.
	/// </summary>
	private void InstanceOnEnemyActioned( PlayerAction obj )
	{
		Enemy enemy;
		if ( Enemies.TryGetValue( obj.playerId, out enemy ) )
		{
			enemy.Action( obj.action );
		}
	}

	/// <summary>
	/// Stores the received camera in the enemy's Info before Move(true), so Move sees the new
	/// position; unknown ids are ignored.
	/// </summary>
	private void InstanceOnEnemyMoved(MultiplayerCamera multiplayerCamera)
	{
		Enemy enemy;
		if ( Enemies.TryGetValue( multiplayerCamera.playerId, out enemy ) )
		{
			enemy.Info.Camera = multiplayerCamera;
			enemy.Move( true );
		}
	}

	private void InstanceOnPlayerLeftRoom( int id )
	{
		RemoveEnemy( id );
	}

	/// <summary>
	/// Ignores the received list and re-syncs from Multiplayer.Instance.Enemies.
	/// </summary>
	private void InstanceOnPlayersListReceived( List<PlayerInfo> playerInfos )
	{
		RefreshEnemies();	
	}

	private void InstanceOnModifiedBlock(BlockInfo blockInfo)
	{
		// Builds the world block position from the chunk x/z coordinates plus the in-chunk x, y,
		// z, each cast to int.
		var position = Chunk.ToWorldPosition(new Vector2i(blockInfo.chunkX, blockInfo.chunkZ), new Vector3i((int)blockInfo.x, (int)blockInfo.y, (int)blockInfo.z));
		// Block type 0 means removal; any other type is placed with its data and the map
		// recomputed.
		if (blockInfo.blockType != 0)
		{
			var client = new BlockData(blockInfo.blockType, blockInfo.BlockData, 1, 1);
			Map.SetBlockAndRecompute(client, position, true);
		}
		else
		{
			Map.RemoveBlock(position);
		}
		CheckPlayerOverlapped(position);
	}

	private void CheckPlayerOverlapped(Vector3i point)
	{
		if (Vector3i.Unity2MapPosition(Player.Instance.Position) == point)
		{
		}
		else if (Vector3i.Unity2MapPosition(Player.Instance.Position + Vector3.up) == point)
		{
		}
	}

	/// <summary>
	/// Applies the blocks in list order, so a later entry for the same position overrides an
	/// earlier one.
	/// </summary>
	private void InstanceOnModifiedBlocks( List<BlockInfo> blockInfos )
	{
		for (int index = 0; index < blockInfos.Count; index++)
		{
			InstanceOnModifiedBlock(blockInfos[index]);
		}
	}

	private void InstanceOnPlayerJoinedRoom( PlayerInfo playerInfo )
	{
		AddEnemy( playerInfo );
	}

	/// <summary>
	/// Allows Update to send the next position right away instead of waiting for MoveTimeout.
	/// </summary>
	private void InstancePlayerMovedResponse()
	{
		_moveRespReceived = true;
	}

	/// <summary>
	/// Sends each local map edit to the server with both the new and the previous block id and
	/// data.
	/// </summary>
	private void InstanceSetBlock( Vector3i cursorPos, byte blockId, byte prevBlockId, byte blockData, byte prevBlockData )
	{
		Multiplayer.Instance.SetBlock( cursorPos, blockId, prevBlockId, blockData, prevBlockData );
	}

	/// <summary>
	/// Closes the game menu, the players list and the store if they are open, shows the text as a
	/// warning, and keeps controls off until PopupWndOnClosed turns them back on.
	/// </summary>
	private void MultiplayerOnPopupMessage( string s )
	{
		if (GameMenuWnd.IsShowing)
		{
			_hud.GameMenuWnd.Close();
		}
		if (PlayersListWnd.IsShowing)
		{
			_hud.PlayersListWnd.Close();
		}
		if (StoreWnd.IsShowing)
		{
			_hud.StoreWnd.Close();
		}
		HUD.Instance.MessageWnd.Show( LangResources.Messages.Warning, s );
		HUD.Instance.MessageWnd.Closed += PopupWndOnClosed;
		SetControlsState( false );
		Player.Instance.SetStrafingAndForward(0, 0);
	}

	private void MultiplayerOnGraphicsInitializedResponse()
	{
		// Pinging starts only after the server has answered GraphicsInitialized.
		Multiplayer.Instance.StartPing();
	}

	/// <summary>
	/// Removes its own subscription, so it handles at most one loss; an open abuse report is closed
	/// as Cancel.
	/// </summary>
	private void MultiplayerOnConnectionLost()
	{
		Multiplayer.Instance.ConnectionLost -= MultiplayerOnConnectionLost;
		if (ReportAbuseWnd.IsShowing)
		{
			_hud.ReportAbuseWnd.Close(ReportAbuseWnd.Result.Cancel);
		}
	}

	private void NewMessageWndShow()
	{
		_chatWndIsShowing = true;
		// The message limit is 48 minus the player name's length; e.g. a 10-character name leaves
		// 38 characters.
		var maxMessageSize = 48 - OptionsStorage.PlayerName.Length;
		var message = Language.Get( "MultiplayerGame_YOUR_MESSAGE" );
		var info = Language.Get( "MultiplayerGame_ENTER_MESSAGE" );
		_hud.ChatInputWindow.Show( info, maxMessageSize);
		_hud.ChatInputWindow.Closed += ChatInputWindowOnClosed;
		UserInput.Lock = true;

		SetControlsState(false);
	}

	private IEnumerator SetChatWndPos()
	{
		yield return null;//let UIPanel and UIWidget compute size
		yield return null;
		yield return null;

		var pos = HUD.Instance.ChatInputWindow.Position;
		// Puts the window's top area near the top of the screen; e.g. NGUI height 768, window
		// height 200 and margin 10 give y = 384 - 100 - 10 = 274.
		pos.y = Tools.NGUIScreenResolution.y * 0.5f - HUD.Instance.ChatInputWindow.Height * 0.5f - Tools.SmallMargin;
		HUD.Instance.ChatInputWindow.Position = pos;
	}

	private void PopupWndOnClosed( DefaultWnd.Result result )
	{
		HUD.Instance.MessageWnd.Closed -= PopupWndOnClosed;
		SetControlsState( true );
	}

	/// <summary>
	/// Enemies missing locally are added from the pool, and existing ones get fresh Info and
	/// Move(false); local enemies that Multiplayer no longer lists are not removed here.
	/// </summary>
	private void RefreshEnemies()
	{
		foreach ( var playerInfo in Multiplayer.Instance.Enemies )
		{
			Enemy enemy;
			Enemies.TryGetValue( playerInfo.Key, out enemy );
			if (enemy == null)
			{
				AddEnemy( playerInfo.Value );
			}
			else
			{
				enemy.Info = playerInfo.Value;
				enemy.Move( false );
			}
		}
	}

	private void ReportAbuseWndOnClosed( ReportAbuseWnd.Result result )
	{
		_reportAbuseIsShowing = false;
		HUD.Instance.ReportAbuseWnd.Closed -= ReportAbuseWndOnClosed;
		SetControlsState( true );
		UserInput.Lock = false;

		switch ( result )
		{
		case ReportAbuseWnd.Result.Cancel:
			break;
		case ReportAbuseWnd.Result.Report:
			// The reported player is the PlayerInfo attached to the selected list item, and the
			// complaint is the text in the input field.
			var playerId = _hud.ReportAbuseWnd.SelectedItem.GetValue<PlayerInfo>().Id;
			var complain = _hud.ReportAbuseWnd.Input.value;
			Multiplayer.Instance.ReportAbuse( playerId, complain );
			break;
		default:
			throw new ArgumentOutOfRangeException( "result" );
		}
	}

	private void ShowAbuseWindow()
	{
		SetControlsState( false );
		UserInput.Lock = true;
		_reportAbuseIsShowing = true;

		Player.Instance.SetStrafingAndForward(0, 0);
		// The list shows the PlayerInfo values of Multiplayer.Instance.Enemies, not the local
		// Enemies dictionary.
		HUD.Instance.ReportAbuseWnd.Show( Multiplayer.Instance.Enemies.Select(x => x.Value).ToList() );
		HUD.Instance.ReportAbuseWnd.Closed += ReportAbuseWndOnClosed;
		SetControlsState( false );
		UserInput.Lock = true;
	}

	/// <summary>
	/// Local build and dig input are turned into Click, HoldStart and HoldFinish actions; the ray
	/// is not sent.
	/// </summary>
	private void UserInputBuild(Ray obj)
	{
		Multiplayer.Instance.ActionPerform( ActionType.Click );
	}

	private void UserInputDigStart(Ray ray)
	{
		Multiplayer.Instance.ActionPerform( ActionType.HoldStart );
	}

	private void UserInputDigStop(Ray? ray)
	{
		Multiplayer.Instance.ActionPerform( ActionType.HoldFinish );
	}

	/// <summary>
	/// Destroys each enemy's GameObject; the entries in Enemies stay in place.
	/// </summary>
	public void DestroyEnemies()
	{
		for (int i = 0; i < Enemies.Values.Count; i++)
		{
			Destroy(Enemies.Values.ToList()[i].gameObject);
		}
	}

	/// <summary>
	/// Sends the current player name and skin to the server whenever the profile changes.
	/// </summary>
	private void OptionsStorageOnProfileChanged()
	{
		Multiplayer.Instance.UpdateProfile( OptionsStorage.PlayerName, OptionsStorage.Skin );
	}
	#endregion
}
