/*
 * Keeps a flat list of service objects looked up by type. GetService returns the first registered
 * object assignable to T, or T's default when none matches, so registration order decides which
 * object wins when several match. PutService adds an object only if nothing assignable to T is
 * already registered.
 */
using System;
using System.Collections.Generic;

namespace torneTec.BusNavigator.MonitoringControl
{
    public class ServiceProvider : IServiceProvider
    {

        List<object> services = new List<object>();
        #region IServiceProvider Members

        public T GetService<T>()
        {
            foreach (object o in services)
            {
                if (o is T)
                {
                    return (T)o;
                }
            }
            return default(T);
        }

        public void Clear()
        {
            this.services.Clear();
        }

        private bool GetServiceInternal<T>(out T t)
        {
            foreach (object o in services)
            {
                if (o is T)
                {
                    t=((T)o);
                    return true;
                }
            }
            t = default(T);
            return false;
        }

        public void PutService<T>(T s)
        {

            // Null removes the services assignable to T.
            if (s == null)
            {
                for (int i = services.Count - 1; i >= 0; i--)
                {
                    if (services[i] is T)
                    {
                        services.RemoveAt(i);
                    }
                }
            }
            else
            {
                T t;
                // An existing match is never replaced. To swap a service, first call PutService
                // with null for T to remove every match, then put the new object.
                if (!this.GetServiceInternal<T>(out t))
                {
                    this.services.Add(s);
                }
            }
        }
        #endregion
    }
}
