// Stand-in for Unity's Java bridge: AndroidJavaObject, AndroidJavaClass, AndroidJavaProxy and
// AndroidJavaRunnable. The Java side is a C# stand-in (a class named like the Java class), and calls
// go both ways by method name, as they do through JNI.
namespace UnityEngine
{
	using System;
	using System.Linq;
	using System.Reflection;

	public delegate void AndroidJavaRunnable();

	public class AndroidJavaObject : IDisposable
	{
		private readonly object instance;
		private readonly Type type;

		internal AndroidJavaObject(object instance, Type type)
		{
			this.instance = instance;
			this.type = type;
		}

		public void Call(string methodName, params object[] args)
		{
			Invoke(type, instance, methodName, args);
		}

		protected object CallStaticMethod(string methodName, object[] args)
		{
			return Invoke(type, null, methodName, args);
		}

		public void Dispose()
		{
		}

		/// <summary>
		/// Calls the method of that name and argument count; an argument that the method takes as an
		/// AndroidJavaObject is handed over wrapped, as a Java object reaches C#.
		/// </summary>
		internal static object Invoke(Type type, object target, string methodName, object[] args)
		{
			var method = type.GetMethods().FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length && m.IsStatic == (target == null));
			if (method == null)
				throw new MissingMethodException(type.FullName, methodName);
			var parameters = method.GetParameters();
			for (int i = 0; i < args.Length; i++)
				if (parameters[i].ParameterType == typeof(AndroidJavaObject) && args[i] != null && !(args[i] is AndroidJavaObject))
					args[i] = new AndroidJavaObject(args[i], args[i].GetType());
			try
			{
				return method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException;
			}
		}
	}

	public sealed class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(null, FindClass(className))
		{
		}

		public void CallStatic(string methodName, params object[] args)
		{
			CallStaticMethod(methodName, args);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return (T)CallStaticMethod(methodName, args);
		}

		private static Type FindClass(string className)
		{
			var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).FirstOrDefault(t => t != null);
			if (type == null)
				throw new TypeLoadException("java.lang.ClassNotFoundException: " + className);
			return type;
		}
	}

	public class AndroidJavaProxy
	{
		public readonly string javaInterface;

		public AndroidJavaProxy(string javaInterface)
		{
			this.javaInterface = javaInterface;
		}

		/// <summary>The Java side's call into C#: runs this object's method of that name.</summary>
		public virtual object Invoke(string methodName, object[] args)
		{
			return AndroidJavaObject.Invoke(GetType(), this, methodName, args);
		}
	}
}
