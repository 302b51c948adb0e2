// Stand-in for the Unity engine's math types (vectors, quaternions, Mathf, Color, Rect, Ray, Bounds, Random): own code with Unity's semantics.
using System;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
	public struct Vector2
	{
		public const float kEpsilon = 1e-5f;

		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero { get { return new Vector2(0f, 0f); } }

		public float sqrMagnitude { get { return x * x + y * y; } }

		public float SqrMagnitude() { return sqrMagnitude; }

		public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
		}

		public static Vector2 Min(Vector2 a, Vector2 b)
		{
			return new Vector2(Math.Min(a.x, b.x), Math.Min(a.y, b.y));
		}

		public static Vector2 Max(Vector2 a, Vector2 b)
		{
			return new Vector2(Math.Max(a.x, b.x), Math.Max(a.y, b.y));
		}

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }

		public static bool operator ==(Vector2 a, Vector2 b)
		{
			return (a - b).sqrMagnitude < kEpsilon * kEpsilon;
		}

		public static bool operator !=(Vector2 a, Vector2 b)
		{
			return !(a == b);
		}

		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }

		public override bool Equals(object other)
		{
			if (!(other is Vector2))
			{
				return false;
			}
			Vector2 o = (Vector2)other;
			return x.Equals(o.x) && y.Equals(o.y);
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (y.GetHashCode() << 2);
		}

		public override string ToString()
		{
			return "(" + Mathf.Join("F1", x, y) + ")";
		}
	}

	public struct Vector3
	{
		public const float kEpsilon = 1e-5f;

		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public Vector3(float x, float y)
		{
			this.x = x;
			this.y = y;
			this.z = 0f;
		}

		public float this[int index]
		{
			get
			{
				switch (index)
				{
					case 0: return x;
					case 1: return y;
					case 2: return z;
					default: throw new IndexOutOfRangeException("Invalid Vector3 index!");
				}
			}
			set
			{
				switch (index)
				{
					case 0: x = value; break;
					case 1: y = value; break;
					case 2: z = value; break;
					default: throw new IndexOutOfRangeException("Invalid Vector3 index!");
				}
			}
		}

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
		public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }

		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

		public Vector3 normalized
		{
			get { return Normalize(this); }
		}

		public void Normalize()
		{
			this = Normalize(this);
		}

		public static Vector3 Normalize(Vector3 value)
		{
			float m = value.magnitude;
			if (m > kEpsilon)
			{
				return value / m;
			}
			return zero;
		}

		public static Vector3 Scale(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		public static float Dot(Vector3 a, Vector3 b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z;
		}

		public static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}

		public static float Distance(Vector3 a, Vector3 b)
		{
			return (a - b).magnitude;
		}

		public static float SqrMagnitude(Vector3 a)
		{
			return a.sqrMagnitude;
		}

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}

		public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
		{
			Vector3 delta = target - current;
			float dist = delta.magnitude;
			if (dist <= maxDistanceDelta || dist == 0f)
			{
				return target;
			}
			return current + delta / dist * maxDistanceDelta;
		}

		// Unsigned angle in degrees (0..180); a zero vector counts as perpendicular (90), as in Unity 4.
		public static float Angle(Vector3 from, Vector3 to)
		{
			double d = Dot(from.normalized, to.normalized);
			if (d > 1.0) d = 1.0;
			if (d < -1.0) d = -1.0;
			return (float)(Math.Acos(d) * (180.0 / Math.PI));
		}

		public static Vector3 Min(Vector3 a, Vector3 b)
		{
			return new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z));
		}

		public static Vector3 Max(Vector3 a, Vector3 b)
		{
			return new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));
		}

		public static Vector3 ClampMagnitude(Vector3 vector, float maxLength)
		{
			if (vector.sqrMagnitude > maxLength * maxLength)
			{
				return vector.normalized * maxLength;
			}
			return vector;
		}

		// Turns unit vector 'from' toward unit vector 'to' by 'radians' inside their common plane.
		private static Vector3 TurnDirection(Vector3 from, Vector3 to, double radians)
		{
			double dot = Dot(from, to);
			Vector3 ortho = to - from * (float)dot;
			if (ortho.sqrMagnitude < 1e-12f)
			{
				if (dot > 0.0 && radians >= 0.0)
				{
					return to;
				}
				// Parallel or opposite: any axis perpendicular to 'from' will do.
				ortho = Cross(from, Math.Abs(from.x) < 0.9f ? right : up);
			}
			ortho = Normalize(ortho);
			return Normalize(from * (float)Math.Cos(radians) + ortho * (float)Math.Sin(radians));
		}

		public static Vector3 RotateTowards(Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta)
		{
			float currentMag = current.magnitude;
			float targetMag = target.magnitude;
			if (currentMag <= kEpsilon || targetMag <= kEpsilon)
			{
				return MoveTowards(current, target, maxMagnitudeDelta);
			}
			Vector3 from = current / currentMag;
			Vector3 to = target / targetMag;
			double dot = Math.Max(-1.0, Math.Min(1.0, (double)Dot(from, to)));
			double angle = Math.Acos(dot);
			// A negative step turns away from the target, but never past the opposite direction.
			double step = Math.Max(angle - Math.PI, Math.Min(angle, (double)maxRadiansDelta));
			Vector3 dir = step >= angle ? to : TurnDirection(from, to, step);
			float mag = Mathf.MoveTowards(currentMag, targetMag, maxMagnitudeDelta);
			return dir * mag;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

		public static bool operator ==(Vector3 a, Vector3 b)
		{
			return (a - b).sqrMagnitude < kEpsilon * kEpsilon;
		}

		public static bool operator !=(Vector3 a, Vector3 b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			if (!(other is Vector3))
			{
				return false;
			}
			Vector3 o = (Vector3)other;
			return x.Equals(o.x) && y.Equals(o.y) && z.Equals(o.z);
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2);
		}

		public override string ToString()
		{
			return "(" + Mathf.Join("F1", x, y, z) + ")";
		}
	}

	public struct Vector4
	{
		public const float kEpsilon = 1e-5f;

		public float x;
		public float y;
		public float z;
		public float w;

		public Vector4(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public float sqrMagnitude { get { return x * x + y * y + z * z + w * w; } }

		public static Vector4 operator -(Vector4 a, Vector4 b) { return new Vector4(a.x - b.x, a.y - b.y, a.z - b.z, a.w - b.w); }

		public static bool operator ==(Vector4 a, Vector4 b)
		{
			return (a - b).sqrMagnitude < kEpsilon * kEpsilon;
		}

		public static bool operator !=(Vector4 a, Vector4 b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			if (!(other is Vector4))
			{
				return false;
			}
			Vector4 o = (Vector4)other;
			return x.Equals(o.x) && y.Equals(o.y) && z.Equals(o.z) && w.Equals(o.w);
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
		}

		public override string ToString()
		{
			return "(" + Mathf.Join("F1", x, y, z, w) + ")";
		}
	}

	public struct Quaternion
	{
		public const float kEpsilon = 1e-6f;

		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		// Euler angles in degrees, each in 0..360; Unity's order: z, then x, then y (world axes).
		public Vector3 eulerAngles
		{
			get { return ToEuler(this); }
			set { this = Euler(value); }
		}

		public static float Dot(Quaternion a, Quaternion b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
		}

		public static Quaternion Euler(float x, float y, float z)
		{
			double d2r = Math.PI / 180.0 * 0.5;
			double hx = x * d2r, hy = y * d2r, hz = z * d2r;
			double sx = Math.Sin(hx), cx = Math.Cos(hx);
			double sy = Math.Sin(hy), cy = Math.Cos(hy);
			double sz = Math.Sin(hz), cz = Math.Cos(hz);
			// q = qy * qx * qz
			double qw = cy * cx * cz + sy * sx * sz;
			double qx = cy * sx * cz + sy * cx * sz;
			double qy = sy * cx * cz - cy * sx * sz;
			double qz = cy * cx * sz - sy * sx * cz;
			return new Quaternion((float)qx, (float)qy, (float)qz, (float)qw);
		}

		public static Quaternion Euler(Vector3 euler)
		{
			return Euler(euler.x, euler.y, euler.z);
		}

		private static float WrapDegrees(double a)
		{
			a = a % 360.0;
			if (a < 0.0) a += 360.0;
			float f = (float)a;
			if (f >= 360f || f <= -0f) f = 0f;
			return f;
		}

		private static Vector3 ToEuler(Quaternion q)
		{
			double n = (double)q.x * q.x + (double)q.y * q.y + (double)q.z * q.z + (double)q.w * q.w;
			if (n <= 0.0)
			{
				return Vector3.zero;
			}
			double s = 2.0 / n;
			double qx = q.x, qy = q.y, qz = q.z, qw = q.w;
			double m00 = 1.0 - s * (qy * qy + qz * qz);
			double m02 = s * (qx * qz + qw * qy);
			double m10 = s * (qx * qy + qw * qz);
			double m11 = 1.0 - s * (qx * qx + qz * qz);
			double m12 = s * (qy * qz - qw * qx);
			double m20 = s * (qx * qz - qw * qy);
			double m22 = 1.0 - s * (qx * qx + qy * qy);
			double sinX = Math.Max(-1.0, Math.Min(1.0, -m12));
			double ex = Math.Asin(sinX);
			double ey, ez;
			if (Math.Abs(sinX) < 0.999999)
			{
				ey = Math.Atan2(m02, m22);
				ez = Math.Atan2(m10, m11);
			}
			else
			{
				// Gimbal lock: put the whole turn into y.
				ey = Math.Atan2(-m20, m00);
				ez = 0.0;
			}
			double r2d = 180.0 / Math.PI;
			return new Vector3(WrapDegrees(ex * r2d), WrapDegrees(ey * r2d), WrapDegrees(ez * r2d));
		}

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			Vector3 n = axis.normalized;
			if (n.sqrMagnitude == 0f)
			{
				return identity;
			}
			double half = angle * (Math.PI / 180.0) * 0.5;
			float s = (float)Math.Sin(half);
			return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(half));
		}

		private static Quaternion FromBasis(Vector3 r, Vector3 u, Vector3 f)
		{
			// Columns of the rotation matrix are r (x axis), u (y axis), f (z axis).
			double m00 = r.x, m01 = u.x, m02 = f.x;
			double m10 = r.y, m11 = u.y, m12 = f.y;
			double m20 = r.z, m21 = u.z, m22 = f.z;
			double trace = m00 + m11 + m22;
			double qx, qy, qz, qw;
			if (trace > 0.0)
			{
				double s = Math.Sqrt(trace + 1.0) * 2.0;
				qw = 0.25 * s;
				qx = (m21 - m12) / s;
				qy = (m02 - m20) / s;
				qz = (m10 - m01) / s;
			}
			else if (m00 > m11 && m00 > m22)
			{
				double s = Math.Sqrt(1.0 + m00 - m11 - m22) * 2.0;
				qw = (m21 - m12) / s;
				qx = 0.25 * s;
				qy = (m01 + m10) / s;
				qz = (m02 + m20) / s;
			}
			else if (m11 > m22)
			{
				double s = Math.Sqrt(1.0 + m11 - m00 - m22) * 2.0;
				qw = (m02 - m20) / s;
				qx = (m01 + m10) / s;
				qy = 0.25 * s;
				qz = (m12 + m21) / s;
			}
			else
			{
				double s = Math.Sqrt(1.0 + m22 - m00 - m11) * 2.0;
				qw = (m10 - m01) / s;
				qx = (m02 + m20) / s;
				qy = (m12 + m21) / s;
				qz = 0.25 * s;
			}
			return Normalize(new Quaternion((float)qx, (float)qy, (float)qz, (float)qw));
		}

		public static Quaternion LookRotation(Vector3 forward)
		{
			return LookRotation(forward, Vector3.up);
		}

		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			// A zero forward gives identity here without any message, whereas Unity also returns
			// identity but first logs that the look rotation viewing vector is zero.
			Vector3 f = forward.normalized;
			if (f.sqrMagnitude == 0f)
			{
				return identity;
			}
			Vector3 r = Vector3.Cross(upwards, f);
			if (r.sqrMagnitude < 1e-10f)
			{
				// 'upwards' is parallel to 'forward': take the shortest turn from +z.
				return FromToRotation(Vector3.forward, f);
			}
			r = r.normalized;
			Vector3 u = Vector3.Cross(f, r);
			return FromBasis(r, u, f);
		}

		public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
		{
			Vector3 a = fromDirection.normalized;
			Vector3 b = toDirection.normalized;
			if (a.sqrMagnitude == 0f || b.sqrMagnitude == 0f)
			{
				return identity;
			}
			float d = Vector3.Dot(a, b);
			if (d >= 1f - 1e-6f)
			{
				return identity;
			}
			if (d <= -1f + 1e-6f)
			{
				Vector3 axis = Vector3.Cross(a, Vector3.right);
				if (axis.sqrMagnitude < 1e-6f)
				{
					axis = Vector3.Cross(a, Vector3.up);
				}
				return AngleAxis(180f, axis);
			}
			Vector3 c = Vector3.Cross(a, b);
			return Normalize(new Quaternion(c.x, c.y, c.z, 1f + d));
		}

		public static Quaternion Normalize(Quaternion q)
		{
			double n = Math.Sqrt((double)q.x * q.x + (double)q.y * q.y + (double)q.z * q.z + (double)q.w * q.w);
			if (n < Mathf.Epsilon)
			{
				return identity;
			}
			return new Quaternion((float)(q.x / n), (float)(q.y / n), (float)(q.z / n), (float)(q.w / n));
		}

		public static Quaternion Inverse(Quaternion rotation)
		{
			float n = Dot(rotation, rotation);
			if (n <= 0f)
			{
				return rotation;
			}
			return new Quaternion(-rotation.x / n, -rotation.y / n, -rotation.z / n, rotation.w / n);
		}

		// Angle in degrees between two rotations (0..180).
		public static float Angle(Quaternion a, Quaternion b)
		{
			double d = Math.Abs((double)a.x * b.x + (double)a.y * b.y + (double)a.z * b.z + (double)a.w * b.w);
			if (d > 1.0 - kEpsilon)
			{
				return 0f;
			}
			return (float)(Math.Acos(d) * 2.0 * (180.0 / Math.PI));
		}

		public static Quaternion LerpUnclamped(Quaternion a, Quaternion b, float t)
		{
			if (Dot(a, b) < 0f)
			{
				b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
			}
			Quaternion r = new Quaternion(
				a.x + (b.x - a.x) * t,
				a.y + (b.y - a.y) * t,
				a.z + (b.z - a.z) * t,
				a.w + (b.w - a.w) * t);
			return Normalize(r);
		}

		public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
		{
			return SlerpUnclamped(a, b, Mathf.Clamp01(t));
		}

		public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
		{
			a = Normalize(a);
			b = Normalize(b);
			double d = Dot(a, b);
			if (d < 0.0)
			{
				b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
				d = -d;
			}
			if (d > 0.9995)
			{
				return LerpUnclamped(a, b, t);
			}
			double theta = Math.Acos(Math.Min(1.0, d));
			double sinTheta = Math.Sin(theta);
			double wa = Math.Sin((1.0 - t) * theta) / sinTheta;
			double wb = Math.Sin(t * theta) / sinTheta;
			return Normalize(new Quaternion(
				(float)(wa * a.x + wb * b.x),
				(float)(wa * a.y + wb * b.y),
				(float)(wa * a.z + wb * b.z),
				(float)(wa * a.w + wb * b.w)));
		}

		public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
		{
			float angle = Angle(from, to);
			if (angle == 0f)
			{
				return to;
			}
			return SlerpUnclamped(from, to, Math.Min(1f, maxDegreesDelta / angle));
		}

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			float x2 = q.x * 2f, y2 = q.y * 2f, z2 = q.z * 2f;
			float xx = q.x * x2, yy = q.y * y2, zz = q.z * z2;
			float xy = q.x * y2, xz = q.x * z2, yz = q.y * z2;
			float wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
			return new Vector3(
				(1f - (yy + zz)) * v.x + (xy - wz) * v.y + (xz + wy) * v.z,
				(xy + wz) * v.x + (1f - (xx + zz)) * v.y + (yz - wx) * v.z,
				(xz - wy) * v.x + (yz + wx) * v.y + (1f - (xx + yy)) * v.z);
		}

		public override bool Equals(object other)
		{
			if (!(other is Quaternion))
			{
				return false;
			}
			Quaternion o = (Quaternion)other;
			return x.Equals(o.x) && y.Equals(o.y) && z.Equals(o.z) && w.Equals(o.w);
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
		}

		public override string ToString()
		{
			return "(" + Mathf.Join("F1", x, y, z, w) + ")";
		}
	}

	public static class Mathf
	{
		/// <summary>The values in that format, invariant, comma-separated: what the structs' ToString shows.</summary>
		internal static string Join(string format, params float[] values) { return string.Join(", ", values.Select(v => v.ToString(format, CultureInfo.InvariantCulture))); }

		public const float PI = (float)Math.PI;
		public const float Infinity = float.PositiveInfinity;
		public const float Deg2Rad = (float)(Math.PI / 180.0);
		/// <summary>
		/// This stub always uses float.Epsilon, whereas Unity uses the smallest normal float
		/// instead on platforms that flush denormals to zero.
		/// </summary>
		public static readonly float Epsilon = float.Epsilon;

		public static float Abs(float f) { return Math.Abs(f); }

		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }

		public static float Max(params float[] values)
		{
			// A null array gives 0 in this stub, whereas Unity reads values.Length first and so
			// throws on null.
			if (values == null || values.Length == 0) return 0f;
			float m = values[0];
			for (int i = 1; i < values.Length; i++)
			{
				if (values[i] > m) m = values[i];
			}
			return m;
		}

		public static float Clamp(float value, float min, float max)
		{
			if (value < min) return min;
			if (value > max) return max;
			return value;
		}

		public static float Clamp01(float value)
		{
			if (value < 0f) return 0f;
			if (value > 1f) return 1f;
			return value;
		}

		public static float Lerp(float a, float b, float t)
		{
			return a + (b - a) * Clamp01(t);
		}

		public static float MoveTowards(float current, float target, float maxDelta)
		{
			if (Math.Abs(target - current) <= maxDelta)
			{
				return target;
			}
			return current + Sign(target - current) * maxDelta;
		}

		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Tan(float f) { return (float)Math.Tan(f); }

		public static float Floor(float f) { return (float)Math.Floor(f); }
		// Halves go to the even number, as documented for Unity.
		public static float Round(float f) { return (float)Math.Round(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }

		// 1 for zero and positive values, -1 for negative ones.
		public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
		public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
		public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
		public static Color yellow { get { return new Color(1f, 235f / 255f, 4f / 255f, 1f); } }

		public static Color Lerp(Color a, Color b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}

		public static bool operator ==(Color lhs, Color rhs)
		{
			return (Vector4)lhs == (Vector4)rhs;
		}

		public static bool operator !=(Color lhs, Color rhs)
		{
			return !(lhs == rhs);
		}

		public static implicit operator Vector4(Color c) { return new Vector4(c.r, c.g, c.b, c.a); }

		public override bool Equals(object other)
		{
			if (!(other is Color))
			{
				return false;
			}
			Color o = (Color)other;
			return r.Equals(o.r) && g.Equals(o.g) && b.Equals(o.b) && a.Equals(o.a);
		}

		public override int GetHashCode()
		{
			return ((Vector4)this).GetHashCode();
		}

		public override string ToString()
		{
			return "RGBA(" + Mathf.Join("F3", r, g, b, a) + ")";
		}
	}

	public struct Color32
	{
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public override string ToString()
		{
			return "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")";
		}
	}

	public struct Rect
	{
		private float m_x;
		private float m_y;
		private float m_width;
		private float m_height;

		public Rect(float x, float y, float width, float height)
		{
			m_x = x;
			m_y = y;
			m_width = width;
			m_height = height;
		}

		public float x { get { return m_x; } set { m_x = value; } }
		public float y { get { return m_y; } set { m_y = value; } }
		public float width { get { return m_width; } set { m_width = value; } }
		public float height { get { return m_height; } set { m_height = value; } }

		// Setting a min edge keeps the opposite edge where it is.
		public float xMin
		{
			get { return m_x; }
			set { float oldMax = xMax; m_x = value; m_width = oldMax - m_x; }
		}

		public float yMin
		{
			get { return m_y; }
			set { float oldMax = yMax; m_y = value; m_height = oldMax - m_y; }
		}

		public float xMax
		{
			get { return m_x + m_width; }
			set { m_width = value - m_x; }
		}

		public float yMax
		{
			get { return m_y + m_height; }
			set { m_height = value - m_y; }
		}

		public bool Contains(Vector3 point)
		{
			return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
		}

		// With allowInverse, a rect of negative width or height also contains the points it spans.
		public bool Contains(Vector3 point, bool allowInverse)
		{
			if (!allowInverse)
			{
				return Contains(point);
			}
			bool inX = (m_width < 0f && point.x <= xMin && point.x > xMax)
				|| (m_width >= 0f && point.x >= xMin && point.x < xMax);
			bool inY = (m_height < 0f && point.y <= yMin && point.y > yMax)
				|| (m_height >= 0f && point.y >= yMin && point.y < yMax);
			return inX && inY;
		}

		public static bool operator ==(Rect a, Rect b)
		{
			return a.m_x == b.m_x && a.m_y == b.m_y && a.m_width == b.m_width && a.m_height == b.m_height;
		}

		public static bool operator !=(Rect a, Rect b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			return other is Rect && this == (Rect)other;
		}

		public override int GetHashCode()
		{
			return m_x.GetHashCode() ^ (m_width.GetHashCode() << 2) ^ (m_y.GetHashCode() >> 2) ^ (m_height.GetHashCode() >> 1);
		}

		public override string ToString()
		{
			return "(x:" + m_x.ToString("F2", CultureInfo.InvariantCulture)
				+ ", y:" + m_y.ToString("F2", CultureInfo.InvariantCulture)
				+ ", width:" + m_width.ToString("F2", CultureInfo.InvariantCulture)
				+ ", height:" + m_height.ToString("F2", CultureInfo.InvariantCulture) + ")";
		}
	}

	public struct Ray
	{
		private Vector3 m_origin;
		private Vector3 m_direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			m_origin = origin;
			m_direction = direction.normalized;
		}

		public Vector3 origin
		{
			get { return m_origin; }
			set { m_origin = value; }
		}

		public Vector3 direction
		{
			get { return m_direction; }
			set { m_direction = value.normalized; }
		}

		public Vector3 GetPoint(float distance)
		{
			return m_origin + m_direction * distance;
		}

		public override string ToString()
		{
			return "Origin: " + m_origin.ToString() + ", Dir: " + m_direction.ToString();
		}
	}

	public struct Bounds
	{
		private Vector3 m_center;
		private Vector3 m_extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			m_center = center;
			m_extents = size * 0.5f;
		}

		public Vector3 center
		{
			get { return m_center; }
			set { m_center = value; }
		}

		public Vector3 size
		{
			get { return m_extents * 2f; }
			set { m_extents = value * 0.5f; }
		}

		public Vector3 extents
		{
			get { return m_extents; }
			set { m_extents = value; }
		}

		public Vector3 min
		{
			get { return m_center - m_extents; }
			set { SetMinMax(value, max); }
		}

		public Vector3 max
		{
			get { return m_center + m_extents; }
			set { SetMinMax(min, value); }
		}

		public void SetMinMax(Vector3 min, Vector3 max)
		{
			m_extents = (max - min) * 0.5f;
			m_center = min + m_extents;
		}

		public void Encapsulate(Vector3 point)
		{
			SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
		}

		public void Expand(float amount)
		{
			amount *= 0.5f;
			m_extents += new Vector3(amount, amount, amount);
		}

		public bool Intersects(Bounds bounds)
		{
			Vector3 lo = min, hi = max, olo = bounds.min, ohi = bounds.max;
			return lo.x <= ohi.x && hi.x >= olo.x
				&& lo.y <= ohi.y && hi.y >= olo.y
				&& lo.z <= ohi.z && hi.z >= olo.z;
		}

		public Vector3 ClosestPoint(Vector3 point)
		{
			return Vector3.Min(Vector3.Max(point, min), max);
		}

		// Distance along the ray to where it enters the box (negative when the ray starts inside).
		public bool IntersectRay(Ray ray, out float distance)
		{
			Vector3 lo = min, hi = max, o = ray.origin, d = ray.direction;
			double tNear = double.NegativeInfinity;
			double tFar = double.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-12f)
				{
					if (o[i] < lo[i] || o[i] > hi[i])
					{
						distance = 0f;
						return false;
					}
					continue;
				}
				double t1 = (lo[i] - o[i]) / (double)d[i];
				double t2 = (hi[i] - o[i]) / (double)d[i];
				if (t1 > t2)
				{
					double tmp = t1;
					t1 = t2;
					t2 = tmp;
				}
				if (t1 > tNear) tNear = t1;
				if (t2 < tFar) tFar = t2;
			}
			if (tNear > tFar || tFar < 0.0)
			{
				distance = 0f;
				return false;
			}
			distance = (float)tNear;
			return true;
		}

		public override bool Equals(object other)
		{
			if (!(other is Bounds))
			{
				return false;
			}
			Bounds o = (Bounds)other;
			return m_center.Equals(o.m_center) && m_extents.Equals(o.m_extents);
		}

		public override int GetHashCode()
		{
			return m_center.GetHashCode() ^ (m_extents.GetHashCode() << 2);
		}

		public override string ToString()
		{
			return "Center: " + m_center.ToString() + ", Extents: " + m_extents.ToString();
		}
	}

	public static class Random
	{
		private static readonly object s_lock = new object();
		private static int s_seed = Environment.TickCount;
		private static System.Random s_random = new System.Random(s_seed);

		public static int seed
		{
			get { lock (s_lock) { return s_seed; } }
			set
			{
				lock (s_lock)
				{
					s_seed = value;
					s_random = new System.Random(value);
				}
			}
		}

		private static double NextDouble()
		{
			lock (s_lock)
			{
				return s_random.NextDouble();
			}
		}

		// A float in 0..1.
		public static float value
		{
			get { return (float)NextDouble(); }
		}

		// Both ends can come out.
		public static float Range(float min, float max)
		{
			return min + (max - min) * (float)NextDouble();
		}

		// min is included, max is not (unless both are equal, then min comes back).
		public static int Range(int min, int max)
		{
			if (min == max)
			{
				return min;
			}
			long span = (long)max - min;
			long offset;
			lock (s_lock)
			{
				offset = s_random.NextInt64(Math.Abs(span));
			}
			return span > 0 ? (int)(min + offset) : (int)(min - offset);
		}
	}
}
