// Stand-in for the M2H localization class `Language` as the game calls it. The game ships no language texts,
// so no key has a text: Has answers false and Get returns the key. The chosen language code is kept.
public static class Language
{
	static string current = "EN";

	public static string CurrentLanguage()
	{
		return current;
	}

	public static void SwitchLanguage(string languageCode)
	{
		if (!string.IsNullOrEmpty(languageCode))
			current = languageCode.ToUpperInvariant();
	}

	public static bool Has(string key)
	{
		return false;
	}

	public static string Get(string key)
	{
		return key;
	}
}
