/// <summary>
/// Toast message kinds; NONE is 0, so a default value means no message.
/// </summary>
public enum ToastMessageType {
	NONE,
	NOT_ENOUGH_LADDOOS
}
