using System.IO;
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
		try
		{
			string data = GameSceneTests.StartWorld(false);
			Assert.Equal("Game", Application.loadedLevelName);
			Assert.NotNull(HUD.Instance);
			Assert.True(ProgressBar.Instance == null);
			Assert.Contains(Object.FindObjectsOfType<ChunkletGO>(), c => !c.IsEmpty);
			Assert.NotEmpty(Directory.GetDirectories(data, "TestWorld", SearchOption.AllDirectories));
		}
		finally
		{
			GameSceneTests.End();
		}
	}

	// A predefined map: one of the shipped StreamingAssets/Maps is copied in as the new world, which is entered.
	[Fact]
	public void PredefinedMapFromTheMenuIsCopiedAndEntered()
	{
		try
		{
			string data = GameSceneTests.StartWorld(false, "NewGameWnd_PREDEFINED_MAP");
			Assert.Equal(MapType.Saved, Globals.MapType);
			Assert.True(File.Exists(Path.Combine(data, "Saved", "Creative", "TestWorld", "region", "r.0.0.mcr")));
			Assert.Contains(Object.FindObjectsOfType<ChunkletGO>(), c => !c.IsEmpty);
		}
		finally
		{
			GameSceneTests.End();
		}
	}
}
