using System.Globalization;

public static class StringUtil
{
	// Table cells are parsed with the invariant culture; surrounding white space (such as a '\r'
	// left by a CRLF file) is ignored and text that is no number gives 0.
	public static int ToInt(string text)
	{
		int value;
		if (text != null && int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
			return value;

		return 0;
	}

	public static float ToFloat(string text)
	{
		float value;
		if (text != null && float.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
			return value;

		return 0f;
	}
}
