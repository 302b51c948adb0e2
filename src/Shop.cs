/*
 * A merchant shop window. A dialogue command "Shop Open <name>" loads _Merchant<name>, seeds that
 * merchant's saved stock in PlayerPrefs on the first visit, loads item info and sets the static
 * showing flag that hides the other HUDs. OnGUI lists items of the chosen category: when buying,
 * those in the merchant's stock; when selling, the player's keys of that type. Selecting an item
 * prices it with a per-category multiplier. Quantity buttons are limited by gold, stock or
 * ownership. Confirming updates gold, inventory and stock, then saves both.
 */
using UnityEngine;
using System.Collections.Generic;

public class Shop : MonoBehaviour {
	public Texture2D ShopBG;
	public GUIStyle ButtonStyle;
	CML ItemsInfo, MerchantStock;//_ObjectsInfo, _MerchantStock#
		
	List<cmlData> ItemsToShow;//Based on the category
	
	/*
	 * Struct for merchant:
	 * Merchant
	 * 	|--shop_name
	 * 	|--markup_%type% where type refers to category
	 * 	|--buy_%type% where type refers to category
	 * 	|--stock
	 * 	|	|--item_name = quantity
	 */
	cmlData MerchantData;
	
	//Item of interest
	cmlData ItemOfInterest, ItemExtraInfo;
	string[] Categories = new string[]{"Weapon", "Farming"};
	int category= 0;
	bool buying= true;

	/// <summary>
	/// Unit price of ItemOfInterest in the current mode, set only by CalculateFinalPrice.
	/// </summary>
	int finalPrice=0;

	/// <summary>
	/// qty is reset to 0 on each selection, and total is qty times finalPrice.
	/// </summary>
	int qty=0, total=0;
	public int speakToIndex = -1;
	public int inspectIndex = -1;
	public int interactIndex = -1;
	public int collectIndex = -1;
	
	 /// <summary>
	 /// Static, so the other HUD scripts can check it to hide themselves while any shop is open.
	 /// </summary>
	 public static bool showing=false;
	 
	 public void Investigate(){
		BroadcastMessage("StartDialogue", inspectIndex);
	}
	
	public void SpeakTo(){
		BroadcastMessage("StartDialogue", speakToIndex);
	}
	
	public void Interact(){
		BroadcastMessage("StartDialogue", interactIndex);
	}
	
	public void Collect(){
		BroadcastMessage("StartDialogue", collectIndex);
	}
	 
	 //This, and BroadcastMessage are used to call this functionality
	public void ProcessKeys(string arg){
		// For "Shop Open", words[2] is the merchant name appended to "_Merchant".
		string[] words = arg.Split(' ');
		switch(words[0]){
		case "Shop":
			switch(words[1]){
			case "Open":
				OpenShop(words[2]);
				break;
			}
			break;
		case "dialogue":
			switch(words[1]){
			case "speak":
				BroadcastMessage("Speak", int.Parse(words[2]));
				break;
			}
			break;
		}
	}

	void OpenShop(string merchant){
		CML merchantData = new CML("_Merchant"+merchant);
		if(merchantData.Count==0){
			Debug.LogError("You are trying to use a merchant that is not defined");
			return;
		}
		// The first node supplies shop_name and the markup and buy multipliers.
		MerchantData = merchantData[0].Copy(CMLCopyMode.Branch,"-1");
		MerchantData.Set("merchant_name", merchant);
		// Stock is seeded only when no save exists. Each child's name and value becomes a key and
		// quantity on a single Stock node, and later visits use the saved counts.
		if(!PlayerPrefs.HasKey("merchant_stock_"+merchant)){
			List<cmlData> datas= merchantData.Children(1);
			CML stock= new CML(string.Empty);
			stock.AddNode("Stock",string.Empty);
			foreach(cmlData d_stock in datas){
				stock.Last.Set(d_stock.String("name"), d_stock.String("value"));
			}
			stock.Save("merchant_stock_"+merchant, true);
		}
		MerchantStock = new CML(string.Empty);
		MerchantStock.Load("merchant_stock_"+merchant);
		
		ItemsInfo = new CML("_ObjectsInfo");
		
		FindItemsToShow();
		showing = true;
	}
	
