/// <summary>
/// Explicit codes one to seven; no member is 0, so default(Language) matches none.
/// </summary>
public enum Language {
	ENGLISH = 7,
	TELUGU = 1,
	KANNADA = 6,
	TAMIL = 5,
	HINGLISH = 2,
	MARATHI = 4,
	MALAYALAM = 3
}
