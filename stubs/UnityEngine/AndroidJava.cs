// Stand-in for UnityEngine's AndroidJavaObject, AndroidJavaClass and AndroidJavaProxy (Unity's JNI bridge): there is no Java here; calls do nothing, object results are blank Java objects.
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args)
        {
        }

        public void Call(string methodName, params object[] args)
        {
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return Blank<T>(methodName);
        }

        public void CallStatic(string methodName, params object[] args)
        {
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Blank<T>(methodName);
        }

        public T GetStatic<T>(string fieldName)
        {
            return Blank<T>(fieldName);
        }

        /// <summary>
        /// Only AndroidJavaObject results get a blank object; strings give null, numbers zero and
        /// bools false, where Unity returns the Java value.
        /// </summary>
        static T Blank<T>(string memberName)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject(memberName);
            }
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    public class AndroidJavaProxy
    {
        public readonly string javaInterfaceName;

        public AndroidJavaProxy(string javaInterface)
        {
            javaInterfaceName = javaInterface;
        }
    }
}
