using System;

namespace ZENRATOR
{
    // Singleton base classes with Lazy Initialization 
    public abstract class SingletonBase<T> where T : class
    {
        /// <summary>
        /// Lazy&lt;T&gt; defaults to thread-safe creation, so the instance is built once, on first
        /// access to Instance.
        /// </summary>
        private static readonly Lazy<T> _instance = new Lazy<T>(() => CreateSingletonInstance());

        protected SingletonBase() { }

        public static T Instance { get { return _instance.Value; } }

        private static T CreateSingletonInstance()
        {
            // Passing true allows a non-public constructor, so T can keep its constructor private.
            return Activator.CreateInstance(typeof(T), true) as T;
        }
    }
    
    /// <summary>
    /// singleton base class for an Interface type and another concrete class type
    /// IT for interface type and CT for concrete class type. IT is the pointer return to code and CT is the class instance create 
    /// </summary>
    /// <typeparam name="IT">interface type</typeparam>
    /// <typeparam name="CT">class type</typeparam>
    public abstract class SingletonBase<IT, CT> where IT : class where CT : IT
    {
        private static readonly Lazy<IT> _instance = new Lazy<IT>(() => CreateSingletonInstance());

        protected SingletonBase() { }

        public static IT Instance { get { return _instance.Value; } }

        private static IT CreateSingletonInstance()
        {
            // CT is what gets created, but callers only see it as IT. CT may keep its constructor
            // private.
            return Activator.CreateInstance(typeof(CT), true) as IT;
        }
    }
}
