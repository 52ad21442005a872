/// <summary>
/// Fourteen game languages; MAX counts them and bounds the selector-button loop.
/// </summary>
public enum Language
{
	EN,
	KR,
	JP,
	SC,
	TC,
	AR,
	IT,
	DE,
	FR,
	TR,
	NL,
	PT,
	RU,
	ES,
	MAX,
}
