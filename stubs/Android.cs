// Stand-in for the engine's Android bridge (AndroidJavaClass, AndroidJavaObject): there is no Java
// here, so objects keep what is called on them, and an activity's startActivity prints the intent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        private readonly List<KeyValuePair<string, object[]>> calls = new List<KeyValuePair<string, object[]>>();

        public AndroidJavaObject(string className, params object[] args)
        {
            ClassName = className;
        }

        public string ClassName { get; private set; }

        /// <summary>
        /// Calls that build an object (an intent's setters) return that object.
        /// </summary>
        public T Call<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            return this is T ? (T)(object)this : default(T);
        }

        public void Call(string methodName, params object[] args)
        {
            calls.Add(new KeyValuePair<string, object[]>(methodName, args));
            AndroidJavaObject intent = args.OfType<AndroidJavaObject>().FirstOrDefault();
            if (methodName == "startActivity" && intent != null)
            {
                Console.WriteLine("[android] startActivity " + intent.Describe());
            }
        }

        private string Describe()
        {
            List<string> parts = new List<string>();
            foreach (KeyValuePair<string, object[]> call in calls)
            {
                if (call.Key == "setAction")
                {
                    parts.Add("action=" + call.Value[0]);
                }
                else if (call.Key == "setType")
                {
                    parts.Add("type=" + call.Value[0]);
                }
                else if (call.Key == "putExtra")
                {
                    parts.Add(call.Value[0] + "=" + call.Value[1]);
                }
            }
            return string.Join(" | ", parts);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }

        /// <summary>
        /// An intent's ACTION_X and EXTRA_X constants follow Android's naming; any other static is
        /// an object of that name, such as the current activity.
        /// </summary>
        public T GetStatic<T>(string fieldName)
        {
            object value;
            if (fieldName.StartsWith("ACTION_"))
            {
                value = "android.intent.action." + fieldName.Substring(7);
            }
            else if (fieldName.StartsWith("EXTRA_"))
            {
                value = "android.intent.extra." + fieldName.Substring(6);
            }
            else
            {
                value = new AndroidJavaObject(fieldName);
            }
            return (T)value;
        }
    }
}
