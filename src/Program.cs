using System;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Mobs;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The start of the game: registers the scenes the scripts load by name and runs the host loop.
/// Each scene builder makes the scene's root objects with their scripts and the references between them;
/// the engine fills the other serialized references with blank objects, after <see cref="Shape"/> has given
/// each object the children and arrays that the scripts find by name or index.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		RegisterScenes();
		Application.LoadLevel("Menu");
		Host.Run();
	}

	public static void RegisterScenes()
	{
		Host.Shaping = Shape;
		Host.RegisterScene("Menu", BuildMenu);
		Host.RegisterScene("Empty", BuildEmpty);
		Host.RegisterScene("Game", BuildGame);
	}

	#region Scenes

	// Wake order is the order of creation: PlayerInput before MainMenu (MainMenu.Awake makes the ProgressBar,
	// whose Awake reads PlayerInput.Instance); the kept objects (Immortal, NetworkWorker) are made once.
	static void BuildMenu()
	{
		Root<PlayerInput>("PlayerInput");
		if (Immortal.Instance == null) Root<Immortal>("Immortal");
		if (Object.FindObjectOfType<NetworkWorker>() == null) Root<NetworkWorker>("NetworkWorker");
		Root<MemoryController>("MemoryController");
		Root<FileHelper>("FileHelper");
		Sound();
		Root<PlayerMaterialsLibrary>("PlayerMaterialsLibrary");
		Atlases(); // the skin windows' player icons hold an ItemGO, which takes the item atlas
		GameObject ui = UiRoot("UIRoot");
		var ads = Child<AdsService>(ui, "AdsService");
		var menu = Child<MainMenu>(Child<UIAnchor>(ui, "Anchor").gameObject, "MainMenu");
		menu.AdsService = ads;
		menu.MainButtonsAnchor = Child<UIAnchor>(menu.gameObject, "MainButtonsAnchor");	// the buttons shown and hidden with it
		foreach (string button in new[] { "MultiPlayerButton", "OptionsButton", "MoreButton", "SkinButton", "WatchReplaysButton" })
			Set(menu, button, Child<UIButtonAdv>(menu.MainButtonsAnchor.gameObject, button));
		menu.CrossAdContainer = Child<CrossAdContainer>(ui, "CrossAdContainer");
		menu.ProgressBarPrefab = ProgressBarPrefab();
		var languages = Child<UIPopupList>(menu.gameObject, "_languageList");
		languages.items.AddRange(Enum.GetNames(typeof(LanguageCode)));
		Set(menu, "_languageList", languages);
	}

	// "Empty" holds the loader of "Game" and what must wake before Game.Awake.
	static void BuildEmpty()
	{
		Root<GameSceneLoader>("GameSceneLoader");
		Root<TimeController>("TimeController");
		Root<ThreadProcessor>("ThreadProcessor");
		Root<MemoryController>("MemoryController");
		Root<ChunkProcessor>("ChunkProcessor");
		Root<Level>("Level");
		Root<SavedChunks>("SavedChunks");
		Atlases();
		Sound();
		Root<ScriptHost>("ScriptHost");
	}

	// "Game", loaded over "Empty": the map, the player with the main camera as its head, the input, the world's
	// resources. Game.Awake instantiates the HUD.
	static void BuildGame()
	{
		var map = Root<Map>("Map");
		map.ItemSet = map.gameObject.AddComponent<ItemSet>();
		map.ItemSet.AtlasOpaque = AtlasResources.Instance.BlockAtlases[0];
		map.ItemSet.AtlasTransparent = AtlasResources.Instance.BlockAtlases[0];
		map.ItemSet.AtlasTranslucent = AtlasResources.Instance.BlockAtlases[0];
		map.ItemSet.AtlasItem = AtlasResources.Instance.ItemAtlases[0];
		var chunklet = Prefab<ChunkletGO>("Chunklet");
		Mesh(chunklet.gameObject);
		Root<MapResources>("MapResources").ChunkletGoPrefab = chunklet;
		Root<MaterialsLibrary>("MaterialsLibrary");
		Root<PlayerMaterialsLibrary>("PlayerMaterialsLibrary");

		var player = Root<Player>("Player");
		Model<PlayerModel>(player.gameObject, "PlayerModel");
		var head = new GameObject("MainCamera") { tag = "MainCamera" };
		head.transform.parent = player.transform;
		head.transform.localPosition = Vector3.up * player.EyeHeight; // the eyes: the player's transform is at its feet
		Camera camera = head.AddComponent<Camera>();
		var optimizer = map.gameObject.AddComponent<MapOptimizer>(); // after the Player: its Awake takes Player.Instance
		var input = Root<PlayerInput>("PlayerInput");
		input.PlayerCamera = camera;

		var environment = Root<Environment>("Environment");
		var sky = new GameObject("BackgroundCamera").AddComponent<Camera>();
		environment.BackgroundCamera = sky;
		Set(environment, "PlayerCamera", head.transform);
		Set(environment, "Map", map);

		var entities = Root<EntityList>("EntityList");
		entities.MobPrefabs = new EntityList.MobPrefabsContainer();
		foreach (FieldInfo f in typeof(EntityList.MobPrefabsContainer).GetFields())
			f.SetValue(entities.MobPrefabs, Mob(typeof(Program).Assembly.GetTypes().First(t => t.Name == f.Name)));
		entities.DroppableItem = Entity<DroppableItem>();
		entities.EggEntity = Entity<EggEntity>();
		entities.PumpkinHeadHead = Entity<PumpkinHeadHead>();
		entities.MobSpawnerEntity = Entity<MobSpawnerEntity>();
		entities.SoulFx = Prefab<SoulFx>("SoulFx");
		Root<ParticleGenerator>("ParticleGenerator");
		Renderer<BlockCrushParticles>("BlockCrushParticles");
		Renderer<EatParticles>("EatParticles");
		Renderer<Assets.Scripts.Particles.PotionEffectParticles>("PotionEffectParticles");
		var multiplayer = Root<MultiplayerGame>("MultiplayerGame");
		multiplayer.Map = map;
		multiplayer.UserInput = input;
		multiplayer.MapOptimizer = optimizer;

		var game = Root<Game>("Game");
		game.Map = map;
		game.MapOptimizer = optimizer;
		game.Player = player;
		game.Environment = environment;
		game.UserInput = input;
		game.HUDPrefab = HudPrefab();
	}

	#endregion

	#region Prefabs

	static ProgressBar ProgressBarPrefab()
	{
		var bar = Prefab<ProgressBar>("ProgressBar");
		bar.gameObject.AddComponent<Undestroyable>();
		GameObject go = bar.gameObject;
		Child<UISlider>(go, "Slider");
		Child<UILabel>(go, "PercentageLabel");
		Child<UILabel>(go, "TitleLabel");
		Child<UIButtonAdv>(go, "CancelLoading");
		Child<UISprite>(go, "Fading");
		Child<Camera>(go, "Camera");
		return bar;
	}

	// The HUD: a UI root of its own with the UI camera; the first-person hand (ItemGO) inside it.
	static HUD HudPrefab()
	{
		var hud = Prefab<HUD>("UI");
		hud.gameObject.AddComponent<UIRoot>();
		hud.CurrentCamera = Child<Camera>(hud.gameObject, "Camera");
		hud.CurrentCamera.gameObject.AddComponent<UICamera>();
		hud.UiCameraPanel = Child<UIPanel>(hud.CurrentCamera.gameObject, "Panel");
		Child<ItemGO>(hud.gameObject, "ItemGO");
		hud.ProgressBarPrefab = ProgressBarPrefab();
		hud.TopLeftButtons = Child<UITablePositioned>(hud.gameObject, "TopLeftButtons").transform;
		return hud;
	}

	static Mob Mob(Type type)
	{
		var mob = (Mob)Host.NewPrefab(type.Name).AddComponent(type);
		if (typeof(Sheep).IsAssignableFrom(type))
		{
			var sheep = Model<SheepModel>(mob.gameObject, "Model");
			Set(sheep, "ShavedMesh", new[] { Host.AddChild(sheep.gameObject, "Wool").transform });
			Set(sheep, "ShavedMaterials", new[] { new Material(Shader.Find("Diffuse")) { name = "SheepShaved" } });
		}
		else Model<ImportedModel>(mob.gameObject, "Model");
		return mob;
	}

	static T Entity<T>() where T : Entity
	{
		var entity = Prefab<T>(typeof(T).Name);
		if (entity is DroppableItem) Model<GeneratedModel>(entity.gameObject, "Model");	// the item's mesh is built
		else Model<ImportedModel>(entity.gameObject, "Model");	// thrown ones: own material, as a mob's
		return entity;
	}

	// A model with its mesh: the first child holds the MeshFilter and the Renderer.
	static T Model<T>(GameObject owner, string name) where T : ModelBase
	{
		var model = Child<T>(owner, name);
		var animation = model.gameObject.AddComponent<Animation>();
		foreach (string clip in new[] { "Walk", "Idle", "Idle1", "Idle2", "Idle3", "IdleBegin", "IdleDo", "IdleEnd", "Idle3Begin", "Idle3Do", "Idle3End", "Attack", "AttackBegin", "AttackMiddle", "AttackEnd", "EatBegin", "EatDo", "EatEnd", "Fly", "FlyBegin", "FlyEnd", "Jump" })
			animation.AddClip(new AnimationClip { name = clip }, clip);	// the clips the mobs play
		Mesh(Host.AddChild(model.gameObject, "Mesh"));
		if (model is ImportedModel imported) imported.RenderersContainer = model.transform;
		return model;
	}

	static void Atlases()
	{
		var atlasResources = Root<AtlasResources>("AtlasResources");
		atlasResources.BlockAtlases = Atlases("Blocks");
		atlasResources.ItemAtlases = Atlases("Items");
	}

	static Atlas[] Atlases(string name) =>
		Enum.GetValues(typeof(Atlas.AtlasTypeEnum)).Cast<Atlas.AtlasTypeEnum>().Select(type =>
		{
			var atlas = ScriptableObject.CreateInstance<Atlas>();
			atlas.name = name + type;
			atlas.AtlasType = type;
			atlas.Material = new Material(Shader.Find("Diffuse")) { name = atlas.name, mainTexture = Resources.Load<Texture2D>(atlas.name) };
			return atlas;
		}).ToArray();

	#endregion

	#region Shapes

	// What a scene gives an object beyond its serialized references: the children and arrays that the scripts
	// find by name or index, the colliders that taps reach, the art (clips, materials) as blank assets.
	static void Shape(Component c)
	{
		foreach (var (owner, field, prefab) in Referenced)
		{
			if (!owner.IsInstanceOfType(c)) continue;
			FieldInfo f = owner.GetField(field);
			if (f.GetValue(c) != null) continue;
			GameObject go = prefab ? Host.NewPrefab(field) : Host.AddChild(c.gameObject, field);
			if (!prefab) go.SetActive(false);
			f.SetValue(c, go.AddComponent(f.FieldType));
		}
		switch (c)
		{
			case UIButtonAdv button:
				if (button.GetComponentInChildren<UILabel>(true) == null) Child<UILabel>(button.gameObject, "Label");
				button.Content = new UIWidget[0];
				Collider(button.gameObject);
				break;
			case StatsUIBase stats:
				for (int i = 0; i < 10; i++) Child<UISprite>(stats.gameObject, i.ToString());
				break;
			case CrossAdContainer container:
				container.Ads = new[] { Child<CrossAd>(container.gameObject, "CrossAd") };
				break;
			case CrossAd ad:
				ad.gameObject.AddComponent<UISprite>();
				// The actors swing between two angles (the ad plays its tween back and forth until they differ).
				Child<TweenRotation>(ad.gameObject, "RightActor").to = new Vector3(0f, 0f, 30f);
				if (ad is PVPCrossAd) Child<TweenRotation>(ad.gameObject, "LeftActor").to = new Vector3(0f, 0f, -30f);
				Collider(ad.gameObject);
				break;
			case SkinPackItemView item:
				item.Backgrounds = new[] { Child<UISprite>(item.gameObject, "Background0"), Child<UISprite>(item.gameObject, "Background1") };
				break;
			case CraftButton craft:
				craft.Items = Enumerable.Range(0, 4).Select(i => Child<ToolBtn>(craft.gameObject, i.ToString())).ToArray();
				Collider(craft.gameObject);
				break;
			case Toolbox toolbox:
				toolbox.PrefabWindows = new ToolboxWnd[]
				{
					Prefab<InventoryWnd>("InventoryWnd"), Prefab<CraftWnd>("CraftWnd"), Prefab<FurnaceWnd>("FurnaceWnd"),
					Prefab<ChestWnd>("ChestWnd"), Prefab<ArmorWnd>("ArmorWnd")
				};
				break;
			case Joystick joystick:
				joystick.gameObject.AddComponent<UIAnchor>();
				Child<UISprite>(joystick.gameObject, "CrossBackground");
				Host.AddChild(joystick.gameObject, "Buttons");
				break;
			case Hotkeys hotkeys:
				hotkeys.gameObject.AddComponent<UIAnchor>();
				break;
			case ToolBtn toolBtn:
				Collider(toolBtn.gameObject);
				break;
			case Enemy enemy:
				GameObject body = Mesh(Host.AddChild(enemy.gameObject, "Model"));
				var clips = body.AddComponent<Animation>();
				foreach (string clip in new[] { "Idle", "Walk", "Dig" })
					clips.AddClip(new AnimationClip { name = clip }, clip);
				break;
			case SearchWnd search:
				// Its results come into the window itself: MainMenu hides it on every way out but a search.
				search.HideOnClose = false;
				break;
			case CreateRoomWnd createRoom:
				Child<UILabel>(Host.AddChild(createRoom.gameObject, "_WindowLabel"), "Label");
				break;
			case GameMenuWnd gameMenu:
				gameMenu.Content = Child<UITablePositioned>(gameMenu.gameObject, "Content");
				Child<UILabel>(gameMenu.Content.gameObject, "0.Label");
				break;
			case ReportAbuseWnd report:
				foreach (string name in new[] { "0.Lbl", "1.Input", "2.SelectUser" })
					Child<UILabel>(Host.AddChild(report.gameObject, name), "Label");
				break;
			case PlayersListWnd players:
				Child<UILabel>(Host.AddChild(players.gameObject, "2.SelectUser"), "Label");
				break;
			case ArmorIcons armorIcons:
				GameObject icons = Host.AddChild(armorIcons.gameObject, "Icons");
				armorIcons.Icons = icons.transform;
				foreach (string name in new[] { "0.HelmetBtn", "1.ChestPlateBtn", "2.LeggingsBtn", "3.BootsBtn" })
					Host.AddChild(Child<ToolBtn>(icons, name).gameObject, "BackgroundIcon");
				break;
			case PlayerIcon playerIcon:
				GameObject model = Host.AddChild(playerIcon.gameObject, "Model");
				model.AddComponent<Animation>().AddClip(new AnimationClip { name = "Walk" }, "Walk");
				playerIcon.SkinRenderers = new Renderer[] { model.AddComponent<MeshRenderer>() };
				playerIcon.Boots = playerIcon.ChestPlate = playerIcon.Helmet = playerIcon.Leggins = new ArmorModel[0];
				break;
			case OnlineHelpWnd help:
				var buttons = Enum.GetNames(typeof(OnlineHelpWnd.HelpType)).Select(name =>
				{
					var b = Child<UIButtonAdv>(help.gameObject, name);
					Child<UISprite>(Host.AddChild(b.gameObject, "Background"), "IconBg");
					return b;
				}).ToList();
				Set(help, "_buttons", buttons);
				break;
			case SkinListWnd skins:
				Collider(Child<UISprite>(Host.AddChild(skins.gameObject, "SkinsGroup"), "Background").gameObject);
				break;
			case SinglePlayerWnd single:
				var listItem = Prefab<SavedGameListItem>("SavedGameListItem");
				listItem.gameObject.AddComponent<UIDragScrollView>();
				Collider(listItem.gameObject);
				Set(single, "_listItem", listItem);
				break;
			case NewGameWnd newGame:
				newGame.PopupList = Child<UIPopupList>(newGame.gameObject, "PopupList");
				Host.AddChild(newGame.gameObject, "Drop-down List");
				break;
			case UIToggle toggle:
				Child<UILabel>(toggle.gameObject, "Label");
				break;
			case UIInput uiInput:
				uiInput.label = Child<UILabel>(uiInput.gameObject, "Label");
				Collider(uiInput.gameObject);
				break;
			case BottomItemLoader loader:
				Child<Loader>(loader.gameObject, "Loader");
				Child<UILabel>(loader.gameObject, "Label");
				break;
			case PositionInfo info:
				GameObject labels = Host.AddChild(info.gameObject, "Labels");
				Child<UISprite>(labels, "Background");
				Set(info, "_directionLabel", Child<UILabel>(labels, "DirectionLabel"));
				break;
			case OnScreenMessagesWndBase messages:
				GameObject scroll = Host.AddChild(messages.gameObject, "ScrollView");
				scroll.AddComponent<UIPanel>();
				scroll.AddComponent<UIScrollViewAdv>();
				Set(messages, "UITable", Child<UITablePositioned>(scroll, "Table"));
				messages.OnScreenMessage = Prefab<OnScreenMessage>("OnScreenMessage");
				if (messages is OnScreenMessagesScrollableWnd)
				{
					var background = Child<UISprite>(messages.gameObject, "Background");
					Collider(background.gameObject);
					Set(messages, "_background", background);
				}
				break;
			case CloudController clouds:
				clouds.CloudPrefab = Mesh(Host.NewPrefab("Cloud"));
				break;
			case StarsController stars:
				stars.StarPrefab = Host.NewPrefab("Star");
				Mesh(Host.AddChild(stars.StarPrefab, "Mesh"));
				Mesh(stars.gameObject);
				break;
			case CraftRecipesList recipes:
				recipes.Table = Child<UITablePositioned>(recipes.gameObject, "Table");
				recipes.Table.gameObject.AddComponent<UIPanel>();
				recipes.Table.gameObject.AddComponent<UIScrollView>();
				break;
			case OptionsWnd options:
				// The sliders' items hold a UISlider as their value; the window's own windows wait hidden until opened.
				foreach (string name in new[] { "Music", "DarkAreaBrightness" })
				{
					var item = Child<OptionWndItem>(options.gameObject, name);
					item.Value = Child<UISlider>(item.gameObject, "Value").gameObject;
					Set(options, name, item);
				}
				foreach (Type window in new[] { typeof(ParentalControlWnd), typeof(ParentalControlRegisterWnd), typeof(ParentalControlInputWnd), typeof(MessageWnd), typeof(OnlineHelpWnd) })
				{
					GameObject hidden = Host.AddChild(options.gameObject, window.Name);
					hidden.SetActive(false);
					Set(options, window.Name, hidden.AddComponent(window));
				}
				break;
			case OptionWndItem optionItem:
				if (optionItem.Value == null) optionItem.Value = Child<UILabel>(optionItem.gameObject, "Value").gameObject;
				break;
			case ItemGO hand:
				hand.Model = Mesh(Host.AddChild(hand.gameObject, "Model")).transform;
				var animation = hand.gameObject.AddComponent<Animation>();
				foreach (string clip in new[] { "BuildTool", "DigTool", "EatAnimation", "WalkTool" })
					animation.AddClip(new AnimationClip { name = clip }, clip);
				break;
			case CubeCursor cursor:
				Mesh(cursor.gameObject);
				break;
			case MaterialsLibrary skins:
				foreach (FieldInfo f in typeof(MaterialsLibrary).GetFields().Where(f => f.FieldType == typeof(Material[])))
					f.SetValue(skins, new[] { new Material(Shader.Find("Diffuse")) { name = f.Name } });
				break;
			case MoonController moon:
				moon.MoonPhases = new[] { new Material(Shader.Find("Diffuse")) };
				Mesh(moon.Moon = Host.AddChild(moon.gameObject, "Moon"));
				break;
			case UIProgressBar bar:
				bar.backgroundWidget = Child<UISprite>(bar.gameObject, "Background");
				bar.foregroundWidget = Child<UISprite>(bar.gameObject, "Foreground");
				break;
			case List list:
				Child<UIPanel>(list.gameObject, "Panel");
				break;
			case UIScrollView scrollView:
				if (scrollView.GetComponent<UIPanel>() == null) scrollView.gameObject.AddComponent<UIPanel>();
				break;
		}
		if (c is UIWidgetContainer || c is Palette || c is FreeCoinsWnd || c is OptionWndItem || c is SkinItemView || c is ListItem)
			Collider(c.gameObject);
		if (c is Palette palette)
		{
			palette.Items = Child<UIGrid>(palette.gameObject, "Items");
			palette.Items.gameObject.AddComponent<UIPanel>();
			palette.Items.gameObject.AddComponent<UIScrollView>();
		}
		if (c is OnScreenMessagesScrollableWnd)
			c.gameObject.AddComponent<UIAnchor>();
		Art(c);
	}

	// References whose names do not tell what they are: list items that are prefabs, windows waiting hidden.
	static readonly (Type owner, string field, bool prefab)[] Referenced =
	{
		(typeof(SkinListWnd), "SkinItem", true), (typeof(SkinPackDropDownMenu), "SkinPackItemView", true),
		(typeof(FreeCoinsWnd), "FreeCoinsItemView", true), (typeof(MultiPlayerWnd), "ListItem", true),
		(typeof(SearchWnd), "ListItem", true), (typeof(CreateRoomWnd), "ListItem", true),
		(typeof(StoreWnd), "PreviewStoreItem", false), (typeof(StoreWnd), "SkinListWnd", false)
	};

	// The art a scene refers to (sounds, materials, textures, fonts, atlases): a blank asset of that type.
	static void Art(Component c)
	{
		if (c.GetType().Assembly != typeof(Program).Assembly) return;
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			Type type = f.FieldType;
			if (!typeof(Object).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) continue;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false) || f.GetValue(c) != null) continue;
			f.SetValue(c, type == typeof(Material) ? new Material(Shader.Find("Diffuse")) { name = f.Name } : Resources.Load(f.Name, type));
		}
	}

	#endregion

	#region Helpers

	static T Root<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();

	static T Prefab<T>(string name) where T : Component => Host.NewPrefab(name).AddComponent<T>();

	static T Child<T>(GameObject parent, string name) where T : Component => Host.AddChild(parent, name).AddComponent<T>();

	static T Renderer<T>(string name) where T : Component
	{
		var component = Root<T>(name);
		component.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
		component.gameObject.AddComponent<ParticleSystem>();
		return component;
	}

	static GameObject Mesh(GameObject go)
	{
		go.AddComponent<MeshFilter>();
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
		return go;
	}

	static void Collider(GameObject go)
	{
		if (go.GetComponent<Collider>() == null) go.AddComponent<BoxCollider>();
	}

	// The NGUI root with its camera, as the menu scene has it.
	static GameObject UiRoot(string name)
	{
		var root = Root<UIRoot>(name);
		root.gameObject.AddComponent<UIPanel>();
		Child<Camera>(root.gameObject, "Camera").gameObject.AddComponent<UICamera>();
		return root.gameObject;
	}

	static void Sound()
	{
		var audio = Root<Audio>("Audio");
		audio.gameObject.AddComponent<AudioSource>();
		var clips = audio.gameObject.AddComponent<AudioContainer>();
		foreach (FieldInfo f in typeof(AudioContainer).GetFields().Where(f => f.FieldType == typeof(AudioClip[])))
			f.SetValue(clips, new[] { Resources.Load<AudioClip>(f.Name) });	// each list of sounds: a blank clip
		audio.SoundSourcePrefab = Prefab<SoundSource>("SoundSource");
		audio.SoundSourcePrefab.gameObject.AddComponent<AudioSource>();
	}

	// A [SerializeField] private reference, as the scene file sets it.
	static void Set(Component c, string field, object value) =>
		c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(c, value);

	#endregion
}
