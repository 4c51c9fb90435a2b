// Stand-in for the Unity engine (UnityEngine): math and value types.
using System;
using System.Globalization;

namespace UnityEngine;

[Serializable]
public struct Vector2 {
	public float x, y;
	public Vector2(float x, float y) { this.x = x; this.y = y; }
	public static Vector2 zero => new Vector2(0, 0);
	public float sqrMagnitude => x * x + y * y;
	public float magnitude => (float)Math.Sqrt(sqrMagnitude);
	public static Vector2 Scale(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);
	public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => a + (b - a) * Mathf.Clamp01(t);
	public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
	public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
	public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
	public static Vector2 operator *(float d, Vector2 a) => new Vector2(a.x * d, a.y * d);
	public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
	public static bool operator ==(Vector2 a, Vector2 b) => (a - b).sqrMagnitude < 9.99999944E-11f;
	public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
	public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
	public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
	public override bool Equals(object o) => o is Vector2 v && x == v.x && y == v.y;
	public override int GetHashCode() => x.GetHashCode() ^ y.GetHashCode() << 2;
	public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y);
}

[Serializable]
public struct Vector3 {
	public float x, y, z;
	public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
	/// <summary>
	/// The indexer only reads here, while Unity's Vector3 indexer can also set a component.
	/// </summary>
	public float this[int i] => i == 0 ? x : i == 1 ? y : i == 2 ? z : throw new IndexOutOfRangeException("Invalid Vector3 index!");
	public static Vector3 zero => new Vector3(0, 0, 0);
	public static Vector3 one => new Vector3(1, 1, 1);
	public static Vector3 up => new Vector3(0, 1, 0);
	public static Vector3 forward => new Vector3(0, 0, 1);
	public static Vector3 right => new Vector3(1, 0, 0);
	public float sqrMagnitude => x * x + y * y + z * z;
	public float magnitude => (float)Math.Sqrt(sqrMagnitude);
	public Vector3 normalized => Normalize(this);
	public static Vector3 Normalize(Vector3 v) { float m = v.magnitude; return m > 1E-05f ? v / m : zero; }
	public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
	public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
	public static Vector3 Project(Vector3 v, Vector3 n) { float d = Dot(n, n); return d < float.Epsilon ? zero : n * Dot(v, n) / d; }
	public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
	public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime) {
		float dt = Time.deltaTime;
		smoothTime = Mathf.Max(0.0001f, smoothTime);
		float omega = 2f / smoothTime, k = omega * dt, exp = 1f / (1f + k + 0.48f * k * k + 0.235f * k * k * k);
		Vector3 change = current - target, temp = (currentVelocity + omega * change) * dt;
		currentVelocity = (currentVelocity - omega * temp) * exp;
		Vector3 output = target + (change + temp) * exp;
		if (Dot(target - current, output - target) > 0) { output = target; currentVelocity = zero; }
		return output;
	}
	public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
	public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
	public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
	public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
	public static Vector3 operator *(float d, Vector3 a) => new Vector3(a.x * d, a.y * d, a.z * d);
	public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
	public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 9.99999944E-11f;
	public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
	public override bool Equals(object o) => o is Vector3 v && x == v.x && y == v.y && z == v.z;
	public override int GetHashCode() => x.GetHashCode() ^ y.GetHashCode() << 2 ^ z.GetHashCode() >> 2;
	public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
}

[Serializable]
public struct Vector4 {
	public float x, y, z, w;
	public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
	public static implicit operator Vector4(Vector3 v) => new Vector4(v.x, v.y, v.z, 0);
	public static implicit operator Vector4(Vector2 v) => new Vector4(v.x, v.y, 0, 0);
	public static implicit operator Vector3(Vector4 v) => new Vector3(v.x, v.y, v.z);
}

