/// <summary>
/// Two preview modes, NORMAL and BLACK, numbered 0 and 1.
/// </summary>
public enum PreviewType
{
	NORMAL = 0,
	BLACK = 1,
}
