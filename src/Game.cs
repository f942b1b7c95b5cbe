/*
 * Runs one play session from loading to quitting. Awake creates the HUD, binds the file processor
 * to the saved world and copies the saved map, mob and game types into Globals. Start restores the
 * player, chooses a generator and map bounds for MapOptimizer, and wires input and survival
 * events. When the optimizer reports its initial build, the HUD is initialised, and its
 * Initialized event finally unpauses time and enables the player. Most quit paths save through
 * SaveGameCoroutine, which sets _allowLoadScene on a worker task so LoadMenuCoroutine can activate
 * the menu scene it has already started loading; OnDestroy removes the static and singleton
 * subscriptions made along the way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Assets.Scripts.Enums;
using Assets.Scripts.Tools;
using Assets.Scripts.Tools.FileProcessing;
using Holoville.HOTween;
using UnityEngine;

public class Game : MonoBehaviour
{
#pragma warning disable 0649
    public HUD HUDPrefab;
    public Map Map;
    public MapOptimizer MapOptimizer;
    public Player Player;
    public Environment Environment;
    public PlayerInput UserInput;
#pragma warning restore 0649
    public static int Seed;

    /// <summary>
    /// Offset from the player's position at which an item is re-dropped when it can't be fully
    /// picked up: half a unit up.
    /// </summary>
    private readonly Vector3 _droppableItemCorrectPosVector = new Vector3(0, 0.5f, 0);

    /// <summary>
    /// Value the progress bar showed when Start ran; map build progress is scaled into the range
    /// between this value and 100.
    /// </summary>
    private int _startProgress;

    /// <summary>
    /// Block hit by the ray when digging starts. UserInputOnDig breaks a block only if the release
    /// ray hits this same block, so sliding off a block cancels the dig.
    /// </summary>
    private Vector3i? _digStartedBlockPosition;

    private SunLightController _sunLightController;
    private MemoryController _memoryController;
    /// <summary>
    /// The menu scene load is started with allowSceneActivation off and stays held until
    /// _allowLoadScene is set, either at the end of SaveGame or when the player declines to save.
    /// </summary>
    private AsyncOperation _loadMenuAsync;
    private bool _allowLoadScene;
    /// <summary>
    /// Created only in single player, so it stays null in multiplayer; SaveGameCoroutine checks it
    /// for null.
    /// </summary>
    private AutoSaver _autoSaver;
    private RandomTicksController _randomTicksController;
    private HUD _hud;

    /// <summary>
    /// Entity picked by the last build ray. While it is set, dig start doesn't record a block and
    /// selection highlighting is skipped; UserInputDigStop clears it.
    /// </summary>
    private Entity _target;
    /// <summary>
    /// Set when a shortage dialog sends the player to the store, so that StoreWndOnClosed reopens
    /// the craft window afterwards.
    /// </summary>
    private bool _showWorkBench;

    /// <summary>
    /// Last brightness applied to lighting; InitOptions recomputes the light map only when the
    /// stored option differs from this value.
    /// </summary>
    private float _prevDarkAreaBrightness;

    /// <summary>
    /// Holds the exact delegate instance subscribed to the preview dialog, so
    /// MoreResourcesDialogClosed can unsubscribe it; a new lambda would not match it.
    /// </summary>
    private Action<BuyItemWnd.Result> _dialogSender;

    /// <summary>
    /// True during the bed sequence in Sleep; Escape is ignored while it is set.
    /// </summary>
    private bool _playerSleeping;

    /// <summary>
    /// Set in Start until the initial build completes, and again from a single-player quit until
    /// the menu scene has loaded.
    /// </summary>
    private static bool _isAttackOnPlayerDisabled;
    public static bool IsAttackOnPlayerDisabled { get { return _isAttackOnPlayerDisabled; } }

    #region MonoBehaviour

    private void Awake()
    {
        Globals.IsGameMode = true;

        // The HUD prefab is instantiated without a parent, and its handlers are attached right
        // away so toolbox, joystick and share events raised during loading reach this component.
        _hud = NGUITools.AddChild(null, HUDPrefab.gameObject).GetComponent<HUD>();
        _hud.name = "UI";
        _hud.Toolbox.Select += ToolboxOnSelect;
        _hud.Toolbox.ArmorChanged += OnArmorChanged;
        _hud.Joystick.JumpButtonPressed += JoystickOnJumpButtonPressed;
        _hud.MediaShareActionPerformed += HUDOnMediaShareActionPerformed;
        _hud.EnableSwitchCameraStatus(false, false);

        // The file processor must be initialised before Level is read below. Single() throws
        // unless exactly one active ChunkProcessor and one active Level exist.
        FileProcessor.Instance.Init(Globals.SavedGame, NGUITools.FindActive<ChunkProcessor>().Single(), NGUITools.FindActive<Level>().Single());
        Level level = FileProcessor.Instance.Level;
        if (level.Exists)
        {
            // In multiplayer the saved values are overridden: the map is treated as Saved, mobs as
            // Normal and the game type as Creative.
            Globals.MapType = !Globals.IsMultiplayerMode ? level.MapType : MapType.Saved;
            Globals.MobType = !Globals.IsMultiplayerMode ? level.MobType : MobType.Normal;
            Globals.GameType = (GameType)(!Globals.IsMultiplayerMode ? (int)level.GameType : (int)GameType.Creative);
        }
        SavedChunks savedChunks = NGUITools.FindActive<SavedChunks>().Single();
        // Saved maps drop the SavedChunks component entirely, deleting its stored chunks first if
        // there are any; other map types hand it to the file processor for restoring.
        if (Globals.MapType == MapType.Saved)
        {
            //Trying to start singleplayer or multiplayer (no matter what map is saved) with restore active  
            if (savedChunks.Exists)
            {
                FileProcessor.Instance.SavedGame.SavedChunks.Delete();
            }

            Destroy(savedChunks);
        }
        else
        {
            //Trying to start singleplayer with restore inactive 
            FileProcessor.Instance.SetSavedChunks(savedChunks);
        }

        string gameStartEvent = "StartGame";
        AnalyticsWrapper.LogEventWithParameters(gameStartEvent, new Dictionary<string, string>() { { "GameMode", !Globals.IsMultiplayerMode ? "Singleplayer" : "Multiplayer" } });

        _memoryController = NGUITools.FindActive<MemoryController>().Single();
        // The handler unsubscribes itself, so the memory report runs at most once per session.
        _memoryController.MemoryWarning += MemoryControllerOnMemoryWarning;

        HOTween.Init(true);

        // Seeding the brightness baseline here keeps the InitOptions call in Start, which runs
        // before _sunLightController is created, from taking the light recompute branch.
        _prevDarkAreaBrightness = OptionsStorage.DarkAreaBrightness;

        if (Globals.IsSurvival)
        {
            // Subscribed only in survival; OnDestroy unsubscribes it under the same condition.
            Account.Instance.ResourcePurchased += OnResourcesPurchased;
        }

        // The player's held-item object lives inside the HUD hierarchy, so this assignment must
        // follow the HUD instantiation above.
        Player.Model.ItemGo = _hud.GetComponentInChildren<ItemGO>();
        OptionsStorage.ProfileChanged += OptionsStorageOnProfileChanged;
    }

    private void HUDOnMediaShareActionPerformed(MediaShareAction mediaShareAction)
    {
        // Any value outside the three known actions throws. Stopping a recording passes the chunk
        // the player currently stands in.
        switch (mediaShareAction)
        {
            case MediaShareAction.TakeScreenshot:
                break;
            case MediaShareAction.StartRecording:
                StartRecordingVideo();
                break;
            case MediaShareAction.StopRecording:
                StopRecordingVideo(Player.Chunk.Position);
                break;
            default: 
                throw new ArgumentOutOfRangeException("mediaShareAction");
        }
    }
        
    public void StartRecordingVideo()
    {
    }

    public void StopRecordingVideo(Vector2i chunkCoords)
    {
    }

    /// <summary>
    /// Unsubscribes from static events and long-lived singletons, which would otherwise keep
    /// references to this destroyed component. The conditions mirror those used when subscribing in
    /// Start and MapOptimizerInitialBuildCompleted.
    /// </summary>
    private void OnDestroy()
    {
        if (Globals.IsMultiplayerMode)
        {
            Multiplayer.Instance.ConnectionLost -= MultiplayerOnConnectionLost;
        }

        UserInput.Move -= UserInputOnMove;
        _hud.Joystick.PositionChanged -= UserInputOnMove;
        UserInput.Jump -= UserInputOnJump;
        UserInput.Look -= UserInputOnLook;
        UserInput.Build -= UserInputOnBuild;
        UserInput.Dig -= UserInputOnDig;
        UserInput.DigStart -= UserInputDigStart;
        UserInput.DigStop -= UserInputDigStop;

        if (Globals.IsSurvival)
        {
            Account.Instance.ResourcePurchased -= OnResourcesPurchased;
            DroppableItem.ItemPickedUp -= DroppableItemOnItemPickedUp;
            Block.Clicked -= BlockOnClicked;

            // Player may already be destroyed, for example by the corrupted-world branch in Start;
            // Unity's overloaded null check is true for destroyed objects.
            if (Player != null)
            {
                Player.HealthsChanged -= _hud.PlayerEntityHealthsChanged;
                Player.Inventory.NotifyInventoryChanged -= _hud.Toolbox.SyncWithInventory;
                Player.NotifyPoisonStateChanged -= _hud.PlayerEntityPoisonChanged;
                Player.NotifyHungerStateChanged -= _hud.PlayerEntityHungerChanged;
                Player.RespawnAction -= OnPlayerRespawn;
            }

            if (TimeController.Instance != null) _randomTicksController.UnSubscribeEvent();
        }
        if (!Globals.IsMultiplayerMode)
        {
            Chunk.NotifyAddNeedParticlesBlock -= AddNeedParticlesBlock;
            Chunk.NotifyRemoveNeedParticlesBlock -= RemoveNeedParticlesBlock;
        }
        if (Player != null && Map != null)
        {
            Chunk.NotifyAddNeedParticlesBlock -= AddNeedParticlesBlock;
            Chunk.NotifyRemoveNeedParticlesBlock -= RemoveNeedParticlesBlock;
        }
        ToolboxWnd.CloseButtonClicked -= ToolboxWndOnCloseButtonClicked;

        // Both singletons may already be gone during scene teardown, so the particle tick is
        // removed only while both still exist.
        if (TimeController.Instance != null && ParticleGenerator.Instance != null)
        {
            TimeController.Instance.Tick -= ParticleGenerator.Instance.UpdateTick;
        }
        OptionsStorage.ProfileChanged -= OptionsStorageOnProfileChanged;
    }

    private void Start()
    {
        // -1 is Unity's SleepTimeout.NeverSleep, which keeps the screen awake while playing.
        Screen.sleepTimeout = -1;
        InitOptions();
        // Subscribed before MapOptimizer.Init, so the completion event can't be raised before a
        // handler is attached.
        MapOptimizer.InitialBuildCompleted += MapOptimizerInitialBuildCompleted;
        _isAttackOnPlayerDisabled = true;
        Level level = FileProcessor.Instance.Level;
        Vector3? position = null;
        int seed = 0;
        long time = 0;
        // Without a saved level, position stays null, seed and time stay 0, and the player keeps
        // its default state.
        if (level.Exists)
        {
            position = level.PlayerPosition;
            time = level.Time;
            seed = level.Seed;
            
            Player.Rotation = level.PlayerRotation;
            // Gravity is restored only outside survival; survival keeps the player's current
            // gravity setting.
            if (!Globals.IsSurvival)
                Player.IsGravity = level.IsGravity;

            Player.SpawnWorldPosition = level.SpawnWorldPosition;
            Player.SpawnBedPosition = level.SpawnBedPosition;
            Player.FoodLevel = level.FoodLevel;
            Player.FoodExhaustionLevel = level.FoodExhaustionLevel;
            Player.FoodSaturationLevel = level.FoodSaturationLevel;
            Player.FoodTickTimer = level.FoodTimer;
            Player.Health = level.Health;
        }

        // Called whether or not the level exists, using whatever inventories Level supplies.
        Player.InitInventory(level.MainInventory, level.ArmorInventory, level.HotBar);

        TimeController.Instance.Init(time);
        // Time stays paused through loading; ToolboxOnInitialized unpauses it.
        TimeController.Instance.Paused = true;

        _sunLightController = new SunLightController(Map, Environment, TimeController.Instance);
        Environment.Init(Globals.IsSurvival);
        // Defaults used by MapType.Saved and any type the switch doesn't list: caves-and-wood
        // generation, unbounded map, stub chunks.
        MapGenerator.GeneratorType generatorType = MapGenerator.GeneratorType.CavesAndWood;
        Bounds2i mapSize = Bounds2i.Infinite;
        bool stubGeneration = true;
        switch (Globals.MapType)
        {
            case MapType.Flat:
                generatorType = MapGenerator.GeneratorType.Flat;
                // Flat and Random creative maps are bounded to the rectangle from Vector2i.Zero to
                // (7, 7).
                mapSize = new Bounds2i(Vector2i.Zero, new Vector2i(7, 7));
                break;
            case MapType.Random:
                generatorType = MapGenerator.GeneratorType.CavesAndWood;
                mapSize = new Bounds2i(Vector2i.Zero, new Vector2i(7, 7));
                // New Random worlds get a seed from 1 to 1023, since Unity's integer Range
                // excludes its upper bound. Saved Random worlds keep level.Seed.
                if (!level.Exists)
                    seed = UnityEngine.Random.Range(1, 1024);
                break;
            case MapType.Saved:
                try
                {
                    // Saved maps take their bounds from the stored map size; the file processor
                    // throws when that data can't be read.
                    mapSize = new Bounds2i(Vector2i.Zero, FileProcessor.Instance.ChunkProcessor.GetMapSize());
                }
                catch (FileProcessorException)
                {
                    // Unreadable world: the player and multiplayer game are torn down, loading UI
                    // is hidden, the connection is dropped, and closing the error window returns
                    // to the menu. The return skips everything below, so MapOptimizer.Init is
                    // never reached.
                    Destroy(Player.Model.ItemGo.gameObject);
                    Destroy(Player);
                    Destroy(MultiplayerGame.Instance);

                    _hud.Fading(false, 0.5f);
                    _hud.Enabled = false;
                    ProgressBar.Instance.Enabled = false;

                    Multiplayer.Instance.HardDisconnect();
                    _hud.MessageWnd.Show(LangResources.Errors.Error, LangResources.Messages.WorldIsCorrupted);
                    _hud.MessageWnd.Closed += delegate(DefaultWnd.Result a)
                    {
                        LoadMenu();
                    };
                    return;
                }
                break;
        }
        if (Globals.IsSurvival)
        {
            SurvivalController survivalController = Map.SurvivalController;
            _sunLightController.SubscribeForTicks();

            // Survival replaces the choices above for every map type: real chunks instead of
            // stubs, and an unbounded map even for saved worlds.
            stubGeneration = false;
            mapSize = Bounds2i.Infinite;
            
            DroppableItem.ItemPickedUp += DroppableItemOnItemPickedUp;
            Block.Clicked += BlockOnClicked;
            Player.Inventory.NotifyInventoryChanged += _hud.Toolbox.SyncWithInventory;

            survivalController.PlayerDie += OnPlayerDie;

            Player.HealthsChanged += _hud.PlayerEntityHealthsChanged;
            Player.NotifyPoisonStateChanged += _hud.PlayerEntityPoisonChanged;
            Player.NotifyHungerStateChanged += _hud.PlayerEntityHungerChanged;
            Player.NotifyPlayerDamaged += OnPlayerDamaged;
            Player.Inventory.ArmorDamaged += OnArmorChanged;
            Player.RespawnAction += OnPlayerRespawn;

            _randomTicksController = new RandomTicksController(Map);
            _randomTicksController.SubscribeEvent();

            //View potions from savechunks
            if (level.Exists && level.ActiveEffects.Count > 0)
            {
                for (int i = 0; i < level.ActiveEffects.Count; i++)
                {
                    PotionEffect potionEffect = level.ActiveEffects[i];
                    Player.AddPotionEffect(potionEffect);
                }
            }
        }

        _startProgress = ProgressBar.Instance.Progress;
        MapOptimizer.InitialBuildProgressChanged += OnMapOptimizerInitialBuildProgressChanged;
        // Multiplayer passes a null generator to the chunk provider.
        MapGenerator mapGenerator = !Globals.IsMultiplayerMode ? new MapGenerator(generatorType, seed, stubGeneration) : null;
        MapOptimizer.Init(new SinglePlayerChunkProvider(mapGenerator, FileProcessor.Instance), seed, position, mapSize);

        // Autosave and particles run only in single player, which is why _autoSaver is null in
        // multiplayer.
        if (!Globals.IsMultiplayerMode)
        {
            _autoSaver = gameObject.AddComponent<AutoSaver>();
            TimeController.Instance.Tick += ParticleGenerator.Instance.UpdateTick;
            Chunk.NotifyAddNeedParticlesBlock += AddNeedParticlesBlock;
            Chunk.NotifyRemoveNeedParticlesBlock += RemoveNeedParticlesBlock;
        }
        ProgressBar.Instance.CancelButtonClicked += ProgressBarOnCancelButtonClicked;
        _hud.PlayersListBtnClick += HUDOnPlayersListBtnClick;
        // The keyboard input and the on-screen joystick both drive the same move handler. Look and
        // Escape are subscribed later, in MapOptimizerInitialBuildCompleted, so they don't react
        // during loading.
        UserInput.Move += UserInputOnMove;
        _hud.Joystick.PositionChanged += UserInputOnMove;
        UserInput.Jump += UserInputOnJump;
        UserInput.Build += UserInputOnBuild;
        UserInput.Dig += UserInputOnDig;
        UserInput.DigStart += UserInputDigStart;
        UserInput.DigStop += UserInputDigStop;
        // Switching move mode is only possible outside survival.
        if (!Globals.IsSurvival)
            UserInput.MoveModeChanged += UserInputOnMoveModeChanged;
        UserInput.Select += UserInputOnSelect;
    }

    #endregion

    private void OnPlayerRespawn()
    {
        // Undoes what OnPlayerDie and the Respawn branch of OnDieWndClosed did: autosave comes
        // back on, the loader is hidden, the screen fades in and time runs again.
        _autoSaver.Enabled = true;
        _hud.Loader.Enabled = false;
        _hud.Fading(false, 0.2f);
        TimeController.Instance.Paused = false;
    }

    public void AddNeedParticlesBlock(InteractableItem interactableItem, Chunk chunk)
    {
        chunk.AddNeedParticlesBlock(interactableItem);
    }

    public void RemoveNeedParticlesBlock(InteractableItem interactableItem, Chunk chunk)
    {
        // Besides unregistering the block from its chunk, the particle at the item's position is
        // removed so it doesn't stay on screen.
        chunk.RemoveNeedParticlesBlock(interactableItem);
        ParticleGenerator.Instance.RemoveParticle(interactableItem.Position);
    }

    private void OnPlayerDamaged()
    {
        Logger.Log(Logger.LogComponents.Common, "Player damaged");
        // Taking damage closes an open store before the HUD reacts to the hit.
        if (StoreWnd.IsShowing)
        {
            _hud.StoreWnd.Close();
        }
        _hud.OnPlayerDamaged();
    }

    private void OnPlayerDie()
    {
        // The armor display is refreshed first, then every window that could cover the die window
        // is closed and input and autosave are turned off before the die window opens.
        _hud.ArmorUI.SetValue(Player.Inventory.TotalArmorValue);
        if (GameMenuWnd.IsShowing)
        {
            _hud.GameMenuWnd.Close();
        }
        if (ToolboxWnd.IsShowing)
        {
            ShowToolbox(Toolbox.WindowType.None);
        }
        SetInputState(false);
        _autoSaver.Enabled = false;
        if (StoreWnd.IsShowing)
        {
            _hud.StoreWnd.Close();
        }
        ShowDieWnd();
    }

    private void ShowDieWnd()
    {
        // Subscribed on each show; OnDieWndClosed unsubscribes, so reopening the window from the
        // store or resurrection paths doesn't stack handlers.
        _hud.DieWnd.Closed += OnDieWndClosed;
        // The message is formatted with the X and Z of the chunk the player died in.
        _hud.DieWnd.DieLbl.text = string.Format(Language.Get("DieWnd_YOU_DIED"), Player.Chunk.Position.X, Player.Chunk.Position.Z);
        _hud.DieWnd.Show();
    }

    private void OnDieWndClosed(DieWnd.Result result)
    {
        _hud.DieWnd.Close();
        _hud.DieWnd.Closed -= OnDieWndClosed;
        switch (result)
        {
            case DieWnd.Result.QuitToTitle:
                // Time is resumed before the save, and the save coroutine starts after a 0.01 s
                // delay.
                TimeController.ResumeTime();
                this.DelayedStart(() => StartCoroutine(SaveGameCoroutine()), 0.01f);
                break;
            case DieWnd.Result.Respawn:
                // The screen fades out and the loader appears before Player.Respawn runs 0.25 s
                // later; OnPlayerRespawn fades back in.
                _hud.Fading(true, 0.2f);
                _hud.Loader.Enabled = true;
                TimeController.ResumeTime();
                SetInputState(true);
                this.DelayedStart(() => Player.Respawn(), 0.25f);
                break;
            case DieWnd.Result.Resurrect:
                // The account spends one resurrection when it has any; otherwise a dialog offers
                // to buy more, and chat and system messages are hidden behind it.
                if (Account.Instance.ResurrectPlayer())
                {
                    SetInputState(true);
                    Player.Resurrect();
                    TimeController.Instance.Paused = false;
                }
                else
                {
                    _hud.DialogWnd.Show(LangResources.Store.NotEnoughResurrectionsTitle, LangResources.Store.NotEnoughResurrectionsHint, LangResources.Store.BuyMore, LangResources.Windows.Cancel);
                    _hud.DialogWnd.Closed += MoreResurrectionWndClose;
                    _hud.ChatWnd.Enabled = false;
                    _hud.SystemMessagesWnd.Enabled = false;
                }
                break;
            case DieWnd.Result.BuyCompass:
                // The store opens on the compass item; closing it leads back to the die window
                // through StoreClosedAfterDead.
                _hud.StoreWnd.SetEnableState(true, true, StoreItemType.Compass, 0);
                _hud.StoreWnd.Closed += StoreClosedAfterDead;
                break;
            default:
                throw new ArgumentOutOfRangeException("result");
        }
    }

    private void MoreResurrectionWndClose(DefaultWnd.Result result)
    {
        _hud.DialogWnd.Closed -= MoreResurrectionWndClose;
        // The right button is the dialog's cancel and returns to the die window; the left button
        // opens the store on resurrections, and closing it returns to the die window.
        switch (result)
        {
                case DefaultWnd.Result.RightButton:
                        ShowDieWnd();
                        break;
            case DefaultWnd.Result.LeftButton:
                _hud.StoreWnd.SetEnableState(true, true, StoreItemType.Resurrections, 0);
                _hud.StoreWnd.Closed += StoreClosedAfterDead;
                break;
        }
    }

    private void StoreClosedAfterDead(bool isInGame)
    {
        _hud.StoreWnd.Closed -= StoreClosedAfterDead;
        ShowDieWnd();
    }

    private void MoreResourcesDialogClosed(BuyItemWnd.Result result, byte resType)
    {
        // Removes the stored delegate that OnShortageRsources subscribed and hides the preview
        // dialog. Only BuyItem goes on to the store, on the resources tab for the short item id,
        // and flags the craft window to reopen afterwards.
        _hud.StoreWnd.PreviewStoreItem.Closed -= _dialogSender;
        _hud.StoreWnd.PreviewStoreItem.Enabled = false;
        switch (result)
        {
            case BuyItemWnd.Result.BuyItem:
                ShowStoreWnd(StoreItemType.Resources, resType);
                _showWorkBench = true;
                break;
        }
    }

    private void OnResourcesPurchased(ItemStack itemStack)
    {
        // A purchased stack goes into the inventory when it fits; otherwise it is dropped at the
        // player's position.
        if (Player.Inventory.CanPutToInventory(itemStack))
        {
            Player.Inventory.AddItemStackToInventory(itemStack);
        }
        else
        {
            Map.SurvivalController.AddDroppableItem(itemStack, Player.transform.position, true);
        }
    }

    private void OnMapOptimizerInitialBuildProgressChanged(int progress)
    {
        // Scales build progress into the bar's remaining range with integer math: a start of 40
        // and progress 50 gives 40 + 60 * 50 / 100 = 70.
        ProgressBar.Instance.SetProgress(_startProgress + (100 - _startProgress) * progress / 100);
    }

    private void MapOptimizerInitialBuildCompleted()
    {
        // One-shot: the handler removes itself first.
        MapOptimizer.InitialBuildCompleted -= MapOptimizerInitialBuildCompleted;

        // Initialized is subscribed before _hud.Init(), so the event can't be missed if Init
        // raises it right away.
        _hud.Initialized += ToolboxOnInitialized;
        _hud.Init();

        _hud.MenuBtnClick += MenuButtonOnClick;
        _hud.StoreBtnClick += () => ShowStoreWnd();
        _hud.RemoveAdsBtnClick += () => ShowStoreWnd(StoreItemType.RemoveAds);
        _hud.Toolbox.Hotkeys.ShowPaletteBtnClicked += ToolboxOnShowPaletteBtnClicked;
        ToolboxWnd.CloseButtonClicked += ToolboxWndOnCloseButtonClicked;
        _hud.JumpBtnPress += HUDJumpBtnOnPress;
        _hud.SneakBtnClick += HUDSneakBtnOnClick;
        _hud.SneakBtnPress += HUDSneakBtnOnPress;
        _hud.FlyBtnClick += FlyBtnOnClick;
        _hud.HelpBtnClick += HelpButtonOnClick;
        ProgressBar.Instance.Enabled = false;
        if (Globals.IsMultiplayerMode)
        {
            Multiplayer.Instance.ConnectionLost += MultiplayerOnConnectionLost;
        }
        Player.SetCurrentItem(FileProcessor.Instance.Level.CurrentItem);
        // Attacks on the player are allowed again only now that the world is built, and camera
        // look and Escape start responding.
        _isAttackOnPlayerDisabled = false;
        UserInput.Look += UserInputOnLook;
        UserInput.EscapePressed += UserInputOnEscapePressed;
    }

    private void ToolboxOnInitialized()
    {
        if (Globals.IsSurvival)
        {
            // Survival wiring that needs the initialised toolbox. Furnace and chest edits mark
            // their chunk changed, which is what makes SaveGame write those chunks.
            _hud.Toolbox.Inventory.CraftButtonClicked += InventoryOnCraftButtonClicked;
            _hud.Toolbox.Inventory.ArmorButtonClicked += InventoryOnArmorButtonClicked;
            _hud.Toolbox.Craft.CraftButtonClicked += CraftOnCraftButtonClicked;
            _hud.Toolbox.Furnace.NotifyChunkChanged += OnChunkChanged;
            _hud.Toolbox.Chest.NotifyChunkChanged += OnChunkChanged;
            _hud.ArmorUI.SetValue(Player.Inventory.TotalArmorValue);
            _hud.LivesUI.SetValue(Player.Health);
            // Replays add-effect notifications for potions restored in Start, which were applied
            // before the HUD could show them.
            foreach (KeyValuePair<int, PotionEffect> pair in Player.ActivePotions)
            {
                Player.DoNotifyAddPotionEffect(Potion.GetPotion(pair.Value.PotionId));
            }
        }
        else
        {
            _hud.Toolbox.Inventory.Initialize();
            _hud.IsFlyMode = !Player.IsGravity;
        }

        _hud.InitChatWindow();
        Player.Inventory.SetHotBarCount(Hotkeys.Count);
        _hud.Fading(false, 0.5f);
        _hud.Toolbox.SetActiveHotkey(Player.Inventory.CurrentItemIndex);
        // Input is enabled only for a living player; a player loaded dead stays without input.
        SetInputState(!Player.IsDead);
        _hud.Initialized -= ToolboxOnInitialized;
        _hud.transform.DestroyComponentRecursively<UIStretch>();
        // Last loading step: scaling helpers and the progress bar are removed, time runs, the
        // player is enabled, unused assets are freed and the scene loader is destroyed.
        Destroy(ProgressBar.Instance.gameObject);
        TimeController.Instance.Paused = false;
        Player.Enabled = true;
        Resources.UnloadUnusedAssets();
        GameSceneLoader.Destroy();
    }

    private void OnChunkChanged(Chunk chunk)
    {
        // Chunks flagged here are written by SaveGame in survival and saved worlds.
        chunk.WasChanged = true;
    }

    private void ProgressBarOnCancelButtonClicked()
    {
        // Ignored while a fullscreen ad is showing. Otherwise the handler removes itself, stops
        // any map download, disconnects and loads the menu directly, without saving.
        if (AdsManager.IsDisplayingFullscreenAds)
        {
            return;
        }
        ProgressBar.Instance.CancelButtonClicked -= ProgressBarOnCancelButtonClicked;
        if (FileHelper.Instance != null)
        {
            FileHelper.Instance.StopDownloadMapFile();
        }
        Multiplayer.Instance.HardDisconnect();
        Application.LoadLevel("Menu");
    }

    private void InitOptions(bool withHUD = false)
    {
        Camera.main.GetComponent<Camera>().farClipPlane = OptionsStorage.MainCameraFarClip;
        RenderSettings.fogEndDistance = OptionsStorage.FogDistance;
        // Fog starts at 90% of its end distance: an end of 60 gives a start of 54.
        RenderSettings.fogStartDistance = RenderSettings.fogEndDistance * 0.9f;
        Environment.Clouds.SetActive(OptionsStorage.EnableClouds);
        // An epsilon comparison of the floats; only a real change recomputes light coefficients
        // and the sun light map.
        if (Math.Abs(_prevDarkAreaBrightness - OptionsStorage.DarkAreaBrightness) > float.Epsilon)
        {
            LightComputer.SetLightCoef(OptionsStorage.DarkAreaBrightness);
            _sunLightController.UpdateMap();
            _prevDarkAreaBrightness = OptionsStorage.DarkAreaBrightness;
        }
        // Autojump gives a step height of 1, otherwise 0.5.
        Player.StepHeight = !OptionsStorage.Autojump ? 0.5f : 1f;
        if (withHUD)
        {
            // Handedness is applied only when withHUD is set, which happens when the options
            // window closes.
            _hud.SetLeftRightHandedMode();
        }
        _hud.Joystick.Visible = !OptionsStorage.HideMovePad;
    }

    private void GameMenuWndOnClosed(GameMenuWnd.Result result)
    {
        // The handler is removed and the menu hidden before the chosen action runs; unknown
        // results throw.
        _hud.GameMenuWnd.Closed -= GameMenuWndOnClosed;
        _hud.GameMenuWnd.Enabled = false;
        switch (result)
        {
            case GameMenuWnd.Result.BackToGame:
                BackToGame();
                break;
            case GameMenuWnd.Result.PlayersList:
                // Lists the values of Multiplayer.Instance.Enemies in the players window.
                _hud.PlayersListWnd.Show(Multiplayer.Instance.Enemies.Select(x => x.Value).ToList());
                _hud.PlayersListWnd.Closed += PlayersListWndOnClosed;
                break;
            case GameMenuWnd.Result.Options:
                _hud.OptionsWnd.Enabled = true;
                _hud.OptionsWnd.EnableBackground();
                _hud.OptionsWnd.Closed += OptionsWndOnClosed;
                break;
            case GameMenuWnd.Result.ReportAbuse:
                _hud.OnReportAbuseBtnClick();
                break;
            case GameMenuWnd.Result.QuitToTitle:
                QuitToTitle();
                break;
            case GameMenuWnd.Result.ClearChat:
                // Returns to the game before clearing the chat.
                BackToGame();
                HUD.Instance.ChatWnd.Clear();
                break;
            default:
                throw new ArgumentOutOfRangeException("result");
        }
    }

    private void QuitToTitle()
    {
        if (Globals.IsMultiplayerMode)
        {
            // ConnectionLost is removed first, so the Disconnect in LikeWndOnClosed doesn't also
            // open the lost-connection dialog. The like dialog then leads to the save prompt.
            Multiplayer.Instance.ConnectionLost -= MultiplayerOnConnectionLost;
            _hud.DialogWnd.Show(Language.Get("Game_LIKE?"), LangResources.Messages.DoYouLikeWorld, Language.Get("Game_LIKE"), Language.Get("Game_DISLIKE"));
            _hud.DialogWnd.Closed += LikeWndOnClosed;
            _hud.ChatWnd.Enabled = false;
            _hud.SystemMessagesWnd.Enabled = false;
        }
        else
        {
            // Single player disables attacks on the player and resumes time, then starts the save
            // after 0.01 s.
            _isAttackOnPlayerDisabled = true;
            TimeController.ResumeTime();
            this.DelayedStart(() => StartCoroutine(SaveGameCoroutine()), 0.01f);
        }
        AdsManager.HideAllBannerAds(false);
    }

    private void EveryPlayMenuWndOnClosed(EveryPlayMenuWnd.Result result)
    {
        
    }

    private void OnEveryPlayServiceClosed()
    {
       
    }

    private void BackToGame()
    {
        // Input is re-enabled and unlocked; single-player time resumes 0.1 s later through
        // DelayedStartPause.
        SetInputState(true);
        UserInput.Lock = false;
        if (!Globals.IsMultiplayerMode)
        {
            this.DelayedStartPause(TimeController.ResumeTime, 0.1f);
        }
    }

    private void LikeWndOnClosed(DefaultWnd.Result result)
    {
        _hud.DialogWnd.Closed -= LikeWndOnClosed;
        switch (result)
        {
            case DefaultWnd.Result.LeftButton:
                // The vote is sent before disconnecting. The save prompt that follows offers the
                // room name as the default world name.
                Multiplayer.Instance.Like();
                break;
            case DefaultWnd.Result.RightButton:
                Multiplayer.Instance.Dislike();
                break;
            default:
                throw new ArgumentOutOfRangeException("result");
        }
        Multiplayer.Instance.Disconnect();
        _hud.InputWnd.Show(LangResources.Messages.SaveWorldTitle, LangResources.Messages.SaveWorldProposal, Multiplayer.Instance.JoinedRoomName, true, Language.Get("Common_YES"), Language.Get("Common_NO"), 16, UIInput.KeyboardType.Default, false, false, false, false, true);
        _hud.InputWnd.Closed += SaveWorldWndOnClosed;
    }

    private void LoadMenu()
    {
        StartCoroutine(LoadMenuCoroutine());
    }

    private IEnumerator LoadMenuCoroutine()
    {
        // Fades out only if the HUD isn't already faded, then waits for the fade to finish.
        if (!_hud.Fade)
        {
            _hud.Fading(true, 0.05f);
            yield return new WaitForSeconds(0.05f);
        }
        if (Globals.IsMultiplayerMode)
        {
            // Multiplayer polls every 0.1 s until the disconnect completes.
            while (Multiplayer.Instance.IsConnected)
            {
                yield return new WaitForSeconds(0.1f);
            }
        }
        _loadMenuAsync = Application.LoadLevelAsync("Menu");
        // The scene loads in the background but doesn't activate until _allowLoadScene is set by
        // SaveGame or by declining to save.
        _loadMenuAsync.allowSceneActivation = false;
        while (!_allowLoadScene)
        {
            yield return new WaitForSeconds(0.1f);
        }
        _loadMenuAsync.allowSceneActivation = true;
        yield return _loadMenuAsync;
        // Reached only after the menu scene activates, so attacks stay off for the whole save and
        // load.
        _isAttackOnPlayerDisabled = false;
    }

    private void HelpButtonOnClick()
    {

    }

    private void MenuButtonOnClick()
    {
        // Closes the toolbox and disables input; single-player time pauses 0.1 s later, and the
        // game menu is shown.
        if (ToolboxWnd.IsShowing)
        {
            ShowToolbox(Toolbox.WindowType.None);
        }
        _hud.GameMenuWnd.Closed += GameMenuWndOnClosed;
        SetInputState(false);
        if (!Globals.IsMultiplayerMode)
        {
            this.DelayedStart(TimeController.PauseTime, 0.1f);
        }
        _hud.GameMenuWnd.Enabled = true;
    }

    private void ShowStoreWnd(StoreItemType storeItemType = StoreItemType.None, byte showResType = 0)
    {
        if (!Globals.IsMultiplayerMode)
        {
            // Single-player time pauses immediately, unlike the 0.1 s delay used by the game menu.
            TimeController.PauseTime();
        }
        if (ToolboxWnd.IsShowing)
        {
            ShowToolbox(Toolbox.WindowType.None);
        }
        SetInputState(false);
        // Closing the toolbox schedules input to come back on after 0.1 s; this delayed disable,
        // with the same delay, works against that re-enable while the store is open.
        this.DelayedStart(() => UserInput.Enabled = false, 0.1f);
        _hud.StoreWnd.SetEnableState(true, true, storeItemType, showResType);
        _hud.StoreWnd.Closed += StoreWndOnClosed;
    }

    private void OnShortageRsources(List<ItemStack> shortageRsources)
    {
        // Nothing happens for a null or empty list or when store resources are unavailable.
        if (shortageRsources == null || shortageRsources.Count == 0 || !StoreManager.Instance.IsResourcesAvailable)
        {
            return;
        }
        for (var i = 0; i < shortageRsources.Count; i++)
        {
            ItemStack shortageRsource = shortageRsources[i];
            // Only these two item ids offer a purchase, each mapped to one store pack; the first
            // matching stack wins and the break stops after one dialog.
            if (shortageRsource.ItemId == 111 || shortageRsource.ItemId == 108)
            {
                // shortageRsource is declared inside the loop body, so the closure captures this
                // iteration's stack and its ItemId.
                _dialogSender = delegate(BuyItemWnd.Result result) { MoreResourcesDialogClosed(result, shortageRsource.ItemId); };
                string pack = shortageRsource.ItemId == 111 ? "diamond_small_pack" : "gold_small_pack";
                // StackSize of the shortage stack is the missing amount shown to the player.
                _hud.StoreWnd.PreviewStoreItem.Init(LangResources.Store.NotEnoughResourcesTitle, string.Format("You need {0} more {1} to craft this item", shortageRsource.StackSize, shortageRsource.DisplayItemName), pack, BuyItemWnd.DialogType.MoreResources);
                _hud.StoreWnd.PreviewStoreItem.Closed += _dialogSender;
                _hud.StoreWnd.PreviewStoreItem.Enabled = true;
                break;
            }
        }
    }

    private void MultiplayerOnConnectionLost()
    {
        // One-shot. Every window that could sit over the save prompt is closed, and a running
        // progress bar is hidden and reset.
        Multiplayer.Instance.ConnectionLost -= MultiplayerOnConnectionLost;
        if (_hud.Fade)
        {
            _hud.Fading(false, 0.5f);
        }
        if (GameMenuWnd.IsShowing)
        {
            _hud.GameMenuWnd.Close();
        }
        if (PlayersListWnd.IsShowing)
        {
            _hud.PlayersListWnd.Close();
        }
        if (DefaultWnd.IsShowing)
        {
            _hud.MessageWnd.Close(DefaultWnd.Result.LeftButton);
        }
        if (ParentalControlWnd.IsShowing)
        {
            _hud.OptionsWnd.ParentalControlWnd.Close();
        }
        if (OptionsWnd.IsShowing)
        {
            _hud.OptionsWnd.Close();
        }
        if (SkinListWnd.IsShowing)
        {
            _hud.StoreWnd.SkinListWnd.Close();
        }
        if (StoreWnd.IsShowing)
        {
            _hud.StoreWnd.Close();
        }
        if (ProgressBar.Instance != null && ProgressBar.Instance.Enabled)
        {
            ProgressBar.Instance.Enabled = false;
            ProgressBar.Instance.Reset();
        }

        // The same save prompt as LikeWndOnClosed, with the connection-lost text in place of the
        // proposal.
        _hud.InputWnd.Show(LangResources.Messages.SaveWorldTitle, LangResources.Errors.ErrorConnectionLost, Multiplayer.Instance.JoinedRoomName, true, Language.Get("Common_YES"), Language.Get("Common_NO"), 16, UIInput.KeyboardType.Default, false, false, false, false, true);
        _hud.InputWnd.Closed += SaveWorldWndOnClosed;

        // Input is disabled after 0.1 s, after any re-enable that closing the windows may have
        // scheduled.
        this.DelayedStart(() => SetInputState(false), 0.1f);
    }

    private void PlayersListWndOnClosed()
    {
        _hud.PlayersListWnd.Closed -= PlayersListWndOnClosed;
        UserInput.Enabled = true;
        SetInputState(true);
    }

    private IEnumerator SaveGameCoroutine()
    {
        // Autosave is stopped first so it can't start another save while this one is prepared.
        if (_autoSaver != null)
        {
            _autoSaver.Enabled = false;
        }
        _hud.Fading(true, 0.05f);
        _hud.Loader.Enabled = true;
        yield return new WaitForSeconds(0.05f);
        if (Globals.IsMultiplayerMode)
        {
            // Multiplayer enemies are removed before the screenshot is taken.
            MultiplayerGame.Instance.DestroyEnemies();
        }
        yield return new WaitForSeconds(0.05f);
        string fileName = string.Format(Constants.ScreenShotSaveTempPathMap, OptionsStorage.PersistentDataPath);
        ScreenShotMaker.Instance.TakeScreenShot(fileName);
        // Waits for the end of the frame after requesting the screenshot, before the worker queue
        // is cleared.
        yield return new WaitForEndOfFrame();

		ThreadProcessor.Instance.Clear();

        if (_autoSaver != null)
        {
            // Waits in 0.1 s steps for a running autosave to finish; once SavingTime reaches 30000
            // it logs a warning and goes on anyway.
            while (_autoSaver.Saving)
            {
                if (_autoSaver.SavingTime < 30000)
                {
                    yield return new WaitForSeconds(0.1f);
                }
                else
                {
                    Logger.LogWarning("Waiting time exceeded limit!");
                    break;
                }
            }
        }
        // SaveGame runs as a high-priority background task. LoadMenu starts at once, but the scene
        // activates only when SaveGame sets _allowLoadScene.
        ThreadProcessor.AddTask(() => SaveGame(fileName), ThreadProcessor.Priority.High, null, ThreadProcessor.TaskType.Default);
        LoadMenu();
    }

    /// <summary>
    /// Runs on a worker thread. Multiplayer first turns the downloaded map into a local save; then
    /// the screenshot is moved into place and the chosen chunks are written.
    /// </summary>
    private void SaveGame(string fileName)
    {
        FileInfo screenshotTempFile = new FileInfo(fileName);

        DirectoryInfo mapDir;
        DirectoryInfo tempMapDir;
        if (Globals.IsMultiplayerMode)
        {
            // The saves directory is created if it is missing. The multiplayer map lives in the
            // SavedGame directory, which is renamed to the world name, replacing any save with
            // that name.
            mapDir = new DirectoryInfo(Path.Combine(OptionsStorage.PersistentDataPath, Constants.SaveSubDirName));
            if (!mapDir.Exists)
            {
                mapDir.Create();
            }

            tempMapDir = Globals.SavedGame.Path;

            SavedGame save = new SavedGame(new DirectoryInfo(string.Format(Constants.SavePathMap, OptionsStorage.PersistentDataPath, Globals.WorldName)), Globals.WorldName);
            if (save.Exists)
            {
                save.Delete();
            }

            // Pauses 50 ms between deleting the old save and moving the directory onto its path.
            Thread.Sleep(50);

            tempMapDir.MoveTo(save.Path.FullName);
            // Globals, the file base and the level are rebound to the moved save and marked Saved,
            // so the chunk save below writes into it.
            Globals.SavedGame = save;
            FileBase.Init(Globals.SavedGame);
            FileProcessor.Instance.Level.Init();
            FileProcessor.Instance.Level.MapType = MapType.Saved;
        }

        FileInfo screenshotFile = null;
        try
        {
            screenshotFile = new FileInfo(string.Format(Constants.ScreenShotSavePathMap, OptionsStorage.PersistentDataPath, Globals.WorldName));
            if (!screenshotFile.Directory.Exists)
            {
                screenshotFile.Directory.Create();
            }
            else if (screenshotFile.Exists)
            {
                screenshotFile.Delete();
            }

            // Failures are wrapped and logged, not rethrown, so a screenshot problem doesn't stop
            // the chunk save.
            screenshotTempFile.MoveTo(screenshotFile.FullName);
        }
        catch (Exception e)
        {
            Logger.LogException(new Exception(string.Format("Problem with saving screenshot: \r\n screenshotFile: {0} \r\n screenshotTempFile: {1}", screenshotFile, screenshotTempFile), e));
        }

        List<Chunk> chunks = new List<Chunk>();
        // Survival and saved worlds write only loaded, non-stub chunks that changed or hold
        // entities or tile entities. Other worlds write the whole map and become Saved, so the
        // next load reads them from disk.
        if (Globals.IsSurvival || Globals.MapType == MapType.Saved)
        {
            for (int x = 0; x < Map.Chunks.GetLength(0); x++)
            {
                for (int y = 0; y < Map.Chunks.GetLength(1); y++)
                {
                    Chunk chunk = Map.Chunks[x, y];
                    if (chunk != null && (chunk.WasChanged || chunk.Entities.Count > 0 || chunk.TileEntities.Count > 0) && !(chunk is StubChunk))
                    {
                        chunks.Add(chunk);
                    }
                }
            }
        }
        else
        {
            chunks = Map.ToList();
            Globals.MapType = MapType.Saved;
        }
        FileProcessor.Instance.Save(chunks);
        // Set last, after FileProcessor.Save returns, releasing the menu scene held in
        // LoadMenuCoroutine.
        _allowLoadScene = true;
    }

    private void SaveWorldWndOnClosed(DefaultWnd.Result result, string worldName = null)
    {
        _hud.InputWnd.Closed -= SaveWorldWndOnClosed;
        switch (result)
        {
            // An empty, non-ASCII or disallowed name shows an error after 0.1 s, and closing that
            // error reopens the prompt through NotAllowedWorldNameMessageWndOnClosed. A valid name
            // becomes the world name and starts the save.
            case DefaultWnd.Result.LeftButton:
                if (string.IsNullOrEmpty(worldName))
                {
                    _hud.MessageWnd.Closed += NotAllowedWorldNameMessageWndOnClosed;
                    this.DelayedStart(() => _hud.MessageWnd.Show(LangResources.Errors.Error, LangResources.Messages.PleaseEnterWorldName), 0.1f);
                }
                else if (!StringUtils.IsASCIIString(worldName))
                {
                    _hud.MessageWnd.Closed += NotAllowedWorldNameMessageWndOnClosed;
                    this.DelayedStart(() => _hud.MessageWnd.Show(LangResources.Errors.Error, Language.Get("Constants.Messages.EnglishOnly")), 0.1f);
                }
                else if (!Tools.IsAllowedName(worldName))
                {
                    _hud.MessageWnd.Closed += NotAllowedWorldNameMessageWndOnClosed;
                    this.DelayedStart(() => _hud.MessageWnd.Show(LangResources.Errors.Error, Language.Get("Constants.Messages.SpecialCharacter")), 0.1f);
                }
                else
                {
                    Globals.WorldName = worldName;
                    StartCoroutine(SaveGameCoroutine());
                }
                break;
            case DefaultWnd.Result.RightButton:
                // Declining skips the save and lets the menu activate as soon as the multiplayer
                // connection is gone.
                _allowLoadScene = true;
                LoadMenu();
                break;
            default:
                throw new ArgumentOutOfRangeException("result");
        }
    }

    private void NotAllowedWorldNameMessageWndOnClosed(DefaultWnd.Result result)
    {
        _hud.MessageWnd.Closed -= NotAllowedWorldNameMessageWndOnClosed;
        _hud.InputWnd.Show(LangResources.Messages.SaveWorldTitle, LangResources.Messages.SaveWorldProposal, Multiplayer.Instance.JoinedRoomName, true, Language.Get("Common_YES"), Language.Get("Common_NO"), 16, UIInput.KeyboardType.Default, false, false, false, false, true);
        _hud.InputWnd.Closed += SaveWorldWndOnClosed;
    }

    private void BlockOnClicked(byte blockId, Vector3i position, byte metadata)
    {
        // Block ids not listed here are ignored. The furnace and chest cases read the tile entity
        // from the chunk containing the clicked position before opening their window.
        switch (blockId)
        {
            case 58:
                ShowToolbox(Toolbox.WindowType.Craft);
                // A block click shows every recipe, unlike the inventory craft button, which shows
                // only SimpleRecipes.
                _hud.Toolbox.Craft.SetRecipesList(CraftingFactory.Instance.AllRecipes);
                break;
            case 61:
            case 119:
                FurnaceTileEntity furnaceTileEntity = Map.GetChunk(Chunk.ToChunkPosition(position)).GetChunkBlockTileEntity<FurnaceTileEntity>(position);
                ShowToolbox(Toolbox.WindowType.Furnace);
                _hud.Toolbox.Furnace.Initialize(furnaceTileEntity);
                break;
            case 75:
                Sleep(position, metadata);
                break;
            case 54:
                ChestTileEntity chestTileEntity = Map.GetChunk(Chunk.ToChunkPosition(position)).GetChunkBlockTileEntity<ChestTileEntity>(position);
                ShowToolbox(Toolbox.WindowType.Chest);
                _hud.Toolbox.Chest.Initialize(chestTileEntity);
                break;
        }
    }

    private void Sleep(Vector3i position, byte metadata)
    {
        // The player is placed at the position one step down from the bed, faces opposite the
        // bed's direction, loses input and gravity, and the screen fades over 1.5 s. After 2 s the
        // saved position and head rotation are restored.
        if (Player.CanSleep())
        {
            _playerSleeping = true;
            Quaternion currentRotation = Player.Head.transform.localRotation;
            Vector3 currentPosition = Player.transform.position;
            Vector3i bedDirection = BedBlock.GetDirectionV3i(metadata);
            Player.SetPosition(position + Vector3i.Down);
            // The clicked bed becomes the respawn point even when the player is woken up.
            Player.SpawnBedPosition = position;
            Player.Look(Quaternion.LookRotation(-(Vector3)bedDirection));
            UserInput.Enabled = false;
            Player.IsGravity = false;
            _hud.Fading(true, 1.5f);
            if (!NeedToWakeUp())
            {
                // Rounds the ticks down to a multiple of 24000 and adds 23399: 50000 ticks gives 2
                // * 24000 + 23399 = 71399. The result stays in the same 24000-tick span, and it is
                // skipped when NeedToWakeUp returns true.
                this.DelayedStart(
                    () =>
                    TimeController.Instance.Init((TimeController.Instance.Ticks / 24000L) *
                                                 24000L + 23399L), 1.5f);
            }
            this.DelayedStart(
                () =>
                {
                    _playerSleeping = false;
                    Player.SetPosition(currentPosition);
                    Player.Look(currentRotation);
                    _hud.Fading(false, 0.5f);
                    Player.IsGravity = true;
                    UserInput.Enabled = true;
                }, 2f);
        }
        else
        {
            // The message depends on IsEnemyNearby: nearby enemies give one message, otherwise the
            // night-only message is shown.
            _hud.SystemMessagesWnd.Add(!Player.IsEnemyNearby() ? LangResources.Messages.YouCanOnlySleepAtNight : LangResources.Messages.YouCantSleepMonstersNearby, Color.yellow);
        }
    }
   
    private Mob GetFirstAggressiveMob()
    {
        // Scans loaded chunks in array order and returns the first EntityMob whose senses can see
        // the player, or null.
        for (int x = 0; x < Map.Chunks.GetLength(0); x++)
        {
            for (int y = 0; y < Map.Chunks.GetLength(1); y++)
            {
                Chunk chunk = Map.Chunks[x, y];
                if (chunk == null)
                {
                    continue;
                }
                for (int i = 0; i < chunk.Entities.Count; i++)
                {
                    Mob mob = chunk.Entities[i] as EntityMob;
                    // ReferenceEquals tests the cast result itself rather than going through
                    // Unity's overloaded null comparison.
                    if (object.ReferenceEquals(mob, null))
                    {
                        continue;
                    }
                    if (mob.EntitySenses.CanSee(Player, true))
                    {
                        return mob;
                    }
                }
            }
        }
        return null;
    }

    private bool NeedToWakeUp()
    {
        // Passes in about 5% of calls; otherwise the sleep goes ahead undisturbed.
        if (!Tools.GetBoolWithProbability(0.05f))
        {
            return false;
        }
        Mob aggressiveMob = GetFirstAggressiveMob() ;
        if (aggressiveMob == null)
        {
            return false;
        }
        Logger.Log("Moving: " + aggressiveMob.name);
        // The mob is hidden for 2 s, the length of the sleep sequence, while it is moved.
        aggressiveMob.gameObject.SetActive(false);
        this.DelayedStart(() => aggressiveMob.gameObject.SetActive(true), 2f);
        Vector3 mobPosition = Player.Position;
        Chunk chunk = Player.Chunk;
        if (chunk == null)
        {
            return false;
        }
        // Both offsets come from the chunk's Randomizer with bounds 3 and 10. For a player at
        // (100, 64, 200) with offsets 5 and 7, the mob lands at x 105, z 207.
        int recDeltaX = chunk.Randomizer.Next(3, 10);
        int recDeltaZ = chunk.Randomizer.Next(3, 10);
         
        mobPosition += new Vector3(recDeltaX, 0, recDeltaZ);
        chunk = Map.GetChunk(Chunk.ToChunkPosition(Vector3i.Unity2MapPosition(mobPosition)));
        if (chunk == null)
        {
            return false;
        }
        // The mob's y is read from the target chunk's height map, indexed by the offsets
        // themselves.
        byte recDeltaY = chunk.HeightMap[recDeltaX][recDeltaZ];
        Logger.Log("DeltaX: " + recDeltaX + "; DeltaY: " + recDeltaY + "; DeltaZ: " + recDeltaZ);
        mobPosition.y = recDeltaY;
        aggressiveMob.Position = mobPosition;
        return true;
    }

    private void ToolboxOnShowPaletteBtnClicked()
    {
        // Toggles the inventory; survival rebuilds its contents before showing it.
        if (ToolboxWnd.IsShowing)
        {
            ShowToolbox(Toolbox.WindowType.None);
        }
        else
        {
            if (Globals.IsSurvival)
            {
                _hud.Toolbox.Inventory.Initialize();
            }
            ShowToolbox(Toolbox.WindowType.Inventory);
        }
    }

    private void ToolboxWndOnCloseButtonClicked()
    {
        ShowToolbox(Toolbox.WindowType.None);
    }

    private void UnLockUserInput(bool state)
    {
        // A true state means the toolbox is showing: input goes off at once. A false state turns
        // it back on after 0.1 s.
        if (state)
        {
            UserInput.Enabled = false;
        }
        else
        {
            this.DelayedStart(() => UserInput.Enabled = true, 0.1f);
        }
    }

    private void ShowToolbox(Toolbox.WindowType windowType)
    {
        _hud.ShowToolboxWindow(windowType);
        // In survival the shortage dialog is tied to the craft window: subscribed when Craft
        // opens, removed for any other window type.
        if (Globals.GameType == GameType.Survival)
        {
            if (windowType == Toolbox.WindowType.Craft)
            {
                _hud.Toolbox.Craft.CraftShortageRsources += OnShortageRsources;
            }
            else
            {
                _hud.Toolbox.Craft.CraftShortageRsources -= OnShortageRsources;
            }
        }
        UnLockUserInput(ToolboxWnd.IsShowing);
        if (ToolboxWnd.IsShowing)
        {
            // An open window stops player movement; closing the toolbox also closes any open
            // purchase preview.
            Player.SetStrafingAndForward(0f, 0f);
        }
        else
        {
            _hud.StoreWnd.PreviewStoreItem.OnClose(BuyItemWnd.Result.Close);
        }
        // Top buttons, the joystick and, in split control mode, the crosshair are visible only
        // while no toolbox window is open.
        _hud.SetTopButtonsState(!ToolboxWnd.IsShowing);
        _hud.Joystick.Enabled = !ToolboxWnd.IsShowing;
        if (OptionsStorage.IsSplitControlMode)
        {
            _hud.Cross.gameObject.SetActive(!ToolboxWnd.IsShowing);
        }
    }

    private void FlyBtnOnClick()
    {
        _hud.IsFlyMode = !_hud.IsFlyMode;
        // Fly mode and gravity are toggled separately, so they stay opposite only if they start
        // opposite.
        Player.IsGravity = !Player.IsGravity;
    }

    private void HUDSneakBtnOnClick()
    {
        // The sneak button toggles from the player's current sneaking state; the press handler
        // below follows the button state instead.
        if (Player.IsSneaking)
        {
            UserInputOnCrouchReleased();
        }
        else
        {
            UserInputOnCrouchPressed();
        }
    }

    private void HUDSneakBtnOnPress(bool state)
    {
        if (state == false)
        {
            UserInputOnCrouchReleased();
        }
        else
        {
            UserInputOnCrouchPressed();
        }
    }

    private void HUDJumpBtnOnPress(bool state)
    {
        Player.IsJumping = state;
    }

    private void InventoryOnCraftButtonClicked()
    {
        ShowToolbox(Toolbox.WindowType.Craft);
        _hud.Toolbox.Craft.SetRecipesList(CraftingFactory.Instance.SimpleRecipes);
    }

    private void InventoryOnArmorButtonClicked()
    {
        ShowToolbox(Toolbox.WindowType.Armor);
        _hud.Toolbox.Armor.Initialize();
    }

    private void CraftOnCraftButtonClicked(Recipe recipe)
    {
#pragma warning disable 618
        CraftingFactory.Instance.DoCraft(recipe, Player.Inventory);
#pragma warning restore 618
    }

    private void ToolboxOnSelect(ItemStack itemStack, bool isHotkey)
    {
        // A stack without an item is ignored. A null stack still clears the current item.
        if (itemStack != null && itemStack.Item == null)
        {
            return;
        }
        Player.SetCurrentItem(itemStack);
        if (itemStack != null)
        {
            // The item name label appears only for hotkey selections made while the toolbox is
            // closed.
            if (isHotkey && !ToolboxWnd.IsShowing)
            {
                _hud.Toolbox.Hotkeys.BlockNameLabel.Text = itemStack.DisplayItemName;
            }
        }
    }

    private void OnArmorChanged()
    {
        _hud.ArmorUI.SetValue(Player.Inventory.TotalArmorValue);
        _hud.InitChatWindow();
        // While the HUD is disabled, as when the player is dead or a menu is open, the armor
        // display is kept hidden after the refresh.
        if (!_hud.Enabled && _hud.ArmorUI.Enabled)
        {
            _hud.ArmorUI.Enabled = false;
        }
    }

    private void UserInputDigStart(Ray ray)
    {
        // Read-only multiplayer rooms block digging for everyone but the owner.
        if (Globals.IsMultiplayerMode && Multiplayer.Instance.IsReadOnly && !Multiplayer.Instance.IsOwner)
            return;
        if (Globals.IsSurvival)
        {
            // In survival, a ready-to-eat state or item 158 starts the eat animation instead of
            // digging. Item 164 plays the dig animation without selecting a block.
            if (Player.ReadyToEat || (Player.Inventory.CurrentItem != null && Player.Inventory.CurrentItem.ItemId == 158))
            {
                Player.Model.ItemGo.EatAnimation(false);
                _hud.HideHighlightBlock(Map, ray);
                return;
            }
            if (Player.Inventory.CurrentItem != null && Player.Inventory.CurrentItem.ItemId == 164)
            {
                Player.Model.ItemGo.DigAnimation(true);
                _hud.HideHighlightBlock(Map, ray);
                return;
            }
        }
        Player.Model.ItemGo.DigAnimation(false);
        // The dig target block is recorded only when no entity is targeted.
        if (_target == null)
        {
            _digStartedBlockPosition =  RayBoxCollision.Raycast(Map, true, ray);
            _hud.HighlightBlock(Map, ray, true);
        }
    }

    private void UserInputOnDig(Ray digDirection)
    {
        if (Globals.IsMultiplayerMode && Multiplayer.Instance.IsReadOnly && !Multiplayer.Instance.IsOwner)
            return;
        if (Globals.IsSurvival)
        {
            // Releasing while eating finishes the meal. Item 164 ends here without breaking
            // anything.
            if (Player.ReadyToEat || (Player.Inventory.CurrentItem != null && Player.Inventory.CurrentItem.ItemId == 158))
            {
                Player.Eat();
                Player.Model.ItemGo.StopEatAnimation();
                return;
            }
            Player.Model.ItemGo.StopEatAnimation();
            if (Player.Inventory.CurrentItem != null && Player.Inventory.CurrentItem.ItemId == 164)
            {
                return;
            }
        }
        Vector3i? position = RayBoxCollision.Raycast(Map, true, digDirection);
        // Breaks only when start and release rays hit the same block.
        if (position != null && _digStartedBlockPosition != null && _digStartedBlockPosition == position)
        {
            BlockData blockData = Map.GetBlockData(position.Value);
            Block block = blockData.Block;
                
            // A second raycast, whose flag depends on the block's transparency, finds the block
            // whose light values shade the breaking block.
            Vector3i? lightPos = RayBoxCollision.Raycast(Map, blockData.IsTransparent || blockData.IsPartlyTransparent, digDirection);
            BlockData lightData = Map.GetBlockData(lightPos.Value);

            float light = 1f;

            if (!lightData.IsStub)
            {
                // Light index is max(max(1, sky + offset), block): sky 3 with offset -4 gives
                // max(1, -1) = 1, and block light 5 then wins, reading LightCoef[5]. Stub blocks
                // keep 1f.
                light = LightComputer.LightCoef[Mathf.Max(Mathf.Max(1, lightData.SkyLight + SunLightController.CurrentLightLevelOffset), lightData.BlockLight)];
            }

            DigBlock(Map, block, position.Value, light);
        }
        // The highlight is cleared whether or not anything broke.
        _hud.HideHighlightBlock(null, new Ray());
    }

    public void DigBlock(Map map, Block block, Vector3i position, float light)
    {
        if (block != null && block.CanBlockBreak())
        {
            // Drops are harvested only when the inventory can harvest the block, but the block
            // breaks either way.
            if (global::Player.Instance.Inventory.CanHarvestBlock(block))
            {
                block.HarvestBlock(Map, position);
            }
            block.BreakBlock(Map, position, light);
            Player.OnBlockDestroyed();
            Map.NotifyBlockChange(position);
        }
    }

    private void UserInputDigStop(Ray? ray)
    {
        // Stops every dig and eat animation, clears the highlight (with no map when no ray is
        // given) and drops the entity target.
        Player.Model.ItemGo.StopDigAnimation();
        if (Globals.IsSurvival)
        {
            Player.Model.ItemGo.StopEatAnimation();
        }
        if (ray != null)
        {
            _hud.HideHighlightBlock(Map, ray.Value);
        }
        else
        {
            _hud.HideHighlightBlock(null, new Ray());
        }
        _target = null;
    }

    /// <summary>
    /// Gathers entities inside the player's box swept along the ray by the interaction distance and
    /// padded by 1, and returns the nearest one the ray hits within that distance. An entity whose
    /// box contains the ray origin wins at distance 0.
    /// </summary>
    private Entity Raycast(Ray buildDirection)
    {
        Entity entity = null;
        var pos = buildDirection.origin;
        var facing = buildDirection.direction;
        var d = Globals.InteractionDistance;
        var list = Map.GetEntitiesWithinAABBExcludingEntity(Player, Player.BoundingBox.AddCoord(facing.x * d, facing.y * d, facing.z * d).Expand(1f, 1f, 1f));
        for (int i = 0; i < list.Count; i++)
        {
            var x = list[i];
            if (!x.CanBeCollidedWith)
            {
                continue;
            }
            float collisionBorderSize = x.CollisionBorderSize;
            var expand = x.BoundingBox.Expand(collisionBorderSize, collisionBorderSize, collisionBorderSize);
            if (expand.IsVec3Inside(pos))
            {
                // d is never negative here, so a containing entity always replaces the current
                // pick and sets d to 0. Later ray hits would then need a distance below 0.
                if (0.0 <= d)
                {
                    entity = x;
                    d = 0.0f;
                }
                continue;
            }
            float distanceToRay = RayBoxCollision.RayBoxIntersection(buildDirection, expand.Center, expand.Size);
            // A closer hit narrows d: with a reach of 5, a hit at 2 replaces the pick and a later
            // hit at 3 is ignored.
            if (distanceToRay < float.MaxValue && distanceToRay < d)
            {
                entity = x;
                d = distanceToRay;
            }
        }
        return entity;
    }

    private void UserInputOnBuild(Ray buildDirection)
    {
        _target = Raycast(buildDirection);
        if (_target != null)
        {
            Vector3i? blockhit = RayBoxCollision.Raycast(Map, true, buildDirection);
            // The entity wins when no block is hit or the block is farther from the player by
            // squared distance. An item that handles its own use on the entity stops there;
            // otherwise the item hits living targets and the player attacks.
            if ((blockhit!=null && Vector3i.DistanceSquared((Vector3i)blockhit, Player.Position3i) >
                    Vector3i.DistanceSquared(_target.Position3i, Player.Position3i)) ||
                blockhit == null)
            {
                Player.Model.ItemGo.BuildAnimation(true);
                ItemStack itemStack = Player.Inventory.CurrentItem;
                if (itemStack != null && itemStack.OnItemUse(Map, _target)) return;
                LivingEntity entity = _target as LivingEntity;
                if (entity != null && itemStack != null)
                {
                    itemStack.HitEntity(entity, Player);
                }
                Player.AttackTarget(_target);
                return;
            }
        }
       

        Player.Model.ItemGo.BuildAnimation(true);
        // Block actions are tried before the read-only check, so read-only guests can still use
        // them; only item use below is blocked for them.
        bool isHandled = Map.PerformActionOnBlock(buildDirection);
        if (isHandled)
        {
            return;
        }

        if (Globals.IsMultiplayerMode && Multiplayer.Instance.IsReadOnly && !Multiplayer.Instance.IsOwner)
            return;
        // Item use needs both a current inventory item and a stack on the held-item object.
        if (Player.Inventory.CurrentItem != null && Player.Model.ItemGo.ItemStack != null)
        {
            Map.UseItem(buildDirection, Player.Inventory.CurrentItem);
        }
    }

    private void UserInputOnJump()
    {
        Player.IsJumping = true;
    }

    private void JoystickOnJumpButtonPressed(bool state)
    {
        Player.IsJumping = state;
    }

    private void UserInputOnLook(Quaternion rotation, int fingerIndex)
    {
        // Touches from the joystick's finger are ignored, so moving doesn't turn the camera.
        if (fingerIndex != _hud.Joystick.WorkingFinger)
        {
            Player.Look(rotation);
        }
    }

    private void UserInputOnMove(Vector2 position)
    {
        // Passes the input's y first and its negated x second.
        Player.SetStrafingAndForward(position.y, -position.x);
    }

    private void UserInputOnMoveModeChanged(bool isFlyMode)
    {
        Player.IsGravity = !isFlyMode;
        _hud.IsFlyMode = isFlyMode;
    }

    private void UserInputOnSelect(bool state, Ray ray)
    {
        // Read-only guests and an active joystick block highlighting, and so does an entity
        // target.
        if (Globals.IsMultiplayerMode && Multiplayer.Instance.IsReadOnly && !Multiplayer.Instance.IsOwner || _hud.Joystick.IsWorking)
            return;
        if (_target != null)
            return;
        if (state)
        {
            _hud.HighlightBlock(Map, ray, false);
        }
        else
        {
            _hud.HideHighlightBlock(Map, ray);
        }
    }

    private void UserInputOnCrouchReleased()
    {
        // With gravity this crouches; while flying the same input moves down instead.
        if (Player.IsGravity)
        {
            Player.CrouchReleased();
        }
        else
        {
            Player.IsMoveDown = false;
        }
    }

    private void UserInputOnCrouchPressed()
    {
        if (Player.IsGravity)
        {
            Player.Crouch();
        }
        else
        {
            Player.IsMoveDown = true;
        }
    }

    private void UserInputOnEscapePressed()
    {
        // Escape is ignored during fullscreen ads, while any of the listed windows is open, and
        // during the sleep sequence.
        if (AdsManager.IsDisplayingFullscreenAds)
        {
            return;
        }
        if (DefaultWnd.IsShowing || ReportAbuseWnd.IsShowing || PlayersListWnd.IsShowing || OptionsWnd.IsShowing || HelpWnd.IsShowing || _playerSleeping
            || StoreWnd.IsShowing || FreeCoinsWnd.IsShowing || SkinListWnd.IsShowing || _hud.StoreWnd.Enabled || StoreWnd.IsCoinsShowing || ParentalControlWnd.IsShowing)
        {
            return;
        }
        //Чат не должен закрываться по ESC (такое поведение ожидается игроками и тестерами)
        //тем более не должен закрываться если сейчас он набирает текст
        if (_hud.ChatInputWindow.Enable)
        {
            return;
        }
        // After the chat check, Escape acts on the topmost state: the die window quits to title,
        // an open toolbox closes, an open menu resumes the game, and otherwise the menu opens
        // after 0.1 s with input disabled and locked.
        if (DieWnd.IsShowing)
        {
            OnDieWndClosed(DieWnd.Result.QuitToTitle);
        }
        else if (ToolboxWnd.IsShowing)
        {
            ShowToolbox(Toolbox.WindowType.None);
            SetInputState(true);
        }
        else if (GameMenuWnd.IsShowing)
        {
            UserInput.Enabled = true;
            GameMenuWndOnClosed(GameMenuWnd.Result.BackToGame);
        }
        else
        {
            UserInput.Enabled = false;
            this.DelayedStart(MenuButtonOnClick, new WaitForSeconds(0.1f));
            UserInput.Lock = true;
        }
    }

    private void SetInputState(bool state)
    {
        // Switches the HUD and the media share controls together with player input.
        _hud.Enabled = state;
        _hud.MediaShare.Enabled = state;
        if (state)
        {
            //действие исправляет серьезный баг при переходе из компаса/магазина в игру.
            //В этом случае угол камеры Ould(уже сохраненный в прошлый раз) у пользователя выходил за границу - 360 градусов
            //поэтому в игре при запрете вращения и разрешении каждый кадр угол обнулялся - это приводило к тому, что в
            //момент, когда у игрока резко менялся угол обзора - он поворачивался на сумму старого(большого) угла и
            //временного маленького, который выставлялся после вращения камеры, что объясняет прыжки игрока в момент
            //поворота камеры
            float property = global::Player.Instance.Rotation.eulerAngles.x;
            // Euler x comes in 0 to 360; pitch above 90 becomes negative, so 350 becomes -10 while
            // 30 stays 30.
            if (property > 90)
            {
                property -= 360;
            }
            UserInput.RotationAngle = new Vector2(global::Player.Instance.Rotation.eulerAngles.y, property);
            // Input comes back 10 ms later, after the rotation angle is set.
            this.DelayedStart(() => UserInput.Enabled = true, 10.0f/1000);
        }
        else
        {
            UserInput.Enabled = false;
            // Disabling also stops movement.
            Player.SetStrafingAndForward(0f, 0f);
        }
        // Jump and move-down are released in both directions, so a button held during the switch
        // doesn't stay active.
        Player.JumpReleased();
        Player.MoveDownReleased();
    }

    private void HUDOnPlayersListBtnClick()
    {
        if (ToolboxWnd.IsShowing)
        {
            ShowToolbox(Toolbox.WindowType.None);
        }
        SetInputState(false);
        if (!Globals.IsMultiplayerMode)
        {
            this.DelayedStart(TimeController.PauseTime, 0.1f);
        }
        _hud.PlayersListWnd.Show(Multiplayer.Instance.Enemies.Select(x => x.Value).ToList());
        _hud.PlayersListWnd.Closed += PlayersListWndOnClosed;
    }

    private void OptionsWndOnClosed()
    {
        _hud.OptionsWnd.Closed -= OptionsWndOnClosed;
        // Reapplies options with the HUD, since handedness can change in the options window, then
        // returns to the game.
        InitOptions(true);
        BackToGame();
        this.DelayedStartPause(TimeController.ResumeTime, 0.1f);
    }

    private void StoreWndOnClosed(bool isInGame)
    {
        _hud.StoreWnd.Closed -= StoreWndOnClosed;
        // Reapplies options without the HUD, returns to the game, and reopens the craft window
        // when a shortage dialog led here.
        InitOptions();
        BackToGame();
        if (_showWorkBench)
        {
            ShowToolbox(Toolbox.WindowType.Craft);
            _showWorkBench = false;
        }
    }

    private void DroppableItemOnItemPickedUp(DroppableItem droppableItem)
    {
        // When the inventory takes the whole stack (size 0), the item is disposed. Otherwise the
        // item is unparented and placed half a unit above the player.
        if (Player.Inventory.AddItemStackToInventory(droppableItem.ItemStack) && droppableItem.ItemStack.StackSize == 0)
        {
            droppableItem.Dispose();
            // SaveGame picks chunks by changes or held entities, so a chunk left empty is marked
            // changed to make sure it is still written.
            if (droppableItem.Chunk.Entities.Count == 0)
            {
                droppableItem.Chunk.WasChanged = true;
            }
        }
        else
        {
            droppableItem.transform.parent = null;
            droppableItem.transform.position = Player.transform.position + _droppableItemCorrectPosVector;
        }
        _hud.Toolbox.SyncWithInventory();
    }

    private void OptionsStorageOnProfileChanged()
    {
        Player.Model.ItemGo.ReInit();
    }

    #region Memory

    private void MemoryControllerOnMemoryWarning()
    {
        // One-shot: logs heap and map sizes and sends a memory event with game mode, device, OS,
        // memory figures and world name, then forces a garbage collection and frees unused assets.
        _memoryController.MemoryWarning -= MemoryControllerOnMemoryWarning;
        Logger.Log("GetMonoHeapSize=" + Profiler.GetMonoHeapSize());
        Logger.Log("GetMonoUsedSize=" + Profiler.GetMonoUsedSize());
        Logger.Log("GetRuntimeMemorySize(Map)=" + Profiler.GetRuntimeMemorySize(Map));

        string gameStartEvent = "MemoryWarning";
        AnalyticsWrapper.LogEventWithParameters(gameStartEvent, new Dictionary<string, string>()
        {
            { "GameMode", !Globals.IsMultiplayerMode ? (!Globals.IsSurvival ? "Singleplayer" : "Survival") : "Multiplayer" },
            { "DeviceModel", SystemInfo.deviceModel },
            { "OSversion", SystemInfo.operatingSystem },
            { "UnusedMemory", Profiler.GetTotalUnusedReservedMemory().ToString() },
            { "AllocatedMemory", Profiler.GetTotalAllocatedMemory().ToString() },
            { "ReservedMemory", Profiler.GetTotalReservedMemory().ToString() },
            { "SystemMemory", SystemInfo.systemMemorySize.ToString() },
            { "MapName", Globals.WorldName }
        });

        GC.Collect();
        Resources.UnloadUnusedAssets();
    }

    #endregion
}
