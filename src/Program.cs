/*
 * Builds the game's scenes in code. RegisterScenes hands Host the three scene builders and the
 * Shape callback. Main then loads "Menu" and runs Host's loop. Each builder creates objects in the
 * order their Awake calls need, using Root, Child and Prefab. It wires references directly, or
 * through reflection with Set where a field is not public. Shape and its helpers Reference and Art
 * fill in, per component type, the children, colliders, prefabs and blank art that the scripts
 * expect.
 */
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
		// Must run before LoadLevel: until then Host has neither the builders nor the Shaping
		// callback.
		RegisterScenes();
		Application.LoadLevel("Menu");
		Host.Run();
	}

	public static void RegisterScenes()
	{
		// Set before any scene is registered, so that Shaping is already in place when Host uses
		// it.
		Host.Shaping = Shape;
		Host.RegisterScene("Menu", BuildMenu);
		Host.RegisterScene("Empty", BuildEmpty);
		Host.RegisterScene("Game", BuildGame);
	}

	#region Scenes

	// Wake order is the order of creation: PlayerInput before MainMenu (MainMenu.Awake makes the ProgressBar,
	// whose Awake reads PlayerInput.Instance); the kept objects (Immortal, NetworkWorker) are made once.
	private static void BuildMenu()
	{
		Root<PlayerInput>("PlayerInput");
		// The presence checks are made on each load of Menu, so a second build does not add
		// another copy once one exists.
		if (Immortal.Instance == null) Root<Immortal>("Immortal");
		if (Object.FindObjectOfType<NetworkWorker>() == null) Root<NetworkWorker>("NetworkWorker");
		Root<MemoryController>("MemoryController");
		Root<FileHelper>("FileHelper");
		Sound();
		Root<PlayerMaterialsLibrary>("PlayerMaterialsLibrary");
		Atlases(); // the skin windows' player icons hold an ItemGO, which takes the item atlas
		GameObject ui = UiRoot("UIRoot");
		var ads = Child<AdsService>(ui, "AdsService");
		// MainMenu is nested under the "Anchor" child of the UI root, not placed directly on it.
		var menu = Child<MainMenu>(Child<UIAnchor>(ui, "Anchor").gameObject, "MainMenu");
		menu.AdsService = ads;
		menu.MainButtonsAnchor = Child<UIAnchor>(menu.gameObject, "MainButtonsAnchor");	// the buttons shown and hidden with it
		// Each field name doubles as the child's name, and Set writes it by reflection, so a field
		// that gets renamed breaks this line at run time.
		foreach (string button in new[] { "MultiPlayerButton", "OptionsButton", "MoreButton", "SkinButton", "WatchReplaysButton" })
			Set(menu, button, Child<UIButtonAdv>(menu.MainButtonsAnchor.gameObject, button));
		menu.CrossAdContainer = Child<CrossAdContainer>(ui, "CrossAdContainer");
		menu.ProgressBarPrefab = ProgressBarPrefab();
		var languages = Child<UIPopupList>(menu.gameObject, "_languageList");
		// The popup lists LanguageCode names in declaration order, so each enum value added also
		// adds an entry.
		languages.items.AddRange(Enum.GetNames(typeof(LanguageCode)));
		Set(menu, "_languageList", languages);
	}

	// "Empty" holds the loader of "Game" and what must wake before Game.Awake.
	private static void BuildEmpty()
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
	private static void BuildGame()
	{
		var map = Root<Map>("Map");
		// Game builds no AtlasResources of its own. It reads the one that Empty's Atlases call
		// made, and gives all three block slots the atlas of the first AtlasTypeEnum value.
		map.ItemSet = map.gameObject.AddComponent<ItemSet>();
		map.ItemSet.AtlasOpaque = AtlasResources.Instance.BlockAtlases[0];
		map.ItemSet.AtlasTransparent = AtlasResources.Instance.BlockAtlases[0];
		map.ItemSet.AtlasTranslucent = AtlasResources.Instance.BlockAtlases[0];
		map.ItemSet.AtlasItem = AtlasResources.Instance.ItemAtlases[0];
		// A single chunklet prefab with a mesh and a Diffuse material, handed to MapResources.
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
		// The background camera is a root object and does not follow the player as the head does.
		var sky = new GameObject("BackgroundCamera").AddComponent<Camera>();
		environment.BackgroundCamera = sky;
		Set(environment, "PlayerCamera", head.transform);
		Set(environment, "Map", map);

		var entities = Root<EntityList>("EntityList");
		entities.MobPrefabs = new EntityList.MobPrefabsContainer();
		// Each public field of MobPrefabsContainer names its mob class: the first type in this
		// assembly with that simple name is built as its prefab. First throws
		// InvalidOperationException when no type has that name.
		foreach (FieldInfo f in typeof(EntityList.MobPrefabsContainer).GetFields())
			f.SetValue(entities.MobPrefabs, Mob(typeof(Program).Assembly.GetTypes().First(t => t.Name == f.Name)));
		entities.DroppableItem = Entity<DroppableItem>();
		entities.EggEntity = Entity<EggEntity>();
		entities.PumpkinHeadHead = Entity<PumpkinHeadHead>();
		entities.MobSpawnerEntity = Entity<MobSpawnerEntity>();
		entities.SoulFx = Prefab<SoulFx>("SoulFx");
		Root<ParticleGenerator>("ParticleGenerator");
		// Each particle renderer gets a MeshRenderer with a Diffuse material and a ParticleSystem.
		Renderer<BlockCrushParticles>("BlockCrushParticles");
		Renderer<EatParticles>("EatParticles");
		Renderer<Assets.Scripts.Particles.PotionEffectParticles>("PotionEffectParticles");
		var multiplayer = Root<MultiplayerGame>("MultiplayerGame");
		multiplayer.Map = map;
		multiplayer.UserInput = input;
		multiplayer.MapOptimizer = optimizer;

		// Created last, after every object it refers to exists.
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

	/// <summary>
	/// Each call makes a new prefab, so Menu and the HUD each hold their own bar.
	/// </summary>
	private static ProgressBar ProgressBarPrefab()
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
	private static HUD HudPrefab()
	{
		// The HUD prefab is named "UI" and carries its own UIRoot, so it does not depend on Menu's
		// UI root.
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

	private static Mob Mob(Type type)
	{
		// The prefab is named after the mob type. Sheep and its subclasses get a SheepModel with a
		// "Wool" child as the shaved mesh, plus one material; every other mob gets an
		// ImportedModel.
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

	private static T Entity<T>() where T : Entity
	{
		var entity = Prefab<T>(typeof(T).Name);
		if (entity is DroppableItem) Model<GeneratedModel>(entity.gameObject, "Model");	// the item's mesh is built
		else Model<ImportedModel>(entity.gameObject, "Model");	// thrown ones: own material, as a mob's
		return entity;
	}

	// A model with its mesh: the first child holds the MeshFilter and the Renderer.
	private static T Model<T>(GameObject owner, string name) where T : ModelBase
	{
		// The Animation holds an empty clip under each name, so playing any of those names finds a
		// clip.
		var model = Child<T>(owner, name);
		var animation = model.gameObject.AddComponent<Animation>();
		foreach (string clip in new[] { "Walk", "Idle", "Idle1", "Idle2", "Idle3", "IdleBegin", "IdleDo", "IdleEnd", "Idle3Begin", "Idle3Do", "Idle3End", "Attack", "AttackBegin", "AttackMiddle", "AttackEnd", "EatBegin", "EatDo", "EatEnd", "Fly", "FlyBegin", "FlyEnd", "Jump" })
			animation.AddClip(new AnimationClip { name = clip }, clip);	// the clips the mobs play
		// The mesh sits on a "Mesh" child, not on the model object itself.
		Mesh(Host.AddChild(model.gameObject, "Mesh"));
		var imported = model as ImportedModel;
		// An ImportedModel looks for its renderers under the model's own transform.
		if (imported != null) imported.RenderersContainer = model.transform;
		return model;
	}

	private static void Atlases()
	{
		var atlasResources = Root<AtlasResources>("AtlasResources");
		atlasResources.BlockAtlases = Atlases("Blocks");
		atlasResources.ItemAtlases = Atlases("Items");
	}

	private static Atlas[] Atlases(string name)
	{
		// Makes one atlas per AtlasTypeEnum value in enum order, named as the prefix plus the
		// value's name. The texture is loaded from Resources under that name; Resources.Load gives
		// null when nothing matches, which leaves the material untextured.
		return Enum.GetValues(typeof(Atlas.AtlasTypeEnum)).Cast<Atlas.AtlasTypeEnum>().Select(type =>
		{
			var atlas = ScriptableObject.CreateInstance<Atlas>();
			atlas.name = name + type;
			atlas.AtlasType = type;
			atlas.Material = new Material(Shader.Find("Diffuse")) { name = atlas.name, mainTexture = Resources.Load<Texture2D>(atlas.name) };
			return atlas;
		}).ToArray();
	}

	#endregion

	#region Shapes

	// What a scene gives an object beyond its serialized references: the children and arrays that the scripts
	// find by name or index, the colliders that taps reach, the art (clips, materials) as blank assets.
	private static void Shape(Component c)
	{
		// Only the first matching branch of this chain runs, so subtypes are handled inside their
		// base's branch, as PVPCrossAd and OnScreenMessagesScrollableWnd are.
		if (c is UIButtonAdv)
		{
			var button = (UIButtonAdv) c;
			// Passing true also finds inactive labels, so a button that already has a hidden label
			// gets no second one.
			if (button.GetComponentInChildren<UILabel>(true) == null) Child<UILabel>(button.gameObject, "Label");
			button.Content = new UIWidget[0];
			Collider(button.gameObject);
		}
		else if (c is StatsUIBase)
		{
			// Ten sprites named "0" to "9".
			for (int i = 0; i < 10; i++) Child<UISprite>(c.gameObject, i.ToString());
		}
		else if (c is CrossAdContainer)
		{
			((CrossAdContainer) c).Ads = new[] { Child<CrossAd>(c.gameObject, "CrossAd") };
		}
		else if (c is CrossAd)
		{
			c.gameObject.AddComponent<UISprite>();
			// The actors swing between two angles (the ad plays its tween back and forth until they differ).
			Child<TweenRotation>(c.gameObject, "RightActor").to = new Vector3(0f, 0f, 30f);
			if (c is PVPCrossAd) Child<TweenRotation>(c.gameObject, "LeftActor").to = new Vector3(0f, 0f, -30f);
			Collider(c.gameObject);
		}
		else if (c is SkinPackItemView)
		{
			((SkinPackItemView) c).Backgrounds = new[] { Child<UISprite>(c.gameObject, "Background0"), Child<UISprite>(c.gameObject, "Background1") };
		}
		else if (c is CraftButton)
		{
			var craft = (CraftButton) c;
			// Four ToolBtn children named "0" to "3", in that order in Items.
			craft.Items = Enumerable.Range(0, 4).Select(i => Child<ToolBtn>(craft.gameObject, i.ToString())).ToArray();
			Collider(craft.gameObject);
		}
		else if (c is Toolbox)
		{
			((Toolbox) c).PrefabWindows = new ToolboxWnd[]
			{
				Prefab<InventoryWnd>("InventoryWnd"), Prefab<CraftWnd>("CraftWnd"), Prefab<FurnaceWnd>("FurnaceWnd"),
				Prefab<ChestWnd>("ChestWnd"), Prefab<ArmorWnd>("ArmorWnd")
			};
		}
		else if (c is Joystick)
		{
			c.gameObject.AddComponent<UIAnchor>();
			Child<UISprite>(c.gameObject, "CrossBackground");
			Host.AddChild(c.gameObject, "Buttons");
		}
		else if (c is Hotkeys)
		{
			c.gameObject.AddComponent<UIAnchor>();
		}
		else if (c is ToolBtn)
		{
			Collider(c.gameObject);
		}
		else if (c is Enemy)
		{
			GameObject body = Mesh(Host.AddChild(c.gameObject, "Model"));
			var clips = body.AddComponent<Animation>();
			foreach (string clip in new[] { "Idle", "Walk", "Dig" })
				clips.AddClip(new AnimationClip { name = clip }, clip);
		}
		else if (c is SearchWnd)
		{
			Reference(c, "ListItem", true);
			// Its results come into the window itself: MainMenu hides it on every way out but a search.
			((SearchWnd) c).HideOnClose = false;
		}
		else if (c is CreateRoomWnd)
		{
			Reference(c, "ListItem", true);
			Child<UILabel>(Host.AddChild(c.gameObject, "_WindowLabel"), "Label");
		}
		else if (c is GameMenuWnd)
		{
			var gameMenu = (GameMenuWnd) c;
			gameMenu.Content = Child<UITablePositioned>(gameMenu.gameObject, "Content");
			Child<UILabel>(gameMenu.Content.gameObject, "0.Label");
		}
		else if (c is ReportAbuseWnd)
		{
			foreach (string name in new[] { "0.Lbl", "1.Input", "2.SelectUser" })
				Child<UILabel>(Host.AddChild(c.gameObject, name), "Label");
		}
		else if (c is PlayersListWnd)
		{
			Child<UILabel>(Host.AddChild(c.gameObject, "2.SelectUser"), "Label");
		}
		else if (c is ArmorIcons)
		{
			GameObject icons = Host.AddChild(c.gameObject, "Icons");
			((ArmorIcons) c).Icons = icons.transform;
			foreach (string name in new[] { "0.HelmetBtn", "1.ChestPlateBtn", "2.LeggingsBtn", "3.BootsBtn" })
				Host.AddChild(Child<ToolBtn>(icons, name).gameObject, "BackgroundIcon");
		}
		else if (c is PlayerIcon)
		{
			var playerIcon = (PlayerIcon) c;
			GameObject model = Host.AddChild(playerIcon.gameObject, "Model");
			model.AddComponent<Animation>().AddClip(new AnimationClip { name = "Walk" }, "Walk");
			playerIcon.SkinRenderers = new Renderer[] { model.AddComponent<MeshRenderer>() };
			playerIcon.Boots = playerIcon.ChestPlate = playerIcon.Helmet = playerIcon.Leggins = new ArmorModel[0];
		}
		else if (c is OnlineHelpWnd)
		{
			var buttons = Enum.GetNames(typeof(OnlineHelpWnd.HelpType)).Select(name =>
			{
				var b = Child<UIButtonAdv>(c.gameObject, name);
				Child<UISprite>(Host.AddChild(b.gameObject, "Background"), "IconBg");
				return b;
			}).ToList();
			Set(c, "_buttons", buttons);
		}
		else if (c is SkinListWnd)
		{
			Reference(c, "SkinItem", true);
			Collider(Child<UISprite>(Host.AddChild(c.gameObject, "SkinsGroup"), "Background").gameObject);
		}
		else if (c is SinglePlayerWnd)
		{
			var listItem = Prefab<SavedGameListItem>("SavedGameListItem");
			Collider(listItem.gameObject);
			Set(c, "_listItem", listItem);
		}
		else if (c is NewGameWnd)
		{
			var newGame = (NewGameWnd) c;
			newGame.PopupList = Child<UIPopupList>(c.gameObject, "PopupList");
			Host.AddChild(c.gameObject, "Drop-down List");
			// The game type is one choice of two, Survival at first.
			newGame.CreativeChkBx = Child<UIToggle>(c.gameObject, "CreativeChkBx");
			newGame.SurvivalChkBx = Child<UIToggle>(c.gameObject, "SurvivalChkBx");
			newGame.CreativeChkBx.group = newGame.SurvivalChkBx.group = 1;
			newGame.SurvivalChkBx.startsActive = true;
		}
		else if (c is UIToggle)
		{
			Child<UILabel>(c.gameObject, "Label");
		}
		else if (c is UIInput)
		{
			((UIInput) c).label = Child<UILabel>(c.gameObject, "Label");
			Collider(c.gameObject);
		}
		else if (c is BottomItemLoader)
		{
			Child<Loader>(c.gameObject, "Loader");
			Child<UILabel>(c.gameObject, "Label");
		}
		else if (c is PositionInfo)
		{
			GameObject labels = Host.AddChild(c.gameObject, "Labels");
			Child<UISprite>(labels, "Background");
			Set(c, "_directionLabel", Child<UILabel>(labels, "DirectionLabel"));
		}
		else if (c is OnScreenMessagesWndBase)
		{
			GameObject scroll = Host.AddChild(c.gameObject, "ScrollView");
			scroll.AddComponent<UIPanel>();
			scroll.AddComponent<UIScrollViewAdv>();
			Set(c, "UITable", Child<UITablePositioned>(scroll, "Table"));
			((OnScreenMessagesWndBase) c).OnScreenMessage = Prefab<OnScreenMessage>("OnScreenMessage");
			if (c is OnScreenMessagesScrollableWnd)
			{
				var background = Child<UISprite>(c.gameObject, "Background");
				Collider(background.gameObject);
				Set(c, "_background", background);
			}
		}
		else if (c is CloudController)
		{
			((CloudController) c).CloudPrefab = Mesh(Host.NewPrefab("Cloud"));
		}
		else if (c is StarsController)
		{
			var stars = (StarsController) c;
			stars.StarPrefab = Host.NewPrefab("Star");
			Mesh(Host.AddChild(stars.StarPrefab, "Mesh"));
			Mesh(stars.gameObject);
		}
		else if (c is CraftRecipesList)
		{
			var recipes = (CraftRecipesList) c;
			recipes.Table = Child<UITablePositioned>(recipes.gameObject, "Table");
			recipes.Table.gameObject.AddComponent<UIPanel>();
			recipes.Table.gameObject.AddComponent<UIScrollView>();
		}
		else if (c is OptionsWnd)
		{
			// The sliders' items hold a UISlider as their value; the window's own windows wait hidden until opened.
			foreach (string name in new[] { "Music", "DarkAreaBrightness" })
			{
				var item = Child<OptionWndItem>(c.gameObject, name);
				item.Value = Child<UISlider>(item.gameObject, "Value").gameObject;
				Set(c, name, item);
			}
			foreach (Type window in new[] { typeof(ParentalControlWnd), typeof(ParentalControlRegisterWnd), typeof(ParentalControlInputWnd), typeof(MessageWnd), typeof(OnlineHelpWnd) })
			{
				GameObject hidden = Host.AddChild(c.gameObject, window.Name);
				hidden.SetActive(false);
				Set(c, window.Name, hidden.AddComponent(window));
			}
		}
		else if (c is OptionWndItem)
		{
			var optionItem = (OptionWndItem) c;
			// Only fills Value when nothing has set it, so an item that already has a slider as
			// its value keeps it.
			if (optionItem.Value == null) optionItem.Value = Child<UILabel>(optionItem.gameObject, "Value").gameObject;
		}
		else if (c is ItemGO)
		{
			((ItemGO) c).Model = Mesh(Host.AddChild(c.gameObject, "Model")).transform;
			var animation = c.gameObject.AddComponent<Animation>();
			foreach (string clip in new[] { "BuildTool", "DigTool", "EatAnimation", "WalkTool" })
				animation.AddClip(new AnimationClip { name = clip }, clip);
		}
		else if (c is CubeCursor)
		{
			Mesh(c.gameObject);
		}
		else if (c is MaterialsLibrary)
		{
			foreach (FieldInfo f in typeof(MaterialsLibrary).GetFields().Where(f => f.FieldType == typeof(Material[])))
				f.SetValue(c, new[] { new Material(Shader.Find("Diffuse")) { name = f.Name } });
		}
		else if (c is SunController)
		{
			var sun = (SunController) c;
			Mesh(sun.Sun = Host.AddChild(sun.gameObject, "Sun"));
		}
		else if (c is ParticleType)
		{
			Child<ParticleSystem>(c.gameObject, "ParticleSystem");
		}
		else if (c is SoulFx)
		{
			Mesh(Host.AddChild(c.gameObject, "SoulShape"));
			Child<ParticleEmitter>(c.gameObject, "Particles");
		}
		else if (c is MoonController)
		{
			var moon = (MoonController) c;
			moon.MoonPhases = new[] { new Material(Shader.Find("Diffuse")) };
			Mesh(moon.Moon = Host.AddChild(moon.gameObject, "Moon"));
		}
		else if (c is UIProgressBar)
		{
			var bar = (UIProgressBar) c;
			bar.backgroundWidget = Child<UISprite>(bar.gameObject, "Background");
			bar.foregroundWidget = Child<UISprite>(bar.gameObject, "Foreground");
		}
		else if (c is List)
		{
			Child<UIPanel>(c.gameObject, "Panel");
		}
		else if (c is UIScrollView)
		{
			if (c.GetComponent<UIPanel>() == null) c.gameObject.AddComponent<UIPanel>();
		}
		else if (c is SkinPackDropDownMenu)
		{
			Reference(c, "SkinPackItemView", true);
		}
		else if (c is FreeCoinsWnd)
		{
			Reference(c, "FreeCoinsItemView", true);
		}
		else if (c is MultiPlayerWnd)
		{
			Reference(c, "ListItem", true);
		}
		else if (c is StoreWnd)
		{
			Reference(c, "PreviewStoreItem", false);
			Reference(c, "SkinListWnd", false);
		}
		// These checks run after the chain for every component, so a type can get both its branch
		// and these extras. Collider adds nothing when the object already has one.
		if (c is UIWidgetContainer || c is Palette || c is FreeCoinsWnd || c is OptionWndItem || c is SkinItemView || c is ListItem)
			Collider(c.gameObject);
		if (c is ListItem)
			c.gameObject.AddComponent<UIDragScrollView>();	// a list's row drags its scroll view
		if (c is Palette)
		{
			var palette = (Palette) c;
			palette.Items = Child<UIGrid>(palette.gameObject, "Items");
			palette.Items.gameObject.AddComponent<UIPanel>();
			palette.Items.gameObject.AddComponent<UIScrollView>();
		}
		if (c is OnScreenMessagesScrollableWnd)
			c.gameObject.AddComponent<UIAnchor>();
		// Art runs last for every component, after the steps above have filled their fields.
		Art(c);
	}

	// A reference whose name does not tell what it is (a list item that is a prefab, a window waiting hidden), as
	// the scene gives it.
	private static void Reference(Component c, string field, bool prefab)
	{
		// GetField here finds public instance fields only. A missing name leaves f null and throws
		// a NullReferenceException on the next line.
		FieldInfo f = c.GetType().GetField(field);
		if (f.GetValue(c) != null) return;
		// A prefab is a new object named after the field; otherwise the object is a child,
		// deactivated until something opens it.
		GameObject go = prefab ? Host.NewPrefab(field) : Host.AddChild(c.gameObject, field);
		if (!prefab) go.SetActive(false);
		f.SetValue(c, go.AddComponent(f.FieldType));
	}

	// The art a scene refers to (sounds, materials, textures, fonts, atlases): a blank asset of that type.
	private static void Art(Component c)
	{
		// Only components whose types are declared in this assembly get blank art.
		if (c.GetType().Assembly != typeof(Program).Assembly) return;
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			Type type = f.FieldType;
			// Skips non-Unity types, components and GameObjects, because those are references that
			// are wired elsewhere.
			if (!typeof(Object).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) continue;
			// Only fields the engine would serialize (public or [SerializeField]) that are still
			// null are filled.
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false) || f.GetValue(c) != null) continue;
			// A Material becomes a new Diffuse material named after the field. Any other asset
			// type is loaded from Resources by the field's name and stays null when none exists.
			f.SetValue(c, type == typeof(Material) ? new Material(Shader.Find("Diffuse")) { name = f.Name } : Resources.Load(f.Name, type));
		}
	}

	#endregion

	#region Helpers

	private static T Root<T>(string name) where T : Component
	{
		return new GameObject(name).AddComponent<T>();
	}

	private static T Prefab<T>(string name) where T : Component
	{
		return Host.NewPrefab(name).AddComponent<T>();
	}

	private static T Child<T>(GameObject parent, string name) where T : Component
	{
		return Host.AddChild(parent, name).AddComponent<T>();
	}

	private static T Renderer<T>(string name) where T : Component
	{
		var component = Root<T>(name);
		component.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
		component.gameObject.AddComponent<ParticleSystem>();
		return component;
	}

	private static GameObject Mesh(GameObject go)
	{
		go.AddComponent<MeshFilter>();
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
		return go;
	}

	private static void Collider(GameObject go)
	{
		// Adds a BoxCollider only when the object has no collider of any kind.
		if (go.GetComponent<Collider>() == null) go.AddComponent<BoxCollider>();
	}

	// The NGUI root with its camera, as the menu scene has it.
	private static GameObject UiRoot(string name)
	{
		// The root carries a UIPanel, and its "Camera" child carries a UICamera.
		var root = Root<UIRoot>(name);
		root.gameObject.AddComponent<UIPanel>();
		Child<Camera>(root.gameObject, "Camera").gameObject.AddComponent<UICamera>();
		return root.gameObject;
	}

	private static void Sound()
	{
		var audio = Root<Audio>("Audio");
		audio.gameObject.AddComponent<AudioSource>();
		var clips = audio.gameObject.AddComponent<AudioContainer>();
		// Each AudioClip[] field gets a one-element array holding the clip that Resources has
		// under the field's name.
		foreach (FieldInfo f in typeof(AudioContainer).GetFields().Where(f => f.FieldType == typeof(AudioClip[])))
			f.SetValue(clips, new[] { Resources.Load<AudioClip>(f.Name) });	// each list of sounds: a blank clip
		audio.SoundSourcePrefab = Prefab<SoundSource>("SoundSource");
		audio.SoundSourcePrefab.gameObject.AddComponent<AudioSource>();
	}

	// A [SerializeField] private reference, as the scene file sets it.
	private static void Set(Component c, string field, object value)
	{
		// The lookup covers the component's runtime type but not private fields declared in a base
		// class. A name it cannot find gives null and throws a NullReferenceException.
		c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(c, value);
	}

	#endregion
}
