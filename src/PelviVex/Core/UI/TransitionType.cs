namespace PelviVex.Core.UI
{
    // Start plays when a window or control comes in, Finish when it goes out.
    public enum TransitionType
    {
        Start,
        Finish
    }
}
