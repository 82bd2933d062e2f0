/*
 * Small math helpers for rounding and clamping vectors and floats, plus extensions that square a
 * float and wrap any value in a Ref.
 */
using System;
using UnityEngine;
using selrorex.Utils;

public static class Utils
{
    #region Math Utils

    public static Vector2 RoundVector2(Vector2 vector, int digits)
    {
        // Math.Round on the widened double rounds halves to even, so 2.5 gives 2 and 3.5 gives 4.
        return new Vector2((float)Math.Round(vector.x, digits), (float)Math.Round(vector.y, digits));
    }

    public static Vector3 RoundVector3(Vector3 vector, int digits)
    {
        return new Vector3((float)Math.Round(vector.x, digits), (float)Math.Round(vector.y, digits), (float)Math.Round(vector.z, digits));
    }

    public static Vector4 RoundVector4(Vector4 vector, int digits)
    {
        return new Vector4((float)Math.Round(vector.x, digits), (float)Math.Round(vector.y, digits), (float)Math.Round(vector.z, digits), (float)Math.Round(vector.w, digits));
    }

    public static float RoundFloat(float num, int digits)
    {
        return (float)Math.Round(num, digits);
    }

	public static Vector2 ClampVector2(Vector2 value, Vector2 min, Vector2 max) {
		// Bounds are ordered per axis first, so min (5, 0) with max (0, 5) still clamps x into
		// 0..5.
		float newX = Mathf.Clamp(value.x, Math.Min(min.x, max.x), Math.Max(min.x, max.x));
		float newY = Mathf.Clamp(value.y, Math.Min(min.y, max.y), Math.Max(min.y, max.y));

		return new Vector2(newX, newY);
	}

    public static float Square(this float value)
    {
        return value * value;
    }

    #endregion Math Utils

    public static Ref<T> Ref<T>(this T value)
    {
        return new Ref<T>(value);
    }
}
