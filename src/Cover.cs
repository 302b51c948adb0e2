/*
 * A cover spot: a trigger on a "cover" object (layer Cover, RAIN aspect "cover"), kept in
 * Globals.coverList. A unit sent to it (HeadingToCover) holds it while it is on its way, so
 * CoverAvailable(false) is false for the others. That unit (or any, if none is sent) steps in and takes it
 * if it is free, getting InCover(this), and OutOfCover(this) when it steps out; finding it taken,
 * it gets CoverOccupied. OccupantDied frees it without a message, the dying unit sends OutOfCover
 * to itself. It protects against attackers inside its arc, centred on its forward direction.
 */
using UnityEngine;

public class Cover : MonoBehaviour
{
	public float coverArc = 180f;				// degrees, centred on the cover's forward direction

	private GameObject occupant;				// the unit that has taken the cover
	private GameObject headingUnit;				// the unit sent to it

	void Start()
	{
		if (Globals.coverList != null)
		{
			Globals.coverList.Add(this);
		}
	}

	void OnDestroy()
	{
		if (Globals.coverList != null)
		{
			Globals.coverList.Remove(this);
		}
	}

	/// <summary>
	/// True when no unit has taken the cover and, unless ignoreHeadingUnit, no unit is on its way to it.
	/// </summary>
	public bool CoverAvailable(bool ignoreHeadingUnit)
	{
		if (occupant != null)
		{
			return false;
		}
		return ignoreHeadingUnit || headingUnit == null;
	}

	/// <summary>
	/// True when the attacker stands inside the cover's arc, so the cover is between them.
	/// </summary>
	public bool CoverArcValid(Transform attacker)
	{
		Vector3 toAttacker = attacker.position - transform.position;
		Vector3 facing = transform.forward;
		toAttacker.y = 0f;
		facing.y = 0f;
		return Vector3.Angle(facing, toAttacker) <= coverArc * 0.5f;
	}

	private void HeadingToCover(GameObject unit)
	{
		// a unit holds one cover at a time: the one it was sent to last
		if (Globals.coverList != null)
		{
			foreach (Cover cover in Globals.coverList)
			{
				if (cover != null && cover.headingUnit == unit)
				{
					cover.headingUnit = null;
				}
			}
		}
		headingUnit = unit;
	}

	private void OccupantDied()
	{
		occupant = null;
	}

	void OnTriggerEnter(Collider other)
	{
		// a unit takes the cover it was sent to, or a free one it steps onto
		GameObject unitObject = other.gameObject;
		if (headingUnit != null ? unitObject != headingUnit : unitObject.GetComponent<BaseManager>() == null)
		{
			return;
		}
		headingUnit = null;
		if (occupant == null)
		{
			occupant = unitObject;
			occupant.SendMessage("InCover", this, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			unitObject.SendMessage("CoverOccupied", SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (occupant != null && other.gameObject == occupant)
		{
			GameObject leaving = occupant;
			occupant = null;
			leaving.SendMessage("OutOfCover", this, SendMessageOptions.DontRequireReceiver);
		}
	}
}
