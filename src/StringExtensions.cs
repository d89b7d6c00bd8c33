/// <summary>
/// "key".translate(substitutes...) reads the key's text from Translations.
/// </summary>
public static class StringExtensions
{
	public static string translate(this string a_id, params string[] a_substitutes)
	{
		return Translations.translate(a_id, a_substitutes.Length > 0 ? a_substitutes : null);
	}
}
