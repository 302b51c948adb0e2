/*
 * Each action message opens a dialogue entry by its index through StartDialogue. Dialogue scripts
 * call back through ProcessKeys with space-separated commands. "item collect" adds qty of
 * ContainsItem to CMLDE.GameKeys, disables Collect and destroys the object.
 */
using UnityEngine;
using System;

public class CMLDECollectible : MonoBehaviour {

	public string ContainsItem="Currency";
	public int qty=50;
	public int collectIndex =-1;
	public int speakToIndex = -1;
	public int interactIndex = -1;
	public int inspectIndex = -1;
	public bool destroyOnCollect = true;
	public bool destroyParentObject = true;
	protected bool collected = false;
	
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

	public void ProcessKeys(string parms){
		// Only the first word is checked before words[1] is read, so a lone "item" with no second
		// word fails the index.
		string[] words = parms.Split(' ');
		switch(words[0]){
		case "item":
			switch(words[1]){
			case "collect":
				collected = true;
				gameObject.BroadcastMessage("Speak", -1);
				gameObject.BroadcastMessage("DisableAction", eAvailableActions.Collect, SendMessageOptions.DontRequireReceiver);
				// A blank ContainsItem still collects and destroys, but adds nothing to the keys.
				if(ContainsItem.Trim() != string.Empty){
					CMLDE.GameKeys.Add(ContainsItem, qty*1f, "value");
				}
				if(destroyOnCollect){
					// This branch requires the object to have a parent transform.
					if(destroyParentObject)
						Destroy(transform.parent.gameObject);
					else
						Destroy(gameObject);
				}
				break;
			}
			break;
		}
	}
	
}
