// Stand-in for the Unity engine: device-only calls (full-screen movie, Java classes through AndroidJavaClass).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum FullScreenMovieControlMode
    {
        CancelOnInput
    }

    public static class Handheld
    {
        /// <summary>The path of the last movie played, or null.</summary>
        public static string lastMovie;

        static Handheld()
        {
            Engine.Resetting += () => lastMovie = null;
        }

        /// <summary>Records the movie and returns at once, as if the player closed it.</summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
        {
            lastMovie = path;
            return true;
        }
    }

    /// <summary>What the device throws for a Java class, field or method that does not exist.</summary>
    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// A Java object: a C# stand-in object, or for a class, the C# stand-in type whose public
    /// static members answer the Java statics.
    /// </summary>
    public class AndroidJavaObject
    {
        internal readonly Type standIn;
        internal readonly object instance;

        internal AndroidJavaObject(Type standIn, object instance)
        {
            this.standIn = standIn;
            this.instance = instance;
        }

        public T GetStatic<T>(string fieldName)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Static;
            object value;
            FieldInfo field = standIn.GetField(fieldName, flags);
            PropertyInfo property = standIn.GetProperty(fieldName, flags);
            if (field != null)
                value = field.GetValue(null);
            else if (property != null)
                value = property.GetValue(null);
            else
                throw new AndroidJavaException("java.lang.NoSuchFieldError: " + fieldName);
            if (typeof(T) == typeof(AndroidJavaObject) && value != null && !(value is AndroidJavaObject))
                value = new AndroidJavaObject(value.GetType(), value);
            return (T)value;
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Invoke(methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return (T)Invoke(methodName, args);
        }

        object Invoke(string methodName, object[] args)
        {
            args = args ?? new object[0];
            object[] passed = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                // Java objects reach the Java side as the objects they stand for.
                AndroidJavaObject javaObject = args[i] as AndroidJavaObject;
                passed[i] = javaObject != null && javaObject.instance != null ? javaObject.instance : args[i];
            }
            foreach (MethodInfo method in standIn.GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (method.Name == methodName && method.GetParameters().Length == passed.Length)
                    return method.Invoke(null, BindingFlags.DoNotWrapExceptions, null, passed, null);
            }
            throw new AndroidJavaException("java.lang.NoSuchMethodError: " + standIn.FullName + "." + methodName);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        /// <summary>The Java classes the device answers, by Java name.</summary>
        static readonly Dictionary<string, Type> classes = new Dictionary<string, Type>
        {
            { "com.unity3d.player.UnityPlayer", typeof(global::com.unity3d.player.UnityPlayer) },
            { "com.tallavex.services.FreeWheelController", typeof(global::com.tallavex.services.FreeWheelController) }
        };

        public AndroidJavaClass(string className) : base(Find(className), null)
        {
        }

        static Type Find(string className)
        {
            Type standIn;
            if (!classes.TryGetValue(className, out standIn))
                throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
            return standIn;
        }
    }
}
