// Stand-in for UnityEngine's immediate-mode GUI (Unity engine): nothing is drawn; OnGUI is never called.
using System;

namespace UnityEngine
{
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;

        public static void Label(Rect position, string text)
        {
        }
    }

    public sealed class ExitGUIException : Exception
    {
    }
}
