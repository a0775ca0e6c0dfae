// The host: does the engine player's part (Unity is not here). Builds scenes in code, runs frames, takes typed commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>What the scene wires to a UI object: press, release, and a handler for each held frame.</summary>
public class HostButton : MonoBehaviour
{
	public Action onPress, onRelease, onHold;
}

public static class Host
{
	/// <summary>Registers every scene's builder with the engine stand-in.</summary>
	public static void RegisterScenes()
	{
		Engine.RegisterScene("TopMenu", TopMenuScene.Build);
		foreach (string s in new[] { "sc1", "sc2", "sc3", "sc4" }) Engine.RegisterScene(s, StageScene.BuildStory);
		foreach (string s in new[] { "sc5", "scrand" }) Engine.RegisterScene(s, StageScene.BuildChallenge);
	}

	// Scene building helpers =====================================

	public static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0)
	{
		var g = new GameObject(name);
		if (parent != null) g.transform.SetParent(parent.transform, false);
		g.transform.localPosition = new Vector3(x, y, 0);
		return g;
	}

	/// <summary>The sound player, with a blank clip named after each cue; it persists across loads, so it is made only when none is left.</summary>
	public static void SoundPlayer()
	{
		SoundManager sm = GameObject.Find("SoundManager")?.GetComponent<SoundManager>();
		if (sm == null) {
			sm = Obj("SoundManager").AddComponent<SoundManager>();
			UnityEngine.Object.DontDestroyOnLoad(sm.gameObject);
		}
		if (sm.seClips == null || sm.seClips.Length == 0) {
			sm.seClips = Clips<SOUNDNUMBER>();
			sm.bgmClips = Clips<SoundBGM.BGM>();
		}
	}

	static AudioClip[] Clips<E>() where E : struct, Enum => Enum.GetNames<E>().Select(n => new AudioClip(n)).ToArray();

	public static T Add<T>(GameObject g) where T : Component, new() => g.AddComponent<T>();

	public static Text Label(string name, GameObject parent, string text = "")
	{
		Text t = Obj(name, parent).AddComponent<Text>();
		t.text = text;
		return t;
	}

	public static Image Img(string name, GameObject parent)
	{
		Image i = Obj(name, parent).AddComponent<Image>();
		i.sprite = new Sprite(name);
		return i;
	}

	public static GameObject Button(string name, GameObject parent, Action press, Action release = null, Action hold = null)
	{
		GameObject g = Img(name, parent).gameObject;
		HostButton b = g.AddComponent<HostButton>();
		b.onPress = press; b.onRelease = release; b.onHold = hold;
		return g;
	}

	/// <summary>A box collider; layer and tag as given.</summary>
	public static BoxCollider2D Box(GameObject g, float w, float h, bool trigger = false, float ox = 0, float oy = 0)
	{
		BoxCollider2D c = g.AddComponent<BoxCollider2D>();
		c.size = new Vector2(w, h);
		c.offset = new Vector2(ox, oy);
		c.isTrigger = trigger;
		return c;
	}

	// Commands ===================================================

	/// <summary>Runs one typed command; false when the host should stop.</summary>
	public static bool Run(string line)
	{
		string[] w = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return true;
		switch (w[0]) {
		case "wait": Engine.Frames(int.Parse(w[1])); break;
		case "down": Input.SetKey(Enum.Parse<KeyCode>(w[1]), true); break;
		case "up": Input.SetKey(Enum.Parse<KeyCode>(w[1]), false); break;
		case "tilt": Input.acceleration = new Vector3(float.Parse(w[1]), 0, 0); break;
		case "click": Click(w[1]); break;
		case "hold": Hold(w[1], int.Parse(w[2])); break;
		case "type":
			InputField field = Find(w[1])?.GetComponent<InputField>();
			if (field != null) field.text = w.Length > 2 ? w[2] : "";
			break;
		case "pause": Engine.SendToAll("OnApplicationPause", true); break;
		case "network": Application.internetReachability = w[1] == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; break;
		case "show": Console.Write(Show()); break;
		case "quit": return false;
		default: Console.WriteLine("unknown command: " + line); break;
		}
		return !Application.quit;
	}

	static GameObject Find(string name)
	{
		GameObject g = Engine.AllObjects().FirstOrDefault(o => o.name == name && o.activeInHierarchy && Shown(o));
		if (g == null) Console.WriteLine("no such object on screen: " + name);
		return g;
	}

	/// <summary>Presses and releases NAME: its wired handlers, or OnPointerClick of its scripts.</summary>
	public static void Click(string name)
	{
		GameObject g = Find(name);
		if (g == null) return;
		HostButton b = g.GetComponent<HostButton>();
		if (b != null) { b.onPress?.Invoke(); b.onRelease?.Invoke(); }
		else foreach (IPointerClickHandler h in g.GetComponentsInChildren<IPointerClickHandler>()) h.OnPointerClick(new PointerEventData());
	}

	/// <summary>Holds NAME for n frames: press at the start, the per-frame handler each frame, release at the end.</summary>
	public static void Hold(string name, int frames)
	{
		HostButton b = Find(name)?.GetComponent<HostButton>();
		if (b == null) return;
		b.onPress?.Invoke();
		for (int i = 0; i < frames && !Application.quit; i++) {
			b.onHold?.Invoke();
			Engine.Frame();
		}
		if (b != null) b.onRelease?.Invoke();
	}

	static bool Shown(GameObject g)
	{
		for (Transform t = g.transform; t != null; t = t.parent)
			if (t.localScale.x == 0 || t.localScale.y == 0) return false;
		return true;
	}

	static string Path(GameObject g) => g.transform.parent == null ? g.name : Path(g.transform.parent.gameObject) + "/" + g.name;

	/// <summary>What a person would see: the texts, the open panels and dialogs, the buttons.</summary>
	public static string Show()
	{
		var seen = Engine.AllObjects().Where(g => g.activeInHierarchy && Shown(g)).ToList();
		var o = new StringWriter();
		o.WriteLine("--- " + Application.loadedLevelName + " (frame " + Time.frameCount + ")");
		foreach (GameObject g in seen)
			if (g.GetComponent<Text>() is Text t && t.text != "") o.WriteLine("text " + Path(g) + ": " + t.text.Replace("\n", " / "));
			else if (g.GetComponent<Slider>() is Slider b) o.WriteLine("bar " + Path(g) + ": " + b.value.ToString("0.00"));
		string open = string.Join(", ", seen.Where(g => g.name.Contains("panel", StringComparison.OrdinalIgnoreCase) || g.name.Contains("Dialog") || g.name.Contains("view")).Select(g => g.name));
		o.WriteLine("open: " + open);
		o.WriteLine("buttons: " + string.Join(", ", seen.Where(g => g.GetComponent<HostButton>() != null || g.GetComponent<IPointerClickHandler>() != null).Select(g => g.name).Distinct()));
		return o.ToString();
	}
}
