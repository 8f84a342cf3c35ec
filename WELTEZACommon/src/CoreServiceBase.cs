using System;

namespace ZENRATOR
{
    /// <summary>
    /// Base Class for Singleton
    /// -> Lazy initialization
    /// -> Thread Safety
    /// -> High Performance due to Lazy utility
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class CoreServiceBase<T> : SingletonBase<T> where T : class
    {
    }

    /// <summary>
    /// Base Class for Singleton
    /// -> Lazy initialization
    /// -> Thread Safety
    /// -> High Performance due to Lazy utility
    /// </summary>
    /// <typeparam name="IT">Type of Interface</typeparam>
    /// <typeparam name="CT">Type of Concreate Class</typeparam>
    public class CoreServiceBase<IT, CT> : SingletonBase<IT, CT> where IT : class where CT : IT
    {
    }
}
