// The pieces the scene and prefab builders share (through "using static Host.Build;"): a child
// object, and the NGUI label, localized label, sprite and button they put under a parent.
using UnityEngine;

namespace Host
{
	public static class Build
	{
		/// <summary>A new object under the parent (none: a root) at that local position; under a UI object, on the UI layer too (as NGUI puts a widget on its parent's layer).</summary>
		public static GameObject Child(GameObject parent, string name, Vector3 localPosition = default(Vector3))
		{
			GameObject go = new GameObject(name);
			if (parent != null)
			{
				go.transform.parent = parent.transform;
				if (parent.layer == MissionHud.LayerUI) go.layer = MissionHud.LayerUI;
			}
			go.transform.localPosition = localPosition;
			return go;
		}

		public static UILabel Label(GameObject parent, string name, string text = "", Vector3 position = default(Vector3))
		{
			UILabel label = Child(parent, name, position).AddComponent<UILabel>();
			label.text = text;
			return label;
		}

		public static UILocalize Localized(GameObject parent, string name, string key, Vector3 position = default(Vector3))
		{
			UILocalize localize = Label(parent, name, "", position).gameObject.AddComponent<UILocalize>();
			localize.key = key;
			return localize;
		}

		public static UISprite Sprite(GameObject parent, string name, string sprite = "")
		{
			UISprite s = Child(parent, name).AddComponent<UISprite>();
			s.spriteName = sprite;
			return s;
		}

		/// <summary>
		/// A button: a collider for the taps (of this size in pixels, if given), UIButton, a UIButtonMessage that sends the
		/// function (if any) to the target (none: the code sets it), and a label with the text (localized: the text is a key).
		/// </summary>
		public static GameObject Button(GameObject parent, string name, GameObject target, string function, string text, bool localized = false, Vector3 position = default(Vector3), Vector2 size = default(Vector2))
		{
			GameObject go = Child(parent, name, position);
			BoxCollider box = go.AddComponent<BoxCollider>();
			if (size != Vector2.zero) box.size = new Vector3(size.x, size.y, 1f);
			go.AddComponent<UIButton>();
			if (function != null)
			{
				UIButtonMessage message = go.AddComponent<UIButtonMessage>();
				message.target = target;
				message.functionName = function;
			}
			if (text != null && localized) Localized(go, "Label", text);
			else if (text != null) Label(go, "Label", text);
			return go;
		}
	}
}
