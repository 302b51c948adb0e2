/*
 * A damage number over a unit on screen: it follows its target, shifted sideways by xOffset (a
 * fraction of the screen's width) so that numbers in a row do not cover each other. The HUD manager
 * recycles it after its fade.
 */
using UnityEngine;

public class HUDDamageIndicator : HUDScreenMarker
{
	public UILabel damageLabel;
	public float xOffset;

	void LateUpdate()
	{
		if (target == null)
		{
			return;
		}

		Vector3 viewport = TargetViewport();
		viewport.x += xOffset;
		PlaceAt(viewport);
	}
}
