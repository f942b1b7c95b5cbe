// Stand-in for the game engine's Android bridge (UnityEngine): AndroidJavaClass/AndroidJavaObject/AndroidJNI.
// This is not Android: the scripts only call these when Application.platform is Android, which it never is
// here; a call reaching them fails as it would off Android.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            throw new Exception("AndroidJavaObject " + className + ": Java is only there on Android");
        }

        protected AndroidJavaObject() { }

        public void Call(string methodName, params object[] args) => throw NoJava(methodName);

        public ReturnType Call<ReturnType>(string methodName, params object[] args) => throw NoJava(methodName);

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) => throw NoJava(methodName);

        public void CallStatic(string methodName, params object[] args) => throw NoJava(methodName);

        public FieldType Get<FieldType>(string fieldName) => throw NoJava(fieldName);

        public FieldType GetStatic<FieldType>(string fieldName) => throw NoJava(fieldName);

        public void Dispose() { }

        static Exception NoJava(string member) => new Exception("Java member " + member + ": Java is only there on Android");
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            throw new Exception("AndroidJavaClass " + className + ": Java is only there on Android");
        }
    }

    public static class AndroidJNI
    {
        public static IntPtr FindClass(string name) => throw new Exception("JNI FindClass " + name + ": Java is only there on Android");

        public static IntPtr GetStaticFieldID(IntPtr clazz, string name, string sig) => throw new Exception("JNI GetStaticFieldID " + name + ": Java is only there on Android");

        public static int GetStaticIntField(IntPtr clazz, IntPtr fieldID) => throw new Exception("JNI GetStaticIntField: Java is only there on Android");
    }
}
