/*
 * Each frame, finds colliders within interactDistance that lie inside a cone around the facing
 * direction and carry crActions, and focuses the nearest one. It pushes that item's action mask to
 * ActionsHUD. In the Game state, keys j, i, l and k trigger actions on the focused item, and HUD
 * glyph clicks reach it through the broadcast PerformAction.
 */
using UnityEngine;
using System.Collections;

public class crPlayer : MonoBehaviour {

	public ActionsHUD actionHUD;

	public float interactDistance = 1.5f;
	public float LookAngle = 30.0f;

	Collider[] NearItems = null;
	ArrayList ItemsInView = null;
	int LastCount=0;
	int LookingAt=0;
	crActions CurrentItem=null;
	// Use this for initialization
	public void Start (){
		actionHUD = GetComponent(typeof(ActionsHUD)) as ActionsHUD;
		ItemsInView = new ArrayList();
	}
	
	public void CalculateActionState(){
		int state;
		if(CurrentItem){
			state = CurrentItem.UpdateState();
		}else
			state = 0;
		actionHUD.SetState(state);
	}
	
	public void UpdateActionHUD(){
		NearItems = Physics.OverlapSphere(transform.position, interactDistance);
		// The in-view list is rebuilt only when the number of overlapping colliders changes. With
		// the same count, turning to face another object does not change the focus.
		if(NearItems.Length != LastCount){
			LastCount = NearItems.Length;
			ItemsInView.Clear();
			Vector3 to;
			Vector3 forward;
			float angle;
			foreach(Collider ci in NearItems){
				to = ci.transform.position - transform.position;
				forward = transform.forward;
				angle = Vector3.Angle(to,forward);
				// Vector3.Angle is unsigned (0 to 180), so a LookAngle of 30 accepts anything
				// within 30 degrees on either side, a 60 degree cone.
				if(angle <= LookAngle){
					crActions ca = ci.transform.gameObject.GetComponent(typeof(crActions)) as crActions;
					if(ca != null){
						ItemsInView.Add(ci);
					}
				}
			}
			// The current focus is kept while it stays in view, even if a nearer item has entered
			// the list.
			if(!LookingAtSameObject()){
				LookAtClosestItem();
			}
		}
	}
	
	public bool LookingAtSameObject(){
		if(CurrentItem){
			foreach(Collider ci in ItemsInView){
				crActions ca = ci.transform.gameObject.GetComponent(typeof(crActions)) as crActions;
				if(ca == CurrentItem){
					return true;
				}
			}
		}
		return false;
	}
	
	public void LookAtClosestItem(){
		float smallestDistance = float.PositiveInfinity;
		float dist;
		int index=0;
		int ResultIndex=0;
		if(ItemsInView.Count==0){
			LookAtItem(-1);
			return;
		}
		foreach(Collider ci in ItemsInView){
			// Squared distance keeps the same ordering as real distance, so no square root is
			// needed to find the nearest.
			dist = (ci.transform.position - transform.position).sqrMagnitude;
			if(dist < smallestDistance){
				ResultIndex = index;
				smallestDistance = dist;
			}
			index++;
		}
		LookAtItem(ResultIndex);
	}

	public void LookAtItem(int lookat){
		crActions lastItem = CurrentItem;
		// The old item always loses hasFocus first, so at most one item is flagged at a time.
		if(lastItem) lastItem.hasFocus=false;
		LookingAt = lookat;
		if(lookat < 0){
			CurrentItem=null;
		}else{
			Collider c;
			// The index refers to ItemsInView as it was just rebuilt, so it is only valid until
			// the next rebuild.
			c = (Collider)ItemsInView[LookingAt];
			CurrentItem = c.transform.gameObject.GetComponent(typeof(crActions)) as crActions;
			CurrentItem.hasFocus=true;
		}
		CalculateActionState();
	}
	
	public void Update(){
		UpdateActionHUD();
		if(CMLDE.State == eCMLDEState.Game)
			TestForKeyPress();
	}

	public void PerformAction(int which){
		if(CurrentItem){
			CurrentItem.PerformAction(which);
		}
	}

	public void TestForKeyPress(){
		// Keys are ignored when nothing is focused or when the focused item allows no actions (HUD
		// state 0).
		if(actionHUD.State == 0 || !CurrentItem)return;

		//Investigate
		if(Input.GetKeyDown("j")){
			CurrentItem.PerformAction((int)eAvailableActions.Investigate);
		}
		//Interact
		if(Input.GetKeyDown("i")){
			CurrentItem.PerformAction((int)eAvailableActions.Interact);
		}
		//Speak
		if(Input.GetKeyDown("l")){
			CurrentItem.PerformAction((int)eAvailableActions.SpeakTo);
		}
		//Collect
		if(Input.GetKeyDown("k")){
			CurrentItem.PerformAction((int)eAvailableActions.Collect);
		}
	}
}
