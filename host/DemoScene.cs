// The dialogue-and-shop demo scene ("Demo"): the player (crPlayer, ActionsHUD, GameStart, Equip,
// LanguageSelect, with the RightHand and LeftHand mounts) faces a pouch of gold coins, a sword on the
// ground and Bob the merchant (crActions, Shop, CMLDE); and the weapon prefabs Equip mounts.
using UnityEngine;
using static Host.Build;

namespace Host
{
	public static class DemoScene
	{
		static readonly string[] glyphs = { "Investigate", "Interact", "SpeakTo", "Collect" };

		/// <summary>The weapons Equip loads by the prefab_name of _ObjectsInfo.</summary>
		public static void RegisterPrefabs()
		{
			foreach (string weapon in new[] { "Short_Sword", "Long_Bow", "Great_Axe" })
			{
				string name = weapon;
				Engine.RegisterPrefab("Weapons/" + name, () => new GameObject(name));
			}
		}

		public static void Build()
		{
			new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();

			GameObject player = new GameObject("Player");
			player.AddComponent<GameStart>();
			ActionsHUD hud = player.AddComponent<ActionsHUD>();
			hud.area = new Rect(10, 10, 150, 150);
			hud.ActiveGlyphs = new Texture2D[glyphs.Length];
			hud.InactiveGlyphs = new Texture2D[glyphs.Length];
			for (int i = 0; i < glyphs.Length; i++)
			{
				hud.ActiveGlyphs[i] = Resources.Load("Glyphs/" + glyphs[i], typeof(Texture2D)) as Texture2D;
				hud.InactiveGlyphs[i] = Resources.Load("Glyphs/" + glyphs[i] + "Off", typeof(Texture2D)) as Texture2D;
			}
			player.AddComponent<crPlayer>().actionHUD = hud;
			player.AddComponent<Equip>();
			player.AddComponent<LanguageSelect>().Languages = new[] { "English", "French", "Spanish" };
			Child(player, "RightHand", new Vector3(0.3f, 1f, 0.1f));
			Child(player, "LeftHand", new Vector3(-0.3f, 1f, 0.1f));

			Collectible("GoldCoins", new Vector3(0f, 0f, 0.7f), "gold", 50, "Dialogues/GoldCoins");
			Collectible("Sword", new Vector3(0.3f, 0f, 1f), "Short_Sword", 1, "Dialogues/Sword");

			GameObject merchant = new GameObject("Merchant");
			merchant.transform.position = new Vector3(-0.3f, 0f, 1.3f);
			merchant.AddComponent<SphereCollider>().radius = 0.4f;
			crActions actions = merchant.AddComponent<crActions>();
			actions.CanSpeakTo = actions.CanInvestigate = actions.CanInteractWith = true;
			Shop shop = merchant.AddComponent<Shop>();
			shop.speakToIndex = 0;
			shop.inspectIndex = 1;
			shop.interactIndex = 2;
			shop.ShopBG = Resources.Load("GUI/ShopBackground", typeof(Texture2D)) as Texture2D;
			merchant.AddComponent<CMLDE>().dialogueFile = "Dialogues/Merchant";
		}

		/// <summary>An item on the ground: the object, and under it the pickup that holds the actions (destroyed with its parent on collect).</summary>
		static void Collectible(string name, Vector3 position, string item, int qty, string dialogue)
		{
			GameObject root = new GameObject(name);
			root.transform.position = position;
			GameObject pickup = Child(root, name + "Pickup");
			pickup.AddComponent<SphereCollider>().radius = 0.15f;
			crActions actions = pickup.AddComponent<crActions>();
			actions.CanCollect = actions.CanInvestigate = true;
			CMLDECollectible collectible = pickup.AddComponent<CMLDECollectible>();
			collectible.ContainsItem = item;
			collectible.qty = qty;
			collectible.collectIndex = 0;
			collectible.inspectIndex = 1;
			pickup.AddComponent<CMLDE>().dialogueFile = dialogue;
		}
	}
}
