/// <summary>
/// Unknown is last, so adding a reason before it shifts its value.
/// </summary>
public enum GameOver_reason {
	Fire,
	Valley,
	Win,
	Unknown
}
