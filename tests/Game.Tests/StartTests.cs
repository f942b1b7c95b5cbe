using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class StartTests
{
	// Job 1 through Program's own scenes: the menu, Single player, New game, a name, Create; "Empty" loads "Game",
	// whose world is built and whose HUD replaces the progress bar.
	[Fact]
	public void NewWorldFromTheMenuOpensTheGameSceneWithABuiltWorld()
	{
		string data = Path.Combine(Path.GetTempPath(), "start-test-" + Guid.NewGuid().ToString("N"));
		System.Environment.SetEnvironmentVariable("GAME_DATA_DIR", data);
		OptionsStorage._persistentDataPath = null;
		OptionsStorage.GamesStarted = 0;	// a fresh start: the kept count would ask "rate us" on every tenth game
		Host.Reset();
		try
		{
			Program.RegisterScenes();
			Application.LoadLevel("Menu");
			WaitFrames();
			GameObject eula = Host.Find("UIRoot/Anchor/EulaWndPrefab(Clone)/AcceptButton");
			if (eula != null) Host.Execute("click UIRoot/Anchor/EulaWndPrefab(Clone)/AcceptButton");
			Host.Execute("click " + GameSceneTests.WhenShown("UIRoot/Anchor/MainMenu/SinglePlayerButton"));
			Host.Execute("click " + GameSceneTests.WhenShown("UIRoot/Anchor/SinglePlayerWndPrefab(Clone)/_newGameButton"));
			Host.Execute("type " + GameSceneTests.WhenShown("UIRoot/Anchor/NewGameWndPrefab(Clone)/Input") + " TestWorld");
			Host.Execute("click UIRoot/Anchor/NewGameWndPrefab(Clone)/OkButton");
			for (var start = DateTime.Now; DateTime.Now - start < TimeSpan.FromSeconds(60) && (Application.loadedLevelName != "Game" || HUD.Instance == null || ProgressBar.Instance != null); )
				Host.Frame();

			Assert.Equal("Game", Application.loadedLevelName);
			Assert.NotNull(HUD.Instance);
			Assert.True(ProgressBar.Instance == null);
			Assert.Contains(Object.FindObjectsOfType<ChunkletGO>(), c => !c.IsEmpty);
			Assert.NotEmpty(Directory.GetDirectories(data, "TestWorld", SearchOption.AllDirectories));
		}
		finally
		{
			Host.Reset();
			Host.Shaping = null;
			System.Environment.SetEnvironmentVariable("GAME_DATA_DIR", null);
		}
	}

	/// <summary>
	/// Five frames, then more until a second has passed: some of the menu's steps wait in real time.
	/// </summary>
	private static void WaitFrames()
	{
		var start = DateTime.Now;
		for (var i = 0; i < 5 || DateTime.Now - start < TimeSpan.FromSeconds(1); i++)
			Host.Frame();
	}
}
