/// <summary>
/// Names two arrow kinds; One is 0 and Two is 1 by default.
/// </summary>
public enum ArrowType {
	One,
	Two
}
