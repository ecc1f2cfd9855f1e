using System;
using System.Collections.Generic;

namespace Pelterix.EmbeddedTestBench.Core
{
    /// <summary>
    /// Locates a service.
    /// </summary>
    public static class ServiceLocator
    {
        /// <summary>
        /// Services are keyed by the exact type argument, so an instance stored with
        /// Set&lt;Derived&gt; is not found by Get&lt;Base&gt;. Set replaces any earlier instance
        /// for the same type.
        /// </summary>
        private static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        /// <summary>
        /// Sets a service instance.
        /// </summary>
        /// <typeparam name="T">
        /// The type the service will be assigned to.
        /// </typeparam>
        /// <param name="instance">
        /// The instance of the service.
        /// </param>
        public static void Set<T>(T instance) => services[typeof(T)] = instance;

        /// <summary>
        /// Gets a service that has been instantiated previously.
        /// </summary>
        /// <typeparam name="T">
        /// The type of the service.
        /// </typeparam>
        public static T Get<T>()
        {
            Type key = typeof(T);
            object result;

            // An unknown type gives default(T), which is null for reference types and cannot be
            // told apart from a stored null.
            return services.TryGetValue(key, out result) ? (T)result : default;
        }
    }
}
