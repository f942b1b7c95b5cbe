/*
 * Tests the options window, parental control and store purchases against scenes built in code
 * rather than the shipped menu. LoadOptions assembles the options window and its parental-control
 * and message windows from bare GameObjects through the small builders, while LoadMenuObjects
 * loads only the persistent objects so that StoreManager finishes its setup. Each test calls one
 * of the two loaders first and sets its stored values afterwards. It then drives the UI with
 * Host.Execute or calls the store directly, and checks PlayerPrefs, the account's coins and the
 * failure reasons gathered by Failures.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MenuTests
{
	// The menu's persistent objects as the menu scene holds them; the store loads its price list
	// (the download fails here, so the shipped Resources "purchases") through Immortal.
	static void LoadMenuObjects()
	{
		Host.Reset();
		Program.RegisterScenes();	// the start's shaping: the assets (the skin packs' materials) a scene file gives
		// Registering the scene only stores its builder; the objects are created when LoadLevel
		// below loads it.
		Host.RegisterScene("MenuObjects", () =>
		{
			new GameObject("Immortal").AddComponent<Immortal>();
			new GameObject("Audio").AddComponent<Audio>();
			new GameObject("AudioContainer").AddComponent<AudioContainer>();
			// An internal class of the game's: the skin packs take their materials from it.
			new GameObject("PlayerMaterialsLibrary").AddComponent(typeof(Account).Assembly.GetType("PlayerMaterialsLibrary"));
		});
		Application.LoadLevel("MenuObjects");
		// The price-list download is a real request: frames go on until it has failed.
		var clock = System.Diagnostics.Stopwatch.StartNew();
		// Gives up after 30 seconds of real time, each frame followed by a 5 ms sleep, so the
		// assertion after the loop reports a store that never initialized.
		while (!StoreManager.Instance.IsInitialized && clock.Elapsed.TotalSeconds < 30)
		{
			Host.Frame();
			System.Threading.Thread.Sleep(5);
		}
		Assert.True(StoreManager.Instance.IsInitialized);
	}

	/// <summary>
	/// A null parent leaves the new object at the scene root.
	/// </summary>
	static GameObject Child(GameObject parent, string name)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		return go;
	}

	/// <summary>
	/// The collider, the Background sprite and the Label exist before UIButtonAdv is added, so the
	/// button finds its children when it is attached.
	/// </summary>
	static UIButtonAdv Button(GameObject parent, string name)
	{
		var go = Child(parent, name);
		go.AddComponent<BoxCollider>();
		Child(go, "Background").AddComponent<UISprite>();
		Child(go, "Label").AddComponent<UILabel>();
		return go.AddComponent<UIButtonAdv>();
	}

	/// <summary>
	/// Value holds a UISlider when slider is true and a UILabel otherwise; the options test later
	/// reads InvertYAxis's text from that label.
	/// </summary>
	static T Item<T>(GameObject parent, string name, bool slider = false) where T : OptionWndItem
	{
		var go = Child(parent, name);
		go.AddComponent<BoxCollider>();
		var item = go.AddComponent<T>();
		item.Icon = Child(go, "Icon").AddComponent<UISprite>();
		item.Label = Child(go, "Label").AddComponent<UILabel>();
		item.Value = Child(go, "Value");
		if (slider) item.Value.AddComponent<UISlider>(); else item.Value.AddComponent<UILabel>();
		return item;
	}

	/// <summary>
	/// The Label child becomes the input's label, the text the input shows.
	/// </summary>
	static UIInput Input(GameObject parent, string name)
	{
		var input = Child(parent, name).AddComponent<UIInput>();
		input.label = Child(input.gameObject, "Label").AddComponent<UILabel>();
		return input;
	}

	/// <summary>
	/// Gives a DefaultWnd the label and the Ok and Cancel buttons that the tests click by path,
	/// such as UI/RegisterWnd/OkButton.
	/// </summary>
	static void Window(DefaultWnd wnd)
	{
		wnd.Label = Child(wnd.gameObject, "Label").AddComponent<UILabel>();
		wnd.OkButton = Button(wnd.gameObject, "OkButton");
		wnd.CancelButton = Button(wnd.gameObject, "CancelButton");
	}

	// The options window with its items and the parental control windows, as the menu scene holds them.
	static OptionsWnd LoadOptions()
	{
		Host.Reset();
		// DeviceInfo.IsTablet asks Android through JNI, which this host has not: the cached answer is a phone's.
		typeof(DeviceInfo).GetField("_isTablet", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, (bool?) false);
		// Assigned inside the builder, so it is set only once LoadLevel has run the scene.
		OptionsWnd options = null;
		Host.RegisterScene("Options", () =>
		{
			new GameObject("PlayerInput").AddComponent<PlayerInput>();
			new GameObject("Audio").AddComponent<Audio>();
			new GameObject("AudioContainer").AddComponent<AudioContainer>();
			var root = new GameObject("UI");
			root.AddComponent<UIPanel>();
			var ads = Child(root, "AdsService").AddComponent<AdsService>();
			ads.RemoveAdsButton = Button(ads.gameObject, "RemoveAdsButton");
			var go = Child(root, "OptionsWnd");
			options = go.AddComponent<OptionsWnd>();
			// Only fields whose declared type is exactly OptionWndItem match; each item is named
			// after its field, which gives paths like UI/OptionsWnd/InvertYAxis, and only Music
			// and DarkAreaBrightness get sliders.
			foreach (var field in typeof(OptionsWnd).GetFields())
			{
				if (field.FieldType == typeof(OptionWndItem))
					field.SetValue(options, Item<OptionWndItem>(go, field.Name, field.Name == "Music" || field.Name == "DarkAreaBrightness"));
			}
			// TexturePack is declared as a TextureOptionWndItem, so the loop above skips it and it
			// is built here.
			options.TexturePack = Item<TextureOptionWndItem>(go, "TexturePack");
			options.BackBtn = Button(go, "BackBtn");
			var parental = Child(root, "ParentalControlWnd").AddComponent<ParentalControlWnd>();
			parental.Chat = Item<OptionWndItem>(parental.gameObject, "Chat");
			parental.ChangePassword = Item<OptionWndItem>(parental.gameObject, "ChangePassword");
			parental.ChangeEmail = Item<OptionWndItem>(parental.gameObject, "ChangeEmail");
			parental.BackBtn = Button(parental.gameObject, "BackBtn");
			options.ParentalControlWnd = parental;
			var register = Child(root, "RegisterWnd").AddComponent<ParentalControlRegisterWnd>();
			register.PasswordInput = Input(register.gameObject, "PasswordInput");
			register.ConfirmPasswordInput = Input(register.gameObject, "ConfirmPasswordInput");
			Window(register);
			options.ParentalControlRegisterWnd = register;
			var password = Child(root, "PasswordWnd").AddComponent<ParentalControlInputWnd>();
			password.Input = Input(password.gameObject, "Input");
			password.MiddleButton = Button(password.gameObject, "MiddleButton");
			Window(password);
			options.ParentalControlInputWnd = password;
			var message = Child(root, "MessageWnd").AddComponent<MessageWnd>();
			Window(message);
			options.MessageWnd = message;
			options.OnlineHelpWnd = Child(root, "OnlineHelpWnd").AddComponent<OnlineHelpWnd>();
			options.OnlineHelpWnd.gameObject.SetActive(false);
		});
		Application.LoadLevel("Options");
		// The four side windows start hidden, so the first click on ParentalControl is the one
		// that opens a window; a frame then runs before the window is returned.
		foreach (var wnd in new[] { "ParentalControlWnd", "RegisterWnd", "PasswordWnd", "MessageWnd" })
			Host.Find("UI/" + wnd).SetActive(false);
		Host.Frame();
		return options;
	}

	[Fact]
	public void OptionsClickedAndSlidKeepTheirSettings()
	{
		var options = LoadOptions();
		// Set after LoadOptions, so each click below flips a known value: InvertYAxis goes from
		// false to stored 1, and Autojump goes from true to stored 0.
		OptionsStorage.InvertYAxis = false;
		OptionsStorage.Autojump = true;

		Host.Execute("click UI/OptionsWnd/InvertYAxis");
		Host.Execute("click UI/OptionsWnd/Autojump");
		// Moves the slider to its top end; the assertion below expects a stored radius of 6 for
		// that position.
		options.ChunkLoadRadius.value = 1f;

		Assert.Equal(1, PlayerPrefs.GetInt("InvertYAxis"));
		Assert.Equal(0, PlayerPrefs.GetInt("Autojump"));
		Assert.Equal(6, PlayerPrefs.GetInt("ChunkLoadRadius"));
		Assert.Equal(Language.Get("OptionWndItem_ENABLED"), options.InvertYAxis.Value.GetComponent<UILabel>().text);
	}

	[Fact]
	public void ParentalControlAsksForItsPasswordOnceSet()
	{
		var options = LoadOptions();
		// An empty password counts as none set, so the first click opens the register window
		// instead of the password prompt.
		OptionsStorage.ParentalControlPassword = string.Empty;

		Host.Execute("click UI/OptionsWnd/ParentalControl");
		options.ParentalControlRegisterWnd.PasswordInput.value = "1234";
		options.ParentalControlRegisterWnd.ConfirmPasswordInput.value = "1234";
		Host.Execute("click UI/RegisterWnd/OkButton");
		Assert.True(ParentalControlWnd.IsShowing);
		Host.Execute("click UI/ParentalControlWnd/BackBtn");

		Host.Execute("click UI/OptionsWnd/ParentalControl");
		// The wrong password keeps the parental window shut and raises the message window, which
		// is dismissed before the right password is tried.
		options.ParentalControlInputWnd.Input.value = "9999";
		Host.Execute("click UI/PasswordWnd/OkButton");
		Assert.False(ParentalControlWnd.IsShowing);
		Host.Execute("click UI/MessageWnd/OkButton");
		options.ParentalControlInputWnd.Input.value = "1234";
		Host.Execute("click UI/PasswordWnd/OkButton");

		Assert.True(ParentalControlWnd.IsShowing);
		Assert.Equal("1234", PlayerPrefs.GetString("ParentPasswordPref"));
	}

	static List<StoreManager.FailedReason> Failures()
	{
		var failures = new List<StoreManager.FailedReason>();
		// The handler is never removed, so the list keeps every failure the store raises after
		// this call.
		StoreManager.Instance.PurchaseFailed += (reason, parameter) => failures.Add(reason);
		return failures;
	}

	[Fact]
	public void SkinBoughtWithEnoughCoinsIsPaidUnlockedAndSelectable()
	{
		LoadMenuObjects();
		OptionsStorage.Purchases = string.Empty;
		Account.Instance.Coins = 60;

		// At 60 coins the purchase succeeds and leaves 10, so the assertion implies the Captain
		// skin costs 50.
		StoreManager.Instance.Purchase("Captain");

		Assert.Equal(10, Account.Instance.Coins);
		var marvel = SkinPackSet.GetSkinPackById("marvel");
		marvel.Update();
		var captain = marvel.Skins.Find(skin => skin.Id == "Captain");
		Assert.True(captain.IsUnlocked);
		// Buying a single skin unlocks that skin only, not the rest of its pack.
		Assert.False(marvel.Skins.Find(skin => skin.Id == "Cat").IsUnlocked);
		SkinHelper.SaveSkin(SkinPackSet.GetSkinPackIndex(marvel), captain.Index);
		// The stored value puts the pack index from bit 8 upward and the skin index in the low
		// bits, because the shift binds tighter than the OR. For pack 1 and skin 3 that is 3 | 256
		// = 259.
		Assert.Equal(captain.Index | SkinPackSet.GetSkinPackIndex(marvel) << 8, PlayerPrefs.GetInt("Skin"));
	}

	[Fact]
	public void SkinPackRefusedWithoutEnoughCoins()
	{
		LoadMenuObjects();
		OptionsStorage.Purchases = string.Empty;
		Account.Instance.Coins = 10;
		var failures = Failures();

		StoreManager.Instance.Purchase("marvel");

		// The refused purchase raises exactly one failure, and the coins and the pack's bought
		// state stay as they were.
		Assert.Equal(new[] { StoreManager.FailedReason.NotEnoughCoins }, failures);
		Assert.Equal(10, Account.Instance.Coins);
		Assert.False(Account.Instance.IsItemAlreadyBought("marvel"));
	}

	[Fact]
	public void RealMoneyCoinPackGivesNoCoins()
	{
		LoadMenuObjects();
		Account.Instance.Coins = 0;
		var failures = Failures();

		// This coin pack is bought with real money, and without billing the host reports
		// BillingUnavailable and credits nothing.
		StoreManager.Instance.Purchase("coins_100");

		Assert.Equal(new[] { StoreManager.FailedReason.BillingUnavailable }, failures);
		Assert.Equal(0, Account.Instance.Coins);
	}

	[Fact]
	public void ServerValidationErrorDoesNotCreditADeferredPurchase()
	{
		LoadMenuObjects();
		Account.Instance.Coins = 0;
		OptionsStorage.AddDeferredPurchase("coins_100", "receipt-1");

		// Validation answers with status -1 for the deferred receipt; the purchase stays deferred
		// and is removed at the end of the test.
		StoreManager.Instance.OnValidatePurchase((StoreManager.ValidatePurchaseStatus) (-1), "receipt-1");

		Assert.Equal(0, Account.Instance.Coins);
		Assert.True(OptionsStorage.DeferredPurchases.ContainsKey("coins_100"));
		OptionsStorage.RemoveDeferredPurchase("coins_100");
	}

	[Fact]
	public void RemoveAdsBoughtWithCoinsStopsTheAds()
	{
		LoadMenuObjects();
		OptionsStorage.Purchases = string.Empty;
		OptionsStorage.ShowAds = true;
		Account.Instance.Coins = 300;

		StoreManager.Instance.Purchase("remove_ads");

		// All 300 coins are spent, and the ads are switched off both in AdsManager and in the
		// stored options.
		Assert.Equal(0, Account.Instance.Coins);
		Assert.False(AdsManager.ShowAds);
		Assert.False(OptionsStorage.ShowAds);
		Assert.False(StoreManager.Instance.IsRemoveAdsAvailable);
	}

	// The offer's failure as FreeCoinsManager (internal to the game) reports it to the free-coins window.
	static void Add<T>(List<string> reasons, T reason) => reasons.Add(reason.ToString());

	[Fact]
	public void FreeCoinsVideoOfferFailsWithoutAnAd()
	{
		LoadMenuObjects();
		Account.Instance.Coins = 0;
		// FreeCoinsManager and its reason enum are internal to the game, so the event, the
		// singleton and the enum type are reached through reflection.
		var manager = typeof(Account).Assembly.GetType("FreeCoinsManager");
		var gainFailed = manager.GetEvent("CoinsGainFailed");
		var reasons = new List<string>();
		var add = typeof(MenuTests).GetMethod("Add", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
			.MakeGenericMethod(manager.GetNestedType("CoinsGainFailedReason"));
		// The delegate binds reasons as the first argument of the static Add, which is closed over
		// the internal enum, so each raised reason is stored as its name.
		gainFailed.AddEventHandler(manager.GetProperty("Instance").GetValue(null), System.Delegate.CreateDelegate(gainFailed.EventHandlerType, reasons, add));

		((FreeCoinsItem) StoreManager.Instance.GetItem("sponsored_video")).GetFreeCoins();

		// Without a rewarded ad to show, the offer fails with that single reason and gives no
		// coins.
		Assert.Equal(new[] { "NoRewardedAds" }, reasons);
		Assert.Equal(0, Account.Instance.Coins);
	}
}