[Serializable]
public struct Quaternion {
	public float x, y, z, w;
	public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
	public static Quaternion identity => new Quaternion(0, 0, 0, 1);
	static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
	static Quaternion Make(double x, double y, double z, double w) { double n = Math.Sqrt(x * x + y * y + z * z + w * w); return n < 1e-12 ? identity : new Quaternion((float)(x / n), (float)(y / n), (float)(z / n), (float)(w / n)); }
	public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
	public static Quaternion AngleAxis(float angle, Vector3 axis) {
		Vector3 n = axis.normalized;
		if (n.sqrMagnitude == 0) return identity;
		double h = angle * Math.PI / 360, s = Math.Sin(h);
		return new Quaternion((float)(n.x * s), (float)(n.y * s), (float)(n.z * s), (float)Math.Cos(h));
	}
	// Z first, then X, then Y (degrees).
	public static Quaternion Euler(float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
	public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);
	public Vector3 eulerAngles { get {
		double X = x, Y = y, Z = z, W = w, n = X * X + Y * Y + Z * Z + W * W, s = n > 0 ? 2 / n : 0;
		double m00 = 1 - s * (Y * Y + Z * Z), m02 = s * (X * Z + W * Y), m10 = s * (X * Y + W * Z), m11 = 1 - s * (X * X + Z * Z);
		double m12 = s * (Y * Z - W * X), m20 = s * (X * Z - W * Y), m22 = 1 - s * (X * X + Y * Y);
		if (Math.Abs(m12) < 0.999999) return new Vector3(Deg(Math.Asin(-m12)), Deg(Math.Atan2(m02, m22)), Deg(Math.Atan2(m10, m11)));
		return new Vector3(Deg(m12 < 0 ? Math.PI / 2 : -Math.PI / 2), Deg(Math.Atan2(-m20, m00)), 0);
	} }
	static float Deg(double r) { double d = r * 180 / Math.PI; return (float)(d < -0.0001 ? d + 360 : d > 360 ? d - 360 : d); }
	public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);
	public static Quaternion LookRotation(Vector3 forward, Vector3 upwards) {
		Vector3 f = forward.normalized, r = Vector3.Cross(upwards, f);
		// A zero forward gives identity silently here, whereas Unity also logs that the look
		// rotation viewing vector is zero.
		if (f.sqrMagnitude == 0) return identity;
		if (r.sqrMagnitude < 1e-10f) return FromToRotation(Vector3.forward, f);
		r = r.normalized;
		Vector3 u = Vector3.Cross(f, r);
		return FromMatrix(r.x, u.x, f.x, r.y, u.y, f.y, r.z, u.z, f.z);
	}
	static Quaternion FromMatrix(double m00, double m01, double m02, double m10, double m11, double m12, double m20, double m21, double m22) {
		double t = m00 + m11 + m22, s;
		if (t > 0) { s = Math.Sqrt(t + 1) * 2; return Make((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, s / 4); }
		if (m00 > m11 && m00 > m22) { s = Math.Sqrt(1 + m00 - m11 - m22) * 2; return Make(s / 4, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s); }
		if (m11 > m22) { s = Math.Sqrt(1 + m11 - m00 - m22) * 2; return Make((m01 + m10) / s, s / 4, (m12 + m21) / s, (m02 - m20) / s); }
		s = Math.Sqrt(1 + m22 - m00 - m11) * 2; return Make((m02 + m20) / s, (m12 + m21) / s, s / 4, (m10 - m01) / s);
	}
	public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection) {
		Vector3 a = fromDirection.normalized, b = toDirection.normalized, c = Vector3.Cross(a, b);
		float d = Vector3.Dot(a, b);
		if (a.sqrMagnitude == 0 || b.sqrMagnitude == 0 || d >= 1 - 1e-6f) return identity;
		if (d > -1 + 1e-6f) return Make(c.x, c.y, c.z, 1 + d);
		Vector3 axis = Vector3.Cross(a, Vector3.right);
		return AngleAxis(180, axis.sqrMagnitude > 1e-6f ? axis : Vector3.Cross(a, Vector3.up));
	}
	public void ToAngleAxis(out float angle, out Vector3 axis) {
		Quaternion q = Make(x, y, z, w);
		double s = Math.Sqrt(Math.Max(0, 1 - (double)q.w * q.w));
		angle = (float)(2 * Math.Acos(Math.Max(-1, Math.Min(1, q.w))) * 180 / Math.PI);
		axis = s < 1e-6 ? Vector3.right : new Vector3((float)(q.x / s), (float)(q.y / s), (float)(q.z / s));
	}
	public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta) {
		float angle = (float)(Math.Acos(Math.Min(Math.Abs(Dot(from, to)), 1f)) * 360 / Math.PI);
		if (angle == 0) return to;
		double t = Math.Min(1f, maxDegreesDelta / angle), d = Dot(from, to), sign = d < 0 ? -1 : 1, wa = 1 - t, wb = t * sign;
		d = Math.Abs(d);
		if (d < 0.9995) { double th = Math.Acos(d), sn = Math.Sin(th); wa = Math.Sin((1 - t) * th) / sn; wb = Math.Sin(t * th) / sn * sign; }
		return Make(wa * from.x + wb * to.x, wa * from.y + wb * to.y, wa * from.z + wb * to.z, wa * from.w + wb * to.w);
	}
	public static Quaternion operator *(Quaternion l, Quaternion r) => new Quaternion(
		l.w * r.x + l.x * r.w + l.y * r.z - l.z * r.y, l.w * r.y + l.y * r.w + l.z * r.x - l.x * r.z,
		l.w * r.z + l.z * r.w + l.x * r.y - l.y * r.x, l.w * r.w - l.x * r.x - l.y * r.y - l.z * r.z);
	public static Vector3 operator *(Quaternion q, Vector3 v) { Vector3 u = new Vector3(q.x, q.y, q.z), t = 2 * Vector3.Cross(u, v); return v + q.w * t + Vector3.Cross(u, t); }
	public static bool operator ==(Quaternion a, Quaternion b) => Dot(a, b) > 0.999999f;
	public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);
	public override bool Equals(object o) => o is Quaternion q && x == q.x && y == q.y && z == q.z && w == q.w;
	public override int GetHashCode() => x.GetHashCode() ^ y.GetHashCode() << 2 ^ z.GetHashCode() >> 2 ^ w.GetHashCode() >> 1;
}

