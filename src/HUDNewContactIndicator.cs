/*
 * Points out a newly seen unit: it follows its target on screen, and when the target is off screen
 * it waits at the edge of the screen nearest to it. The HUD manager recycles it after its fade.
 */
using UnityEngine;

public class HUDNewContactIndicator : HUDScreenMarker
{
	private float edgeMargin = 0.05f;

	void LateUpdate()
	{
		if (target == null)
		{
			return;
		}

		Vector3 viewport = TargetViewport();
		if (viewport.z < 0f)
		{
			// behind the camera the projection is mirrored
			viewport.x = 1f - viewport.x;
			viewport.y = 0f;
		}
		viewport.x = Mathf.Clamp(viewport.x, edgeMargin, 1f - edgeMargin);
		viewport.y = Mathf.Clamp(viewport.y, edgeMargin, 1f - edgeMargin);
		PlaceAt(viewport);
	}
}
