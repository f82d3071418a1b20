// Stand-in for Unity's bridge to Java (AndroidJavaObject, AndroidJavaClass, AndroidJavaRunnable), written for this project: the Android phone behind it answers the calls the app makes and prints what it is asked to show or send.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public sealed class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    public class AndroidJavaObject : IDisposable
    {
        // The Java class of the object, and what the phone keeps in it (an intent's action, a uri's text...).
        internal string className;
        internal readonly Dictionary<string, object> fields = new Dictionary<string, object>();

        internal AndroidJavaObject() { }

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            // Only android.content.Intent can be constructed here, and any other class name throws
            // ClassNotFoundException, whereas Unity's AndroidJavaObject can construct any Java
            // class through JNI.
            if (className != "android.content.Intent") throw NoClass(className);
            // new Intent(), new Intent(action), new Intent(action, uri)
            if (args.Length > 0) fields["action"] = args[0];
            if (args.Length > 1) fields["data"] = args[1];
            if (args.Length > 2) throw NoMethod("<init>", args);
        }

        static AndroidJavaObject Make(string className, string key = null, object value = null)
        {
            var o = new AndroidJavaObject { className = className };
            if (key != null) o.fields[key] = value;
            return o;
        }

        internal static AndroidJavaException NoClass(string name)
        {
            return new AndroidJavaException("java.lang.ClassNotFoundException: " + name);
        }

        AndroidJavaException NoMethod(string method, object[] args)
        {
            return new AndroidJavaException("java.lang.NoSuchMethodError: no method with name='" + method + "' in class " + className
                + " taking " + args.Length + " argument(s)");
        }

        public void Call(string methodName, params object[] args) { Invoke(methodName, args); }

        public T Call<T>(string methodName, params object[] args) { return Result<T>(methodName, Invoke(methodName, args)); }

        public T CallStatic<T>(string methodName, params object[] args) { return Result<T>(methodName, InvokeStatic(methodName, args)); }

        public T GetStatic<T>(string fieldName)
        {
            if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity")
                return Result<T>(fieldName, Make("com.unity3d.player.UnityPlayerActivity"));
            throw new AndroidJavaException("java.lang.NoSuchFieldError: no static field with name='" + fieldName + "' in class " + className);
        }

        T Result<T>(string name, object value)
        {
            if (value == null) return default(T);
            if (value is T t) return t;
            throw new AndroidJavaException("java.lang.ClassCastException: " + className + "." + name + " does not return " + typeof(T).Name);
        }

        static string Text(object o)
        {
            var j = o as AndroidJavaObject;
            if (j != null && j.fields.TryGetValue("text", out object t)) return (string)t;
            return o == null ? null : o.ToString();
        }

        // What an intent is about: "<action> <data> <type>", leaving out what it lacks.
        string Describe()
        {
            var parts = new List<string>();
            foreach (string key in new[] { "action", "data", "type" })
                if (fields.TryGetValue(key, out object v) && v != null) parts.Add(Text(v));
            return string.Join(" ", parts);
        }

        object Invoke(string method, object[] args)
        {
            switch (className + "." + method)
            {
                case "com.unity3d.player.UnityPlayerActivity.getSystemService":
                    return (string)args[0] == "connectivity" ? Make("android.net.ConnectivityManager") : null;
                // The runnable runs at once on the calling thread here; on Android, runOnUiThread
                // called from Unity's main thread posts it to the UI thread and returns before it
                // runs.
                case "com.unity3d.player.UnityPlayerActivity.runOnUiThread":
                    ((AndroidJavaRunnable)args[0])();
                    return null;
                case "com.unity3d.player.UnityPlayerActivity.sendBroadcast":
                    Engine.Print("phone: broadcast " + ((AndroidJavaObject)args[0]).Describe());
                    return null;
                case "com.unity3d.player.UnityPlayerActivity.startActivity":
                    Engine.Print("phone: start activity " + ((AndroidJavaObject)args[0]).Describe());
                    return null;
                case "android.net.ConnectivityManager.getActiveNetworkInfo":
                    return Phone.network ? Make("android.net.NetworkInfo") : null;
                // Always true here, which holds only because a NetworkInfo is made just while
                // Phone.network is set; the Android NetworkInfo reports the network's actual
                // state.
                case "android.net.NetworkInfo.isConnectedOrConnecting":
                    return true;
                case "java.util.Locale.getLanguage":
                    return Phone.language;
                case "java.util.Locale.getCountry":
                    return Phone.country;
                case "android.widget.Toast.show":
                    Engine.Print("phone: toast " + fields["text"]);
                    return null;
                case "android.content.Intent.setType":
                    fields["type"] = args[0];
                    return this;
                case "android.content.Intent.setDataAndType":
                    fields["data"] = args[0];
                    fields["type"] = args[1];
                    return this;
            }
            throw NoMethod(method, args);
        }

        object InvokeStatic(string method, object[] args)
        {
            switch (className + "." + method)
            {
                case "java.util.Locale.getDefault":
                    return Make("java.util.Locale");
                case "android.widget.Toast.makeText":
                    return Make("android.widget.Toast", "text", Text(args[1]));
                case "android.net.Uri.parse":
                    return Make("android.net.Uri", "text", (string)args[0]);
            }
            throw new AndroidJavaException("java.lang.NoSuchMethodError: no static method with name='" + method + "' in class " + className);
        }

        /// <summary>
        /// Does nothing here, whereas Unity's AndroidJavaObject.Dispose releases the object's Java
        /// reference.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        // The classes the app names on this phone.
        static readonly HashSet<string> classes = new HashSet<string>
        {
            "com.unity3d.player.UnityPlayer", "android.net.ConnectivityManager", "java.util.Locale",
            "android.widget.Toast", "android.net.Uri", "android.content.Intent"
        };

        public AndroidJavaClass(string className)
        {
            // Only these six class names resolve here; Unity's AndroidJavaClass finds any class
            // that the app's Java classpath holds.
            if (!classes.Contains(className)) throw NoClass(className);
            this.className = className;
        }
    }
}
