// Stands in for the engine's device-side pieces: Animation (plays for a fixed simulated time), Renderer and
// Material, GUIText, the Android Java bridge (AndroidJavaClass/AndroidJavaObject/AndroidJNI:
// each call is logged and answered with a default), and the immediate-mode GUI, GUILayout, GUISkin, GUIStyle
// (FontStyle is in Values.cs), which are only compiled (nothing draws them).
using System;
using System.Linq;

namespace UnityEngine
{
    public class Animation : Behaviour
    {
        internal const float PlayTime = 1f;
        float until = float.NegativeInfinity;
        public bool isPlaying => Time.time < until;
        public bool Play() { until = Time.time + PlayTime; return true; }
        public bool Play(string animation) => Play();
    }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        Material mat;
        public Material material
        {
            get { if (mat == null) mat = new Material(); return mat; }
            set { mat = value; }
        }
    }

    public class GUIText : Behaviour
    {
        public string text = "";
        internal override string Describe() => text;
    }

    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            if (!(this is AndroidJavaClass)) Log("new", args);
        }

        protected void Log(string what, object[] args)
        {
            Debug.Log("[android] " + className + "." + what + "(" + string.Join(", ", (args ?? new object[0]).Select(a => a == null ? "null" : a.ToString())) + ")");
        }

        // A Java call's answer: the type's default, or a fresh stand-in object for object results.
        protected T Answer<T>(string what)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(className + "." + what);
            if (typeof(T) == typeof(string)) return (T)(object)"";
            return default(T);
        }

        public void Call(string methodName, params object[] args) { Log(methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { Log(methodName, args); return Answer<T>(methodName); }
        public T Get<T>(string fieldName) { Log("get " + fieldName, null); return Answer<T>(fieldName); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { Log("class", null); }
    }

    public static class AndroidJNI
    {
        public static int AttachCurrentThread() { Debug.Log("[android] AndroidJNI.AttachCurrentThread()"); return 0; }
    }

    public class GUIStyle
    {
        public int fontSize;
        public FontStyle fontStyle;
    }

    public class GUISkin
    {
        public GUIStyle button = new GUIStyle();
    }

    public sealed class GUILayoutOption { }

    public static class GUI
    {
        public static GUISkin skin = new GUISkin();
    }

    public static class GUILayout
    {
        // Nothing is drawn, so no button is ever pressed.
        public static bool Button(string text, params GUILayoutOption[] options) => false;
        public static GUILayoutOption Height(float height) => new GUILayoutOption();
    }
}
