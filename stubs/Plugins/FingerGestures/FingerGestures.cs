// Stand-in for FingerGestures: the gesture recognizers are components in the scene whose events
// fire when the start program feeds gestures at screen coordinates (tap, drag, pinch, rotate): each
// live, enabled recognizer of the gesture's kind raises its events in turn (begin, move, end), and
// a touch that the global touch filter refuses, or that a recognizer's can-begin delegate turns
// down, starts nothing there.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class FingerGestures
{
	public delegate bool GlobalTouchFilterDelegate(int fingerIndex, Vector2 position);

	/// <summary>Asked of every touch before any gesture: false keeps the touch from the recognizers (for example, a touch on the UI).</summary>
	public static GlobalTouchFilterDelegate GlobalTouchFilter;

	/// <summary>The fingers that take part in a gesture.</summary>
	public interface IFingerList
	{
	}

	internal sealed class FingerList : IFingerList
	{
		internal readonly Vector2[] positions;
		internal FingerList(params Vector2[] positions) { this.positions = positions; }
	}

	static IEnumerable<T> Live<T>() where T : GestureRecognizer
	{
		return Object.FindObjectsOfType<T>().Where(r => r.enabled);
	}

	static bool Touchable(params Vector2[] fingers)
	{
		for (int i = 0; i < fingers.Length; i++)
			if (GlobalTouchFilter != null && !GlobalTouchFilter(i, fingers[i])) return false;
		return true;
	}

	/// <summary>A tap at the position: OnTap on each tap recognizer that takes it. False when none does.</summary>
	public static bool Tap(Vector2 position)
	{
		if (!Touchable(position)) return false;
		bool taken = false;
		foreach (TapGestureRecognizer r in Live<TapGestureRecognizer>().ToList())
		{
			if (!r.CanBegin(new FingerList(position))) continue;
			r.Position = position;
			r.RaiseTap();
			taken = true;
		}
		return taken;
	}

	/// <summary>A finger goes down at the position and starts dragging: OnDragBegin on each drag recognizer that takes it.</summary>
	public static bool BeginDrag(Vector2 position)
	{
		if (!Touchable(position)) return false;
		bool taken = false;
		foreach (DragGestureRecognizer r in Live<DragGestureRecognizer>().ToList())
		{
			if (r.IsActive || !r.CanBegin(new FingerList(position))) continue;
			r.Begin(position);
			taken = true;
		}
		return taken;
	}

	/// <summary>The dragging finger is now at the position: OnDragMove with the move since the last one.</summary>
	public static void MoveDrag(Vector2 position)
	{
		foreach (DragGestureRecognizer r in Live<DragGestureRecognizer>().Where(r => r.IsActive).ToList()) r.Move(position);
	}

	/// <summary>Each active recognizer of the kind ends its gesture.</summary>
	static void End<T>(System.Action<T> end) where T : GestureRecognizer
	{
		foreach (T r in Object.FindObjectsOfType<T>().Where(r => r.IsActive).ToList()) end(r);
	}

	/// <summary>The dragging finger lifts: OnDragEnd.</summary>
	public static void EndDrag() { End<DragGestureRecognizer>(r => r.End()); }

	/// <summary>Two fingers go down around the position: each recognizer of the kind that takes them begins.</summary>
	static bool BeginTwoFingers<T>(Vector2 position, System.Action<T> begin) where T : GestureRecognizer
	{
		Vector2[] fingers = { position - new Vector2(50f, 0f), position + new Vector2(50f, 0f) };
		if (!Touchable(fingers)) return false;
		bool taken = false;
		foreach (T r in Live<T>().ToList())
		{
			if (r.IsActive || !r.CanBegin(new FingerList(fingers))) continue;
			begin(r);
			taken = true;
		}
		return taken;
	}

	/// <summary>Two fingers go down around the position to pinch: OnPinchBegin.</summary>
	public static bool BeginPinch(Vector2 position) { return BeginTwoFingers<PinchGestureRecognizer>(position, r => r.Begin()); }

	/// <summary>The fingers move apart (positive) or together (negative) by delta: OnPinchMove.</summary>
	public static void MovePinch(float delta)
	{
		foreach (PinchGestureRecognizer r in Live<PinchGestureRecognizer>().Where(r => r.IsActive).ToList()) r.Move(delta);
	}

	public static void EndPinch() { End<PinchGestureRecognizer>(r => r.End()); }

	/// <summary>Two fingers go down around the position to turn: OnRotationBegin.</summary>
	public static bool BeginRotation(Vector2 position) { return BeginTwoFingers<RotationGestureRecognizer>(position, r => r.Begin()); }

	/// <summary>The fingers turn by delta degrees: OnRotationMove.</summary>
	public static void MoveRotation(float delta)
	{
		foreach (RotationGestureRecognizer r in Live<RotationGestureRecognizer>().Where(r => r.IsActive).ToList()) r.Move(delta);
	}

	public static void EndRotation() { End<RotationGestureRecognizer>(r => r.End()); }
}

