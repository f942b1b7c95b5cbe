/*
 * Checks CrossAd's slide with a 200 by 100 background. It stays at the origin for 27 frames and is
 * moving after 15 more. After another 15 it rests at half the size, (100, -50).
 */
using UnityEngine;
using Xunit;

public class TweenTests
{
	[Fact]
	public void CrossAdSlidesIntoTheCornerAfterItsDelay()
	{
		Host.Reset();
		var go = new GameObject("CrossAd");
		var background = go.AddComponent<UISprite>();
		background.width = 200;
		background.height = 100;
		new GameObject("RightActor").AddComponent<TweenRotation>().transform.parent = go.transform;
		var crossAd = go.AddComponent<CrossAd>();

		crossAd.Enabled = true;
		Host.Frames(27);
		Assert.Equal(Vector3.zero, go.transform.localPosition);

		Host.Frames(15);
		Assert.NotEqual(Vector3.zero, go.transform.localPosition);

		Host.Frames(15);
		Assert.Equal(new Vector3(100f, -50f, 0f), go.transform.localPosition);
		Host.Reset();
	}
}
