/// <summary>
/// Valley sizes; the lowercase none is 0 and so the default.
/// </summary>
public enum ValleyType {
	none,
	SmallValley,
	LargeValley
}