// Column vectors; mRC is row R, column C.
[Serializable]
public struct Matrix4x4 {
	public float m00, m10, m20, m30, m01, m11, m21, m31, m02, m12, m22, m32, m03, m13, m23, m33;
	double[] A() => new double[] { m00, m10, m20, m30, m01, m11, m21, m31, m02, m12, m22, m32, m03, m13, m23, m33 };
	static Matrix4x4 M(double[] a) => new Matrix4x4 { m00 = (float)a[0], m10 = (float)a[1], m20 = (float)a[2], m30 = (float)a[3], m01 = (float)a[4], m11 = (float)a[5], m21 = (float)a[6], m31 = (float)a[7],
		m02 = (float)a[8], m12 = (float)a[9], m22 = (float)a[10], m32 = (float)a[11], m03 = (float)a[12], m13 = (float)a[13], m23 = (float)a[14], m33 = (float)a[15] };
	public static Matrix4x4 identity => new Matrix4x4 { m00 = 1, m11 = 1, m22 = 1, m33 = 1 };
	public void SetColumn(int i, Vector4 v) {
		switch (i) {
			case 0: m00 = v.x; m10 = v.y; m20 = v.z; m30 = v.w; break;
			case 1: m01 = v.x; m11 = v.y; m21 = v.z; m31 = v.w; break;
			case 2: m02 = v.x; m12 = v.y; m22 = v.z; m32 = v.w; break;
			case 3: m03 = v.x; m13 = v.y; m23 = v.z; m33 = v.w; break;
			default: throw new IndexOutOfRangeException("Invalid column index!");
		}
	}
	public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) {
		Vector3 x = q * new Vector3(s.x, 0, 0), y = q * new Vector3(0, s.y, 0), z = q * new Vector3(0, 0, s.z);
		return new Matrix4x4 { m00 = x.x, m10 = x.y, m20 = x.z, m01 = y.x, m11 = y.y, m21 = y.z, m02 = z.x, m12 = z.y, m22 = z.z, m03 = pos.x, m13 = pos.y, m23 = pos.z, m33 = 1 };
	}
	public Vector3 MultiplyPoint3x4(Vector3 p) => new Vector3(m00 * p.x + m01 * p.y + m02 * p.z + m03, m10 * p.x + m11 * p.y + m12 * p.z + m13, m20 * p.x + m21 * p.y + m22 * p.z + m23);
	public static Vector4 operator *(Matrix4x4 m, Vector4 v) => new Vector4(m.m00 * v.x + m.m01 * v.y + m.m02 * v.z + m.m03 * v.w, m.m10 * v.x + m.m11 * v.y + m.m12 * v.z + m.m13 * v.w,
		m.m20 * v.x + m.m21 * v.y + m.m22 * v.z + m.m23 * v.w, m.m30 * v.x + m.m31 * v.y + m.m32 * v.z + m.m33 * v.w);
	public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b) {
		double[] x = a.A(), y = b.A(), r = new double[16];
		for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) for (int k = 0; k < 4; k++) r[i + j * 4] += x[i + k * 4] * y[k + j * 4];
		return M(r);
	}
	// Gauss-Jordan with partial pivoting; a singular matrix gives the zero matrix.
	public Matrix4x4 inverse { get {
		double[] a = A(), r = identity.A();
		for (int c = 0; c < 4; c++) {
			int p = c;
			for (int i = c + 1; i < 4; i++) if (Math.Abs(a[i + c * 4]) > Math.Abs(a[p + c * 4])) p = i;
			if (a[p + c * 4] == 0) return new Matrix4x4();
			for (int k = 0; k < 4; k++) { (a[p + k * 4], a[c + k * 4]) = (a[c + k * 4], a[p + k * 4]); (r[p + k * 4], r[c + k * 4]) = (r[c + k * 4], r[p + k * 4]); }
			double d = a[c + c * 4];
			for (int k = 0; k < 4; k++) { a[c + k * 4] /= d; r[c + k * 4] /= d; }
			for (int i = 0; i < 4; i++) {
				double f = a[i + c * 4];
				if (i != c && f != 0) for (int k = 0; k < 4; k++) { a[i + k * 4] -= f * a[c + k * 4]; r[i + k * 4] -= f * r[c + k * 4]; }
			}
		}
		return M(r);
	} }
}

