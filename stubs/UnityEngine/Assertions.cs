// Stand-in for UnityEngine.Assertions (Unity engine): a failed assertion is logged as an error, as in a Unity player.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static void IsTrue(bool condition)
        {
            if (!condition)
            {
                Debug.LogError("Assertion failed. Value was False");
            }
        }
    }
}