	void FindItemsToShow(){
		qty=total=0;
		ItemsToShow = ItemsInfo.DataWithField("type", Categories[category]);
		if(buying){
			int x=0;
			bool contains=false;
			// x advances only when an item is kept, because RemoveAt shifts the next item into
			// slot x.
			while(x<ItemsToShow.Count){
				contains = false;
				foreach(KeyValuePair<string,string> kvp in MerchantStock[0].defined){
					if(kvp.Key == ItemsToShow[x].String("name")){
						contains=true;
					}
				}
				if(contains){
					x++;
				}else{
					ItemsToShow.RemoveAt(x);
				}
			}
			if(ItemsToShow.Count > 0)
				SelectObject(ItemsToShow[0].String("name"));
			else
				ItemOfInterest = null;
		}else{//Selling
			//Must select category from inventory
			ItemsToShow = CMLDE.GameKeys.DataWithField("type", Categories[category]);
			if(ItemsToShow == null || ItemsToShow.Count == 0){
				ItemOfInterest= null;
				return;
			}
			SelectObject(ItemsToShow[0].String("name"));
		}
	}
	
	void OnGUI(){
		if(!showing)return;
		Rect screen = new Rect(200,50,400,350);

		if(ShopBG){
			GUI.DrawTexture(screen,ShopBG);
			GUI.Label(new Rect(230,52,350,30),MerchantData.String("shop_name"));
		}else{
			GUI.Box(screen,MerchantData.String("shop_name"));
		}
		GUI.BeginGroup(screen);
		//Categories
		Rect category_screen= new Rect(5,25,(screen.width-15)/2.0f,screen.height-30);
		Rect description_screen = new Rect(category_screen.width+10, category_screen.y, category_screen.width, category_screen.height);
		GUI.Box(category_screen, string.Empty);

		//Base on the item setup Category screen
		GUILayout.BeginArea(category_screen);
		GUILayout.BeginVertical();
		// Switching mode refilters, and the price follows because SelectObject recomputes it for
		// the new mode.
		if(GUILayout.Button(	buying?"Sell...":"Buy...")){
			buying = !buying;
			FindItemsToShow();
		}
		int active=category;
		// Toolbar returns the clicked index, and the list is refiltered only when it changed.
		category = GUILayout.Toolbar(category,Categories);
		if(active != category){
			FindItemsToShow();
		}
		if(ItemsToShow!=null){
			for(int i=0; i< ItemsToShow.Count; i++){
				// Underscores show as spaces, but the raw name is passed on for lookup.
				if(GUILayout.Button(ItemsToShow[i].String("name").Replace("_"," "))){
					SelectObject(ItemsToShow[i].String("name"));
				}
			}
		}
		GUILayout.EndVertical();
		GUILayout.EndArea();

		//Item of interest screen
		GUI.BeginGroup(description_screen);
		GUILayout.BeginVertical();
		if(ItemOfInterest != null){
			foreach(KeyValuePair<string,string> d in ItemOfInterest.defined){
				if(d.Key != "id"){
					GUILayout.Label(d.Key+": "+d.Value.Replace("_", " "));
				}
			}
			GUILayout.Label("Price: "+finalPrice);
			GUILayout.Label("Currently own: "+CMLDE.GameKeys.Valuei(ItemOfInterest.String("name"),"value"));
		}
		GUILayout.EndVertical();
		GUI.color = new Color(0,0,0,1);
		if(ItemOfInterest!= null){
			Rect qty_screen = new Rect(43,description_screen.height-115,35,25);
			// Shows qty over what is available: merchant stock when buying, the owned count when
			// selling.
			GUI.Label(qty_screen, qty+"/"+(buying?MerchantStock[0].String(ItemOfInterest.String("name")):CMLDE.GameKeys.Valuei(ItemOfInterest.String("name"),"value").ToString()));
			qty_screen.x+=43;
			qty_screen.width=40;
			// An invisible button placed over the background art raises qty. When buying, qty
			// stops once the next unit exceeds gold or stock. For example, a price of 120 with 550
			// gold allows 4 (480), not 5 (600).
			if(GUI.Button(qty_screen,string.Empty, "Label")){
				if(buying){
					if((((qty+1)*finalPrice)<= CMLDE.GameKeys.Valuei("gold","value"))&&MerchantStock[0].Int(ItemOfInterest.String("name"))>qty)
						qty++;
				}else{
					if(CMLDE.GameKeys.DoesHave(ItemOfInterest.String("name"),qty+1,"value"))
						qty++;
				}
				total = finalPrice*qty;
			}
			qty_screen.x+=50;
			if(GUI.Button(qty_screen,string.Empty, "Label")){
				if(qty>0)qty--;
				total = finalPrice*qty;
			}
			qty_screen.x=55;
			qty_screen.y+=30;
			qty_screen.width=55;
			GUI.Label(qty_screen,total.ToString());
			qty_screen.x+=80;
			qty_screen.width=50;
			GUI.Label(qty_screen, CMLDE.GameKeys.Value("gold", "value"));
		}
		GUI.color=new Color(1,1,1,1);
		if(GUI.Button(new Rect(10, description_screen.height-50, description_screen.width-30, 20),buying?"Buy item":"Sell item",ButtonStyle)){
			// With qty 0 the button does nothing.
			if(qty>0){
				
				string item = ItemOfInterest.String("name");
				if(buying){
					CMLDE.GameKeys.Subtract("gold", total, "value");
					CMLDE.GameKeys.Add(item, qty, "value");
					CMLDE.GameKeys.Set(item, ItemOfInterest.String("type"), "type");
					CMLDE.GameKeys.Set(item, item, "name");
					// Stock is decremented, and the key is dropped at 0, so the item leaves the
					// buy list on the next refilter.
					MerchantStock[0].Set(item,(MerchantStock[0].Int(item) - qty).ToString());
					if(MerchantStock[0].Int(item)==0){
						MerchantStock[0].Remove(item);
					}
				}else{
					CMLDE.GameKeys.Add("gold", total, "value");
					// Selling the whole amount removes the item key entirely instead of leaving a
					// zero count.
					if(CMLDE.GameKeys.HasExactly(item, qty, "value"))
						CMLDE.GameKeys.Remove(item);
					else
						CMLDE.GameKeys.Subtract(item, qty, "value");
					MerchantStock[0].Set(item,(MerchantStock[0].Int(item) + qty).ToString());
				}
				CMLDE.GameKeys.Save("profile",true);
				MerchantStock.Save("merchant_stock_"+MerchantData.String("merchant_name"),true);
				// Both saves happen after every transaction, and the counters then reset.
				qty=total=0;
			}
		}
		if(GUI.Button(new Rect(10,description_screen.height-25, description_screen.width-30,20), "Leave shop", ButtonStyle)){
			showing = false;
			// Data is disposed and references cleared; with showing false, later OnGUI calls
			// return at once.
			ItemsInfo.Dispose();
			MerchantStock.Dispose();
			ItemsToShow.Clear();
			MerchantData.Dispose();
			MerchantData = ItemOfInterest = ItemExtraInfo = null;
		}

		GUI.EndGroup();//description screen
		
		GUI.EndGroup();//screen
	}

	void SelectObject(string item){
		// Takes the first item with that name, and its first child node supplies the base "value".
		ItemOfInterest = (ItemsInfo.DataWithField("name",item))[0];
		ItemExtraInfo = ItemsInfo.Children(ItemOfInterest.ID)[0];
		CalculateFinalPrice();
		qty=total=0;
	}

	void CalculateFinalPrice(){
		
		// Buying applies the markup and selling applies the buy rate, truncated by the int cast.
		// For example, 100 times 1.5 gives 150; other types keep the base value.
		finalPrice = ItemExtraInfo.Int("value");
		switch(ItemOfInterest.String("type")){
		case "Weapon":
			finalPrice = (int)(finalPrice*MerchantData.Float(buying?"markup_weapon":"buy_weapon"));
			break;
		case "Farming":
			finalPrice = (int)(finalPrice*MerchantData.Float(buying?"markup_farming":"buy_farming"));
			break;
		}
	}
}
