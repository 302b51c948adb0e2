using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ObjectRecycler {

	private List<GameObject> objectList;
	private GameObject objectToRecycle;
	private bool limitObjects;

	public ObjectRecycler(GameObject go, int totalObjectsAtStart, bool limit, GameObject parent) {
		objectList = new List<GameObject>(totalObjectsAtStart);
		objectToRecycle = go;

		if (limit) {
			limitObjects = true;
		} else {
			limitObjects = false;
		}

		//Spawn all the objects at the very start. Let them store in a list, so there is no need to dupe them at a later stage. Lets spawn no matter what.
		for (int i=0;i < totalObjectsAtStart;i++) {
			GameObject goClone = NGUITools.AddChild(parent, go);
			goClone.SetActiveRecursively(false);
			objectList.Add(goClone);
		}

	}

	public GameObject nextFree {
		get {
			GameObject item = objectList.Where(obj => !obj.active).FirstOrDefault();
			if (item == null && limitObjects == false) {
				//All objects are already used up, so lets spawn new ones
				item = Object.Instantiate(objectToRecycle) as GameObject;
				objectList.Add(item);
			} else if (item == null && limitObjects == true) {
				item = objectList.Where(obj => obj.active == true).FirstOrDefault();
			}

			item.SetActiveRecursively(true);
			return item;
		}
	}

	public void freeObject(GameObject objectToFree) {
		if (objectList.Contains(objectToFree)) {
			//This is one of the recyclable objects
			objectToFree.SetActiveRecursively(false);
		} else {
			//One of the non recyclable objects, lets destory it
			Object.Destroy(objectToFree);
		}
	}

	public void freeAllObjects() {
		//Recycle all objects
		foreach (GameObject go in objectList) {
			go.SetActiveRecursively(false);
		}
	}
}
