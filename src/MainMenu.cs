/*
 * Drives the menu scene: it creates each window from its prefab the first time it is needed, sends
 * button clicks to those windows, and uses their Closed callbacks either to bring the main buttons
 * back or to move on to the next step. For single player, a chosen or newly created world becomes
 * SavedGame, and LoadGameLevel hands it to Globals before loading the "Empty" scene. For
 * multiplayer, the menu subscribes to Multiplayer events, connects, checks the version and logs
 * in. Creating a room uploads a compressed save, and joining one downloads and unpacks a map that
 * a polling coroutine waits for. The main buttons, the dim overlay, the loader and the progress
 * bar are switched through SetMainButtonsState, SetFadeSpriteState, SetLoaderState and the shared
 * _loadingProgress/_loadingText fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.Enums;
using Assets.Scripts.Tools;
using Assets.Scripts.Tools.FileProcessing;
using UnityEngine;

/// <summary>
/// Prefab and widget references are assigned in the Inspector. Each window then gets one instance,
/// created on demand by the properties below and reused for every later show.
/// </summary>
public class MainMenu : MonoBehaviour
{
	/// <summary>
	/// Tween on the full-screen dim overlay. Awake captures its designed colors, and
	/// SetFadeSpriteState later changes only the target alpha and the play direction.
	/// </summary>
	public TweenColor FadeSprite;
	public UIButtonAdv MultiPlayerButton;
	public UIButtonAdv SinglePlayerButton;
	public UIButtonAdv OptionsButton;
	public UIButtonAdv MoreButton;
	public UIButtonAdv StoreButton;
	public UIButtonAdv SkinButton;
	public UIButtonAdv WatchReplaysButton;

	[SerializeField]
	private UIButtonAdv _controlsButton;

	[SerializeField]
	private UIButtonAdv _helpButton;

	[SerializeField]
	private UIButtonAdv _rateUsButton;

	[SerializeField]
	private UIPopupList _languageList;

	[SerializeField]
	private UILabel _privacyPolicy;

	/// <summary>
	/// Prefabs that the lazy window properties clone the first time they are read.
	/// </summary>
	public InputWnd InputWndPrefab;
	public ProgressBar ProgressBarPrefab;
	public Loader LoaderPrefab;
	public UISprite LogoSprite;
	public UIAnchor MainButtonsAnchor;
	public UILabel VersionLabel;
	public AdsService AdsService;
	public CrossAdContainer CrossAdContainer;

	public EulaWnd EulaWndPrefab;
	public CreateRoomWnd CreateRoomWndPrefab;
	public MultiPlayerWnd MultiPlayerWndPrefab;
	public NewGameWnd NewGameWndPrefab;
	public SinglePlayerWnd SinglePlayerWndPrefab;
	public MessageWnd MessageWndPrefab;
	public DialogWnd DialogWndPrefab;
	public InputCheckboxWnd InputCheckboxWndPrefab;
	public SearchWnd SearchWndPrefab;
	public OptionsWnd OptionsWndPrefab;
	public StoreWnd ItemsStoreWndPrefab;
	public PromoButtons PromoButtonsPrefab;
	public UIButton QuitButtonPrefab;
	public OnlineHelpWnd OnlineHelpWndPrefab;
	public SkinListWnd SkinListWndPrefab;
	public DefaultWnd CrossAdsWindowPrefab;

	/// <summary>
	/// Raised when the dim overlay is clicked. It is static, so listeners need no MainMenu
	/// reference, and any handler stays attached until it is removed.
	/// </summary>
	public static event Action FadeClicked;

	/// <summary>
	/// The null check is needed because invoking an event that has no subscribers throws a
	/// NullReferenceException.
	/// </summary>
	private static void OnFadeClicked()
	{
		if (FadeClicked != null)
		{
			FadeClicked();
		}
	}

	/// <summary>
	/// Holds the overlay's dimmed color. Its alpha is overwritten on every SetFadeSpriteState call,
	/// so it always carries the last requested alpha.
	/// </summary>
	private Color _fadeTo;
	/// <summary>
	/// Holds the overlay's clear color, captured once in Awake and never changed afterwards.
	/// </summary>
	private Color _fadeFrom;
	/// <summary>
	/// The room picked in the room list or in search. JoinRoom reads its name and password, and
	/// MultiplayerOnUserJoinedRoom reads its id to download the map.
	/// </summary>
	private RoomPack _roomPack;
	/// <summary>
	/// Percent pushed to the bar by ShowProgress every 0.1 s. The download fills 0–30,
	/// decompression steps it up to 30, and a displayed fullscreen ad jumps it to somewhere from 76
	/// to 93.
	/// </summary>
	private int _loadingProgress;
	/// <summary>
	/// Caption shown with _loadingProgress. The download, extract and load steps each replace it.
	/// </summary>
	private string _loadingText;

	#region Wnd private fields

	/// <summary>
	/// Backing fields for the lazy window properties, null until first use.
	/// MultiplayerOnConnectionLost tests these fields directly, so it can hide windows without
	/// creating ones that were never opened.
	/// </summary>
	private EulaWnd _eulaWnd;
	private CreateRoomWnd _createRoomWnd;
	private InputWnd _inputWnd;
	private MessageWnd _messageWnd;
	private DialogWnd _dialogWnd;
	private DefaultWnd _crossAdsWindow;
	private InputCheckboxWnd _inputCheckboxWnd;
	private SearchWnd _searchWnd;
	private OptionsWnd _optionsWnd;
	private StoreWnd _itemsStoreWnd;
	private SkinListWnd _skinListWnd;

	#endregion

	public HelpWnd HelpWndPrefab;

	#region Wnd region

	private SinglePlayerWnd _singlePlayerWnd;
	/// <summary>
	/// Built on first read: the window is placed beside this menu under transform.parent at unit
	/// scale, its Closed handler is attached once, and it starts hidden. Unity's overloaded null
	/// test also treats a destroyed window as missing, so it would be rebuilt.
	/// </summary>
	private SinglePlayerWnd SinglePlayerWnd
	{
		get
		{
			if (_singlePlayerWnd == null)
			{
				_singlePlayerWnd = Instantiate(SinglePlayerWndPrefab);
				_singlePlayerWnd.transform.parent = transform.parent;
				_singlePlayerWnd.transform.localScale = Vector3.one;
				_singlePlayerWnd.Closed += SinglePlayerWndOnClosed;
				_singlePlayerWnd.Enabled = false;
			}
			return _singlePlayerWnd;
		}
	}

	private NewGameWnd _newGameWnd;
	/// <summary>
	/// NGUITools.AddChild clones the prefab under this menu's parent. The window starts hidden
	/// until NewGameWnd.Show is called.
	/// </summary>
	private NewGameWnd NewGameWnd
	{
		get
		{
			if (_newGameWnd == null)
			{
				_newGameWnd = NGUITools.AddChild(transform.parent.gameObject, NewGameWndPrefab.gameObject).GetComponent<NewGameWnd>();
				_newGameWnd.Closed += NewGameWndOnClosed;
				_newGameWnd.Enabled = false;
			}
			return _newGameWnd;
		}
	}

	private OnlineHelpWnd _onlineHelpWnd;
	public OnlineHelpWnd OnlineHelpWnd
	{
		get
		{
			if (_onlineHelpWnd == null)
			{
				_onlineHelpWnd = NGUITools.AddChild(transform.parent.gameObject, OnlineHelpWndPrefab.gameObject).GetComponent<OnlineHelpWnd>();
				_onlineHelpWnd.Closed += OnlineHelpWndOnClosed;
				_onlineHelpWnd.Enabled = false;
			}
			return _onlineHelpWnd;
		}
	}

	/// <summary>
	/// Unlike most windows, this one is not forced hidden on creation. Start and
	/// EulaMessageWndOnClosed set Enabled explicitly when the license still needs accepting.
	/// </summary>
	public EulaWnd EulaWnd
	{
		get
		{
			if (_eulaWnd != null)
			{
				return _eulaWnd;
			}

			_eulaWnd = NGUITools.AddChild(gameObject.transform.parent.gameObject, EulaWndPrefab.gameObject).GetComponent<EulaWnd>();
			_eulaWnd.Closed += EulaWndOnClosed;
			return _eulaWnd;
		}
	}

	private MultiPlayerWnd _multiPlayerWnd;
	/// <summary>
	/// RoomSelected goes to the same handler as SearchWnd.ItemSelected, so picking a room from the
	/// list and picking one from search follow one join path.
	/// </summary>
	private MultiPlayerWnd MultiPlayerWnd
	{
		get
		{
			if (_multiPlayerWnd == null)
			{
				_multiPlayerWnd = Instantiate(MultiPlayerWndPrefab);
				_multiPlayerWnd.transform.parent = transform.parent;
				_multiPlayerWnd.transform.localScale = Vector3.one;
				_multiPlayerWnd.Closed += MultiPlayerWndOnClosed;
				_multiPlayerWnd.RoomSelected += MultiPlayerWndOnRoomSelected;
				_multiPlayerWnd.Enabled = false;
			}
			return _multiPlayerWnd;
		}
	}

	/// <summary>
	/// Shown at 0.8 scale. SelectedItemGame on this window also remembers a save that was chosen
	/// for upload from the single-player list.
	/// </summary>
	private CreateRoomWnd CreateRoomWnd
	{
		get
		{
			if (_createRoomWnd == null)
			{
				_createRoomWnd = NGUITools.AddChild(transform.parent.gameObject, CreateRoomWndPrefab.gameObject).GetComponent<CreateRoomWnd>();
				_createRoomWnd.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
				_createRoomWnd.Closed += CreateRoomWndOnClosed;
				_createRoomWnd.Enabled = false;
			}
			return _createRoomWnd;
		}
	}

	/// <summary>
	/// Shared by the player-name prompt and the room-password prompt. No Closed handler is attached
	/// here; each caller adds its own, and that handler removes itself.
	/// </summary>
	private InputWnd InputWnd
	{
		get
		{
			if (_inputWnd == null)
			{
				_inputWnd = Instantiate(InputWndPrefab);
				_inputWnd.transform.parent = transform.parent;
				_inputWnd.transform.localScale = Vector3.one;
				_inputWnd.transform.localPosition = Vector3.one;
			}
			return _inputWnd;
		}
	}

	/// <summary>
	/// Parented to this menu rather than to its parent. Every use pairs Show with a Closed handler
	/// that detaches itself first, so handlers from earlier messages never fire again.
	/// </summary>
	private MessageWnd MessageWnd
	{
		get
		{
			if (_messageWnd == null)
			{
				_messageWnd = NGUITools.AddChild(gameObject, MessageWndPrefab.gameObject).GetComponent<MessageWnd>();
			}
			return _messageWnd;
		}
	}

	/// <summary>
	/// Two-button dialog shared by the overwrite, delete, quit, update and rate prompts. In every
	/// handler LeftButton is the confirming choice and RightButton backs out.
	/// </summary>
	private DialogWnd DialogWnd
	{
		get
		{
			if (_dialogWnd == null)
			{
				_dialogWnd = Instantiate(DialogWndPrefab);
				_dialogWnd.transform.parent = transform.parent;
				_dialogWnd.transform.localScale = Vector3.one;
				_dialogWnd.Enabled = false;
			}
			return _dialogWnd;
		}
	}

	private DefaultWnd CrossAdsWindow
	{
		get
		{
			if (_crossAdsWindow == null)
			{
				_crossAdsWindow = Instantiate(CrossAdsWindowPrefab);
				_crossAdsWindow.transform.parent = transform.parent;
				_crossAdsWindow.transform.localScale = Vector3.one;
				_crossAdsWindow.Enabled = false;
			}
			return _crossAdsWindow;
		}
	}

	/// <summary>
	/// Its text input is hidden, so only the checkbox and the two buttons show.
	/// </summary>
	public InputCheckboxWnd InputCheckboxWnd
	{
		get
		{
			if (_inputCheckboxWnd == null)
			{
				_inputCheckboxWnd = Instantiate(InputCheckboxWndPrefab);
				_inputCheckboxWnd.transform.parent = transform.parent;
				_inputCheckboxWnd.transform.localScale = Vector3.one;
				_inputCheckboxWnd.Input.gameObject.SetActive(false);
			}
			return _inputCheckboxWnd;
		}
	}

	/// <summary>
	/// Picking a result joins through MultiPlayerWndOnRoomSelected, and closing the window goes
	/// through SearchWndOnClosed for validation.
	/// </summary>
	public SearchWnd SearchWnd
	{
		get
		{
			if (_searchWnd == null)
			{
				_searchWnd = Instantiate(SearchWndPrefab);
				_searchWnd.transform.parent = transform.parent;
				_searchWnd.transform.localScale = Vector3.one;
				_searchWnd.ItemSelected += MultiPlayerWndOnRoomSelected;
				_searchWnd.Closed += SearchWndOnClosed;
				_searchWnd.Enabled = false;
			}
			return _searchWnd;
		}
	}

	/// <summary>
	/// Closed runs OptionsWndOnClosed first and Audio.PlaySounds second, because multicast handlers
	/// run in the order they were added.
	/// </summary>
	public OptionsWnd OptionsWnd
	{
		get
		{
			if (_optionsWnd == null)
			{
				_optionsWnd = Instantiate(OptionsWndPrefab);
				_optionsWnd.transform.parent = transform.parent;
				_optionsWnd.transform.localScale = Vector3.one;
				_optionsWnd.Closed += OptionsWndOnClosed;
				_optionsWnd.Closed += Audio.PlaySounds;
				_optionsWnd.Enabled = false;
			}
			return _optionsWnd;
		}
	}

	/// <summary>
	/// Closed passes an in-game flag, which the menu ignores. Both lambdas only restore the menu
	/// and the sounds.
	/// </summary>
	public StoreWnd ItemsStoreWnd
	{
		get
		{
			if (_itemsStoreWnd == null)
			{
				_itemsStoreWnd = Instantiate(ItemsStoreWndPrefab);
				_itemsStoreWnd.transform.parent = transform.parent;
				_itemsStoreWnd.transform.localScale = Vector3.one;
				_itemsStoreWnd.Closed += inGame => ItemsStoreWndOnClosed();
				_itemsStoreWnd.Closed += inGame => Audio.PlaySounds();
				_itemsStoreWnd.Enabled = false;
			}
			return _itemsStoreWnd;
		}
	}

	/// <summary>
	/// Closed is handled the same way as the store's: the in-game flag is ignored and only the menu
	/// and sounds are restored. The window starts hidden through SetEnabledState.
	/// </summary>
	public SkinListWnd SkinListWnd
	{
		get
		{
			if (_skinListWnd == null)
			{
				_skinListWnd = Instantiate(SkinListWndPrefab);
				_skinListWnd.transform.parent = transform.parent;
				_skinListWnd.transform.localScale = Vector3.one;
				_skinListWnd.Closed += inGame => SkinWndOnClosed();
				_skinListWnd.Closed += inGame => Audio.PlaySounds();
				_skinListWnd.SetEnabledState(false, false);
			}
			return _skinListWnd;
		}
	}

	#endregion

	private Loader _loader;
	/// <summary>
	/// Busy spinner created as a child of this menu. SetLoaderState toggles it, usually together
	/// with the overlay.
	/// </summary>
	public Loader Loader
	{
		get
		{
			if (_loader == null)
			{
				_loader = NGUITools.AddChild(gameObject, LoaderPrefab.gameObject).GetComponent<Loader>();
			}

			return _loader;
		}
	}

	#region Loading Screen Handling

	private ProgressBar _progressBar;
	private Action _rateUsNextAction;
	/// <summary>
	/// The world about to be played. New game, load, upload and download decompression each set it,
	/// and LoadGameLevel copies it to Globals. LoadMultiplayerMap waits for it to become non-null.
	/// </summary>
	private SavedGame SavedGame { get; set; }

	private MemoryController _memoryController;
	/// <summary>
	/// Runs before Start. It localizes labels, loads the atlas sprite data, sets the network
	/// timeouts and captures the fade colors before any handler can use them, and it attaches every
	/// button handler.
	/// </summary>
	private void Awake()
	{
		// https://forum.unity3d.com/threads/fixing-time-deltatime-when-it-spikes.323216/#post-2115929
		Time.timeScale = 1.0f;
		// https://forum.unity3d.com/threads/fixing-time-deltatime-when-it-spikes.323216/#post-2130651
		Application.targetFrameRate = 60;
		LogoSprite.spriteName = "AndroidLogo";
		LogoSprite.gameObject.SetActive(true);
		MainButtonsAnchor.gameObject.SetActive(true);
		StoreButton.Enabled = true;

		InitLocalization();
		UpdateAtlases();
		// Keeps the screen from dimming or sleeping while the menu is open.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		AnalyticsWrapper.LogEventWithParameters("Localization", new Dictionary<string, string>
		{
			{"SystemLanguage", Language.CurrentLanguage().ToString()}
		});

		// Both timeouts are set before ConnectToServer can run.
		NetworkWorker.PingTimeout = 5;
		NetworkWorker.ConnectTimeout = 5;
		Globals.IsGameMode = false;

		// Capture the tween's designed colors before SetFadeSpriteState rewrites FadeSprite.to and
		// FadeSprite.from. The call that follows starts the overlay fading back to clear.
		_fadeTo = FadeSprite.to;
		_fadeFrom = FadeSprite.from;
		SetFadeSpriteState(false);

		// ProgressBar is a single instance that may already exist. One is created only when
		// missing, because Start reads ProgressBar.Instance straight away.
		if (ProgressBar.Instance == null)
		{
			Instantiate(ProgressBarPrefab);
		}

		SinglePlayerButton.Clicked += SinglePlayerButtonOnClick;
		MultiPlayerButton.Clicked += MultiPlayerButtonOnClick;
		OptionsButton.Clicked += OptionsButtonOnClick;
		MoreButton.Clicked += MoreButtonOnClick;
		StoreButton.Clicked += StoreButtonOnClick;
		SkinButton.Clicked += SkinButtonOnClick;
		WatchReplaysButton.Clicked += WatchReplaysButtonOnClick;
		_helpButton.Clicked += HelpButtonOnClick;

		// The same flag is checked again in SetMainButtonsState, so hiding and restoring the main
		// buttons never shows the label while it is disabled here.
		_enablePrivacyPolicy = !string.IsNullOrEmpty("https://privacy.example/privacy_policy.html");
		_privacyPolicy.gameObject.SetActive(_enablePrivacyPolicy);
		if(_enablePrivacyPolicy)
		{
			UIEventListener.Get(_privacyPolicy.gameObject).onClick += OnPrivacyPolicyClick;
		}

		_rateUsButton.Clicked += RateUsButtonOnClick;

		AdsService.RemoveAdsBtnClick += RemoveAdsButtonOnClick;

		// Set before the change handler is added, so this initial assignment does not run
		// LanguageListValueOnChange.
		_languageList.value = Language.CurrentLanguage().ToString();
		EventDelegate.Add(_languageList.onChange, LanguageListValueOnChange);

		// Frees managed memory and unreferenced assets once, as the menu comes up.
		GC.Collect();
		Resources.UnloadUnusedAssets();

		// Clicking the overlay only raises the static FadeClicked event; windows that listen
		// decide what happens.
		UIEventListener.Get(FadeSprite.gameObject).onClick += (gO) => FadeOnClick();
		Globals.IsMultiplayerMode = false;

		OptionsStorage.LoadPlayerName();
		// The controls button stays disabled and gets no click handler.
		_controlsButton.Enabled = false;

		// The "Reporter" resource is loaded only in development builds.
		if(Debug.isDebugBuild)
		{
			Instantiate(Resources.Load("Reporter"));
		}
	}

	private bool _enablePrivacyPolicy;

	private void OnPrivacyPolicyClick(GameObject go)
	{
		Application.OpenURL("https://privacy.example/privacy_policy.html");
	}
	#region Load Atlases

	/// <summary>
	/// Each atlas and its sprite-data text asset share one resource path, and the requested type
	/// tells them apart. MarkSpriteListAsChanged is called after LoadSpriteData so widgets pick up
	/// the new sprite list.
	/// </summary>
	private void UpdateAtlases()
	{
		UIAtlas atlas = Resources.Load("Atlases/Shared/Shared", typeof(UIAtlas)) as UIAtlas;
		TextAsset sharedTextAsset = Resources.Load("Atlases/Shared/Shared", typeof(TextAsset)) as TextAsset;
		AtlasUtils.LoadSpriteData(atlas, sharedTextAsset);
		atlas.MarkSpriteListAsChanged();

		UIAtlas menuAtlas = Resources.Load("Atlases/MainMenu/MainMenu", typeof(UIAtlas)) as UIAtlas;
		TextAsset menuTextAsset = Resources.Load("Atlases/MainMenu/MainMenu", typeof(TextAsset)) as TextAsset;
		AtlasUtils.LoadSpriteData(menuAtlas, menuTextAsset);
		menuAtlas.MarkSpriteListAsChanged();

		UIAtlas gameAtlas = Resources.Load("Atlases/HUD/HUD", typeof(UIAtlas)) as UIAtlas;
		TextAsset gameTextAsset = Resources.Load("Atlases/HUD/HUD", typeof(TextAsset)) as TextAsset;
		AtlasUtils.LoadSpriteData(gameAtlas, gameTextAsset);
		gameAtlas.MarkSpriteListAsChanged();
	}
	#endregion

	#region Ads Show/Hide event handlers

	/// <summary>
	/// One-shot handler: it detaches itself, then loads the "Empty" scene at the end of the frame.
	/// Once an ad has been displayed, this is the only place the scene load happens.
	/// </summary>
	private void AdsManagerOnFullscreenAdDismissed()
	{
		AdsManager.FullscreenAdDismissed -= AdsManagerOnFullscreenAdDismissed;
		Logger.Log(Logger.LogComponents.AdsInform, "MainMenu - AdsManagerOnFullscreenAdDismissed");

		// Wait for everything to get cached after Ad displayed
		Logger.Log(Logger.LogComponents.AdsInform, "MainMenu - ProgressBar Visible");
		Logger.Log(Logger.LogComponents.AdsInform, "MainMenu - Application.LoadLevelAsync");
		Immortal.Instance.DelayedStart(() =>
		                               {
										   Application.LoadLevelAsync("Empty");
		                               }, new WaitForEndOfFrame());

	}

	/// <summary>
	/// Setting the flag makes AdDisplayTimeout return without loading, so the dismiss handler owns
	/// the scene change. Random.Range(1, 19) excludes 19, so progress lands between 76 and 93.
	/// </summary>
	private void AdsManagerOnFullscreenAdDisplayed()
	{
		_fullscreenAdDisplayed = true;
		AdsManager.FullscreenAdDisplayed -= AdsManagerOnFullscreenAdDisplayed;
		Logger.Log(Logger.LogComponents.AdsInform, "MainMenu - AdsManagerOnFullscreenAdDisplayed");
		_loadingProgress = 75 + UnityEngine.Random.Range(1, 19);
		ProgressBar.Instance.SetProgress(_loadingProgress, Language.Get("MapGenerator_BUILDING_WORLD"));
		Logger.Log(Logger.LogComponents.AdsInform, "MainMenu - ProgressBar New progress set: " + ProgressBar.Instance.Progress);
		Logger.Log(Logger.LogComponents.AdsInform, "MainMenu - ProgressBar Hidden");
	}
	#endregion
	/// <summary>
	/// Accept stores the acceptance and shows the main buttons. Decline shows a message whose close
	/// reopens the EULA, so the menu stays locked until it is accepted. Any other result throws.
	/// </summary>
	private void EulaWndOnClosed(EulaWnd.Result result)
	{
		switch (result)
		{
			case EulaWnd.Result.Accept:
				OptionsStorage.EulaAccepted = true;
				SetMainButtonsState(true);
				break;

			case EulaWnd.Result.Decline:
				MessageWnd.Show("End User License Agreement", "You must accept End User License Agreement in order to play this Game");
				MessageWnd.Closed += EulaMessageWndOnClosed;
				break;

			default:
				throw new ArgumentOutOfRangeException("result");
		}
	}

	/// <summary>
	/// Detaches itself so the handler runs once per decline message.
	/// </summary>
	private void EulaMessageWndOnClosed(DefaultWnd.Result result)
	{
		MessageWnd.Closed -= EulaMessageWndOnClosed;
		EulaWnd.Enabled = true;
	}

	#region Localization

	/// <summary>
	/// Rewrites every main-menu label from the current language and is run again after each
	/// language switch. On the first call from Awake the progress bar may not exist yet, which is
	/// why it is checked for null.
	/// </summary>
	private void InitLocalization()
	{
		SinglePlayerButton.Label.text = Language.Get("MainMenu_SINGLEPLAYER");
		MultiPlayerButton.Label.text = Language.Get("MainMenu_MULTIPLAYER");
		OptionsButton.Label.text = Language.Get("MainMenu_OPTIONS");
		MoreButton.Label.text = Language.Get("MainMenu_MORE");
		SkinButton.Label.text = Language.Get("MainMenu_SKIN");
		_helpButton.Label.text = Language.Get("OptionsWnd_HELP");
		_rateUsButton.Label.text = Language.Get("MainMenu_RATE");
		_controlsButton.Label.text = "Controls";
		VersionLabel.text = string.Format("{0} {1} ", Language.Get("MainMenu_VERSION"), "2.6");

		if (ProgressBar.Instance != null)
		{
			ProgressBar.Instance.InitLocalization();
		}
	}

	/// <summary>
	/// UIPopupList.current is the popup raising onChange. Choosing the language already in use does
	/// nothing, so the labels are not rebuilt needlessly.
	/// </summary>
	private void LanguageListValueOnChange()
	{
		LanguageCode lang = LocalizationSettings.GetLanguageEnum(UIPopupList.current.value);
		if (lang == Language.CurrentLanguage())
		{
			return;
		}
		Language.SwitchLanguage(lang);
		InitLocalization();
	}

	#endregion

	#region EscapeButton on Click
	private void FadeOnClick()
	{
		OnFadeClicked();
	}
	#endregion

	#endregion

	#region Mono behaviour

	/// <summary>
	/// Runs after every Awake, so ProgressBar.Instance exists by now. Single() throws unless
	/// exactly one active MemoryController is found.
	/// </summary>
	private void Start()
	{
		_progressBar = ProgressBar.Instance;
		_progressBar.Enabled = false;
		_progressBar.CancelButtonClicked += ProgressBarOnCancelButtonClicked;
		_memoryController = NGUITools.FindActive<MemoryController>().Single();
		_memoryController.ChangeViewDistanceClicked += MemoryControllerOnChangeViewDistanceClicked;

		_helpButton.Enabled = false;

		// The help button's background is anchored to the More button's background with fixed
		// offsets of 133 sideways and -66 vertically. The background's local offset is then folded
		// into the button's own position.
		MainButtonsAnchor.relativeOffset = new Vector2(0f, 0.1f);
		UISprite sprite = _helpButton.Background;
		Transform target = MoreButton.Background.transform;
		sprite.leftAnchor.target = target;
		sprite.rightAnchor.target = target;
		sprite.topAnchor.target = target;
		sprite.bottomAnchor.target = target;
		sprite.leftAnchor.absolute = 133;
		sprite.rightAnchor.absolute = 133;
		sprite.bottomAnchor.absolute = -66;
		sprite.topAnchor.absolute = -66;
		sprite.ResetAndUpdateAnchors();
		_helpButton.transform.localPosition = new Vector3(_helpButton.transform.localPosition.x + _helpButton.Background.transform.localPosition.x,
														  _helpButton.transform.localPosition.y + _helpButton.Background.transform.localPosition.y,
														  _helpButton.transform.localPosition.z + _helpButton.Background.transform.localPosition.z);
		AdsManager.HideAllBannerAds(false);
		AdsManager.StartSession(Debug.isDebugBuild);

		// Half a second after the menu appears, a fullscreen ad is requested when one is cached,
		// except on the first showing, which only clears the flag. The banner is requested every
		// time.
		this.DelayedStart(() =>
		{
			if (OptionsStorage.IsMainMenuFirstTimeShown)
			{
				// skip ShowFullscreenAdWhenCached first time here, because we do it on start
				OptionsStorage.IsMainMenuFirstTimeShown = false;
			}
			else
			{
				Logger.Log(Logger.LogComponents.AdsInform, "ShowFullscreenAdWhenCached On MainMenu!!! ");
				AdsManager.ShowFullscreenAdWhenCached(LocationType.MainMenu);
			}
			AdsManager.ShowBannerAd(LocationType.MainMenu);
		}, 0.5f);
		
		// Without an accepted EULA the main buttons stay hidden and the license window opens.
		SetMainButtonsState(OptionsStorage.EulaAccepted);
		if (!OptionsStorage.EulaAccepted) EulaWnd.Enabled = true;
		
		transform.ChangeLabelFont();

		// The counter drops by one on each menu start, and the cross-ad container is kept only on
		// the start where it reaches exactly 0. For example, after a store visit resets it to 5,
		// the fifth start takes it to 0 and shows the ad.
		if(!string.IsNullOrEmpty("market://details?id=com.example.crossgame"))
		{
			OptionsStorage.CrossAdsPeriod--;
			if(OptionsStorage.CrossAdsPeriod == 0)
			{
				CrossAdContainer.Clicked += CrossAdContainerOnClicked;
			}
			else
			{
				Destroy(CrossAdContainer.gameObject);
			}
		}
		else
		{
			Destroy(CrossAdContainer.gameObject);
		}
	}

	private void VerifyTrialVersion()
	{

	}


	/// <summary>
	/// Detaches itself first. LeftButton opens the store page, and either button then quits the
	/// application after 1 s.
	/// </summary>
	private void UpdateTrialVersionClosed(DefaultWnd.Result btn)
	{
		MessageWnd.Closed -= UpdateTrialVersionClosed;

		switch (btn)
		{
			case DefaultWnd.Result.LeftButton:
				Application.OpenURL("market://details?id=com.example.worldgame");
				break;
			case DefaultWnd.Result.RightButton:
				break;
		}

		this.DelayedStart(QuitTrialVersion, 1f);
	}

	/// <summary>
	/// Clears the started flag and saves PlayerPrefs before quitting, the same way a confirmed quit
	/// dialog does.
	/// </summary>
	private void QuitTrialVersion()
	{
		OptionsStorage.IsApplicationStarted = false;
		PlayerPrefs.Save();
		Application.Quit();
	}

	/// <summary>
	/// Hides the main buttons behind the update message, so the message's close handler is the only
	/// way forward.
	/// </summary>
	private void UpdateTrialVersion()
	{
		SetMainButtonsState(false);
		string title = Language.Get("MainMenu_UPDATE_TRIALVERSION");
		string message = Language.Get("MainMenu_UPDATE_TRIALVERSIONTEXT");
		MessageWnd.Show(title, message);
		MessageWnd.Closed += UpdateTrialVersionClosed;
	}

	#region Event Handlers
	private void VerifyTouchCapability()
	{
	
	}
	/// <summary>
	/// One-shot handler: it detaches itself, hides the menu behind a 0.6-alpha overlay and opens
	/// the options window at its view-distance slider.
	/// </summary>
	private void MemoryControllerOnChangeViewDistanceClicked()
	{
		_memoryController.ChangeViewDistanceClicked -= MemoryControllerOnChangeViewDistanceClicked;
		SetMainButtonsState(false);
		SetFadeSpriteState(true, 0.6f);
		OptionsWnd.OpenViewDistanceSlider();
	}

	/// <summary>
	/// Detaches this component from objects reached through Instance and from the progress bar, so
	/// their events stop calling into a destroyed menu.
	/// </summary>
	private void OnDestroy()
	{
		if (_multiPlayerWnd != null)
		{
			_multiPlayerWnd.Closed -= MultiPlayerWndOnClosed;
			_multiPlayerWnd.RoomSelected -= MultiPlayerWndOnRoomSelected;
		}

		MultiplayerUnsubscribe();
		if (_progressBar != null)
		{
			_progressBar.CancelButtonClicked -= ProgressBarOnCancelButtonClicked;
		}
		if (FileHelper.Instance != null)
		{
			FileHelper.Instance.DownloadFileCompleted -= FileHelperOnDownloadDataCompleted;
			FileHelper.Instance.DownloadProgressChanged -= FileHelperOnDownloadProgressChanged;
			FileHelper.Instance.DecompressProgressEvent -= FileHelperDecompressProgressEvent;
		}
	}

	/// <summary>
	/// RightButton goes back to the world list. LeftButton trims the name, so "  Alpha  " becomes
	/// "Alpha", then checks in turn for empty, non-ASCII and disallowed names. Each failure shows a
	/// message whose close reopens this window. A valid name stores the choices in Globals, builds
	/// the save path, and either asks to overwrite an existing world or starts creating it.
	/// </summary>
	private void NewGameWndOnClosed(DefaultWnd.Result result, string worldName)
	{
		Debug.LogWarning("MainMenu NewGameWndOnClosed");
		switch (result)
		{
			case DefaultWnd.Result.RightButton:
				SinglePlayerWnd.Enabled = true;
				break;
			case DefaultWnd.Result.LeftButton:
				worldName = worldName.Trim();
				if (string.IsNullOrEmpty(worldName))
				{
					// The close handler is attached before Show, so even an immediately closed
					// message returns to the name prompt.
					MessageWnd.Closed += NotAllowedNewWorldNameMessageWndOnClosed;
					MessageWnd.Show(LangResources.Errors.Error, LangResources.Messages.PleaseEnterWorldName);
				}
				else if (!worldName.IsASCIIString())
				{
					MessageWnd.Closed += NotAllowedNewWorldNameMessageWndOnClosed;
					MessageWnd.Show(LangResources.Errors.Error, LangResources.Messages.EnglishOnly);
				}
				else if (!Tools.IsAllowedName(worldName))
				{
					MessageWnd.Closed += NotAllowedNewWorldNameMessageWndOnClosed;
					// This message is shown 0.1 s later, while its close handler is attached at
					// once.
					this.DelayedStart(
						() => MessageWnd.Show(LangResources.Errors.Error, LangResources.Messages.SpecialCharacter),
						.1f);
				}
				else
				{
					Globals.GameType = NewGameWnd.GameType;
					Globals.MapType = NewGameWnd.Map;
					Globals.MobType = NewGameWnd.Mob;
					Globals.WorldName = worldName;
					SavedGame = new SavedGame(string.Format(Constants.SavePathMap, OptionsStorage.PersistentDataPath, worldName), worldName);
					if (SavedGame.Exists)
					{
						SinglePlayerWnd.Enabled = false;
						DialogWnd.Closed += OverwriteRoomDialogWndClosed;
						DialogWnd.Show(LangResources.Messages.OverwriteRoom, string.Format(LangResources.Messages.OverwriteRoomConfirm, worldName));
					}
					else
					{
						StartCoroutine(NewGameCoroutine());
					}
				}
				break;
		}
	}

	/// <summary>
	/// Reopens the name prompt with the same arguments as the first show in
	/// SinglePlayerWndOnClosed.
	/// </summary>
	private void NotAllowedNewWorldNameMessageWndOnClosed(DefaultWnd.Result result)
	{
		MessageWnd.Closed -= NotAllowedNewWorldNameMessageWndOnClosed;
		NewGameWnd.Show(Language.Get("MainMenu_NEWGAME"), Language.Get("MainMenu_WORLDNAME"), LangResources.Messages.EnterWorldName, false, LangResources.Windows.Ok, LangResources.Windows.Cancel, 16, UIInput.KeyboardType.Default, false, true);
	}

	private void NotAllowedUploadWorldNameMessageWndOnClosed(DefaultWnd.Result result)
	{
		MessageWnd.Closed -= NotAllowedUploadWorldNameMessageWndOnClosed;
		ShowCreateRoomWnd();
	}

	/// <summary>
	/// Reopens search with empty result lists after an invalid query message.
	/// </summary>
	private void NotAllowedSearchWorldNameMessageWndOnClosed(DefaultWnd.Result result)
	{
		MessageWnd.Closed -= NotAllowedSearchWorldNameMessageWndOnClosed;
		SearchWnd.Show(LangResources.Windows.Search, null, Language.Get("MainMenu_ROOMNAME"), false, LangResources.Windows.Search, LangResources.Windows.Cancel, 16, UIInput.KeyboardType.Default, false, true);
		SearchWnd.ClearLists();
	}

	/// <summary>
	/// LeftButton deletes the existing save before the new one is created at the same path.
	/// RightButton returns to the world list, and any other result throws.
	/// </summary>
	private void OverwriteRoomDialogWndClosed(DefaultWnd.Result result)
	{
		Audio.PlayButtonClick();
		DialogWnd.Closed -= OverwriteRoomDialogWndClosed;
		switch (result)
		{
			case DefaultWnd.Result.LeftButton:
				SavedGame.Delete();
				StartCoroutine(NewGameCoroutine());
				break;

			case DefaultWnd.Result.RightButton:
				SinglePlayerWnd.Enabled = true;
				break;

			default:
				throw new ArgumentOutOfRangeException("result");
		}
	}

	/// <summary>
	/// The window opens through _rateUsNextAction, which RateUs either runs at once or defers until
	/// the rate dialog closes.
	/// </summary>
	private void SinglePlayerButtonOnClick()
	{
		Audio.PlayButtonClick();

		SetMainButtonsState(false);
		SetFadeSpriteState(true);
		_rateUsNextAction = () => SinglePlayerWnd.Enabled = true;
		RateUs();
	}

	/// <summary>
	/// Set only by AdsManagerOnFullscreenAdDisplayed. AdDisplayTimeout reads it to decide whether
	/// it still has to load the level.
	/// </summary>
	private bool _fullscreenAdDisplayed;

	/// <summary>
	/// Attaches both ad handlers, asks for the ad at the end of the frame, and starts a 5-second
	/// fallback. A displayed ad hands the scene load to the dismiss handler; if no ad shows within
	/// 5 s, AdDisplayTimeout loads the level.
	/// </summary>
	private void ShowFullscreenAds()
	{
		_fullscreenAdDisplayed = false;

		AdsManager.FullscreenAdDisplayed += AdsManagerOnFullscreenAdDisplayed;
		AdsManager.FullscreenAdDismissed += AdsManagerOnFullscreenAdDismissed;

		Logger.Log(Logger.LogComponents.AdsInform, "ProgressBar.Instance.IsProgressVisible = false;");

		Immortal.Instance.DelayedStart(() => {
			Logger.Log(Logger.LogComponents.AdsInform, "AdsManager.ShowFullscreenAd('loading') - delayed start");
			AdsManager.ShowFullscreenAd(LocationType.ProgressBar);
		}, new WaitForEndOfFrame());

		Immortal.Instance.DelayedStart(() => {
			Logger.Log(Logger.LogComponents.AdsInform, "Start Ad display timeout");
			AdDisplayTimeout();
		}, new WaitForSeconds(5f));
	}

	// If for some reason ads are not displayed, continue loading the level
	private void AdDisplayTimeout()
	{
		// Once an ad has shown, the dismiss handler loads the scene, so this fallback must do
		// nothing.
		if (_fullscreenAdDisplayed)
		{
			return;
		}

		AdsManager.FullscreenAdDisplayed -= AdsManagerOnFullscreenAdDisplayed;
		AdsManager.FullscreenAdDismissed -= AdsManagerOnFullscreenAdDismissed;

		Immortal.Instance.DelayedStart(() =>
		                               {
			Application.LoadLevelAsync("Empty");
			}, new WaitForEndOfFrame());
	}

	/// <summary>
	/// LoadLevel resets the bar, fades the overlay to fully opaque and calls LoadGameLevel after
	/// the fade. UploadOnline remembers the save in CreateRoomWnd.SelectedItemGame, so once login
	/// succeeds MultiplayerOnLoginOk opens the create-room window instead of the room list.
	/// </summary>
	private void SinglePlayerWndOnClosed(SinglePlayerWnd.Result result)
	{
		Audio.PlayButtonClick();

		switch (result)
		{
			case SinglePlayerWnd.Result.Cancel:
				SetMainButtonsState(true);
				break;

			case SinglePlayerWnd.Result.NewGame:
				NewGameWnd.Show(Language.Get("MainMenu_NEWGAME"), Language.Get("MainMenu_WORLDNAME"),
							LangResources.Messages.EnterWorldName, false, LangResources.Windows.Ok, LangResources.Windows.Cancel, 16, UIInput.KeyboardType.Default, false, true);
				break;

			case SinglePlayerWnd.Result.LoadLevel:

				SavedGame = SinglePlayerWnd.SelectedItem.GetValue<SavedGame>();
				Globals.MapType = MapType.Saved;

				_progressBar.SetProgress(0, Language.Get("MainMenu_LOADING") + "...");
				SetFadeSpriteState(true, 1f, () => LoadGameLevel(false));
				break;
			case SinglePlayerWnd.Result.DeleteGame:
				SinglePlayerWnd.Enabled = false;
				DialogWnd.Closed += RemoveRoomDialogWndClosed;
				DialogWnd.Show(Language.Get("MainMenu_DELETEWORLD"), string.Format(LangResources.Messages.DeleteRoomConfirm, SinglePlayerWnd.SelectedItem.Text));
				break;

			case SinglePlayerWnd.Result.UploadOnline:
				SinglePlayerWnd.Enabled = false;
				CreateRoomWnd.SelectedItemGame = SinglePlayerWnd.SelectedItem.GetValue<SavedGame>();
				MultiPlayerButtonOnClick();
				break;
		}
	}

	/// <summary>
	/// LeftButton deletes the selected save. Only UnauthorizedAccessException is caught: it shows
	/// an error whose close returns to the list, and any other exception propagates. RightButton
	/// goes straight back to the list.
	/// </summary>
	private void RemoveRoomDialogWndClosed(DefaultWnd.Result result)
	{
		DialogWnd.Closed -= RemoveRoomDialogWndClosed;
		if (result == DefaultWnd.Result.LeftButton)
		{
			try
			{
				SinglePlayerWnd.SelectedItem.GetValue<SavedGame>().Delete();
				SinglePlayerWnd.Enabled = true;
			}
			catch (UnauthorizedAccessException ex)
			{
				Debug.LogError(ex.Message);
				MessageWnd.Show(LangResources.Errors.Error, LangResources.Messages.UnauthorizedAccessError);
				MessageWnd.Closed += RemoveRoomDialogErrorOnClosed;
			}
		}
		else
		{
			SinglePlayerWnd.Enabled = true;
		}
	}


	/// <summary>
	/// Detaches itself and reopens the world list after the access error.
	/// </summary>
	private void RemoveRoomDialogErrorOnClosed(DefaultWnd.Result result)
	{
		MessageWnd.Closed -= RemoveRoomDialogErrorOnClosed;
		SinglePlayerWnd.Enabled = true;
	}

	/// <summary>
	/// The next action asks for a player name first when none is stored; otherwise it connects
	/// straight away. RateUs decides when that action runs.
	/// </summary>
	private void MultiPlayerButtonOnClick()
	{
		Audio.PlayButtonClick();

		SetMainButtonsState(false);

		_rateUsNextAction = () =>
		                    {
			if (string.IsNullOrEmpty(OptionsStorage.PlayerName))
			{
				SetFadeSpriteState(true, 0.4f);
				InputWnd.Input.defaultText = LangResources.Messages.EnterNameInput;
				InputWnd.Show(LangResources.Messages.EnterNameLabel, LangResources.Messages.EnterNameMessage,
							  null, false, LangResources.Windows.Ok, LangResources.Windows.Cancel, 16, UIInput.KeyboardType.Default, false, true);
				InputWnd.Closed += PlayerNameInputWndOnClosed;
			}
			else
			{
				ShowMultiplayerWindow();
			}
		};
		RateUs();
	}

	/// <summary>
	/// Reopens the name prompt and attaches its handler again, since PlayerNameInputWndOnClosed
	/// removed it.
	/// </summary>
	private void NotAllowedPlayerNameMessageWndOnClosed(DefaultWnd.Result result)
	{
		MessageWnd.Closed -= NotAllowedPlayerNameMessageWndOnClosed;
		InputWnd.Show(LangResources.Messages.EnterNameLabel, LangResources.Messages.EnterNameMessage,
					  null, false, LangResources.Windows.Ok, LangResources.Windows.Cancel, 16, UIInput.KeyboardType.Default,
					  false, true);
		InputWnd.Closed += PlayerNameInputWndOnClosed;
	}

	/// <summary>
	/// Detaches itself first. On LeftButton an empty or non-alphanumeric name shows an error and
	/// then reprompts. A valid name is saved to PlayerPrefs at once, then the connection starts.
	/// RightButton returns to the main menu.
	/// </summary>
	private void PlayerNameInputWndOnClosed(DefaultWnd.Result result, string playerName)
	{
		Audio.PlayButtonClick();
		InputWnd.Closed -= PlayerNameInputWndOnClosed;
		switch (result)
		{
			case DefaultWnd.Result.LeftButton:

				if (string.IsNullOrEmpty(playerName))
				{
					MessageWnd.Show(LangResources.Errors.Error, LangResources.Messages.EnterNameLabel);
					MessageWnd.Closed += NotAllowedPlayerNameMessageWndOnClosed;
					return;
				}
				if (!playerName.IsStringAlphanumeric())
				{
					MessageWnd.Show(LangResources.Errors.Error, LangResources.Messages.EnglishOnly);
					MessageWnd.Closed += NotAllowedPlayerNameMessageWndOnClosed;
					return;
				}

				OptionsStorage.PlayerName = playerName;
				PlayerPrefs.Save();
				ShowMultiplayerWindow();
				break;

			case DefaultWnd.Result.RightButton:
				SetMainButtonsState(true);
				break;
		}
	}

	/// <summary>
	/// Hides the loader and fills the multiplayer window for the three list types. Search results
	/// arrive through SearchRoomListed instead, and an unknown type throws.
	/// </summary>
	private void MultiplayerOnRoomListResponse(RoomType roomType, List<RoomPack> roomPack)
	{
		if (Loader.Enabled)
		{
			SetLoaderState(false, false);
		}

		switch (roomType)
		{
			case RoomType.RoomsByPlayerNumber:
				MultiPlayerWnd.PopulateRoomList(roomPack, RoomType.RoomsByPlayerNumber);
				break;
			case RoomType.RoomsReadOnly:
				MultiPlayerWnd.PopulateRoomList(roomPack, RoomType.RoomsReadOnly);
				break;
			case RoomType.RoomsByRating:
				MultiPlayerWnd.PopulateRoomList(roomPack, RoomType.RoomsByRating);
				break;
			case RoomType.RoomsSearch:
				break;
			default:
				throw new ArgumentOutOfRangeException("roomType");
		}
	}

	/// <summary>
	/// Join is only logged here; the actual join starts from RoomSelected. Cancel goes through
	/// ShowMainMenu, which also drops the Multiplayer subscriptions.
	/// </summary>
	private void MultiPlayerWndOnClosed(MultiPlayerWnd.Result result)
	{
		Audio.PlayButtonClick();

		switch (result)
		{
			case MultiPlayerWnd.Result.Cancel:
				ShowMainMenu();
				break;

			case MultiPlayerWnd.Result.Upload:
				ShowCreateRoomWnd();
				break;

			case MultiPlayerWnd.Result.Join:
				AnalyticsWrapper.LogEventWithParameters("StartMultiPlayer", new Dictionary<string, string>
				{
					{ "StartGame", "JoinTheRoom" }
				});
				break;

			case MultiPlayerWnd.Result.Search:
				SearchWnd.Show(LangResources.Windows.Search, null, Language.Get("MainMenu_ROOMNAME"), false, LangResources.Windows.Search, LangResources.Windows.Cancel, 16, UIInput.KeyboardType.Default, false, true);
				SearchWnd.ClearLists();
				break;
			default:
				SetMainButtonsState(true);
				break;
		}
	}

	/// <summary>
	/// A room can only be created from an existing save. With none, a message is shown whose close
	/// reopens the multiplayer window.
	/// </summary>
	private void ShowCreateRoomWnd()
	{
		var savedGames = FileHelper.Instance.GetSavedGames(true);
		MultiPlayerWnd.Enabled = false;
		if (savedGames.Count > 0)
		{
			CreateRoomWnd.Show(savedGames);
		}
		else
		{
			MessageWnd.Show(LangResources.Windows.Information, LangResources.Messages.CreateWorldInSingleFirst);
			MessageWnd.Closed += MessageWndOnClosed;
		}
	}

	private void MessageWndOnClosed(DefaultWnd.Result result)
	{
		MessageWnd.Closed -= MessageWndOnClosed;
		Audio.PlayButtonClick();
		MultiPlayerWnd.Enabled = true;
	}

	/// <summary>
	/// One-shot handler: it is attached for each search and removed when the results arrive.
	/// </summary>
	private void MultiplayerOnSearchRoomListed(List<RoomPack> roomPack)
	{
		Multiplayer.Instance.SearchRoomListed -= MultiplayerOnSearchRoomListed;
		SearchWnd.AddItems(roomPack);
	}

	/// <summary>
	/// Only the ASCII check runs here. A valid name shows an opaque loader and sends the request;
	/// the server answers through CreateRoomOk or CreateRoomFailed. Globals.WorldName is set before
	/// that answer arrives.
	/// </summary>
	private void CreateRoomWndOnClosed(DefaultWnd.Result result, string roomName)
	{
		switch (result)
		{
			case DefaultWnd.Result.RightButton:
				MultiPlayerWnd.Enabled = true;
				MultiPlayerWnd.Refresh();
				break;

			case DefaultWnd.Result.LeftButton:
				if (!roomName.IsASCIIString())
				{
					MessageWnd.Show(LangResources.Errors.Error, LangResources.Messages.EnglishOnly);
					MessageWnd.Closed += NotAllowedUploadWorldNameMessageWndOnClosed;
				}
				else
				{
					SetLoaderState(true, alpha: 1f);
					Multiplayer.Instance.CreateRoom(roomName, CreateRoomWnd.Password, CreateRoomWnd.IsReadOnly);
					Globals.WorldName = roomName;
				}
				break;
		}
	}

	/// <summary>
	/// The upload result handlers are attached before the upload starts, so neither outcome can be
	/// missed. Pinging stops before the long compress and upload.
	/// </summary>
	private void MultiplayerOnCreateRoomOk(string uploadToken)
	{
		FileHelper.Instance.FileUploadOk += FileHelperOnFileUploadOk;
		FileHelper.Instance.FileUploadFail += FileHelperOnFileUploadFail;

		SetLoaderState(false, false);
		Multiplayer.Instance.StopPing();
		StartCoroutine(CompressAndUploadMapCoroutine(uploadToken));
	}

	/// <summary>
	/// The bar shows 0% while compressing and 5% while uploading. CompressMap returns only when it
	/// has finished, so each yield lets the new bar state draw before the next blocking step. The
	/// result arrives through FileUploadOk or FileUploadFail.
	/// </summary>
	private IEnumerator CompressAndUploadMapCoroutine(string uploadToken)
	{
		_progressBar.SetProgress(0, Language.Get("MainMenu_COMPRESSING"));
		// Wait till preview image update if there was any
		yield return new WaitForEndOfFrame();

		FileInfo gzip = FileHelper.Instance.CompressMap(CreateRoomWnd.SelectedItem.GetValue<SavedGame>().Path);
		_progressBar.SetProgress(5, Language.Get("MainMenu_UPLOADING"));
		// Wait till preview is updated in Progress bar
		yield return new WaitForEndOfFrame();

		FileHelper.Instance.UploadMapfile(gzip, uploadToken);
	}


	/// <summary>
	/// Detaches both result handlers. The uploaded save is named after its list entry's text and is
	/// loaded as a multiplayer world.
	/// </summary>
	private void FileHelperOnFileUploadOk()
	{
		FileHelper.Instance.FileUploadOk -= FileHelperOnFileUploadOk;
		FileHelper.Instance.FileUploadFail -= FileHelperOnFileUploadFail;

		AnalyticsWrapper.LogEventWithParameters("StartMultiPlayer", new Dictionary<string, string>
		{
			{"StartGame", "CreateTheRoom"}
		});

		SavedGame selectedItem = CreateRoomWnd.SelectedItem.GetValue<SavedGame>();
		selectedItem.GameName = CreateRoomWnd.SelectedItem.Text;
		SavedGame = selectedItem;
		SetLoaderState(false, false);
		LoadGameLevel(true);
	}

	/// <summary>
	/// Uses the same empty, ASCII and allowed-name checks as new world names. A valid query clears
	/// the lists and starts the search from 0, and results arrive through the one-shot
	/// SearchRoomListed handler. Any result other than the two buttons throws.
	/// </summary>
	private void SearchWndOnClosed(DefaultWnd.Result result, string searchText)
	{
		switch (result)
		{
			case DefaultWnd.Result.RightButton:
				SearchWnd.Hide();
				MultiPlayerWnd.Enabled = true;
				break;

			case DefaultWnd.Result.LeftButton:
				if (string.IsNullOrEmpty(searchText))
				{
					SearchWnd.Hide();
					MessageWnd.Closed += NotAllowedSearchWorldNameMessageWndOnClosed;
					MessageWnd.Show(LangResources.Errors.Error, LangResources.Messages.PleaseEnterWorldName);
				}
				else if (!searchText.IsASCIIString())
				{
					SearchWnd.Hide();
					MessageWnd.Closed += NotAllowedSearchWorldNameMessageWndOnClosed;
					MessageWnd.Show(LangResources.Errors.Error, LangResources.Messages.EnglishOnly);
				}
				else if (!Tools.IsAllowedName(searchText))
				{
					SearchWnd.Hide();
					MessageWnd.Closed += NotAllowedSearchWorldNameMessageWndOnClosed;
					this.DelayedStart(
						() => MessageWnd.Show(LangResources.Errors.Error, LangResources.Messages.SpecialCharacter),
						.1f);
				}
				else
				{
					SearchWnd.ClearLists();
					Multiplayer.Instance.SearchRoomListed += MultiplayerOnSearchRoomListed;
					Multiplayer.Instance.RoomSearch(searchText, 0);
				}
				break;

			default:
				throw new ArgumentOutOfRangeException("result");
		}
	}

	/// <summary>
	/// Rooms with a password prompt for it first; other rooms are joined at once.
	/// </summary>
	private void MultiPlayerWndOnRoomSelected(RoomPack roomPack)
	{
		_roomPack = roomPack;
		if (roomPack.HasPassword)
		{
			InputWnd.Input.defaultText = LangResources.Messages.EnterPasswordInput;
			InputWnd.Show(LangResources.Messages.EnterPassword, null,
						  string.Empty, false, LangResources.Windows.Ok, LangResources.Windows.Cancel, 16, UIInput.KeyboardType.Default, true);
			InputWnd.Closed += OnPasswordWndOnClosed;
		}
		else
		{
			JoinRoom();
		}
	}

	/// <summary>
	/// RightButton returns to the room list. LeftButton stores the entered password on the room
	/// before JoinRoom sends it.
	/// </summary>
	private void OnPasswordWndOnClosed(DefaultWnd.Result result, string password)
	{
		InputWnd.Closed -= OnPasswordWndOnClosed;
		switch (result)
		{
			case DefaultWnd.Result.RightButton:
				MultiPlayerWnd.Enabled = true;
				break;

			case DefaultWnd.Result.LeftButton:
				SetLoaderState(true, alpha: 1f);
				_roomPack.Password = password;
				JoinRoom();
				break;
		}
	}

	/// <summary>
	/// Ignored when no room has been picked. SavedGame is cleared so LoadMultiplayerMap waits for
	/// the new download, and DownLoadMapFile reports access denial through its ref argument. On
	/// success the download handlers and the two coroutines start, and pinging and event processing
	/// stop. ShowProgress is started by name so it can later be stopped by name.
	/// </summary>
	private void MultiplayerOnUserJoinedRoom()
	{
		if (_roomPack == null)
		{
			return;
		}
		Globals.WorldName = _roomPack.Name;
		SetLoaderState(false, false);

		bool accessDenied = false;
		SavedGame = null;
		FileHelper.Instance.DownLoadMapFile(_roomPack.Id, ref accessDenied);
		if (accessDenied)
		{
			MessageWnd.Show(LangResources.Errors.Error, LangResources.Messages.UnauthorizedAccessError);
			MessageWnd.Closed += MultiplayerOnUserJoinedRoomErrorOnClosed;
		}
		else
		{
			FileHelper.Instance.DownloadFileCompleted += FileHelperOnDownloadDataCompleted;
			FileHelper.Instance.DownloadProgressChanged += FileHelperOnDownloadProgressChanged;

			StartCoroutine(LoadMultiplayerMap());
			_loadingText = Language.Get("MainMenu_DOWNLOADING") + "...";
			StartCoroutine("ShowProgress");
			Multiplayer.Instance.StopPing();
			Multiplayer.Instance.ProcessEvents = false;
		}
	}

	/// <summary>
	/// Detaches itself and returns to the main menu after the download access error.
	/// </summary>
	private void MultiplayerOnUserJoinedRoomErrorOnClosed(DefaultWnd.Result result)
	{
		MessageWnd.Closed -= MultiplayerOnUserJoinedRoomErrorOnClosed;
		ShowMainMenu();
	}

	/// <summary>
	/// Also called when connecting throws. It drops the Multiplayer subscriptions and hides only
	/// windows whose backing fields exist, and it detaches any pending one-shot handlers so they
	/// cannot fire later. It then stops the progress display and the download, and shows a
	/// connection error whose close restores the main buttons.
	/// </summary>
	private void MultiplayerOnConnectionLost()
	{		
		MultiplayerUnsubscribe();
		MultiPlayerWnd.Enabled = false;
		if (_searchWnd != null && _searchWnd.enabled)
		{
			_searchWnd.Hide();
		}
		if (_createRoomWnd != null && _createRoomWnd.enabled)
		{
			_createRoomWnd.Hide();
		}
		HideProgressBar();
		if (_inputWnd != null && _inputWnd.enabled)
		{
			_inputWnd.Hide();
			_inputWnd.Closed -= PlayerNameInputWndOnClosed;
			_inputWnd.Closed -= OnPasswordWndOnClosed;
		}
		if (_messageWnd != null && _messageWnd.enabled)
		{
			_messageWnd.Closed -= UpdateGameOnClosed;
			_messageWnd.Closed -= CriticalUpdateGameOnClosed;
			_messageWnd.Closed -= ErrorMessageWndOnClosed;
		}
		if (_dialogWnd != null && _dialogWnd.enabled)
		{
			_dialogWnd.Hide();
			_dialogWnd.Closed -= UpdateGameOnClosed;
			_dialogWnd.Closed -= CriticalUpdateGameOnClosed;
		}
		if (Loader.Enabled)
		{
			SetLoaderState(false, false);
		}
		
		MessageWnd.Show(LangResources.Errors.Error, LangResources.Errors.ErrorConnection);
		MessageWnd.Closed += ConnectionLostWndOnClosed;
	}

	/// <summary>
	/// The download handlers are swapped for the decompress handler only while DecompressMap runs.
	/// Setting SavedGame afterwards releases LoadMultiplayerMap.
	/// </summary>
	private void FileHelperOnDownloadDataCompleted(FileInfo gzipFile)
	{
		FileHelper.Instance.DownloadFileCompleted -= FileHelperOnDownloadDataCompleted;
		FileHelper.Instance.DownloadProgressChanged -= FileHelperOnDownloadProgressChanged;
		FileHelper.Instance.DecompressProgressEvent += FileHelperDecompressProgressEvent;
		SavedGame = new SavedGame(FileHelper.Instance.DecompressMap(gzipFile), Globals.WorldName);
		FileHelper.Instance.DecompressProgressEvent -= FileHelperDecompressProgressEvent;
	}

	private void FileHelperOnDownloadProgressChanged(int value)
	{
		// Maps download progress onto the first 30 percent of the bar; for example, a value of 100
		// gives 30.
		_loadingProgress = (int) (value*0.3f);
	}

	/// <summary>
	/// Each decompress event adds 1 until the bar reaches 30. Below 30 the caption reads
	/// extracting; reaching 30 switches it to loading the world. For example, 28 becomes 29 and
	/// still shows extracting, while 29 becomes 30 and shows the world name.
	/// </summary>
	private void FileHelperDecompressProgressEvent()
	{
		if (_loadingProgress >= 30)
		{
			return;
		}

		if (_loadingProgress + 1 > 30)
		{
			_loadingProgress = 30;
		}
		else
		{
			_loadingProgress += 1;
		}

		if (_loadingProgress < 30)
		{
			_loadingText = Language.Get("MainMenu_EXTRACTING") + "...";
		}
		else
		{
			_loadingText = string.Format("{0} {1}...", Language.Get("MainMenu_LOADING"), Globals.WorldName);
		}
	}

	/// <summary>
	/// Handles the optional update. LeftButton opens the store page and returns to the menu;
	/// RightButton resumes pinging and logs in anyway.
	/// </summary>
	private void UpdateGameOnClosed(DefaultWnd.Result btn)
	{
		DialogWnd.Closed -= UpdateGameOnClosed;

		switch (btn)
		{
			case DefaultWnd.Result.LeftButton:
				Application.OpenURL("market://details?id=com.example.worldgame");
				ShowMainMenu();
				break;
			case DefaultWnd.Result.RightButton:
				UpdateGameWndOnCancelButtonClick();
				break;
		}
	}

	private void UpdateGameWndOnCancelButtonClick()
	{
		Multiplayer.Instance.StartPing();
		CheckVersionOk();
	}


	/// <summary>
	/// The server was already disconnected in CheckVersionFail, so every button ends on the main
	/// menu. LeftButton also opens the store page.
	/// </summary>
	private void CriticalUpdateGameOnClosed(DefaultWnd.Result btn)
	{
		DialogWnd.Closed -= CriticalUpdateGameOnClosed;

		if (btn == DefaultWnd.Result.LeftButton)
		{
			Application.OpenURL("market://details?id=com.example.worldgame");
		}

		ShowMainMenu();
	}

	/// <summary>
	/// Common return path: it reloads the name, drops the Multiplayer events, hides the multiplayer
	/// window and loader, and stops every coroutine run by this component, including ShowProgress
	/// and LoadMultiplayerMap.
	/// </summary>
	private void ShowMainMenu()
	{
		OptionsStorage.LoadPlayerName();
		MultiplayerUnsubscribe();
		MultiPlayerWnd.Enabled = false;
		SetLoaderState(false, false);
		StopAllCoroutines();
		SetMainButtonsState(true);
	}

	/// <summary>
	/// Maps the error code to a message. Closing it reopens the create-room window with its earlier
	/// text.
	/// </summary>
	private void MultiplayerOnCreateRoomFailed(sbyte errorCode)
	{
		if (Loader.Enabled)
		{
			SetLoaderState(false, false);
		}

		MessageWnd.Show(LangResources.Errors.Error, Multiplayer.GetErrorCreateRoomMessage(errorCode));
		MessageWnd.Closed += CreateRoomFailedErrorMessageWndOnClosed;
	}

	/// <summary>
	/// A message sent by the server is preferred over the text mapped from the error code. The
	/// handlers are dropped and the connection closed before the message, so closing it only has to
	/// show the menu.
	/// </summary>
	private void MultiplayerOnLoginFail(sbyte errorCode, string message)
	{
		MultiplayerUnsubscribe();
		Multiplayer.Instance.Disconnect();

		if (Loader.Enabled)
		{
			SetLoaderState(false, false);
		}

		MessageWnd.Show(LangResources.Errors.Error,
						!string.IsNullOrEmpty(message) ? message : Multiplayer.GetErrorLoginMessage(errorCode));
		MessageWnd.Closed += LoginErrorMessageWndOnClosed;
	}

	/// <summary>
	/// Shares ErrorMessageWndOnClosed with upload failure, which returns to the room list.
	/// </summary>
	private void MultiplayerOnJoinRoomFail(sbyte errorCode, string message)
	{
		SetLoaderState(false, false);
		MessageWnd.Show(LangResources.Errors.Error,
						!string.IsNullOrEmpty(message) ? message : Multiplayer.GetErrorJoinRoomMessage(errorCode));
		MessageWnd.Closed += ErrorMessageWndOnClosed;
	}

	private void FileHelperOnFileUploadFail()
	{
		FileHelper.Instance.FileUploadOk -= FileHelperOnFileUploadOk;
		FileHelper.Instance.FileUploadFail -= FileHelperOnFileUploadFail;

		HideProgressBar();
		MessageWnd.Show(LangResources.Errors.Error, LangResources.Errors.UploadFileFailed);
		MessageWnd.Closed += ErrorMessageWndOnClosed;
	}

	/// <summary>
	/// Shared close handler for join and upload failures. It resets progress and the loader, dims
	/// the overlay to the default 0.4 and reopens the room list.
	/// </summary>
	private void ErrorMessageWndOnClosed(DefaultWnd.Result result)
	{
		MessageWnd.Closed -= ErrorMessageWndOnClosed;
		_loadingProgress = 0;
		SetLoaderState(false, false);
		SetFadeSpriteState(true);
		MultiPlayerWnd.Enabled = true;
	}

	/// <summary>
	/// Reopens the create-room form and restores the text entered before the failure.
	/// </summary>
	private void CreateRoomFailedErrorMessageWndOnClosed(DefaultWnd.Result result)
	{
		MessageWnd.Closed -= CreateRoomFailedErrorMessageWndOnClosed;
		_loadingProgress = 0;
		SetLoaderState(false, false);
		SetFadeSpriteState(true);
		ShowCreateRoomWnd();
		CreateRoomWnd.SetPrevText();
	}

	private void LoginErrorMessageWndOnClosed(DefaultWnd.Result result)
	{
		MessageWnd.Closed -= LoginErrorMessageWndOnClosed;
		ShowMainMenu();
	}

	private void ConnectionLostWndOnClosed(DefaultWnd.Result result)
	{
		MessageWnd.Closed -= ConnectionLostWndOnClosed;
		_loadingProgress = 0;
		SetLoaderState(false, false);
		SetMainButtonsState(true);
		OptionsStorage.LoadPlayerName();

	}

	/// <summary>
	/// A save remembered from the single-player upload action sends the user to the create-room
	/// window; otherwise the room list is shown and refreshed.
	/// </summary>
	private void MultiplayerOnLoginOk(int playerId)
	{
		if (Loader.Enabled)
		{
			SetLoaderState(false, false);
		}

		if (CreateRoomWnd.SelectedItemGame == null)
		{
			MultiPlayerWnd.Enabled = true;
			MultiPlayerWnd.Refresh();
		}
		else
		{
			ShowCreateRoomWnd();
		}
	}

	private void OnlineHelpWndOnClosed()
	{
		SetMainButtonsState(true);
	}

	private void OptionsButtonOnClick()
	{
		Audio.PlayButtonClick();
		SetMainButtonsState(false);
		SetFadeSpriteState(true, 0.6f);
		OptionsWnd.Enabled = true;
	}

	private void OptionsWndOnClosed()
	{
		Audio.PlayButtonClick();
		SetMainButtonsState(true);
	}

	private void ItemsStoreWndOnClosed()
	{
		Audio.PlayButtonClick();
		SetMainButtonsState(true);
	}

	private void SkinWndOnClosed()
	{
		Audio.PlayButtonClick();
		SetMainButtonsState(true);
	}

	/// <summary>
	/// Opens the store search page without changing the menu state.
	/// </summary>
	private void MoreButtonOnClick()
	{
		Audio.PlayButtonClick();
		Application.OpenURL("market://search?q=pub:ExampleStudio");
	}

	private void StoreButtonOnClick()
	{
		Audio.PlayButtonClick();
		SetMainButtonsState(false);
		SetFadeSpriteState(true, 0.6f);
		ItemsStoreWnd.SetEnableState(true, false);
	}

	private void WatchReplaysButtonOnClick()
	{

	}

	private void OnEveryPlayServiceClosed()
	{

	}

	private void SkinButtonOnClick()
	{
		Audio.PlayButtonClick();
		SetMainButtonsState(false);
		SetFadeSpriteState(true, 0.6f);
		SkinListWnd.Show(string.Empty, false);
	}

	/// <summary>
	/// Closes every open window first so the store opens alone at its RemoveAds item.
	/// </summary>
	private void RemoveAdsButtonOnClick()
	{
		Audio.PlayButtonClick();
		CloseAllWnd();
		SetMainButtonsState(false);
		SetFadeSpriteState(true, 0.6f);
		ItemsStoreWnd.SetEnableState(true, false, StoreItemType.RemoveAds);
	}

	/// <summary>
	/// Each window found showing, through its property or its type's static IsShowing or IsShoving
	/// flag, is hidden by setting Enabled to false.
	/// </summary>
	private void CloseAllWnd()
	{
		if (MultiPlayerWnd.IsShoving)
		{
			MultiPlayerWnd.Enabled = false;
		}

		if (OptionsWnd.IsShowing)
		{
			OptionsWnd.Enabled = false;
		}

		if (SinglePlayerWnd.IsShoving)
		{
			SinglePlayerWnd.Enabled = false;
		}

		if (StoreWnd.IsShowing)
		{
			ItemsStoreWnd.Enabled = false;
		}

		if (DefaultWnd.IsShowing)
		{
			CreateRoomWnd.Enabled = false;
		}

		if (DefaultWnd.IsShowing)
		{
			NewGameWnd.Enabled = false;
		}

		if (DefaultWnd.IsShowing)
		{
			DialogWnd.Enabled = false;
		}

		if (DefaultWnd.IsShowing)
		{
			SearchWnd.Enabled = false;
		}

		if (OnlineHelpWnd.IsShowing)
		{
			OnlineHelpWnd.Enabled = false;
		}
	}

	private void RateUsButtonOnClick()
	{
		Application.OpenURL("market://details?id=com.example.worldgame&reviewId=0");
	}

	private void HelpButtonOnClick()
	{
		Audio.PlayButtonClick();

		SetMainButtonsState(false);
		SetFadeSpriteState(true, 0.6f);
		OnlineHelpWnd.Enabled = true;
	}

	/// <summary>
	/// Stops any map download, drops the server connection and reloads the "Menu" scene, which
	/// starts a fresh MainMenu.
	/// </summary>
	private void ProgressBarOnCancelButtonClicked()
	{
		FileHelper.Instance.StopDownloadMapFile();
		Multiplayer.Instance.HardDisconnect();
		Application.LoadLevel("Menu");
	}


	/// <summary>
	/// Does nothing while a fullscreen ad is on screen. The handler is attached only while the main
	/// buttons are visible.
	/// </summary>
	private void EscapeButtonOnClick()
	{
		if (AdsManager.IsDisplayingFullscreenAds)
		{
			return;
		}

		Audio.PlayButtonClick();
		ShowQuitDialog();
	}

	private void ShowQuitDialog()
	{
		SetMainButtonsState(false);
		DialogWnd.Show(Language.Get("MainMenu_WANTEXIT"), null, Language.Get("Common_YES"), Language.Get("Common_NO"));
		DialogWnd.Closed += QuitDialogWndOnClosed;
	}
	/// <summary>
	/// Detaches itself first. LeftButton clears the started flag and saves PlayerPrefs before
	/// quitting; RightButton restores the menu, and any other result throws.
	/// </summary>
	private void QuitDialogWndOnClosed(DefaultWnd.Result result)
	{
		Audio.PlayButtonClick();
		DialogWnd.Closed -= QuitDialogWndOnClosed;

		switch (result)
		{
			case DefaultWnd.Result.LeftButton:
				OptionsStorage.IsApplicationStarted = false;
				PlayerPrefs.Save();
				Application.Quit();
				break;

			case DefaultWnd.Result.RightButton:
				SetMainButtonsState(true);
				break;

			default:
				throw new ArgumentOutOfRangeException("result");
		}
	}
	
	/// <summary>
	/// Hides the main buttons and asks for the input type. SetTouchSupportClosed stores the answer
	/// and restores the menu.
	/// </summary>
	private void SetTouchSupport()
	{
		SetMainButtonsState(false);
		InputCheckboxWnd.Show(Language.Get("MainMenu_TouchSurface"), 
							  Language.Get("MainMenu_WindowsStoreInputType"),
							  Language.Get("MainMenu_TouchSurface"),
							  Language.Get("MainMenu_Classical_PC"), 1f);
		InputCheckboxWnd.Checkbox.GetComponentInChildren<UILabel>().text = Language.Get("MainMenu_Donotaskagain");
		InputCheckboxWnd.Closed += SetTouchSupportClosed;
	}
	
	/// <summary>
	/// Until the game is rated, each call counts one start. When the count reaches RateUsPeriod it
	/// resets to 0 and the rate dialog opens, and _rateUsNextAction waits for RateUsClosed;
	/// otherwise the action runs at once. For example, with a period of 20 and a count of 19, the
	/// 20th call shows the dialog.
	/// </summary>
	private void RateUs()
	{
		if(!OptionsStorage.IsRated)
		{
			int times = OptionsStorage.GamesStarted + 1;
			OptionsStorage.GamesStarted = times;
			if(times >= OptionsStorage.RateUsPeriod)
			{
				OptionsStorage.GamesStarted = 0;
				DialogWnd.Closed += RateUsClosed;

				this.DelayedStart(
					() =>
					{
						SetMainButtonsState(false);
					}, 0.2f);

				DialogWnd.Show(Language.Get("Game_REVIEWGAME"),
							   string.Format(LangResources.Messages.RateUsMessage, "Worldcraft 2", "Google Play"),
							   Language.Get("Game_REVIEWNOW"), 
							   Language.Get("Game_LATER"),
							   0.8f);
				return;
			}
		}
		_rateUsNextAction();
	}
	
	/// <summary>
	/// LeftButton selects touch and RightButton the classical scheme. The checkbox records whether
	/// the question should be skipped from now on.
	/// </summary>
	private void SetTouchSupportClosed(DefaultWnd.Result result, string text)
	{
		MainButtonsAnchor.gameObject.SetActive(true);
		SinglePlayerButton.gameObject.SetActive(true);

		SetMainButtonsState(true);
		
		OptionsStorage.TouchOrClassicalAccepted = InputCheckboxWnd.Checked;
		OptionsStorage.TouchOrClassical = (result == DefaultWnd.Result.LeftButton);
		InputCheckboxWnd.Closed -= SetTouchSupportClosed;
	}

	/// <summary>
	/// Hides the menu behind a 0.6-alpha overlay and attaches a one-shot close handler to the
	/// cross-ad window.
	/// </summary>
	private void CrossAdContainerOnClicked()
	{
		SetMainButtonsState(false);
		SetFadeSpriteState(true, 0.6f);
		CrossAdsWindow.Show();
		CrossAdsWindow.Closed += CrossAdsWindowOnClosed;
	}

	/// <summary>
	/// LeftButton opens the advertised game's store page and sets CrossAdsPeriod to 5, so the
	/// container returns after five menu starts. Every close is logged with the ad name and whether
	/// the store was opened. Any other result throws.
	/// </summary>
	private void CrossAdsWindowOnClosed(DefaultWnd.Result result)
	{
		CrossAdsWindow.Closed -= CrossAdsWindowOnClosed;
		bool wentToStore = false;
		switch (result)
		{
			case DefaultWnd.Result.LeftButton:
				Application.OpenURL("market://details?id=com.example.crossgame");
				OptionsStorage.CrossAdsPeriod = 5;
				wentToStore = true;
				break;

			case DefaultWnd.Result.RightButton:
				break;

			default:
				throw new ArgumentOutOfRangeException("result", result, null);
		}

		AnalyticsWrapper.LogEventWithParameters("CrossAdClicked", new Dictionary<string, string>
			{
				{"Type", CrossAdContainer.ClickedCrossAdName},
				{"WentToStore", wentToStore.ToString()}
			});

		SetMainButtonsState(true);
	}
	/// <summary>
	/// The deferred action runs before the choice is handled, so the flow the user started
	/// continues whichever button was pressed. "Later" makes the next prompt wait 20 counted
	/// starts.
	/// </summary>
	private void RateUsClosed(DefaultWnd.Result result)
	{
		DialogWnd.Closed -= RateUsClosed;
		_rateUsNextAction();
		switch(result)
		{
			case DefaultWnd.Result.LeftButton:
				Logger.LogForcibly("Setting IsRated = true");
				OptionsStorage.IsRated = true;
				Application.OpenURL("market://details?id=com.example.worldgame&reviewId=0");
				break;
				
			case DefaultWnd.Result.RightButton:
				OptionsStorage.RateUsPeriod = 20;
				break;
		}
	}
	
	#endregion

	#endregion

	/// <summary>
	/// Central switch for the main screen. Showing also clears the overlay, requests the banner,
	/// adds the Escape handler and shows the cross ad on its period. Hiding removes the Escape
	/// handler and closes the cross ad.
	/// </summary>
	public void SetMainButtonsState(bool state)
	{
		MainButtonsAnchor.gameObject.SetActive(state);
		SinglePlayerButton.gameObject.SetActive(state);
		LogoSprite.gameObject.SetActive(state);
		VersionLabel.gameObject.SetActive(state);
		_privacyPolicy.gameObject.SetActive(state && _enablePrivacyPolicy);

		StoreButton.gameObject.SetActive(state);
		
		if (state)
		{
			SetFadeSpriteState(false);
		}

		if (state)
		{
			AdsManager.ShowBannerAd(LocationType.MainMenu);
		}

		if (state)
		{
			PlayerInput.Instance.EscapePressed += EscapeButtonOnClick;

			if (!string.IsNullOrEmpty("market://details?id=com.example.crossgame") && OptionsStorage.CrossAdsPeriod == 0)
			{
				CrossAdContainer.Show();
			}
		}
		else
		{
			PlayerInput.Instance.EscapePressed -= EscapeButtonOnClick;

			if (!string.IsNullOrEmpty("market://details?id=com.example.crossgame") && OptionsStorage.CrossAdsPeriod == 0)
			{
				CrossAdContainer.Close();
			}
		}
	}

	/// <summary>
	/// Polls every 0.1 s until FileHelperOnDownloadDataCompleted sets SavedGame, then waits one
	/// frame and loads as multiplayer.
	/// </summary>
	private IEnumerator LoadMultiplayerMap()
	{
		while (SavedGame == null)
		{
			yield return new WaitForSeconds(.1f);
		}
		yield return new WaitForEndOfFrame();

		_loadingText = Language.Get("MainMenu_LOADING") + " " + Globals.WorldName + "...";
		LoadGameLevel(true);
	}

	/// <summary>
	/// Pushes the shared progress and caption to the bar every 0.1 s with no end of its own.
	/// LoadGameLevel, HideProgressBar or StopAllCoroutines stop it.
	/// </summary>
	private IEnumerator ShowProgress()
	{
		_progressBar.Enabled = true;
		while (true)
		{
			_progressBar.SetProgress(_loadingProgress, _loadingText);
			yield return new WaitForSeconds(.1f);
		}
	}

	/// <summary>
	/// Toggles the loader, optionally with the overlay at the given alpha. An action runs once the
	/// overlay's tween has finished, after its duration plus 0.1 s.
	/// </summary>
	private void SetLoaderState(bool state, bool withFade = true, Action withAction = null, float alpha = 0.4f)
	{
		Loader.Enabled = state;
		if (withFade)
		{
			SetFadeSpriteState(state, alpha);
		}

		if (!ReferenceEquals(withAction, null))
		{
			this.DelayedStart(withAction, FadeSprite.duration + 0.1f);
		}
	}

	/// <summary>
	/// Only the target alpha changes. True plays from clear to the dimmed color; false swaps the
	/// ends so the overlay fades back. When an action is given, the bar is set to 5 after 0.3 s and
	/// the action runs after the fade duration plus 0.1 s.
	/// </summary>
	public void SetFadeSpriteState(bool state, float alpha = 0.4f, Action action = null)
	{
		_fadeTo = new Color(_fadeTo.r, _fadeTo.g, _fadeTo.b, alpha);

		if (state)
		{
			FadeSprite.to = _fadeTo;
			FadeSprite.from = _fadeFrom;
			FadeSprite.ResetToBeginning();
			FadeSprite.Play(true);
		}
		else
		{
			FadeSprite.to = _fadeFrom;
			FadeSprite.from = _fadeTo;
			FadeSprite.ResetToBeginning();
			FadeSprite.Play(true);
		}

		if (action != null)
		{
			this.DelayedStart(() => _progressBar.SetProgress(5, null), 0.3f);
			this.DelayedStart(action, FadeSprite.duration + 0.1f);
		}
	}

	/// <summary>
	/// Every reply handler is attached before connecting, so no server response is missed.
	/// MultiplayerUnsubscribe removes the same list.
	/// </summary>
	private void ShowMultiplayerWindow()
	{
		Multiplayer.Instance.LoginOk += MultiplayerOnLoginOk;
		Multiplayer.Instance.LoginFail += MultiplayerOnLoginFail;
		Multiplayer.Instance.RoomListed += MultiplayerOnRoomListResponse;
		Multiplayer.Instance.CreateRoomOk += MultiplayerOnCreateRoomOk;
		Multiplayer.Instance.CreateRoomFailed += MultiplayerOnCreateRoomFailed;
		Multiplayer.Instance.RoomJoined += MultiplayerOnUserJoinedRoom;
		Multiplayer.Instance.RoomJoinFailed += MultiplayerOnJoinRoomFail;
		Multiplayer.Instance.ConnectionLost += MultiplayerOnConnectionLost;

		Multiplayer.Instance.CheckVersionOk += CheckVersionOk;
		Multiplayer.Instance.CheckVersionFail += CheckVersionFail;

		SetLoaderState(true);
		ConnectToServer();
	}

	/// <summary>
	/// Uses fallback host and port values when the constants are null. A non-numeric port makes
	/// int.Parse throw, and that, like any other exception, is handled as a lost connection. Only a
	/// successful connect sends the version check.
	/// </summary>
	private void ConnectToServer()
	{
		try
		{
			Multiplayer multiplayer = Multiplayer.Instance;
		
			bool connected = multiplayer.Connect(
			                            Constants.GameServer ?? "multiplayer.example",
			                            Constants.GameServerPort != null ? int.Parse(Constants.GameServerPort) : 443,
			                            2000);

			multiplayer.ProcessEvents = true;

			if(connected)
			{
				multiplayer.CheckVersion("GooglePlay", 28);
			}
		}
		catch (Exception)
		{
			MultiplayerOnConnectionLost();
		}
		
	}

	/// <summary>
	/// Pinging stops while the dialog is open. An error id of -2 disconnects and offers only the
	/// download; -1 lets the user continue. A message from the server replaces the default text,
	/// and other ids show nothing.
	/// </summary>
	private void CheckVersionFail(SByte errorId, string clientVersion)
	{
		Multiplayer.Instance.StopPing();
		string download = Language.Get("MainMenu_DOWNLOAD");
		string cancel = Language.Get("Common_CANCEL");
		string title = Language.Get("MainMenu_UPDATE_AVAILABLE");
		switch (errorId)
		{
			case -2:
				Multiplayer.Instance.HardDisconnect();
				DialogWnd.Closed += CriticalUpdateGameOnClosed;
				DialogWnd.Show(title, !string.IsNullOrEmpty(clientVersion) ? clientVersion : LangResources.Messages.CriticalUpdateAvailable, download, cancel);
				break;
			case -1:
				DialogWnd.Closed += UpdateGameOnClosed;
				DialogWnd.Show(title, !string.IsNullOrEmpty(clientVersion) ? clientVersion : LangResources.Messages.UpdateAvailable,
							   download, cancel);
				break;
		}
	}

	/// <summary>
	/// Logs in with the stored name, skin and device id. It is also called directly when an
	/// optional update is declined.
	/// </summary>
	private void CheckVersionOk()
	{
		Multiplayer.Instance.Login(OptionsStorage.PlayerName, OptionsStorage.Skin, "2.6", OptionsStorage.DeviceId);
	}

	/// <summary>
	/// Shows an opaque loader and sends the stored room name and password.
	/// </summary>
	private void JoinRoom()
	{
		SetLoaderState(true, alpha: 1f);
		Multiplayer.Instance.JoinRoom(_roomPack.Name, _roomPack.Password);
	}

	/// <summary>
	/// Stops the progress display and hands SavedGame and the mode to Globals before leaving the
	/// scene. Single player adds 10 to the bar. The scene loads through the ad flow only when an ad
	/// is cached and ads are on; otherwise "Empty" loads at the end of the frame.
	/// </summary>
	private void LoadGameLevel(bool isMultiplayer)
	{
		StopCoroutine("ShowProgress");
		Globals.SavedGame = SavedGame;
		Globals.IsMultiplayerMode = isMultiplayer;
		Logger.Log(Logger.LogComponents.Ads, "Increasing progress by 10");
		if (!isMultiplayer)
		{
			_progressBar.SetProgress(_progressBar.Progress + 10);
		}
		if (AdsManager.IsFullscreenAdCachedForLocation(LocationType.ProgressBar) && AdsManager.ShowAds)
		{
			ShowFullscreenAds();
		}
		else
		{
			this.DelayedStart(() => Application.LoadLevelAsync("Empty"), new WaitForEndOfFrame());
		}
	}

	/// <summary>
	/// Clears any remembered upload save first. It then removes every handler ShowMultiplayerWindow
	/// adds; removing one that is not attached does nothing, so this can run more than once.
	/// </summary>
	private void MultiplayerUnsubscribe()
	{
		CreateRoomWnd.SelectedItemGame = null;

		if (Multiplayer.Instance == null)
		{
			return;
		}
		Multiplayer.Instance.RoomJoinFailed -= MultiplayerOnJoinRoomFail;
		Multiplayer.Instance.LoginOk -= MultiplayerOnLoginOk;
		Multiplayer.Instance.LoginFail -= MultiplayerOnLoginFail;
		Multiplayer.Instance.RoomListed -= MultiplayerOnRoomListResponse;
		Multiplayer.Instance.CreateRoomOk -= MultiplayerOnCreateRoomOk;
		Multiplayer.Instance.CreateRoomFailed -= MultiplayerOnCreateRoomFailed;
		Multiplayer.Instance.RoomJoined -= MultiplayerOnUserJoinedRoom;
		Multiplayer.Instance.ConnectionLost -= MultiplayerOnConnectionLost;

		Multiplayer.Instance.CheckVersionOk -= CheckVersionOk;
		Multiplayer.Instance.CheckVersionFail -= CheckVersionFail;
	}

	/// <summary>
	/// Acts only while the bar is shown: it hides and resets the bar, stops ShowProgress and stops
	/// any map download.
	/// </summary>
	private void HideProgressBar()
	{
		if (_progressBar != null && _progressBar.Enabled)
		{
			_progressBar.Enabled = false;
			_progressBar.Reset();
			StopCoroutine("ShowProgress");
			FileHelper.Instance.StopDownloadMapFile();
		}
	}

	#region NewGame
	/// <summary>
	/// A saved-map world is seeded from a randomly picked bundled map; Range(1, 10) excludes 10, so
	/// the pick is 1 to 9. An access error at any step shows an error that returns to the world
	/// list. Otherwise the world loads the same way as an existing save.
	/// </summary>
	private IEnumerator NewGameCoroutine()
	{
		AnalyticsWrapper.LogEventWithParameters("StartSinglePlayer", new Dictionary<string, string>
		{
			{"MapType", NewGameWnd.Map.ToString()}
		});

		bool isAccessDenied = false;

		try
		{
			if (Globals.IsGenerated)
			{
				SavedGame.RegionDirectory.Create();
			}
		}
		catch (UnauthorizedAccessException)
		{
			isAccessDenied = true;
		}

		if (Globals.MapType == MapType.Saved)
		{ 
			int random = UnityEngine.Random.Range(1, 10);
			var streamingAssetsGame = new SavedGame(string.Format("{0}/Maps/{1}/", Application.streamingAssetsPath, random), null);

			// When the streaming assets path is a URL rather than a file path, the level file and
			// the "r.0.0.mcr" region file are fetched through WWW and written out. Otherwise only
			// .mcr and .dat files are copied.
			if(streamingAssetsGame.Path.GetFullName().Contains("://"))
			{
				WWW wwwLevel = new WWW(streamingAssetsGame.LevelFile.GetFullName());
				yield return wwwLevel;
				WWW wwwRegion = new WWW(Path.Combine(streamingAssetsGame.RegionDirectory.GetFullName(), "r.0.0.mcr"));
				yield return wwwRegion;

				try
				{
					if (!SavedGame.LevelFile.Directory.Exists)
					{
						SavedGame.LevelFile.Directory.Create();
					}
					File.WriteAllBytes(SavedGame.LevelFile.FullName, wwwLevel.bytes);
					if (!SavedGame.RegionDirectory.Exists)
					{
						SavedGame.RegionDirectory.Create();
					}
					File.WriteAllBytes(Path.Combine(SavedGame.RegionDirectory.FullName, "r.0.0.mcr"), wwwRegion.bytes);
				}

				catch (UnauthorizedAccessException)
				{
					isAccessDenied = true;
				}
			}
			else
			try
			{
				streamingAssetsGame.Path.CopyTo(SavedGame.Path, new[] { ".mcr", ".dat" });
			}
			catch (UnauthorizedAccessException)
			{
				isAccessDenied = true;
			}

			SavedGame.Init();
		}

		if (!isAccessDenied)
		{
			_progressBar.SetProgress(0, Language.Get("MainMenu_LOADING") + "...");
			SetFadeSpriteState(true, 1f, () => LoadGameLevel(false));
		}
		else
		{
			MessageWnd.Show(LangResources.Errors.Error, LangResources.Messages.UnauthorizedAccessError);
			MessageWnd.Closed += NewGameCoroutineErrorOnClosed;
		}
	}

	/// <summary>
	/// Detaches itself and reopens the world list after the access error.
	/// </summary>
	private void NewGameCoroutineErrorOnClosed(DefaultWnd.Result result)
	{
		MessageWnd.Closed -= NewGameCoroutineErrorOnClosed;
		SinglePlayerWnd.Enabled = true;
	}
	#endregion


}
