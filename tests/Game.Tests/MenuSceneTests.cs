using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The menu's jobs through Program's own Menu scene, driven by the host's input lines.
public class MenuSceneTests : IDisposable
{
	const string Eula = "UIRoot/Anchor/EulaWndPrefab(Clone)";

	public MenuSceneTests()
	{
		System.Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "menu-test-" + Guid.NewGuid().ToString("N")));
		OptionsStorage._persistentDataPath = null;
		Host.Reset();
		Program.RegisterScenes();
	}

	public void Dispose()
	{
		Host.Reset();
		Host.Shaping = null;
		System.Environment.SetEnvironmentVariable("GAME_DATA_DIR", null);
	}

	static void StartMenu(bool acceptEula = true)
	{
		Application.LoadLevel("Menu");
		Host.Frames(5);
		GameObject eula = Host.Find(Eula);
		if (acceptEula && eula != null && eula.activeSelf) Host.Execute("click " + Eula + "/AcceptButton");
	}

	static bool Shown(string path)
	{
		GameObject go = Host.Find(path);
		return go != null && go.activeInHierarchy;
	}

	[Fact]
	public void EulaShowsUntilAcceptedAndDecliningBringsItBack()
	{
		OptionsStorage.EulaAccepted = false;
		StartMenu(false);
		Assert.True(Shown(Eula));
		Assert.False(Shown("UIRoot/Anchor/MainMenu/MainButtonsAnchor/MultiPlayerButton"));	// nothing to play behind it

		Host.Execute("click " + Eula + "/DeclineButton");
		Host.Frames(2);
		Assert.False(Shown(Eula));
		Assert.Equal("You must accept End User License Agreement in order to play this Game",
			Host.Find("UIRoot/Anchor/MainMenu/MessageWndPrefab(Clone)/TextLabel").GetComponent<UILabel>().text);
		Host.Execute("click UIRoot/Anchor/MainMenu/MessageWndPrefab(Clone)/OkButton");
		Host.Frames(2);
		Assert.True(Shown(Eula));

		Host.Execute("click " + Eula + "/AcceptButton");
		Assert.False(Shown(Eula));
		Assert.True(Shown("UIRoot/Anchor/MainMenu/SinglePlayerButton"));
		Assert.Equal(1, PlayerPrefs.GetInt("EulaAccepted"));

		StartMenu(false);
		Assert.False(Shown(Eula));
	}

	[Fact]
	public void LanguageSwitchChangesTheButtonTexts()
	{
		Language.SwitchLanguage(LanguageCode.EN);
		StartMenu();
		UILabel options = Host.Find("UIRoot/Anchor/MainMenu/MainButtonsAnchor/OptionsButton/Label").GetComponent<UILabel>();
		Assert.Equal("Options", options.text);
		try
		{
			Host.Execute("type UIRoot/Anchor/MainMenu/_languageList RU");
			Host.Frame();
			Assert.Equal("Настройки", options.text);
			Assert.Equal("Скины", Host.Find("UIRoot/Anchor/MainMenu/MainButtonsAnchor/SkinButton/Label").GetComponent<UILabel>().text);
		}
		finally
		{
			Language.SwitchLanguage(LanguageCode.EN);
		}
	}

	// The price-list download is a real request: frames go on until it has failed.
	static void WaitForStore()
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		while (!StoreManager.Instance.IsInitialized && clock.Elapsed.TotalSeconds < 30)
		{
			Host.Frame();
			System.Threading.Thread.Sleep(5);
		}
	}

	// The first setup on a fresh data folder: the register window takes the password twice; afterwards it is asked for.
	[Fact]
	public void ParentalControlPasswordIsSetOnAFreshStartAndAskedForAfter()
	{
		const string options = "UIRoot/Anchor/OptionsWndPrefab(Clone)";
		OptionsStorage.ParentalControlPassword = string.Empty;	// a fresh install: the process keeps an earlier test's
		StartMenu();
		Host.Execute("click UIRoot/Anchor/MainMenu/MainButtonsAnchor/OptionsButton");
		Host.Frames(5);
		Host.Execute("click " + options + "/ParentalControl");
		Host.Execute("type " + options + "/ParentalControlRegisterWnd/PasswordInput 1234");
		Host.Execute("type " + options + "/ParentalControlRegisterWnd/ConfirmPasswordInput 1234");
		Host.Execute("click " + options + "/ParentalControlRegisterWnd/OkButton");
		Assert.True(ParentalControlWnd.IsShowing);
		Assert.Equal("1234", PlayerPrefs.GetString("ParentPasswordPref"));

		Host.Execute("click " + options + "/ParentalControlWnd/BackBtn");
		Host.Execute("click " + options + "/ParentalControl");
		Assert.False(ParentalControlWnd.IsShowing);
		Assert.True(Shown(options + "/ParentalControlInputWnd"));
	}

	// The failed purchase's dialog stays shown after the click that bought; nothing is paid.
	[Fact]
	public void BuyingWithTooFewCoinsShowsTheMoreCoinsMessage()
	{
		const string store = "UIRoot/Anchor/ItemsStoreWndPrefab(Clone)";
		StartMenu();
		WaitForStore();
		Account.Instance.Coins = 0;
		Host.Execute("click UIRoot/Anchor/MainMenu/StoreButton");
		Host.Frames(5);
		Host.Execute("click " + store + "/ItemsTable/compass/Button");
		Host.Frames(2);	// the preview's buttons are joined in its Start
		Host.Execute("click " + store + "/PreviewStoreItem/BuyBtn");
		Host.Frames(2);

		Assert.True(Shown(store + "/PreviewStoreItem/BuyMoreCoinsBtn"));
		Assert.Equal("NotEnoughCoinsTitle", Host.Find(store + "/PreviewStoreItem/Name").GetComponent<UILabel>().text);
		Assert.Equal(0, Account.Instance.Coins);
	}

	static T[] Views<T>(string path) where T : Component
	{
		return Host.Find("UIRoot/Anchor/SkinListWndPrefab(Clone)/" + path).GetComponentsInChildren<T>();
	}

	// The skin list opens on the current pack (the default one, whose skins are free); the Marvel pack's are sold.
	[Fact]
	public void UnlockedSkinIsSelectedAndLockedOneOpensTheBuyPreview()
	{
		// A fresh start: nothing bought, the first skin worn.
		OptionsStorage.Purchases = string.Empty;
		OptionsStorage.Skin = 0;
		StartMenu();
		WaitForStore();
		// The skins kept in memory forget what earlier tests bought.
		SkinPackSet.GetSkinPackById("marvel").Skins.ForEach(skin => skin.IsUnlocked = false);
		Host.Execute("click UIRoot/Anchor/MainMenu/MainButtonsAnchor/SkinButton");
		Host.Frames(10);
		SkinItemView unlocked = Views<SkinItemView>("SkinsContainer").First(view => view.Skin.IsUnlocked && !view.IsSelected);

		UICamera.Click(unlocked.gameObject);
		Assert.True(unlocked.IsSelected);
		Assert.Equal(unlocked.Skin.Index, OptionsStorage.Skin);
		Assert.Equal(OptionsStorage.Skin, PlayerPrefs.GetInt("Skin"));

		Host.Execute("click UIRoot/Anchor/SkinListWndPrefab(Clone)/SkinPackDropDownMenu/Button");
		UICamera.Click(Views<SkinPackItemView>("SkinPackDropDownMenu/Container").First(view => view.SkinPack.Id == "marvel").gameObject);
		Host.Frames(2);
		SkinItemView locked = Views<SkinItemView>("SkinsContainer").First(view => !view.Skin.IsUnlocked);
		Assert.Contains(locked.Skin, SkinPackSet.GetSkinPackById("marvel").Skins);
		UICamera.Click(locked.gameObject);

		Assert.True(Shown("UIRoot/Anchor/SkinPreviewWndPrefab(Clone)"));
		Assert.False(locked.IsSelected);
		Assert.Equal(unlocked.Skin.Index, OptionsStorage.Skin);
		// Closed, so the kept store no longer reports to the window.
		Host.Execute("click UIRoot/Anchor/SkinPreviewWndPrefab(Clone)/CloseBtn");
		Host.Execute("click UIRoot/Anchor/SkinListWndPrefab(Clone)/BackButton");
		Assert.False(SkinListWnd.IsShowing);
	}

	// The game type is one choice: a change of mind from Creative to Survival makes a survival world.
	[Fact]
	public void TheLastTickedGameTypeIsTheWorldsType()
	{
		const string newGame = "UIRoot/Anchor/NewGameWndPrefab(Clone)";
		StartMenu();
		Host.Execute("click UIRoot/Anchor/MainMenu/SinglePlayerButton");
		Host.Frames(5);
		Host.Execute("click UIRoot/Anchor/SinglePlayerWndPrefab(Clone)/_newGameButton");
		Host.Frames(5);
		Host.Execute("type " + newGame + "/Input MyWorld");
		Host.Execute("click " + newGame + "/CreativeChkBx");
		Host.Execute("click " + newGame + "/SurvivalChkBx");
		Host.Execute("click " + newGame + "/OkButton");

		Assert.Equal(GameType.Survival, Globals.GameType);
	}

	// The device's low-memory dialog answers "lower the view distance" through the message its side sends.
	[Fact]
	public void LowMemoryAnswerOpensTheOptionsAtTheViewDistance()
	{
		StartMenu();
		Host.Execute("message MemoryController OnChangeViewDistanceClicked");
		Host.Frames(2);

		var options = UnityEngine.Object.FindObjectOfType<OptionsWnd>();
		Assert.True(OptionsWnd.IsShowing);
		Assert.NotEqual(options.Autojump.Label.color, options.ViewDistance.Label.color);	// highlighted
		Assert.False(Shown("UIRoot/Anchor/MainMenu/MainButtonsAnchor/OptionsButton"));
	}

	[Fact]
	public void EscapeAndYesQuitTheGame()
	{
		StartMenu();
		Host.Execute("key Escape");
		Host.Frames(2);
		Host.Execute("click UIRoot/Anchor/DialogWndPrefab(Clone)/OkButton");

		Assert.True((bool) typeof(Application).GetField("_quitRequested", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
	}

	// "No" to overwriting an existing world leaves it; a later dialog on the same window must not delete it.
	[Fact]
	public void DeclinedOverwriteKeepsTheWorldWhenALaterDialogIsAnswered()
	{
		const string newGame = "UIRoot/Anchor/NewGameWndPrefab(Clone)";
		OptionsStorage.GamesStarted = 0;	// no "rate us" dialog in between
		StartMenu();
		var world = Path.Combine(OptionsStorage.PersistentDataPath, "Saved", "Creative", "MyWorld");
		Directory.CreateDirectory(Path.Combine(world, "region"));
		File.Copy(Path.Combine(Application.streamingAssetsPath, "Maps", "1", "level.dat"), Path.Combine(world, "level.dat"));
		File.Copy(Path.Combine(Application.streamingAssetsPath, "Maps", "1", "region", "r.0.0.mcr"), Path.Combine(world, "region", "r.0.0.mcr"));
		Host.Execute("click UIRoot/Anchor/MainMenu/SinglePlayerButton");
		Host.Frames(5);
		Host.Execute("click UIRoot/Anchor/SinglePlayerWndPrefab(Clone)/_newGameButton");
		Host.Frames(5);
		Host.Execute("type " + newGame + "/Input MyWorld");
		Host.Execute("click " + newGame + "/CreativeChkBx");
		Host.Execute("click " + newGame + "/OkButton");
		Host.Frames(2);
		Host.Execute("click UIRoot/Anchor/DialogWndPrefab(Clone)/CancelButton");
		Host.Frames(2);
		Host.Execute("key Escape");	// closes the saved-games list
		Host.Frames(2);
		Host.Execute("key Escape");	// the quit dialog, on the same window
		Host.Frames(2);
		Host.Execute("click UIRoot/Anchor/DialogWndPrefab(Clone)/OkButton");

		Assert.True(File.Exists(Path.Combine(world, "level.dat")));
	}
}
