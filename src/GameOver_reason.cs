/// <summary>
/// Ways a run can end; the default value 0 is OUT_OF_BOUNDS, not Unknown.
/// </summary>
public enum GameOverReason {
	OUT_OF_BOUNDS,
	VALLEY,
	FINISHED,
	Unknown
}
