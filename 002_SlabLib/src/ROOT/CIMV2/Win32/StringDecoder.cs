// The string decoder of code that hides its own strings. The plain values are not part of these
// sources and nothing here decodes them: Decode gives null for every hidden string.
public static class StringDecoder
{
	public static string Decode(string hidden)
	{
		return null;
	}
}
