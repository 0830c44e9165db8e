// Stand-in for the engine's Android bridge (AndroidJavaObject, AndroidJavaProxy, AndroidJNI). This
// is a desktop, where no Java VM exists: each call refuses with an exception, as off Android.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            throw AndroidJNI.NotOnAndroid();
        }

        public void Call(string methodName, params object[] args)
        {
            throw AndroidJNI.NotOnAndroid();
        }

        public T Call<T>(string methodName, params object[] args)
        {
            throw AndroidJNI.NotOnAndroid();
        }

        public T Get<T>(string fieldName)
        {
            throw AndroidJNI.NotOnAndroid();
        }
    }

    /// <summary>A C# implementation of a Java interface, handed to Java calls.</summary>
    public class AndroidJavaProxy
    {
        public readonly string javaInterface;

        public AndroidJavaProxy(string javaInterface)
        {
            this.javaInterface = javaInterface;
        }
    }

    public static class AndroidJNI
    {
        public static int AttachCurrentThread()
        {
            throw NotOnAndroid();
        }

        internal static Exception NotOnAndroid()
        {
            return new PlatformNotSupportedException("Java calls need the Android runtime; this is a desktop.");
        }
    }
}
