// Stand-in for the UI toolkit's UICamera: the event system of the UI. It turns the host's input into the
// messages the toolkit sends to the touched object (OnPress, OnSelect, OnClick, OnDrag) and prints the
// shown labels and sprites for the host's `screen`. It hooks itself into the host when the stand-ins load.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 delta;
		public GameObject current;
		public GameObject pressed;
	}

	public static UICamera current;
	public static MouseOrTouch currentTouch;
	public static GameObject hoveredObject;

	static GameObject mSelected;

	/// <summary>The object that has the focus (an input being typed into); setting it sends OnSelect.</summary>
	public static GameObject selectedObject
	{
		get { return mSelected; }
		set
		{
			if (mSelected == value)
				return;
			var previous = mSelected;
			mSelected = value;
			if (previous != null)
				Notify(previous, "OnSelect", false);
			if (value != null)
				Notify(value, "OnSelect", true);
		}
	}

	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (NGUITools.GetActive(go))
			go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	// The host knows nothing of the UI; the UI hooks in as soon as the stand-ins are loaded.
#pragma warning disable CA2255
	[ModuleInitializer]
#pragma warning restore CA2255
	internal static void HookIntoHost()
	{
		Host.ClickHandler = Click;
		Host.TypeHandler = Type;
		Host.ScreenPrinting += PrintScreen;
	}

	/// <summary>An object that a touch can reach: active, and its collider (if any) enabled.</summary>
	static bool Reachable(GameObject go)
	{
		if (!NGUITools.GetActive(go))
			return false;
		var collider = go.GetComponent<Collider>();
		return collider == null || collider.enabled;
	}

	/// <summary>A tap on the object: pressed, selected, released, clicked.</summary>
	public static void Click(GameObject go)
	{
		if (!Reachable(go))
		{
			Console.WriteLine("not reachable: " + Host.PathOf(go));
			return;
		}
		current = FindObjectOfType<UICamera>();
		currentTouch = new MouseOrTouch { current = go, pressed = go };
		hoveredObject = go;
		Notify(go, "OnPress", true);
		selectedObject = go;
		Notify(go, "OnPress", false);
		Notify(go, "OnClick", null);
		currentTouch = null;
	}

	/// <summary>Text entered into an input (which gets the focus), an item picked in a popup list,
	/// or a value set on a slider.</summary>
	public static void Type(GameObject go, string text)
	{
		if (!Reachable(go))
		{
			Console.WriteLine("not reachable: " + Host.PathOf(go));
			return;
		}
		var input = go.GetComponent<UIInput>();
		if (input != null)
		{
			selectedObject = go;
			input.Type(text);
			return;
		}
		var popup = go.GetComponent<UIPopupList>();
		if (popup != null)
		{
			if (popup.items.Contains(text))
				popup.value = text;
			else
				Console.WriteLine("no item \"" + text + "\" in " + Host.PathOf(go));
			return;
		}
		var slider = go.GetComponent<UISlider>();
		float value;
		if (slider != null && float.TryParse(text, System.Globalization.NumberStyles.Float,
			System.Globalization.CultureInfo.InvariantCulture, out value))
		{
			slider.value = value;
			return;
		}
		Console.WriteLine("nothing to type into: " + Host.PathOf(go));
	}

	/// <summary>What the screen shows: each active label's text and each active sprite's name.</summary>
	public static void PrintScreen(TextWriter writer)
	{
		// By path; the objects at one path in the scene's order, so that `click PATH N` takes the N-th of them.
		var lines = new List<(string path, string what)>();
		foreach (var label in FindObjectsOfType<UILabel>())
			if (label.enabled && label.alpha > 0f)
				lines.Add((Host.PathOf(label.gameObject), " \"" + label.text + "\""));
		foreach (var sprite in FindObjectsOfType<UISprite>())
			if (sprite.enabled && sprite.alpha > 0f)
				lines.Add((Host.PathOf(sprite.gameObject), " [" + sprite.spriteName + "]"));
		foreach (var line in lines.OrderBy(l => l.path, StringComparer.Ordinal))
			writer.WriteLine(line.path + line.what);
	}
}
