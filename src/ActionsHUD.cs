/*
 * Draws four action glyphs in a diamond inside area, and hides them while a dialogue runs or the
 * shop is open. Each glyph uses its active texture when its bit is set in State; a click
 * broadcasts PerformAction with that bit to this object and its children.
 */
using UnityEngine;

public class ActionsHUD : MonoBehaviour {

	public Rect area;
	public Texture2D[] ActiveGlyphs;
	public Texture2D[] InactiveGlyphs;
	
	public int State{get;set;}

	public void DrawGlyph(int index, int state, float x, float y, Rect area){
		area.x = x;
		area.y = y;
		// The glyph is clickable even when it is inactive, because PerformAction receivers such as
		// crActions check the bit against their own mask.
		if(GUI.Button(area, ((State & state) == state)?ActiveGlyphs[index]:InactiveGlyphs[index], "Label")){
			gameObject.BroadcastMessage("PerformAction", state);
		}
	}

	public void OnGUI(){
		if(CMLDE.State == eCMLDEState.Dialogue|| Shop.showing) return;
		Rect _area=new Rect(0,0,area.width*0.36f,area.height*0.36f);

		GUI.BeginGroup(area);
		DrawGlyph(0, (int)eAvailableActions.Investigate, 0, area.height*0.32f, _area);
		DrawGlyph(1, (int)eAvailableActions.Interact, area.width*0.32f, 0, _area);
		DrawGlyph(2, (int)eAvailableActions.SpeakTo, area.width*0.64f, area.height*0.32f, _area);
		DrawGlyph(3, (int)eAvailableActions.Collect, area.width*0.32f, area.height*0.64f, _area);
		GUI.EndGroup();
	}

	public void SetState(int to){
		State = to;
	}

	void Awake(){
		State = 0;
	}
}
