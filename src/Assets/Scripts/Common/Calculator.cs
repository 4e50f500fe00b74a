using UnityEngine;

// The game's math and unit helpers.
public static class Calculator
{
	// Linear remap of value from [fromMin, fromMax] to [toMin, toMax] (not clamped; callers clamp where they need it).
	public static float Map(float value, float fromMin, float fromMax, float toMin, float toMax)
	{
		if (fromMax == fromMin) return toMin;
		return toMin + (value - fromMin) * (toMax - toMin) / (fromMax - fromMin);
	}

	// Whole seconds of a time given in seconds.
	public static float ToSeconds(float time)
	{
		return Mathf.Floor(time);
	}

	// Seconds as hours, minutes, seconds: format arguments {0} hours, {1} minutes, {2} seconds.
	public static string ToTime(float time, string format = "{0:00}:{1:00}:{2:00}")
	{
		int total = Mathf.Max(0, (int)time);
		return string.Format(format, total / 3600, total / 60 % 60, total % 60);
	}

	// Seconds as minutes and seconds: {0} minutes, {1} seconds.
	public static string ToTimeFromSec(int seconds, string format = "{0:00}:{1:00}")
	{
		seconds = Mathf.Max(0, seconds);
		return string.Format(format, seconds / 60, seconds % 60);
	}

	// Seconds as days, hours, minutes, seconds: {0} days, {1} hours, {2} minutes, {3} seconds.
	public static string ToTimeFromSecToDay(int seconds, string format = "{0:00}:{1:00}:{2:00}:{3:00}")
	{
		seconds = Mathf.Max(0, seconds);
		return string.Format(format, seconds / 86400, seconds / 3600 % 24, seconds / 60 % 60, seconds % 60);
	}

	// Metres per second to miles per hour.
	public static float VelocityToMPH(float velocity)
	{
		return velocity * 2.2369363f;
	}

	// The point of the line through lineA and lineB closest to point.
	public static Vector3 PointOnTheLine(Vector3 lineA, Vector3 lineB, Vector3 point)
	{
		return lineA + Vector3.Project(point - lineA, lineB - lineA);
	}

	// Cubic Bezier curve from p0 to p3 with control points p1, p2, at t in [0, 1].
	public static Vector3 PointOnTheBezierCurve(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
	{
		float u = 1f - t;
		return p0 * (u * u * u) + p1 * (3f * u * u * t) + p2 * (3f * u * t * t) + p3 * (t * t * t);
	}

	// Horsepower of pushing the car's mass (kg) with the given power per kg (W/kg); 1 hp = 745.7 W.
	public static float EngineHorsepower(float mass, float power)
	{
		return mass * power / 745.7f;
	}

	public static float InchToMeter(float inch)
	{
		return inch * 0.0254f;
	}

	public static float KGtoLBS(float kg)
	{
		return kg * 2.2046226f;
	}

	// Tire size such as 225/40 R18: width in mm, sidewall height in % of the width, rim diameter in inches.
	public static float TireDiameterInch(float bandWidth, float ratio, float rimDiameter)
	{
		return rimDiameter + 2f * bandWidth * ratio / 100f / 25.4f;
	}

	// Diagonal of the screen in inches (160 dpi, Android's baseline, when the device does not tell).
	public static float ScreenDiagonalInches
	{
		get
		{
			float dpi = Screen.dpi > 0 ? Screen.dpi : 160f;
			return Mathf.Sqrt((float)Screen.width * Screen.width + (float)Screen.height * Screen.height) / dpi;
		}
	}
}
