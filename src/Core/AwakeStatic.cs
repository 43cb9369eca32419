namespace OBTAVEL
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;

	/// <summary>
	/// Marks a static method that runs once when the game starts. AwakeAll, called by the game's
	/// start, runs every marked method of the loaded assemblies, those marked beforeScene first.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class AwakeStatic : Attribute
	{
		private static readonly HashSet<Type> done = new HashSet<Type>();

		public readonly bool beforeScene;

		public AwakeStatic(bool beforeScene)
		{
			this.beforeScene = beforeScene;
		}

		/// <summary>
		/// Records that the type has awoken, so that AwakeAll does not run its method again.
		/// </summary>
		public static void Done(Type type)
		{
			done.Add(type);
		}

		public static void AwakeAll()
		{
			var own = typeof(AwakeStatic).Assembly;
			var methods = AppDomain.CurrentDomain.GetAssemblies()
				.Where(a => a == own || a.GetReferencedAssemblies().Any(n => n.FullName == own.FullName))
				.SelectMany(a => a.GetTypes())
				.SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				.Where(m => m.IsDefined(typeof(AwakeStatic)))
				.OrderByDescending(m => m.GetCustomAttribute<AwakeStatic>().beforeScene)
				.ToList();
			foreach (var method in methods)
			{
				if (!done.Contains(method.DeclaringType))
				{
					method.Invoke(null, null);
					Done(method.DeclaringType);
				}
			}
		}
	}
}
