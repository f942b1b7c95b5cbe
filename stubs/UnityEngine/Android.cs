// Stand-in for the game engine's Android bridge (UnityEngine): AndroidJavaClass/AndroidJavaObject/AndroidJNI.
// This is not Android. The one device fact the scripts ask the bridge for whatever the platform is the display
// metrics (DeviceInfo.IsAndroidTablet, through the activity's window manager and display): those answer from the
// stand-in Screen. Every other call fails as it would off Android.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly string _className;
        readonly Dictionary<string, object> _fields = new Dictionary<string, object>();

        public AndroidJavaObject(string className, params object[] args)
        {
            if (className != "android.util.DisplayMetrics")
                throw new Exception("AndroidJavaObject " + className + ": Java is only there on Android");
            _className = className;
        }

        protected AndroidJavaObject(string className, bool bridge) { _className = className; }

        public void Call(string methodName, params object[] args)
        {
            if (_className != "display" || methodName != "getMetrics" || !(args[0] is AndroidJavaObject metrics))
                throw NoJava(methodName);
            metrics._fields["densityDpi"] = (int)Screen.dpi;
            metrics._fields["widthPixels"] = Screen.width;
            metrics._fields["heightPixels"] = Screen.height;
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            if (_className == "activity" && methodName == "getWindowManager")
                return (ReturnType)(object)new AndroidJavaObject("windowManager", true);
            if (_className == "windowManager" && methodName == "getDefaultDisplay")
                return (ReturnType)(object)new AndroidJavaObject("display", true);
            throw NoJava(methodName);
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) => throw NoJava(methodName);

        public FieldType Get<FieldType>(string fieldName) =>
            _fields.TryGetValue(fieldName, out var value) ? (FieldType)value : throw NoJava(fieldName);

        public FieldType GetStatic<FieldType>(string fieldName) =>
            _className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity"
                ? (FieldType)(object)new AndroidJavaObject("activity", true)
                : throw NoJava(fieldName);

        /// <summary>
        /// Releases nothing, as this stub holds no Java reference; Unity's Dispose frees the
        /// reference to the Java object.
        /// </summary>
        public void Dispose() { }

        static Exception NoJava(string member) => new Exception("Java member " + member + ": Java is only there on Android");
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true) { }
    }

    public static class AndroidJNI
    {
        public static IntPtr FindClass(string name) => throw new Exception("JNI FindClass " + name + ": Java is only there on Android");

        public static IntPtr GetStaticFieldID(IntPtr clazz, string name, string sig) => throw new Exception("JNI GetStaticFieldID " + name + ": Java is only there on Android");

        public static int GetStaticIntField(IntPtr clazz, IntPtr fieldID) => throw new Exception("JNI GetStaticIntField: Java is only there on Android");
    }
}
