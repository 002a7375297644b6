namespace PelviVex.Stock.UI
{
    // What a VirtualKeyboard function key does to the text typed so far.
    public enum VirtualKeyboard_Functions
    {
        Backspace,
        Clear,
        Accept,
        Cancel
    }
}
