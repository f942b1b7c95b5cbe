/*
 * Tests two UI pieces driven through Host. A scripted click on a button found by its path raises
 * press, release and click in that order. A sorted table lays out its children in name order.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class UiTests
{
	/// <summary>
	/// Parenting through the transform gives each object the path, such as Ui/OkButton, that Host
	/// commands and Find use.
	/// </summary>
	static GameObject Child(GameObject parent, string name)
	{
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	[Fact]
	public void HostClickOnAButtonPressesReleasesAndClicksIt()
	{
		Host.Reset();
		var root = new GameObject("Ui");
		var buttonGo = Child(root, "OkButton");
		Child(buttonGo, "Background").AddComponent<UISprite>();
		var button = buttonGo.AddComponent<UIButtonAdv>();
		var events = new List<string>();
		button.Pressed += state => events.Add("pressed " + state);
		button.Clicked += () => events.Add("clicked");

		Host.Execute("click Ui/OkButton");

		Assert.Equal(new[] { "pressed True", "pressed False", "clicked" }, events);
	}

	[Fact]
	public void SortedTablePlacesItsChildrenByNameInARow()
	{
		Host.Reset();
		var table = new GameObject("Table").AddComponent<UITablePositioned>();
		table.sorted = true;
		foreach (var name in new[] { "c", "a", "b" })
		{
			var sprite = Child(table.gameObject, name).AddComponent<UISprite>();
			sprite.width = 100;
			sprite.height = 50;
		}

		Host.Frame();

		// Each 100 by 50 sprite is centered in its slot, so a sits at (50, -25), b one width over
		// at 150 and c at 250, even though they were created as c, a, b.
		Assert.Equal(new Vector3(50f, -25f, 0f), table.transform.Find("a").localPosition);
		Assert.Equal(new Vector3(150f, -25f, 0f), table.transform.Find("b").localPosition);
		Assert.Equal(new Vector3(250f, -25f, 0f), table.transform.Find("c").localPosition);
	}
}
