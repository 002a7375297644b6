/// <summary>
/// Store status of a mount, as MountsHandler.GetStoreUnlockStatusFor returns it (0 or 1).
/// </summary>
public enum MountStoreStatus
{
    LOCKED = 0,
    UNLOCKED = 1
}
