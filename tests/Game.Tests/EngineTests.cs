using UnityEngine;
using Xunit;

public class EngineTests
{
	[Fact]
	public void LoadedSceneObjectWakesAfterItsBuilderAndTurnsToTheCameraByItsCoroutine()
	{
		Host.Reset();
		Host.RegisterScene("LookTest", () =>
		{
			var cameraObject = new GameObject("Camera");
			cameraObject.tag = "MainCamera";
			cameraObject.transform.position = new Vector3(0f, 0f, 10f);
			var looker = new GameObject("Looker").AddComponent<LookAtCamera>();
			looker.Camera = cameraObject.AddComponent<Camera>();
		});

		Application.LoadLevel("LookTest");
		Transform looker = Host.Find("Looker").transform;
		Assert.True(Vector3.Distance(looker.forward, new Vector3(0f, 0f, 1f)) < 1e-4f);

		Host.Find("Camera").transform.position = new Vector3(10f, 0f, 0f);
		Host.Frames(2);
		Assert.True(Vector3.Distance(looker.forward, new Vector3(0f, 0f, 1f)) < 1e-4f);
		Host.Frames(2);
		Assert.True(Vector3.Distance(looker.forward, new Vector3(1f, 0f, 0f)) < 1e-4f);
		Host.Reset();
	}

	[Fact]
	public void ReloadKeepsTheFirstUndestroyableAndDropsTheSecond()
	{
		Host.Reset();
		Host.RegisterScene("KeepTest", () => new GameObject("Keeper").AddComponent<Undestroyable>());

		Application.LoadLevel("KeepTest");
		Undestroyable first = Object.FindObjectOfType<Undestroyable>();
		Application.LoadLevel("KeepTest");
		Host.Frame();

		Assert.Single(Object.FindObjectsOfType<Undestroyable>());
		Assert.True(first != null);
		Host.Reset();
	}
}