/// <summary>What the recognizers share: whether a gesture is under way, and a delegate that may turn a new one down.</summary>
public class GestureRecognizer : MonoBehaviour
{
	public delegate bool CanBeginDelegate(GestureRecognizer gr, FingerGestures.IFingerList touches);

	CanBeginDelegate canBegin;

	public bool IsActive { get; protected set; }

	public void SetCanBeginDelegate(CanBeginDelegate f) { canBegin = f; }

	internal bool CanBegin(FingerGestures.IFingerList touches) { return canBegin == null || canBegin(this, touches); }
}

public class TapGestureRecognizer : GestureRecognizer
{
	public delegate void EventDelegate(TapGestureRecognizer source);
	public event EventDelegate OnTap;

	public Vector2 Position { get; internal set; }

	internal void RaiseTap() { if (OnTap != null) OnTap(this); }
}

public class DragGestureRecognizer : GestureRecognizer
{
	public delegate void EventDelegate(DragGestureRecognizer source);
	public event EventDelegate OnDragBegin;
	public event EventDelegate OnDragMove;
	public event EventDelegate OnDragEnd;

	/// <summary>Where the finger went down.</summary>
	public Vector2 StartPosition { get; private set; }
	/// <summary>Where the finger is.</summary>
	public Vector2 Position { get; private set; }
	/// <summary>How far the finger moved since the last move.</summary>
	public Vector2 MoveDelta { get; private set; }

	internal void Begin(Vector2 position)
	{
		StartPosition = Position = position;
		MoveDelta = Vector2.zero;
		IsActive = true;
		if (OnDragBegin != null) OnDragBegin(this);
	}
	internal void Move(Vector2 position)
	{
		MoveDelta = position - Position;
		Position = position;
		if (OnDragMove != null) OnDragMove(this);
	}
	internal void End()
	{
		MoveDelta = Vector2.zero;
		IsActive = false;
		if (OnDragEnd != null) OnDragEnd(this);
	}
}

public class PinchGestureRecognizer : GestureRecognizer
{
	public delegate void EventDelegate(PinchGestureRecognizer source);
	public event EventDelegate OnPinchBegin;
	public event EventDelegate OnPinchMove;
	public event EventDelegate OnPinchEnd;

	/// <summary>How much the gap between the fingers changed since the last move.</summary>
	public float Delta { get; private set; }

	internal void Begin() { Delta = 0f; IsActive = true; if (OnPinchBegin != null) OnPinchBegin(this); }
	internal void Move(float delta) { Delta = delta; if (OnPinchMove != null) OnPinchMove(this); }
	internal void End() { Delta = 0f; IsActive = false; if (OnPinchEnd != null) OnPinchEnd(this); }
}

public class RotationGestureRecognizer : GestureRecognizer
{
	public delegate void EventDelegate(RotationGestureRecognizer source);
	public event EventDelegate OnRotationBegin;
	public event EventDelegate OnRotationMove;
	public event EventDelegate OnRotationEnd;

	/// <summary>Degrees the fingers turned since the last move.</summary>
	public float RotationDelta { get; private set; }

	internal void Begin() { RotationDelta = 0f; IsActive = true; if (OnRotationBegin != null) OnRotationBegin(this); }
	internal void Move(float delta) { RotationDelta = delta; if (OnRotationMove != null) OnRotationMove(this); }
	internal void End() { RotationDelta = 0f; IsActive = false; if (OnRotationEnd != null) OnRotationEnd(this); }
}

/// <summary>The game keeps one in the scene but listens to none of its events: a hold is a drag that stays.</summary>
public class LongPressGestureRecognizer : GestureRecognizer
{
}
