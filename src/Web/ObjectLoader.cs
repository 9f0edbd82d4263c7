/*
 * Holds one T in memory, falling back first to the cache and then to a default while a background
 * server fetch runs; fetched results replace it, are cached and reach LoadedEvent.
 */
using System;
using UnityEngine;

namespace ObvaNex.Web
{
    internal class ObjectLoader<T> : Loader where T : class
    {
        public delegate T InitDefaultHandler();
        public InitDefaultHandler InitDefaultCallback;
        public Action<T> LoadedEvent;
        T m_obj;

        public ObjectLoader(string serializeKey, TimeSpan? interval = null) : base(serializeKey, interval) { }

        /// <summary>
        /// Each assignment also writes to the cache, so memory and cache stay in step.
        /// </summary>
        void SetObj(T obj)
        {
            m_obj = obj;
            SaveToCache(m_obj);
        }

        T InitDefault()
        {
            if (InitDefaultCallback != null)
                return InitDefaultCallback();

            return default(T);
        }

        void LoadFromServer()
        {
            Core.Instance.Debug(typeof(T).Name + " start loading from server");

            // The expiry window restarts when the request starts, not when it finishes.
            if (m_expireInterval != null)
                m_expireTime.SetExpireTimeByInterval((TimeSpan)m_expireInterval);

            ConnectionUtils.IsInternetAccessAvailable((bool internetAvailable) =>
            {
                if (internetAvailable)
                {
                    Load<T>((obj, isErrorExists) =>
                    {
                        // On error the held object is kept and LoadedEvent is not raised.
                        if (!isErrorExists)
                        {
                            SetObj(obj);
                            LoadedEvent.Call(obj);
                        }
                    });
                }
                else
                {
                    Core.Instance.Debug("internet - NOT Available");
                    // Listeners get default(T) here, not the object held in memory.
                    LoadedEvent.Call(default(T));
                }
            }, 2f);
        }

		public void Load()
		{
			m_obj = Get();
		}
		
        public T Get()
        {
            if (m_obj == null)
            {
                m_obj = LoadFromCache<T>();

                if (m_obj == null)
                {
                    // With nothing cached, the caller gets the default at once while the server
                    // load runs.
                    SetObj(InitDefault());
                    LoadFromServer();
                    return m_obj;
                }
            }

            // Also checked after a cache hit, so stale cached data is returned but refreshed.
            if (Expired)
            {
                LoadFromServer();
            }

            return m_obj;
        }
    }
}
