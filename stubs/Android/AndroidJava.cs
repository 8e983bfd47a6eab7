// The Android Java side (stand-in for the device and the SDKs): AndroidJavaClass and AndroidJavaObject call
// the stand-in Java classes of this folder by their Java names. Each call is logged with its arguments.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private readonly Type _class;
        private readonly object _instance;

        internal AndroidJavaObject(object instance) : this(instance.GetType(), instance) { }

        private protected AndroidJavaObject(Type javaClass, object instance)
        {
            _class = javaClass;
            _instance = instance;
        }

        public void Call(string methodName, params object[] args) => Invoke(_instance, methodName, args);
        public T Call<T>(string methodName, params object[] args) => (T)Invoke(_instance, methodName, args);
        public void CallStatic(string methodName, params object[] args) => Invoke(null, methodName, args);
        public T CallStatic<T>(string methodName, params object[] args) => (T)Invoke(null, methodName, args);

        public T GetStatic<T>(string fieldName)
        {
            var value = _class.GetField(fieldName, BindingFlags.Public | BindingFlags.Static).GetValue(null);
            return (T)(typeof(T) == typeof(AndroidJavaObject) ? new AndroidJavaObject(value) : value);
        }

        private object Invoke(object target, string methodName, object[] args)
        {
            Debug.Log($"[Java] {_class.FullName}.{methodName}({string.Join(", ", args.Select(a => a is string ? $"\"{a}\"" : a))})");
            var flags = BindingFlags.Public | (target == null ? BindingFlags.Static : BindingFlags.Instance);
            // The method is matched by name and argument count only, and the first match wins;
            // Unity resolves the Java overload by a signature built from the argument types.
            var method = _class.GetMethods(flags).First(m => m.Name == methodName && m.GetParameters().Length == args.Length);
            var result = method.Invoke(target, args);
            return result != null && result.GetType().IsClass && !(result is string) ? new AndroidJavaObject(result) : result;
        }

        /// <summary>
        /// Releases nothing, unlike Unity, where Dispose frees the Java reference that the object
        /// holds.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
            : base(typeof(AndroidJavaClass).Assembly.GetType(className) ?? throw new TypeLoadException("ClassNotFoundException: " + className), null) { }
    }
}
