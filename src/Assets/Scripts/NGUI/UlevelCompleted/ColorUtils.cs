using UnityEngine;

public class ColorUtils  {

	private static string GetHex(int num)
	{
	    // num must be 0 to 15. Any other value throws IndexOutOfRangeException.
	    string hex = string.Empty + "0123456789ABCDEF"[num];

	    return hex;
	}

	/// <summary>
	/// Channels must lie in 0..1. For example, r = 0.8 gives 204, so floor(204 / 16) = 12 and 204 %
	/// 16 = 12, which makes "CC".
	/// </summary>
	public static string  RGBToHex(Color color) 
	{
	    float rDecimal = color.r * 255;
	    float gDecimal = color.g * 255;
	    float bDecimal = color.b * 255;

	    // Get the hex characters that represent the three pairs of hex values which combined represent the RGB color, ex: FFCC55
	    string rFirstHex = GetHex(Mathf.FloorToInt(rDecimal / 16));
	    string rSecondHex = GetHex((Mathf.RoundToInt(rDecimal) % 16));
	    string gFirstHex = GetHex(Mathf.FloorToInt(gDecimal / 16));
	    string gSecondHex = GetHex((Mathf.RoundToInt(gDecimal) % 16));
	    string bFirstHex = GetHex(Mathf.FloorToInt(bDecimal / 16));
	    string bSecondHex = GetHex((Mathf.RoundToInt(bDecimal) % 16));

		return rFirstHex + rSecondHex + gFirstHex + gSecondHex + bFirstHex + bSecondHex;
	}

}
