using System;

namespace PelviVex.Stock.UI
{
    // Ties one key of a VirtualKeyboard to a function instead of a typed value; set in the
    // inspector.
    [Serializable]
    public class VirtualKeyboard_FunctionKey
    {
        public TapButton _key;
        public VirtualKeyboard_Functions _func;
    }
}
