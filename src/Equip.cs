/*
 * Opens a weapon list from an "Equip..." button and lists each Weapon entry of _ObjectsInfo that
 * the profile owns at least one of. Clicking a weapon reads its prefab, mount, position and
 * rotation, then looks for the child transform named by the mount. If the mount already holds
 * something, that is removed. Otherwise the prefab is loaded from Resources and instantiated under
 * the mount. Closing the list clears it, and reopening rebuilds it from the current keys.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Equip : MonoBehaviour {
	List<cmlData> Weapons;//Only weapons for now.
	bool open=false;
	
	void Awake(){
		Weapons = new List<cmlData>();
	}
	void OnGUI(){
		if(CMLDE.State == eCMLDEState.Dialogue|| Shop.showing) return;
		if(open){
			// The list rises 28 px per weapon from above the button, the same layout as
			// LanguageSelect.
			Rect screen = new Rect(5,Screen.height-65-(Weapons.Count*28),120, Weapons.Count * 28+10);
			Rect r = screen;
			r.y = 5;
			r.width-=10;
			r.height = 25;

			GUI.Box(screen,string.Empty);
			GUI.BeginGroup(screen);

			foreach(cmlData d in Weapons){
				if(GUI.Button(r, d.String("name"))){
					EOrUnequip(d);
				}
				r.y += 28;
			}
			GUI.EndGroup();
		}
		if(GUI.Button(new Rect(5,Screen.height-55,120,50),"Equip...")){
			open = !open;
			if(open){
				ShowInventoryObjects();
			}else{
				Weapons.Clear();
			}
		}
	}
	
	private void ShowInventoryObjects(){
		CML obj = new CML("_ObjectsInfo");
		List<cmlData> weapons = obj.DataWithField("type", "Weapon");
		foreach(cmlData d in weapons){
			if(CMLDE.GameKeys.DoesHave(d.String("name"), 1, "value")){
				Weapons.Add(d.Copy(CMLCopyMode.Duplicate, "-1"));
			}
		}
	}
	
	private void EOrUnequip(cmlData item){
		CML obj = new CML("_ObjectsInfo");
		// Mount and placement data are read from the node one after the listed item's ID, not from
		// the listed copy.
		cmlData d = obj[item.ID+1];
		string prefabname = d.String("prefab_name");
		string mountPoint = d.String("mount");
		Vector3 position = d.Vector("position");
		Vector3 rotation = d.Vector("rotation");
		
		Transform[] children = gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform child in children){
			if(child.name == mountPoint){
				if(child.childCount > 0){
					// GetComponentsInChildren includes the mount itself, so it is skipped. Only
					// the first other transform is destroyed and the method returns, so clicking
					// an occupied mount unequips and a second click equips.
					Transform[] trans = child.GetComponentsInChildren<Transform>();
					foreach(Transform dChild in trans){
						if(dChild.transform == child.transform)
							continue;
						dChild.parent=null;
						Destroy(dChild.gameObject);
						return;
					}
				}
				Transform prefab = Resources.Load(prefabname, typeof(Transform)) as Transform;
				Transform instance = Instantiate(prefab) as Transform;
				instance.parent = child;
				instance.localRotation = Quaternion.Euler(rotation);
				instance.localPosition = position;
				return;
			}
		}
		// Reached only when no child matches the mount name, since both other paths return and
		// leave the list open.
		open = false;
		Weapons.Clear();
	}

}
