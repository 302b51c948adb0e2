// Stand-in for the Unity engine's navigation: a NavMeshAgent walks its transform straight toward
// its destination at its speed each frame, with no mesh to find a way around; the path to a new
// destination is ready on the agent's next frame.
namespace UnityEngine
{
	public enum NavMeshPathStatus { PathComplete = 0 }

	public class NavMeshAgent : Behaviour
	{
		Vector3 target;
		bool hasTarget, pending, stopped;

		public float speed { get; set; } = 3.5f;
		public Vector3 velocity { get; private set; }

		/// <summary>Setting it asks for a path there: pending until the agent's next frame, then followed (a stopped agent goes again).</summary>
		public Vector3 destination
		{
			get { return hasTarget ? target : transform.position; }
			set { target = value; hasTarget = true; pending = true; stopped = false; }
		}
		public bool pathPending { get { return pending; } }
		public bool hasPath { get { return hasTarget && !pending; } }
		/// <summary>A straight way always reaches its end.</summary>
		public NavMeshPathStatus pathStatus { get { return NavMeshPathStatus.PathComplete; } }
		/// <summary>Distance left along the path: unknown (infinity) while it is pending, 0 without a path.</summary>
		public float remainingDistance
		{
			get
			{
				if (pending) return Mathf.Infinity;
				return hasTarget ? Vector3.Distance(transform.position, target) : 0f;
			}
		}
		/// <summary>The corner the agent heads for: on a straight path, its end.</summary>
		public Vector3 steeringTarget { get { return hasTarget ? target : transform.position; } }

		/// <summary>Halts the agent on its path; it keeps the path.</summary>
		public void Stop() { stopped = true; velocity = Vector3.zero; }

		void Update()
		{
			if (pending) { pending = false; return; }
			velocity = Vector3.zero;
			if (!hasTarget || stopped) return;
			Vector3 to = target - transform.position;
			float left = to.magnitude;
			float step = Mathf.Min(speed * Time.deltaTime, left);
			if (step <= 0f) return;
			Vector3 move = to / left * step;
			velocity = move / Time.deltaTime;
			transform.position += move;
			Vector3 flat = new Vector3(move.x, 0f, move.z);
			if (flat.sqrMagnitude > 1e-8f) transform.rotation = Quaternion.LookRotation(flat);
		}
		/// <summary>A disabled agent leaves the mesh and forgets its path, as Unity's does.</summary>
		void OnDisable() { hasTarget = false; pending = false; velocity = Vector3.zero; }
	}
}
