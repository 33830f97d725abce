// Stand-in for Unity's Android bridge: Java objects and classes are the C# types named as the Java classes.
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        Type type;
        object instance;

        protected AndroidJavaObject(Type type, object instance)
        {
            this.type = type;
            this.instance = instance;
        }

        public AndroidJavaObject(string className, params object[] args) : this(Find(className), null)
        {
            instance = Run(() => Activator.CreateInstance(type, Unwrap(args)));
        }

        internal static Type Find(string className)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = a.GetType(className);
                if (t != null) return t;
            }
            throw new Exception("AndroidJavaClass: no class " + className);
        }

        static object[] Unwrap(object[] args)
        {
            args = (object[])(args ?? new object[1]).Clone();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] is AndroidJavaObject) args[i] = ((AndroidJavaObject)args[i]).instance;
            }
            return args;
        }

        static object Run(Func<object> call)
        {
            try
            {
                return call();
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        object Invoke(string name, bool isStatic, object[] args)
        {
            args = Unwrap(args);
            // Static methods are always included in the search, so Call can reach them in this
            // stub. In Unity, Call finds only instance methods, and a static one needs CallStatic.
            foreach (MethodInfo m in type.GetMethods(BindingFlags.Public | BindingFlags.Static | (isStatic ? 0 : BindingFlags.Instance)))
            {
                ParameterInfo[] ps = m.GetParameters();
                bool fits = m.Name == name && ps.Length == args.Length;
                for (int i = 0; fits && i < ps.Length; i++)
                {
                    fits = args[i] == null ? !ps[i].ParameterType.IsValueType : ps[i].ParameterType.IsInstanceOfType(args[i]);
                }
                if (fits) return Run(() => m.Invoke(instance, args));
            }
            throw new Exception("AndroidJavaObject: no method " + type.FullName + "." + name + " with " + args.Length + " arguments");
        }

        static T As<T>(object r)
        {
            if (r == null) return default(T);
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(r.GetType(), r);
            return r is T ? (T)r : (T)Convert.ChangeType(r, typeof(T));
        }

        public void Call(string methodName, params object[] args) { Invoke(methodName, false, args); }
        public T Call<T>(string methodName, params object[] args) { return As<T>(Invoke(methodName, false, args)); }
        public void CallStatic(string methodName, params object[] args) { Invoke(methodName, true, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return As<T>(Invoke(methodName, true, args)); }

        /// <summary>
        /// Does nothing in this stub. In Unity, Dispose releases the reference held to the Java
        /// object.
        /// </summary>
        public void Dispose() { }

        public T GetStatic<T>(string fieldName)
        {
            FieldInfo f = type.GetField(fieldName, BindingFlags.Public | BindingFlags.Static);
            if (f == null) throw new Exception("AndroidJavaObject: no static field " + type.FullName + "." + fieldName);
            return As<T>(f.GetValue(null));
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(Find(className), null) { }
    }
}