public static class Mathf {
	public const float PI = (float)Math.PI, Deg2Rad = PI / 180f;
	public static float Abs(float f) => Math.Abs(f);
	public static float Max(float a, float b) => a > b ? a : b;
	public static int Max(int a, int b) => a > b ? a : b;
	public static float Min(float a, float b) => a < b ? a : b;
	public static int Min(int a, int b) => a < b ? a : b;
	public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
	public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
	public static float Clamp01(float v) => v < 0 ? 0 : v > 1 ? 1 : v;
	public static float Round(float f) => (float)Math.Round(f);
	public static int RoundToInt(float f) => (int)Math.Round(f);
	public static float Floor(float f) => (float)Math.Floor(f);
	public static int FloorToInt(float f) => (int)Math.Floor(f);
	public static float Pow(float f, float p) => (float)Math.Pow(f, p);
	public static float Sqrt(float f) => (float)Math.Sqrt(f);
	public static float Sin(float f) => (float)Math.Sin(f);
	public static float Cos(float f) => (float)Math.Cos(f);
	public static float Tan(float f) => (float)Math.Tan(f);
	public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
	public static float Log(float f) => (float)Math.Log(f);
	public static float Exp(float f) => (float)Math.Exp(f);
	public static float Sign(float f) => f >= 0 ? 1 : -1;
	public static float Repeat(float t, float length) => Clamp(t - Floor(t / length) * length, 0, length);
	public static float DeltaAngle(float current, float target) { float d = Repeat(target - current, 360); return d > 180 ? d - 360 : d; }
	public static float MoveTowards(float current, float target, float maxDelta) => Abs(target - current) <= maxDelta ? target : current + Sign(target - current) * maxDelta;
	public static float SmoothStep(float from, float to, float t) { t = Clamp01(t); t = -2 * t * t * t + 3 * t * t; return to * t + from * (1 - t); }
	public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime) => SmoothDamp(current, target, ref currentVelocity, smoothTime, float.PositiveInfinity);
	public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed) {
		float dt = Time.deltaTime;
		smoothTime = Max(0.0001f, smoothTime);
		float omega = 2f / smoothTime, k = omega * dt, exp = 1f / (1f + k + 0.48f * k * k + 0.235f * k * k * k);
		float originalTo = target, maxChange = maxSpeed * smoothTime, change = Clamp(current - target, -maxChange, maxChange);
		target = current - change;
		float temp = (currentVelocity + omega * change) * dt;
		currentVelocity = (currentVelocity - omega * temp) * exp;
		float output = target + (change + temp) * exp;
		if (originalTo - current > 0 == output > originalTo) { output = originalTo; currentVelocity = 0; }
		return output;
	}
}

