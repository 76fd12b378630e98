/*
 * The CLR runs the nested class's static initializer once, creating the single shared T on first
 * Instance access.
 */
namespace SlimDXRenderSystem.Core
{
	public class Singleton<T> where T : class, new()
	{
		public Singleton() {}
		
		class SingletonCreator
		{
			static SingletonCreator() { }

			internal static readonly T instance = new T();
		}

		public static T Instance{
			get { return SingletonCreator.instance; }
		}
	}
}
