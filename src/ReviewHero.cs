/// <summary>
/// Two review hero choices; Bhai is the default value 0.
/// </summary>
public enum ReviewHero {
	Bhai,
	SRK
}
