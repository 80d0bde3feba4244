// Stand-in for the Unity engine's math types (UnityEngine): Vector2, Vector3, Quaternion (Unity's
// Z-X-Y Euler order), Color, Mathf and Random.
using System;

namespace UnityEngine;

[Serializable]
public struct Vector2
{
    public float x, y;

    public Vector2(float x, float y)
    {
        this.x = x;
        this.y = y;
    }

    public static Vector2 zero => new Vector2(0f, 0f);
}

[Serializable]
public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static Vector3 zero => new Vector3(0f, 0f, 0f);
    public static Vector3 forward => new Vector3(0f, 0f, 1f);
    public float sqrMagnitude => x * x + y * y + z * z;
    public float magnitude => MathF.Sqrt(sqrMagnitude);
    public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
    public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
}

[Serializable]
public struct Quaternion
{
    public float x, y, z, w;

    public Quaternion(float x, float y, float z, float w)
    {
        this.x = x;
        this.y = y;
        this.z = z;
        this.w = w;
    }

    public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

    /// <summary>Rotates by z, then x, then y degrees, as Unity does.</summary>
    public static Quaternion Euler(float x, float y, float z)
    {
        float half = Mathf.Deg2Rad * 0.5f;
        return new Quaternion(0f, MathF.Sin(y * half), 0f, MathF.Cos(y * half))
            * new Quaternion(MathF.Sin(x * half), 0f, 0f, MathF.Cos(x * half))
            * new Quaternion(0f, 0f, MathF.Sin(z * half), MathF.Cos(z * half));
    }

    public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

    public Vector3 eulerAngles
    {
        get
        {
            float r12 = 2f * (y * z - w * x);
            Vector3 e = Math.Abs(r12) < 0.99999f
                ? new Vector3(MathF.Asin(-r12), MathF.Atan2(2f * (x * z + w * y), 1f - 2f * (x * x + y * y)), MathF.Atan2(2f * (x * y + w * z), 1f - 2f * (x * x + z * z)))
                : new Vector3(r12 < 0f ? MathF.PI / 2f : -MathF.PI / 2f, MathF.Atan2(-2f * (x * z - w * y), 1f - 2f * (y * y + z * z)), 0f);
            return new Vector3(Wrap(e.x), Wrap(e.y), Wrap(e.z));
        }
    }

    static float Wrap(float radians)
    {
        float degrees = radians * Mathf.Rad2Deg % 360f;
        return degrees < 0f ? degrees + 360f : degrees;
    }

    /// <summary>Faces forward with no roll (up is Vector3.up).</summary>
    public static Quaternion LookRotation(Vector3 forward) =>
        Euler(MathF.Atan2(-forward.y, MathF.Sqrt(forward.x * forward.x + forward.z * forward.z)) * Mathf.Rad2Deg, MathF.Atan2(forward.x, forward.z) * Mathf.Rad2Deg, 0f);

    public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        Vector3 axis = new(q.x, q.y, q.z);
        Vector3 t = Vector3.Cross(axis, v) * 2f;
        return v + t * q.w + Vector3.Cross(axis, t);
    }
}

[Serializable]
public struct Color
{
    public float r, g, b, a;

    public Color(float r, float g, float b, float a)
    {
        this.r = r;
        this.g = g;
        this.b = b;
        this.a = a;
    }

    public Color(float r, float g, float b) : this(r, g, b, 1f) { }

    public static Color black => new Color(0f, 0f, 0f);
    public static Color white => new Color(1f, 1f, 1f);
    public static Color red => new Color(1f, 0f, 0f);
}

public static class Mathf
{
    public const float PI = MathF.PI;
    public const float Deg2Rad = PI / 180f;
    public const float Rad2Deg = 180f / PI;

    public static float Min(float a, float b) => a < b ? a : b;
    public static int Min(int a, int b) => a < b ? a : b;
    public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    public static float Clamp01(float value) => Clamp(value, 0f, 1f);
    public static int FloorToInt(float f) => (int)Math.Floor(f);
}

public static class Random
{
    static readonly System.Random random = new();

    /// <summary>Excludes its maximum, as Unity's int overload does.</summary>
    public static int Range(int minInclusive, int maxExclusive) => minInclusive >= maxExclusive ? minInclusive : random.Next(minInclusive, maxExclusive);
}