[Serializable]
public struct Color {
	public float r, g, b, a;
	public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	public Color(float r, float g, float b) : this(r, g, b, 1) { }
	public static Color white => new Color(1, 1, 1);
	public static Color black => new Color(0, 0, 0);
	public static Color gray => new Color(0.5f, 0.5f, 0.5f);
	public static Color red => new Color(1, 0, 0);
	public static Color blue => new Color(0, 0, 1);
	public static Color operator +(Color x, Color y) => new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a);
	public static Color operator *(Color x, Color y) => new Color(x.r * y.r, x.g * y.g, x.b * y.b, x.a * y.a);
	public static Color operator *(Color x, float d) => new Color(x.r * d, x.g * d, x.b * d, x.a * d);
	public static implicit operator Vector4(Color c) => new Vector4(c.r, c.g, c.b, c.a);
}

[Serializable]
public struct Rect {
	public float x, y, width, height;
	public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
}

[Serializable]
public struct Ray {
	Vector3 o, d;
	public Ray(Vector3 origin, Vector3 direction) { o = origin; d = direction.normalized; }
	public Vector3 origin => o;
	public Vector3 direction { get => d; set => d = value.normalized; }
}

[Serializable]
public struct Bounds {
	public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
	public Vector3 center { get; }
	public Vector3 size { get; }
}

public static class Random {
	/// <summary>
	/// Seeded with 0 at start and again on Reset, so every run yields the same sequence. Unity
	/// seeds its generator differently each run unless InitState is called.
	/// </summary>
	static System.Random r = new System.Random(0);
	internal static void Reset() => r = new System.Random(0);
	// [0, 1], both ends included as in Unity.
	public static float value => r.Next(0x1000001) / (float)0x1000000;
	public static int Range(int min, int max) => max > min ? min + r.Next(max - min) : max < min ? min - r.Next(min - max) : min;
	public static Vector3 insideUnitSphere { get { Vector3 v; do v = new Vector3(value * 2 - 1, value * 2 - 1, value * 2 - 1); while (v.sqrMagnitude > 1); return v; } }
	public static Vector2 insideUnitCircle { get { Vector2 v; do v = new Vector2(value * 2 - 1, value * 2 - 1); while (v.sqrMagnitude > 1); return v; } }
}

[Serializable]
public struct Keyframe {
	/// <summary>
	/// These fields are internal here, so outside code can't read or change a key's time, value or
	/// tangents, which Unity exposes as public properties.
	/// </summary>
	internal float time, value, inTangent, outTangent;
	// As in Unity, a key made from time and value has flat (zero) tangents.
	public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0; }
}

[Serializable]
public class AnimationCurve {
	Keyframe[] keys;
	public AnimationCurve(params Keyframe[] keys) { this.keys = (Keyframe[])keys.Clone(); Array.Sort(this.keys, (p, q) => p.time.CompareTo(q.time)); }
	// Cubic Hermite between neighbouring keys; clamped to the end keys outside their range.
	public float Evaluate(float t) {
		int n = keys.Length - 1;
		if (n < 0) return 0;
		if (t <= keys[0].time) return keys[0].value;
		if (t >= keys[n].time) return keys[n].value;
		int i = 0;
		while (t >= keys[i + 1].time) i++;
		Keyframe a = keys[i], b = keys[i + 1];
		float dt = b.time - a.time, s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
		return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * a.outTangent * dt + (3 * s2 - 2 * s3) * b.value + (s3 - s2) * b.inTangent * dt;
	}
}
