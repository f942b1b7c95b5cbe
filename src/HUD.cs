/*
 * Runs the in-game overlay as a single scene-wide MonoBehaviour. It owns the on-screen buttons,
 * lazily created windows, the block-highlight cursor, the fade and damage overlays, and ad banner
 * placement. Awake registers the singleton and Start applies tablet scaling and records button
 * slots. An external Init call then starts InitCoroutine, which waits frames, wires button events,
 * sizes the hotbar, waits for the toolbox, lays out chat and handedness, and finally raises
 * Initialized. Button input passes through private handlers that drop it while the HUD is disabled
 * and then raise public events. SetEnabled switches groups of elements selected by HUDComponents
 * flags.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Scripts.Multiplayer;
using Assets.Scripts.Tools;
using UnityEngine;

public class HUD : MonoBehaviour
{
	/// <summary>
	/// Each member is a distinct bit, so groups combine with | and are tested with &amp;. All =
	/// 65535 sets every bit of the ushort, so it matches any group.
	/// </summary>
	[Flags]
	public enum HUDComponents : ushort
	{
		None = 0,
		Toolbox = 1,
		Cross = 2,
		TopButtons = 4,
		JumpButton = 8,
		FlyButton = 16,
		Joystick = 32,
		Cursor = 64,
		Stats = 128,
		Chat = 256,
		SneakButton = 512,
		PositionInfo = 1024,
		All = 65535
	}

	/// <summary>
	/// Base width of one hotbar slot, used when InitCoroutine works out how many hotkeys fit.
	/// </summary>
	private const int HotKeyItemWidth = 60;
	private const HUDComponents AllExceptToolbox = HUDComponents.All ^ HUDComponents.Toolbox;
	/// <summary>
	/// XOR clears one bit from All, for example 65535 ^ 256 = 65279, which is every group except
	/// chat.
	/// </summary>
	public const HUDComponents AllExceptChat = HUDComponents.All ^ HUDComponents.Chat;
	public const HUDComponents AllExceptCross = HUDComponents.All ^ HUDComponents.Cross;
	/// <summary>
	/// Stays 1 on phones and becomes 1.25 on tablets in Start, where HUD element scales are divided
	/// by it.
	/// </summary>
	private float _scaleGeneral = 1f;

	public event Action<MediaShareAction> MediaShareActionPerformed;

	public event Action ChatBtnClick;

	public event Action FlyBtnClick;

	public event Action<bool> JumpBtnPress;

	public event Action SneakBtnClick;

	public event Action<bool> SneakBtnPress;

	public event Action ReportAbuseBtnClick;

	public event Action MenuBtnClick;

	public event Action HelpBtnClick;

	public event Action StoreBtnClick;

	public event Action RemoveAdsBtnClick;

	public event Action Initialized;

	public event Action PlayersListBtnClick;

	public OnScreenMessagesScrollableWnd ChatWnd;

	public OnScreenMessagesWnd SystemMessagesWnd;

	public CubeCursor CubeCursorPrefab;

	public Joystick Joystick;

	public MediaShare MediaShare;

	public TweenColor FadeObject;

	public TweenColor DamageSpritePrefab;

	public Toolbox Toolbox;

	public UIPanel UiCameraPanel;

	public UISprite Cross;

	public Camera CurrentCamera;

	public LivesUI LivesUI;

	public HungerUI HungerUI;

	public ArmorUI ArmorUI;

	public PositionInfo PositionInfo;

	public AdsService AdsService;

	public Transform TopLeftButtons;

	public Transform TopRighButtons;

	public Transform PositionInfoTransform;
	[SerializeField]
	private UIButtonAdv _chatButton;
	[SerializeField]
	private UIStateButton _flyButton;
	[SerializeField]
	private UIIconButton _jumpButton;
	[SerializeField]
	private UIStateButton _sneakButton;
	[SerializeField]
	private UIButtonAdv _menuButton;
	[SerializeField]
	private UIButtonAdv _storeButton;
	[SerializeField]
	private UIButtonAdv _toggleChatButton;
	[SerializeField]
	private UIButtonAdv _playerListButton;
	[SerializeField]
	private UIAnchor _bottomRightButtons;
	[SerializeField]
	private UIButtonAdv _helpButton;
	[SerializeField]
	private UIButtonAdv _storeWsButton;

	private CubeCursor _cubeCursor;

	private bool _isFlyMode;

	/// <summary>
	/// Block coordinate the cube cursor currently marks; null while the cursor is hidden.
	/// </summary>
	private Vector3i? _oldSelectPosition;

	private bool _bannerDisplayed;

	/// <summary>
	/// Set while a damage flash is running, so further hits do not restart it.
	/// </summary>
	private bool _isPlayerDamageShowing;

	private UIAnchor _chatAnchor;

	/// <summary>
	/// Horizontal space for the hotbar, in NGUI units: screen width minus the jump button width and
	/// the joystick width. It is set in InitCoroutine and passed to Toolbox layout.
	/// </summary>
	private float _availableLength;

	private bool _isSneakMode;

	/// <summary>
	/// Top and bottom slots for the jump and sneak buttons, captured in Start. The Left variants
	/// sit 80 units further right, and IsFlyMode swaps the buttons between the slots.
	/// </summary>
	private Vector3 _topButtonPosition;

	private Vector3 _bottomButtonPosition;

	private Vector3 _topButtonPositionLeft;

	private Vector3 _bottomButtonPositionLeft;

	/// <summary>
	/// Scale of the bottom-right button cluster after any tablet correction; a banner covering the
	/// HUD shrinks the cluster to 75% of this.
	/// </summary>
	private Vector3 _defaultButtonScale = Vector3.one;

	/// <summary>
	/// Anchor kind of the last placed banner; InitChatWindow re-shows the banner when it is
	/// attached to the stats.
	/// </summary>
	private Parent _advertisementParent;

	private DialogWnd _dialogWnd;

	private GameMenuWnd _gameMenuWnd;
	private EveryPlayMenuWnd _everyplayMenuWnd;

	private MessageWnd _messageWnd;

	private InputWnd _inputWnd;

	private ChatInputMessageWindow _chatInputWindow;

	private InputCheckboxWnd _inputCheckboxWnd;

	private ReportAbuseWnd _reportAbuseWnd;

	private PlayersListWnd _playersListWnd;

	private OptionsWnd _optionsWnd;

	private StoreWnd _storeWnd;

	private DieWnd _dieWnd;

	private Loader _loader;

	private TweenColor _damageSprite;

	public DialogWnd DialogWndPrefab;

	public GameMenuWnd GameMenuWndPrefab;
	public EveryPlayMenuWnd EveryPlayMenuWndPrefab;

	public InputWnd InputWndPrefab;

	public ChatInputMessageWindow ChatInputWindowPrefab;

	public InputCheckboxWnd InputCheckboxWndPrefab;

	public PlayersListWnd PlayersListWndPrefab;

	public MessageWnd MessageWndPrefab;

	public ReportAbuseWnd ReportAbuseWndPrefab;

	public ProgressBar ProgressBarPrefab;

	public OptionsWnd OptionsWndPrefab;

	public StoreWnd StoreWndPrefab;

	public HelpWnd HelpWndPrefab;

	public DieWnd DieWndPrefab;

	public Loader LoaderPrefab;

	/// <summary>
	/// Holds the value of the last SetEnabled call, whatever groups that call touched, so Enabled
	/// reports that value rather than the state of each group.
	/// </summary>
	private bool _enabled;

	/// <summary>
	/// Set by ToolboxOnInitialized; InitCoroutine polls it before laying out chat.
	/// </summary>
	private bool _toolboxInitialized;

	/// <summary>
	/// Screen y of the hotbars' top edge reported by the toolbox; used for input borders and for
	/// hotbar banner placement.
	/// </summary>
	private float _hotbarsTopY;

	private bool _fade;

	/// <summary>
	/// Each window property below instantiates its prefab under UiCameraPanel on first access and
	/// caches the instance. Unity's == null is also true for a destroyed object, so a destroyed
	/// window is rebuilt on the next access.
	/// </summary>
	public DieWnd DieWnd
	{
		get
		{
			if (_dieWnd == null)
			{
				_dieWnd = NGUITools.AddChild(UiCameraPanel.gameObject, DieWndPrefab.gameObject).GetComponent<DieWnd>();
				_dieWnd.transform.localPosition = new Vector3(0f, 0f, 0f);
			}
			return _dieWnd;
		}
	}

	/// <summary>
	/// Created on the first damage flash and reused for later ones.
	/// </summary>
	public TweenColor DamageSprite
	{
		get
		{
			if (_damageSprite == null)
			{
				_damageSprite =
					NGUITools.AddChild(UiCameraPanel.gameObject, DamageSpritePrefab.gameObject).GetComponent<TweenColor>();
			}
			return _damageSprite;
		}
	}

	public DialogWnd DialogWnd
	{
		get
		{
			if (_dialogWnd == null)
			{
				// The window properties use distinct z offsets (from 0 to -400), which fix their
				// depth relative to one another on the panel.
				_dialogWnd = NGUITools.AddChild(UiCameraPanel.gameObject, DialogWndPrefab.gameObject).GetComponent<DialogWnd>();
				_dialogWnd.Position = new Vector3(0f, 60f, 0f);
			}
			return _dialogWnd;
		}
	}

	public MessageWnd MessageWnd
	{
		get
		{
			if (_messageWnd == null)
			{
				_messageWnd = NGUITools.AddChild(UiCameraPanel.gameObject, MessageWndPrefab.gameObject).GetComponent<MessageWnd>();
				_messageWnd.Position = new Vector3(0f, 0f, -320f);
			}
			return _messageWnd;
		}
	}

	public GameMenuWnd GameMenuWnd
	{
		get
		{
			if (_gameMenuWnd == null)
			{
				_gameMenuWnd = NGUITools.AddChild(UiCameraPanel.gameObject, GameMenuWndPrefab.gameObject).GetComponent<GameMenuWnd>();
				_gameMenuWnd.transform.localPosition = new Vector3(0f, 0f, -200f);
			}
			return _gameMenuWnd;
		}
	}
	
	public EveryPlayMenuWnd EveryPlayMenuWnd
	{
		get
		{
			if (_everyplayMenuWnd == null)
			{
				_everyplayMenuWnd = NGUITools.AddChild(UiCameraPanel.gameObject, EveryPlayMenuWndPrefab.gameObject).GetComponent<EveryPlayMenuWnd>();
				_everyplayMenuWnd.transform.localPosition = new Vector3(0f, 0f, -200f);
			}
			return _everyplayMenuWnd;
		}
	}
	
	public InputWnd InputWnd
	{
		get
		{
			if (_inputWnd == null)
			{
				_inputWnd = NGUITools.AddChild(UiCameraPanel.gameObject, InputWndPrefab.gameObject).GetComponent<InputWnd>();
				_inputWnd.Position = new Vector3(0f, 0f, -305f);
			}
			return _inputWnd;
		}
	}

	public ChatInputMessageWindow ChatInputWindow
	{
		get
		{
			if (_chatInputWindow == null)
			{
				_chatInputWindow =
					NGUITools.AddChild(UiCameraPanel.gameObject, ChatInputWindowPrefab.gameObject).GetComponent<ChatInputMessageWindow>();
				// Starts shrunk to 80% and disabled, so reading this property for the first time
				// does not show the input window.
				_chatInputWindow.Scale = new Vector3(0.8f, 0.8f, 0.8f);
				_chatInputWindow.Position = new Vector3(0f, 0f, -400f);
				_chatInputWindow.Enable = false;
			}
			return _chatInputWindow;
		}
	}

	public InputCheckboxWnd InputCheckboxWnd
	{
		get
		{
			if (_inputCheckboxWnd == null)
			{
				_inputCheckboxWnd = NGUITools.AddChild(UiCameraPanel.gameObject, InputCheckboxWndPrefab.gameObject).GetComponent<InputCheckboxWnd>();
				_inputCheckboxWnd.Position = new Vector3(0f, 0f, -305f);
			}
			return _inputCheckboxWnd;
		}
	}

	public ReportAbuseWnd ReportAbuseWnd
	{
		get
		{
			if (_reportAbuseWnd == null)
			{
				_reportAbuseWnd = NGUITools.AddChild(UiCameraPanel.gameObject, ReportAbuseWndPrefab.gameObject).GetComponent<ReportAbuseWnd>();
				_reportAbuseWnd.transform.localPosition = new Vector3(0f, 0f, -5f);
			}
			return _reportAbuseWnd;
		}
	}

	public PlayersListWnd PlayersListWnd
	{
		get
		{
			if (_playersListWnd == null)
			{
				_playersListWnd = NGUITools.AddChild(UiCameraPanel.gameObject, PlayersListWndPrefab.gameObject).GetComponent<PlayersListWnd>();
				_playersListWnd.transform.localPosition = new Vector3(0f, 0f, -200f);
				// The room name is read from Multiplayer only when the window is created.
				_playersListWnd.SetRoomName(Multiplayer.Instance.JoinedRoomName);
			}
			return _playersListWnd;
		}
	}

	public OptionsWnd OptionsWnd
	{
		get
		{
			if (_optionsWnd == null)
			{
				_optionsWnd = NGUITools.AddChild(UiCameraPanel.gameObject, OptionsWndPrefab.gameObject).GetComponent<OptionsWnd>();
				_optionsWnd.transform.localPosition = new Vector3(0f, 0f, 0f);
				_optionsWnd.transform.localScale = Vector3.one;
				// Removes the chunk load radius control from this in-game copy of the options
				// window for its whole lifetime.
				Destroy(_optionsWnd.ChunkLoadRadius.gameObject);
			}
			return _optionsWnd;
		}
	}

	public StoreWnd StoreWnd
	{
		get
		{
			if (_storeWnd == null)
			{
				_storeWnd = NGUITools.AddChild(UiCameraPanel.gameObject, StoreWndPrefab.gameObject).GetComponent<StoreWnd>();
				Transform storeWndTransform = _storeWnd.transform;
				storeWndTransform.localPosition = new Vector3(0f, 0f, -375);
				storeWndTransform.localScale = Vector3.one;
				// Created hidden; callers must enable it to show it.
				_storeWnd.Enabled = false;
			}
			return _storeWnd;
		}
	}

	public Loader Loader
	{
		get
		{
			if (_loader == null)
			{
				_loader = NGUITools.AddChild(UiCameraPanel.gameObject, LoaderPrefab.gameObject).GetComponent<Loader>();
				_loader.transform.localScale = Vector3.one;
				// Placed 5 units below the fade overlay's z, taken once at creation.
				_loader.transform.localPosition = new Vector3(0f, 0f, FadeObject.transform.localPosition.z - 5);
			}
			return _loader;
		}
	}

	public int MenuButtonHeight
	{
		// Converts the menu button background from NGUI units to pixels and rounds up. For
		// example, height 80 at x-scale 0.8 with a screen ratio of 2 gives 64 / 2 = 32. Banner
		// placement uses this for the menu and chat button anchors.
		get { return Mathf.CeilToInt(_menuButton.Background.height * _menuButton.transform.localScale.x / Tools.NGUIScreenRatio); }
	}

	public bool Enabled
	{
		get
		{
			return _enabled;
		}
		set
		{
			// Applies to every group. Turning the HUD on also listens for banner cover changes and
			// shows the banner; turning it off stops listening.
			SetEnabled(HUDComponents.All, value);
			if (value)
			{
				AdsService.CoverChanged += OnBannerCoverChanged;
				ShowAdBanner();
			}
			else
			{
				AdsService.CoverChanged -= OnBannerCoverChanged;
			}
		}
	}

    /// <summary>
    /// Toggles the chosen groups against _enabled. That field reflects the last call for any group,
    /// not the current state of these groups.
    /// </summary>
    public void SetEnabled(HUDComponents components)
	{
		SetEnabled(components, !_enabled);
	}

	/// <summary>
	/// Each flagged group is switched to value. Some steps run whatever the flags are: the
	/// bottom-right cluster always follows value, the help and secondary store buttons are always
	/// disabled, and position info is forced off until the compass is unlocked.
	/// </summary>
	public void SetEnabled(HUDComponents components, bool value)
	{
		_enabled = value;
		if ((components & HUDComponents.Toolbox) != 0)
		{
			// In a read-only multiplayer room, only the owner has the toolbox toggled here; for
			// other players it is left alone.
			if (!Globals.IsMultiplayerMode || !Multiplayer.Instance.IsReadOnly || Multiplayer.Instance.IsOwner)
			{
				Toolbox.Enabled = value;
			}
		}
		if ((components & HUDComponents.Stats) != 0)
		{
			if (LivesUI != null)
			{
				LivesUI.Enabled = value;
			}
			if (HungerUI != null)
			{
				HungerUI.Enabled = value;
			}
			if (ArmorUI != null)
			{
				ArmorUI.Enabled = value;
			}
		}
		_bottomRightButtons.gameObject.SetActive(value);
		// The crosshair exists only in split-control mode; Start hides it otherwise, and this
		// keeps it hidden.
		if ((components & HUDComponents.Cross) != 0 && OptionsStorage.IsSplitControlMode)
		{
			Cross.gameObject.SetActive(value);
		}
		if ((components & HUDComponents.TopButtons) != 0)
		{
			SetTopButtonsState(value);
		}
		if ((components & HUDComponents.JumpButton) != 0)
		{
			_jumpButton.Enabled = value;
		}
		// The fly button is destroyed in survival by InitCoroutine, so it is only touched in other
		// modes.
		if (!Globals.IsSurvival && (components & HUDComponents.FlyButton) != 0)
		{
			_flyButton.Enabled = value;
		}
		if ((components & HUDComponents.SneakButton) != 0)
		{
			_sneakButton.Enabled = value;
		}
		if ((components & HUDComponents.Joystick) != 0)
		{
			Joystick.Enabled = value;
		}
		_helpButton.Enabled = false;
		_storeWsButton.Enabled = false;
		if (Account.Instance.IsCompassUnlocked)
		{
			if ((components & HUDComponents.PositionInfo) != 0)
			{
				PositionInfo.Enabled = value;
			}
		}
		else
		{
			PositionInfo.Enabled = false;
		}
		if ((components & HUDComponents.Chat) != 0)
		{
			// Chat shows only when both the HUD and the chat option are on. The top-left table is
			// repositioned so the row adjusts to the change.
			ChatWnd.Enabled = value && OptionsStorage.EnableChat;
			TopLeftButtons.GetComponent<UITablePositioned>().Reposition();
			SystemMessagesWnd.Enabled = value;
		}
	}

    /// <summary>
    /// The chat, chat-toggle and player-list buttons survive InitCoroutine only in multiplayer,
    /// hence the guard before touching them.
    /// </summary>
    public void SetTopButtonsState(bool value)
	{
		if (Globals.IsMultiplayerMode)
		{
			_chatButton.gameObject.SetActive(value && OptionsStorage.EnableChat);
			_toggleChatButton.gameObject.SetActive(value && OptionsStorage.EnableChat);
			TopLeftButtons.GetComponent<UITablePositioned>().Reposition();
			_playerListButton.gameObject.SetActive(value);
		}
		_menuButton.gameObject.SetActive(value);
		_storeButton.gameObject.SetActive(value);
		_helpButton.Enabled = false;
		_storeWsButton.Enabled = false;
	}

	/// <summary>
	/// Assigned in Awake and cleared in OnDestroy.
	/// </summary>
	public static HUD Instance { get; private set; }

	/// <summary>
	/// Entering fly mode turns jump into an up arrow in the top slot and sneak into a downward
	/// arrow (rotated 180°) in the bottom slot. Leaving fly mode resets the icons and swaps the
	/// slots back.
	/// </summary>
	public bool IsFlyMode
	{
		get { return _isFlyMode; }
		set
		{
			_flyButton.Active = value;
			if (value)
			{
				// Sneak mode is cleared before entering flight. SneakBtnOnClick still sees the old
				// IsFlyMode (false) because _isFlyMode is assigned only at the end of this setter,
				// so the toggle actually runs; assigning it earlier would block this.
				if (_isSneakMode)
				{
					SneakBtnOnClick();
				}
				// Anchor offsets of ±37 horizontally and ±32 vertically around the icon centre
				// size the arrow sprite.
				_jumpButton.SetIconSprite("JoystickArrow2", new UIRect.AnchorPoint(0.5f) {absolute = -37},
					new UIRect.AnchorPoint(0.5f) {absolute = 37}, new UIRect.AnchorPoint(0.5f) {absolute = -32},
					new UIRect.AnchorPoint(0.5f) {absolute = 32});
				_sneakButton.SetIconSprite("JoystickArrow2");
				_sneakButton.Icon.transform.localRotation = Quaternion.Euler(0f, 0f, 180f);
				_jumpButton.transform.localPosition = !OptionsStorage.IsLeftHandedMode
					? _topButtonPosition
					: _topButtonPositionLeft;
				_sneakButton.transform.localPosition = !OptionsStorage.IsLeftHandedMode
					? _bottomButtonPosition
					: _bottomButtonPositionLeft;
			}
			else
			{
				_jumpButton.Reset();
				_sneakButton.Reset();
				_sneakButton.Icon.transform.localRotation = Quaternion.Euler(Vector3.zero);
				_jumpButton.transform.localPosition = !OptionsStorage.IsLeftHandedMode
					? _bottomButtonPosition
					: _bottomButtonPositionLeft;
				_sneakButton.transform.localPosition = !OptionsStorage.IsLeftHandedMode
					? _topButtonPosition
					: _topButtonPositionLeft;
			}
			_isFlyMode = value;
		}
	}

	/// <summary>
	/// The private button handlers ignore input while the HUD is disabled and forward to the
	/// protected virtual On* methods, which raise the public events.
	/// </summary>
	private void ChatButtonOnClick()
	{
		if (Enabled)
		{
			OnChatBtnClick();
		}
	}

	private void FlyBtnOnClick()
	{
		if (Enabled)
		{
			OnFlyBtnClick();
		}
	}

	private void JumpBtnOnPress(bool state)
	{
		if (Enabled)
		{
			OnJumpBtnPress(state);
		}
	}

	/// <summary>
	/// A click toggles sneak only on foot. In fly mode the click is ignored and press/release
	/// states go to SneakBtnPress instead.
	/// </summary>
	private void SneakBtnOnClick()
	{
		if (Enabled && !IsFlyMode)
		{
			_isSneakMode = !_isSneakMode;
			_sneakButton.Active = _isSneakMode;
			OnSneakBtnClick();
		}
	}

	private void SneakBtnOnPress(bool state)
	{
		if (Enabled && IsFlyMode)
		{
			OnSneakBtnPress(state);
		}
	}

	private void HelpButtonOnClick()
	{
		if (Enabled)
		{
			OnHelpBtnClick();
		}
	}

	private void MenuButtonOnClick()
	{
		if (Enabled)
		{
			OnMenuBtnClick();
		}
	}

	private void StoreButtonOnClick()
	{
		if (Enabled)
		{
			OnStoreBtnClick();
		}
	}

	private void ToggleChatButtonOnClick()
	{
		if (Enabled)
		{
			Audio.PlayButtonClick();
			ChatWnd.Toggle();
			// Reads ChatWnd.Enabled after Toggle, so the arrow is flipped 180° about x exactly
			// when chat is now visible.
			_toggleChatButton.transform.FindChild("ArrowSprite").transform.localRotation = !ChatWnd.Enabled
				? Quaternion.Euler(Vector3.zero)
				: Quaternion.Euler(180, 0, 0);
		}
	}

	/// <summary>
	/// Banners are hidden while media recording runs and restored when it stops; the action is then
	/// re-raised to HUD subscribers.
	/// </summary>
	private void OnMediaShareActionPerformed(MediaShareAction obj)
	{
		switch (obj)
		{
			case MediaShareAction.StartRecording:
				HideBanner();
				break;
			case MediaShareAction.StopRecording:
				ShowAdBanner();
				break;
		}
		// Copying the delegate first means an unsubscribe between the null check and the call
		// cannot leave a null to invoke.
		Action<MediaShareAction> handler = MediaShareActionPerformed;
		if (handler != null)
		{
			handler(obj);
		}
	}

	protected virtual void OnChatBtnClick()
	{
		Audio.PlayButtonClick();
		Action handler = ChatBtnClick;
		if (handler != null)
		{
			handler();
		}
	}

	protected virtual void OnFlyBtnClick()
	{
		Action handler = FlyBtnClick;
		if (handler != null)
		{
			handler();
		}
	}

	protected virtual void OnJumpBtnPress(bool state)
	{
		Action<bool> handler = JumpBtnPress;
		if (handler != null)
		{
			handler(state);
		}
	}

	protected virtual void OnSneakBtnClick()
	{
		Action handler = SneakBtnClick;
		if (handler != null)
		{
			handler();
		}
	}

	protected virtual void OnSneakBtnPress(bool state)
	{
		Action<bool> handler = SneakBtnPress;
		if (handler != null)
		{
			handler(state);
		}
	}

	public virtual void OnReportAbuseBtnClick()
	{
		Audio.PlayButtonClick();
		Action handler = ReportAbuseBtnClick;
		if (handler != null)
		{
			handler();
		}
	}

	protected virtual void OnMenuBtnClick()
	{
		Audio.PlayButtonClick();
		Action handler = MenuBtnClick;
		if (handler != null)
		{
			handler();
		}
	}

	protected virtual void OnHelpBtnClick()
	{
		Audio.PlayButtonClick();
		Action handler = HelpBtnClick;
		if (handler != null)
		{
			handler();
		}
	}

	protected virtual void OnStoreBtnClick()
	{
		Audio.PlayButtonClick();
		Action handler = StoreBtnClick;
		if (handler != null)
		{
			handler();
		}
	}

	protected virtual void OnRemoveAdsBtnClick()
	{
		Audio.PlayButtonClick();
		Action handler = RemoveAdsBtnClick;
		if (handler != null)
		{
			handler();
		}
	}

	private void OnInitialized()
	{
		Action handler = Initialized;
		if (handler != null)
		{
			handler();
		}
	}

	private void OnPlayerListBtnClick()
	{
		Action handler = PlayersListBtnClick;
		if (handler != null)
		{
			handler();
		}
	}

	/// <summary>
	/// A second HUD throws instead of replacing the singleton. The fade overlay is activated here,
	/// so it remains until a Fading(false) tween finishes and deactivates it.
	/// </summary>
	private void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
		else
		{
			throw new InvalidOperationException("Duplicate HUD object!");
		}
		FadeObject.gameObject.SetActive(true);
		_cubeCursor = Instantiate(CubeCursorPrefab);
		_cubeCursor.Enabled = false;
		// Only one progress bar is created, however many times the scene loads.
		if (ProgressBar.Instance == null)
		{
			Instantiate(ProgressBarPrefab);
		}
	}

	private void Start()
	{
		if (!OptionsStorage.IsSplitControlMode)
		{
			Cross.gameObject.SetActive(false);
		}
		// On tablets each element scale is divided by 1.25. For example, a cluster scale of 1
		// becomes 0.8, which is also stored as _defaultButtonScale.
		if (DeviceInfo.IsTablet)
		{
			_scaleGeneral = 1.25f;
			float joystickScaleCorrection = 1.25f;
			float toolbarScaleCorrection = 1.25f;
			_defaultButtonScale = _bottomRightButtons.transform.localScale / _scaleGeneral;
			_bottomRightButtons.transform.localScale = _defaultButtonScale;
			TopLeftButtons.localScale /= _scaleGeneral;
			TopRighButtons.localScale /= _scaleGeneral;
			LivesUI.Scale /= _scaleGeneral;
			HungerUI.Scale /= _scaleGeneral;
			ArmorUI.Scale /= _scaleGeneral;
			Toolbox.transform.localScale /= toolbarScaleCorrection;
			Joystick.SetScale(Joystick.transform.localScale / joystickScaleCorrection);
		}
		// Slots are read after tablet scaling. The left-handed variants add 80 to x, the same
		// offset SetLeftRightHandedMode applies.
		_topButtonPosition = _sneakButton.transform.localPosition;
		_topButtonPositionLeft = _sneakButton.transform.localPosition;
		_topButtonPositionLeft.x += 80f;
		_bottomButtonPosition = _jumpButton.transform.localPosition;
		_bottomButtonPositionLeft = _jumpButton.transform.localPosition;
		_bottomButtonPositionLeft.x += 80f;
		MediaShare.ActionPerformed += MediaShareOnActionPerformed;
		AdsService.RemoveAdsBtnClick += OnRemoveAdsBtnClick;
	}

	private void MediaShareOnActionPerformed(MediaShareAction mediaShareAction)
	{
		OnMediaShareActionPerformed(mediaShareAction);
	}

	/// <summary>
	/// Detaches from longer-lived services and the Account singleton so they stop calling into a
	/// destroyed HUD. Clearing Instance lets a new HUD pass the duplicate check in Awake.
	/// </summary>
	private void OnDestroy()
	{
		AdsService.RemoveAdsBtnClick -= OnRemoveAdsBtnClick;
		AdsService.CoverChanged -= OnBannerCoverChanged;
		Account.Instance.CompassUnlocked -= OnCompassUnlocked;
		Account.Instance.AdsRemoved -= OnAdsRemoved;
		Instance = null;
	}

	public void Init()
	{
		// Subscribed before the coroutine starts, so the coroutine's wait loop can see the toolbox
		// finish.
		Toolbox.Initialized += ToolboxOnInitialized;
		StartCoroutine(InitCoroutine());
		Account.Instance.CompassUnlocked += OnCompassUnlocked;
		Account.Instance.AdsRemoved += OnAdsRemoved;
		_bannerDisplayed = false;
	}

	/// <summary>
	/// Position info appears on unlock only in survival and only while the HUD is enabled.
	/// </summary>
	private void OnCompassUnlocked()
	{
		if (Globals.IsSurvival && Enabled)
		{
			PositionInfo.Enabled = true;
		}
	}

	private void OnAdsRemoved()
	{
		_bannerDisplayed = false;
	}

	private IEnumerator InitCoroutine()
	{
		float leftIndent = 0;
		if (Globals.IsSurvival)
		{
			Destroy(_flyButton.gameObject);
			var pos = _sneakButton.transform.localPosition;
			pos.y = pos.y*0.5f;
			_sneakButton.transform.localPosition = pos;
			_topButtonPosition = new Vector3(_topButtonPosition.x, _topButtonPosition.y*0.5f, _topButtonPosition.z);
			_topButtonPositionLeft = new Vector3(_topButtonPositionLeft.x, _topButtonPositionLeft.y*0.5f,
				_topButtonPositionLeft.z);
		}
		// Waits one frame so button and joystick sizes are settled before they are measured.
		yield return null;
		leftIndent = OptionsStorage.IsLeftHandedMode ? _jumpButton.Scale.x : Joystick.Size.x;
		Vector2 buttonsSize = _jumpButton.Scale;
		float buttonsWidth = buttonsSize.x;
		_availableLength = Tools.NGUIScreenResolution.x - buttonsWidth - Joystick.Size.x; // full width - jump button - joystick
		yield return new WaitForEndOfFrame();
		Joystick.StartLimit = Joystick.Size/Tools.NGUIScreenRatio;
		if (Globals.IsMultiplayerMode)
		{
			_chatButton.Clicked += ChatButtonOnClick;
			_toggleChatButton.Clicked += ToggleChatButtonOnClick;
			_playerListButton.Clicked += OnPlayerListBtnClick;
			// Strips UIAnchor components from these buttons and their children so anchors stop
			// moving them.
			_chatButton.transform.DestroyComponentRecursively<UIAnchor>();
			_toggleChatButton.transform.DestroyComponentRecursively<UIAnchor>();
			_playerListButton.transform.DestroyComponentRecursively<UIAnchor>();
		}
		else
		{
			Destroy(_chatButton.gameObject);
			Destroy(_toggleChatButton.gameObject);
			Destroy(_playerListButton.gameObject);
		}
		_jumpButton.Pressed += JumpBtnOnPress;
		_sneakButton.Clicked += SneakBtnOnClick;
		_sneakButton.Pressed += SneakBtnOnPress;
		_menuButton.Clicked += MenuButtonOnClick;
		_storeButton.Clicked += StoreButtonOnClick;
		if (!Globals.IsSurvival)
		{
			_flyButton.Clicked += FlyBtnOnClick;
		}
		// Uses 95% of the free width after a 3% screen margin, divided by the scaled slot width,
		// clamped to 3..9, then minus one. For example, width 1280, buttons 150 and joystick 300
		// give 830; (830 − 38.4) × 0.95 / 64 ≈ 11.75, floored to 11, clamped to 9, and stored as
		// 8.
		int count = Mathf.Clamp(Mathf.FloorToInt((_availableLength - Tools.NGUIScreenResolution.x*0.03f)*0.95f/
			((HotKeyItemWidth + Toolbox.Hotkeys.Items.padding.x*2)*Toolbox.transform.localScale.x)), 3, 9);
		count--;
		Hotkeys.Count = count;
		Toolbox.Init(_availableLength, leftIndent);
		_chatAnchor = ChatWnd.transform.GetComponent<UIAnchor>();
		// Waits for the toolbox only when this player uses it: single player, an editable room, or
		// the room owner.
		while (!_toolboxInitialized && (!Globals.IsMultiplayerMode || (!Multiplayer.Instance.IsReadOnly || Multiplayer.Instance.IsOwner)))
		{
			yield return new WaitForEndOfFrame();
		}
		// Chat takes half the screen width. Its height is the screen height minus the menu button
		// and the unscaled joystick height, and its text is pivoted left.
		ChatWnd.Init(Mathf.FloorToInt(Tools.NGUIScreenResolution.x*0.5f),
			Mathf.FloorToInt(Tools.NGUIScreenResolution.y - _menuButton.Background.height - Joystick.Size.y/Joystick.transform.localScale.y), 2*64, 1,
					 UIWidget.Pivot.Left);
		yield return StartCoroutine(SetLeftRightHandedMode(OptionsStorage.IsLeftHandedMode));
		SystemMessagesWnd.Init(Mathf.FloorToInt(Tools.NGUIScreenResolution.x*0.34f), 4, 2, 5, UIWidget.Pivot.Right);
		// Health, hunger and armor bars exist only in survival.
		if (!Globals.IsSurvival)
		{
			Destroy(LivesUI.gameObject);
			Destroy(HungerUI.gameObject);
			Destroy(ArmorUI.gameObject);
		}
		OnInitialized();
	}

	public void EnableSwitchCameraStatus(bool isRecordingSupported, bool isMakingPhotoSupport)
	{
		MediaShare.EnableSwitchCameraStatus(isRecordingSupported, isMakingPhotoSupport);
	}

	public void SetLeftRightHandedMode()
	{
		StartCoroutine(SetLeftRightHandedModeCoroutine());
	}

	/// <summary>
	/// Re-applies handedness from options, then moves the hotbar using whichever side element now
	/// sits at the left edge.
	/// </summary>
	private IEnumerator SetLeftRightHandedModeCoroutine()
	{
		yield return StartCoroutine(SetLeftRightHandedMode(OptionsStorage.IsLeftHandedMode));
		float leftIndent = (OptionsStorage.IsLeftHandedMode ? _jumpButton.Scale.x : Joystick.Size.x);
		Toolbox.SetHotbarPosition(_availableLength, leftIndent);
	}

	/// <summary>
	/// Moves the bottom-right cluster to the top-left anchor side in left-handed mode. It also sets
	/// the jump, sneak and fly buttons' x to 80 or 0, skipping the fly button when survival has
	/// destroyed it.
	/// </summary>
	private IEnumerator SetLeftRightHandedMode(bool isLeftHand)
	{
		_bottomRightButtons.side = isLeftHand ? UIAnchor.Side.TopLeft : UIAnchor.Side.TopRight;
		_bottomRightButtons.relativeOffset = isLeftHand
			? new Vector2(0.005f, 0.02f)
			: new Vector2(-0.005f, 0.02f);
		UIIconButton[] buttonsToPosition = {_jumpButton, _sneakButton, _flyButton};
		foreach (UIIconButton uiIconButton in buttonsToPosition)
		{
			if (uiIconButton == null)
			{
				continue;
			}
			var pos = uiIconButton.transform.localPosition;
			pos.x = isLeftHand ? 80 : 0;
			uiIconButton.transform.localPosition = pos;
		}
		// Waits a frame so the moved buttons report their new screen positions.
		yield return null;
		Joystick.IsLeftHandedMode = isLeftHand;
		Player.Instance.Model.ItemGo.IsLeftHanded = isLeftHand;
		var leftTopButtonsBackground = _sneakButton.Background;
		Vector3 buttonsWorldToScreenPoint = CurrentCamera.WorldToScreenPoint(leftTopButtonsBackground.transform.position);
		Vector3 topButtonsBackgroundScale = leftTopButtonsBackground.GetVector2Scale()/Tools.NGUIScreenRatio;
		// Screen y of the lower edge of the top button row: screen height minus the menu
		// background in pixels.
		var topButtonsBottom = Screen.height - _menuButton.Background.height/Tools.NGUIScreenRatio;
		Vector2 topRightCorner;
		Vector2 topLeftCorner;
		// Left-handed, the buttons' top-right corner bounds the left region and the joystick's
		// top-left corner bounds the right. Right-handed, the joystick limit and the buttons'
		// top-left corner are used instead. These regions, the hotbar top, the top row, chat and
		// media share are passed to PlayerInput as areas excluded from look input.
		if (isLeftHand)
		{
			var buttonsTopRightCorner 
				= new Vector2(buttonsWorldToScreenPoint.x, buttonsWorldToScreenPoint.y + topButtonsBackgroundScale.y);
			Vector2 joystickSize = Joystick.Size/Tools.NGUIScreenRatio;
			var joysticksTopLeftCorner = new Vector2(Screen.width - joystickSize.x, joystickSize.y);
			topRightCorner = buttonsTopRightCorner;
			topLeftCorner = joysticksTopLeftCorner;
		}
		else
		{
			var buttonsTopLeftCorner
				= new Vector2(buttonsWorldToScreenPoint.x - topButtonsBackgroundScale.x, buttonsWorldToScreenPoint.y + topButtonsBackgroundScale.y);
			topRightCorner = Joystick.StartLimit;
			topLeftCorner = buttonsTopLeftCorner;
		}
		PlayerInput.Instance.SetBorders(topRightCorner, _hotbarsTopY, topLeftCorner, topButtonsBottom, ChatWnd.CollidersRect, MediaShare.GetColliderRect(CurrentCamera));
	}

	/// <summary>
	/// The chat anchor is enabled so the window can snap into place. In single player it is
	/// disabled again after 0.5 s, leaving the window fixed there.
	/// </summary>
	public void InitChatWindow()
	{
		_chatAnchor.enabled = true;
		if (Globals.IsMultiplayerMode)
		{
			// Spectators in a read-only room lose the toolbox and any held item.
			if (Multiplayer.Instance.IsReadOnly && !Multiplayer.Instance.IsOwner)
			{
				Toolbox.Enabled = false;
				Player.Instance.Inventory.CurrentItem = null;
				Player.Instance.Model.ItemGo.ItemStack = null;
			}
		}
		else
		{
			if (Globals.IsSurvival)
			{
				// Chat is anchored under the armor bar when it is shown, otherwise under hunger. A
				// banner placed on the stats is re-placed to match.
				_chatAnchor.container = !ArmorUI.Enabled ? HungerUI.FirstSprite.gameObject : ArmorUI.FirstSprite.gameObject;
				if (_advertisementParent == Parent.Stats)
				{
					ShowAdBanner();
				}
			}
			else
			{
				_chatAnchor.side = UIAnchor.Side.TopLeft;
			}
			this.DelayedStart(() => { _chatAnchor.enabled = false; }, 0.5f);
		}
	}

	private void ToolboxOnInitialized(float hotbarsTopY)
	{
		_toolboxInitialized = true;
		_hotbarsTopY = hotbarsTopY;
	}

	/// <summary>
	/// With a map, the cursor stays only while the ray still hits the stored block. Without a map
	/// (the default), the cursor is always hidden and the stored block cleared.
	/// </summary>
	public void HideHighlightBlock(Map map = null, Ray direction = new Ray())
	{
		if (_oldSelectPosition.HasValue && map != null)
		{
			Vector3i? position = RayBoxCollision.Raycast(map, true, direction);
			if (_oldSelectPosition != position || (_oldSelectPosition.HasValue != position.HasValue))
			{
				_oldSelectPosition = null;
				_cubeCursor.Hide();
			}
		}
		else
		{
			_oldSelectPosition = null;
			_cubeCursor.Hide();
		}
	}

	/// <summary>
	/// The cursor is rebuilt only when the targeted block changes. On the same block it is re-shown
	/// with the break effect when showBreak is set.
	/// </summary>
	public void HighlightBlock(Map map, Ray direction, bool showBreak = false)
	{
		Vector3i? position = RayBoxCollision.Raycast(map, true, direction);
		if (position.HasValue)
		{
			BlockData bd = map.GetBlockData(position.Value);
			if (bd.Block != null)
			{
				Block block = bd.Block;
				float digTime = Player.Instance.Inventory.GetCurrentToolDigTime(block);
				if ((_oldSelectPosition.HasValue && _oldSelectPosition.Value != position.Value) ||
					!_oldSelectPosition.HasValue)
				{
					_cubeCursor.transform.localScale = block.GetCursorSize(bd, map, position.Value);
					_cubeCursor.transform.position = Vector3i.Map2UnityPosition(position.Value) +
						block.GetCursorCenterOffset(bd, map, position.Value);
					// Hides the old cursor and clears the stored block before showing the new one;
					// the new block is then recorded even when it is undestroyable and stays
					// hidden.
					HideHighlightBlock();
					if (!bd.IsUndestroyable)
					{
						_cubeCursor.Show(showBreak, digTime);
					}
					_oldSelectPosition = position.Value;
				}
				else if (showBreak && !bd.IsUndestroyable)
				{
					_cubeCursor.Show(true, digTime);
				}
			}
		}
		else
		{
			HideHighlightBlock();
		}
	}

	public bool Fade
	{
		get { return _fade; }
	}

	/// <summary>
	/// Fading out (screen to opaque) activates the overlay and drops the finish callback so the
	/// overlay stays. Fading in runs alpha 1→0 and deactivates the overlay when done. _fade records
	/// the last direction.
	/// </summary>
	public void Fading(bool fadeOut, float duration = 0.5f)
	{
		_fade = fadeOut;
		FadeObject.duration = duration;
		if (fadeOut)
		{
			EventDelegate.Remove(FadeObject.onFinished, new EventDelegate.Callback(OnFadeFinished));
			FadeObject.gameObject.SetActive(true);
			FadeObject.FadeTo(new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f));
		}
		else
		{
			FadeObject.FadeTo(new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 0f));
			EventDelegate.Add(FadeObject.onFinished, new EventDelegate.Callback(OnFadeFinished));
		}
	}

	private void OnFadeFinished()
	{
		FadeObject.gameObject.SetActive(false);
	}

	/// <summary>
	/// LivesUI gets the value twice: first with the flag set, then 0.1 s later with it cleared.
	/// </summary>
	public void PlayerEntityHealthsChanged(int val)
	{
		LivesUI.SetValue(val, true);
		this.DelayedStart(() =>
		{
			LivesUI.SetValue(val, false);
		}, 0.1f);
	}

	public void PlayerEntityPoisonChanged(bool poisoned, PlayerEntity player)
	{
		LivesUI.SetValue(player.Health, false, poisoned);
	}

	public void PlayerEntityHungerChanged(bool isPoisoned, PlayerEntity player)
	{
	    HungerUI.SetValue(player.FoodLevel, false, isPoisoned);
	}

	/// <summary>
	/// Runs one red flash up to 75% alpha. The flag ignores further hits until the tween finishes,
	/// and the callback removes itself so each flash registers exactly one callback.
	/// </summary>
	public void OnPlayerDamaged()
	{
		if (_isPlayerDamageShowing)
		{
			return;
		}
		_isPlayerDamageShowing = true;
		DamageSprite.FadeTo(new Color(1f, 0f, 0f, 0f), new Color(1f, 0f, 0f, 0.75f));
		EventDelegate.Add(DamageSprite.onFinished, new EventDelegate.Callback(OnDamageSpriteFinished));
	}

	private void OnDamageSpriteFinished()
	{
		_isPlayerDamageShowing = false;
		EventDelegate.Remove(DamageSprite.onFinished, new EventDelegate.Callback(OnDamageSpriteFinished));
	}

	/// <summary>
	/// Opening any toolbox window turns every other HUD group off. Passing None turns them back on
	/// and restores the banner.
	/// </summary>
	public void ShowToolboxWindow(Toolbox.WindowType type)
	{
		bool enable = type == Toolbox.WindowType.None ;
		SetEnabled(HUDComponents.All^HUDComponents.Toolbox, enable);
		Toolbox.ShowToolboxWindow(type);
		if (enable)
		{
			ShowAdBanner();
		}
	}

	private void ShowAdBanner()
	{
		LocationType locationType;
		
		// Multiplayer uses one banner location; single player picks by game type and throws for
		// any other type.
		if (Globals.IsMultiplayerMode)
		{ 
			locationType = LocationType.HUDMultiplayer;

		}
		else
		{
			switch (Globals.GameType)
			{
				case GameType.Survival:
					locationType = LocationType.HUDSurvival;
					break;
				case GameType.Creative:
					locationType = LocationType.HUDCreative;
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
		AdConfig config = AdsManager.GetConfigByLocation(locationType, AdsTypes.Banner);
		// No banner config for this location means no banner is shown.
		if(config == null)
			return;
		Location location = config.Locations.FirstOrDefault(l => l.LocationType == locationType);
		AdPivot pivot = AdPivot.TopCentered;
		AdBannerType bannerType = AdBannerType.UniversalBanner320X50;
		float localY = 0f, localX = 0f;
		int refreshFrequency = 120;
		// Without a location entry, the banner is shown top-centred at the origin with a 320x50
		// size and a refresh frequency of 120.
		if(location == null)
		{
			AdsManager.ShowBannerAd(locationType);
			Logger.Log(Logger.LogComponents.AdsManager, "location == null");
			AdsManager.ShowBannerAd(config, pivot, bannerType, Mathf.FloorToInt(localX), Mathf.FloorToInt(localY), refreshFrequency);
			return;
		}
		_advertisementParent = location.Parent;
		pivot = location.AdPivot;
		bannerType = location.BannerType;
		// Location X and Y are percentages of the screen. For example, X = 10 on a 1920-wide
		// screen gives 192.
		localX = Screen.width * location.X / 100f;
		localY = Screen.height * location.Y / 100f;
		refreshFrequency = location.RefreshFrequency;
		float hotbarScaleCorrection = Toolbox.transform.localScale.x;
		// If a banner is wider than the hotbar background, the reserve parent is used instead.
		if (location.Parent == Parent.Hotbar)
		{
			var bannerSize = AdsManager.GetBannerWidthInPx(AdBannerType.None)*Tools.NGUIScreenRatio;
			if (bannerSize > Toolbox.Hotkeys.BackOuter.width)
			{
				location.Parent = location.ReserveParent;
			}
		}
		switch (location.Parent)
		{
			case Parent.None:
			    break;
			case Parent.ProgressBarCancel:
				Logger.LogError(Logger.LogComponents.AdsManager, "Inappropriate parent for this location");
				break;
			case Parent.MenuButton:
				// Y becomes a percentage offset beyond the menu button's height. For example,
				// height 32 with Y = 10 gives 32 × 110 / 100 = 35.2.
				localY = MenuButtonHeight * (100 + location.Y) / 100f;
				pivot = AdPivot.TopRight;
				break;
			case Parent.ChatButton:
				localY = MenuButtonHeight * (100 + location.Y) / 100f;
				pivot = AdPivot.TopLeft;
				break;
			case Parent.Hotbar:
				pivot = AdPivot.BottomLeft;
				// A read-only room has no hotbar to sit on, so the banner starts at the bottom
				// beside the joystick, or at the jump button when left-handed.
				if (Multiplayer.Instance.IsReadOnly && Globals.IsMultiplayerMode)
				{
					localY = 0f;
					if (!OptionsStorage.IsLeftHandedMode)
					{
						localX = CurrentCamera.WorldToScreenPoint(Joystick.transform.position).x +
							Joystick.Background.width*((Component) Joystick).transform.localScale.x/
							Tools.NGUIScreenRatio;
					}
					else
					{
						localX = CurrentCamera.WorldToScreenPoint(_jumpButton.transform.position).x;
					}
				}
				else
				{
					// X is measured across the hotbar from its left edge. For example, a hotbar
					// 600 px wide centred at 960 with X = 25 gives 960 − 300 + 150 = 810.
					float height = Toolbox.Hotkeys.BackOuter.height*hotbarScaleCorrection/Tools.NGUIScreenRatio;
					float width = Toolbox.Hotkeys.BackOuter.width*hotbarScaleCorrection/Tools.NGUIScreenRatio;
					localY = _hotbarsTopY + height*location.Y/100/hotbarScaleCorrection;
					Vector3 toolboxWorldToScreenPoint 
						= CurrentCamera.WorldToScreenPoint(((Component) Toolbox.Hotkeys).transform.position);
					localX = toolboxWorldToScreenPoint.x - width*0.5f + width*location.X/100;
				}
				break;
			case Parent.PositionInfo:
				localY = PositionInfo.Height*(100+location.Y)/100f;
				break;
			case Parent.Stats:
				pivot = AdPivot.TopLeft;
				StatsUIBase targetStats;
				if (ArmorUI.Enabled)
				{
					targetStats = ArmorUI;
				}
				else
				{
					targetStats = HungerUI;
				}
				// Places the banner below the top stats bar (armor if shown, otherwise hunger),
				// offset by Y percent of that bar's sprite height.
				localY = Screen.height - CurrentCamera.WorldToScreenPoint(targetStats.transform.position).y + targetStats.FirstSprite.height/Tools.NGUIScreenRatio*(1+location.Y/100f);
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
		Logger.Log(Logger.LogComponents.AdsManager, string.Format("{0} {1} {2} {3}:{4} Fr: {5}", location.Parent, pivot, bannerType, localX, localY, refreshFrequency));
		AdsManager.ShowBannerAd(config, pivot, bannerType, Mathf.FloorToInt(localX), Mathf.FloorToInt(localY), refreshFrequency);
	}

	private void HideBanner()
	{
		AdsManager.HideAllBannerAds(false);
	}

	/// <summary>
	/// On phones, a banner covering the HUD shrinks the bottom-right cluster to 75% of its default
	/// scale; uncovering restores it. The joystick is told either way, and the hotbar and input
	/// borders are recomputed.
	/// </summary>
	private void OnBannerCoverChanged(bool isShoven, AdPivot adPivot, int height)
	{
		if (isShoven)
		{
			if (!DeviceInfo.IsTablet)
			{
				_bottomRightButtons.transform.localScale = _defaultButtonScale*0.75f;
			}
		}
		else
		{
			_bottomRightButtons.transform.localScale = _defaultButtonScale;
			UpdateToolbox();
		}
		Joystick.OnBannerCoverChanged(isShoven, adPivot, height);
		UpdateToolbox();
	}

	/// <summary>
	/// The 0.1 s delay lets the scale and anchor changes apply before the hotbar position and input
	/// borders are measured again.
	/// </summary>
	private void UpdateToolbox()
	{
		this.DelayedStart(
		() =>
		{
			Toolbox.UpdatePosition();
			StartCoroutine(SetLeftRightHandedMode(OptionsStorage.IsLeftHandedMode));
		}, 0.1f);
	}
}
