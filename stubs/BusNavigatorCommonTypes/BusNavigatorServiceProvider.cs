// Stands in for the host's service registry (torneTec.BusNavigator.BusNavigatorCommonTypes.BusNavigatorServiceProvider).
using System;
using System.Collections.Generic;

namespace torneTec.BusNavigator.BusNavigatorCommonTypes
{
    /// <summary>
    /// The host registers its services here; the control asks for them with GetService.
    /// </summary>
    public static class BusNavigatorServiceProvider
    {
        private static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        /// <summary>Registers (or replaces) the service for T; null removes it.</summary>
        public static void Register<T>(T service) where T : class
        {
            lock (services)
            {
                if (service == null)
                    services.Remove(typeof(T));
                else
                    services[typeof(T)] = service;
            }
        }

        /// <summary>The service registered for T, or null when none is registered.</summary>
        public static T GetService<T>() where T : class
        {
            object service;
            lock (services)
            {
                services.TryGetValue(typeof(T), out service);
            }
            return (T)service;
        }
    }
}
