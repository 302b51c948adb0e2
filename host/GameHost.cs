// The start program's core: it registers the scenes and prefabs the game loads by name, loads the
// first scene, runs frames and carries out the commands a player types (see README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Host
{
	public class GameHost
	{
		/// <summary>Set up a fresh engine with every scene and prefab registered, and load the scene.</summary>
		public void Boot(string scene)
		{
			Engine.Reset();
			Scenes.RegisterAll();
			Engine.LoadNow(scene);
		}

		/// <summary>Runs frames for this many seconds of game time (unscaled).</summary>
		public void RunFor(float seconds, Action afterFrame = null)
		{
			int frames = Mathf.Max(1, Mathf.CeilToInt(seconds / Engine.FrameStep - 1e-3f));
			for (int i = 0; i < frames && !Engine.QuitRequested; i++)
			{
				Engine.Step();
				if (afterFrame != null) afterFrame();
			}
		}

		/// <summary>Carries out one command line; returns what it prints (may be empty). "wait" runs its frames here.</summary>
		public string Execute(string line, Action afterFrame = null)
		{
			line = (line ?? "").Trim();
			if (line.Length == 0 || line.StartsWith("#")) return "";
			int space = line.IndexOf(' ');
			string verb = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
			string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
			switch (verb)
			{
				case "quit":
					Application.Quit();
					return "";
				case "wait":
					float seconds;
					if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) return "wait: give a number of seconds";
					RunFor(seconds, afterFrame);
					return "";
				case "key":
					KeyCode key;
					if (!Enum.TryParse(rest, true, out key)) return "key: unknown key " + rest;
					Input.Press(key);
					RunFor(Engine.FrameStep * 2, afterFrame);
					return "";
				case "gui":
					UnityEngine.GUI.Click(rest);
					RunFor(Engine.FrameStep * 2, afterFrame);
					return "";
				case "click":
					GameObject clicked = FindNamed(rest);
					if (clicked == null) return "click: no active object " + rest;
					if (!UICamera.Click(clicked)) return "click: " + rest + " does not take taps now";
					RunFor(Engine.FrameStep * 2, afterFrame);
					return "";
				case "slide":
					int cut = rest.LastIndexOf(' ');
					float to;
					GameObject slid = cut < 0 ? null : FindNamed(rest.Substring(0, cut));
					UISlider slider = slid == null ? null : slid.GetComponent<UISlider>();
					if (slider == null || !float.TryParse(rest.Substring(cut + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out to)) return "slide: give an active slider and a value from 0 to 1";
					slider.sliderValue = to;
					RunFor(Engine.FrameStep * 2, afterFrame);
					return "";
				case "type":
					int gap = rest.IndexOf(' ');
					string field = gap < 0 ? rest : rest.Substring(0, gap);
					GameObject typed = GameObject.Find(field);
					if (typed == null) return "type: no active object " + field;
					if (!UICamera.Type(typed, gap < 0 ? "" : rest.Substring(gap + 1))) return "type: " + field + " is no input field that takes text now";
					RunFor(Engine.FrameStep * 2, afterFrame);
					return "";
				case "tap":
				case "drag":
				case "hold":
				case "pinch":
				case "rotate":
					return Gestures.Run(this, verb, rest, afterFrame);
				case "screen":
					return Screen();
				default:
					return "unknown command: " + verb;
			}
		}

		/// <summary>The active object a command names: a name or path as GameObject.Find takes it, or "path#n" for the n-th (from 1) of the active objects with that path, in the order they were made (rows a game instantiates share one name).</summary>
		static GameObject FindNamed(string path)
		{
			GameObject whole = UnityEngine.Object.FindObjectsOfType<GameObject>().FirstOrDefault(g => g.name == path);
			if (whole != null) return whole;
			int hash = path.LastIndexOf('#');
			int n;
			if (hash < 0 || !int.TryParse(path.Substring(hash + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out n)) return GameObject.Find(path);
			string[] parts = path.Substring(0, hash).Trim('/').Split('/');
			return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t =>
			{
				Transform p = t;
				for (int i = parts.Length - 1; i >= 0; i--, p = p.parent)
					if (p == null || p.name != parts[i]) return false;
				return true;
			}).Select(t => t.gameObject).Skip(n - 1).FirstOrDefault();
		}

		/// <summary>Whether a panel can be seen: neither it nor a panel above it is faded out.</summary>
		static bool Seen(UIPanel panel)
		{
			for (Transform t = panel.transform; t != null; t = t.parent)
			{
				UIPanel p = t.GetComponent<UIPanel>();
				if (p != null && p.alpha <= 0f) return false;
			}
			return true;
		}

		/// <summary>What a player would read: the scene, the active NGUI panels and visible labels, and what OnGUI code drew last frame.</summary>
		public string Screen()
		{
			var lines = new List<string> { "[scene " + Application.loadedLevelName + "]" };
			lines.AddRange(UnityEngine.Object.FindObjectsOfType<UIPanel>().Where(p => p.enabled && Seen(p)).Select(p => "  panel: " + p.name));
			lines.AddRange(UnityEngine.Object.FindObjectsOfType<UILabel>()
				.Where(l => l.enabled && l.finalAlpha > 0f && l.text.Length > 0)
				.Select(l => "  label: " + l.text.Replace("\n", " / ")));
			lines.AddRange(UnityEngine.GUI.LastFrame.Select(l => "  " + l));
			return string.Join(Environment.NewLine, lines);
		}
	}
}
