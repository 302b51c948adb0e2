/*
 * What the HUD's markers over objects share (HUDCover, HUDObjectiveMarker, HUDCooldownIcon): each
 * follows its target on screen and shows only while the target is on screen and the marker's own
 * rule says so; it goes when it has no target. HUDDamageIndicator and HUDNewContactIndicator place
 * themselves by their own rules through TargetViewport and PlaceAt.
 */
using UnityEngine;

public abstract class HUDScreenMarker : MonoBehaviour
{
	public Transform target;

	private Transform thisTransform;
	private Camera gameCamera;
	private Camera uiCamera;
	private UIWidget[] widgets;

	protected virtual void Start()
	{
		if (target == null)
		{
			Destroy(gameObject);
			return;
		}
		thisTransform = transform;
		gameCamera = NGUITools.FindCameraForLayer(target.gameObject.layer);
		uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
		widgets = GetComponentsInChildren<UIWidget>();
	}

	/// <summary>Shows the marker over its target when the target is on screen and shown is true; returns whether it shows.</summary>
	protected bool Follow(bool shown)
	{
		Vector3 viewport = TargetViewport();
		bool onScreen = viewport.z > 0f && viewport.x > 0f && viewport.x < 1f && viewport.y > 0f && viewport.y < 1f;
		bool show = onScreen && shown;
		foreach (UIWidget w in widgets)
		{
			w.enabled = show;
		}
		if (show)
		{
			PlaceAt(viewport);
		}
		return show;
	}

	/// <summary>Where the target is in the game camera's viewport.</summary>
	protected Vector3 TargetViewport()
	{
		return gameCamera.WorldToViewportPoint(target.position);
	}

	/// <summary>Puts the marker at that viewport point on the UI.</summary>
	protected void PlaceAt(Vector3 viewport)
	{
		Vector3 position = uiCamera.ViewportToWorldPoint(viewport);
		position.z = 0f;
		thisTransform.position = position;
	}
}
