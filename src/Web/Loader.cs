using System;
using System.Collections;
using UnityEngine;

namespace ObvaNex.Web
{
    /// <summary>
    /// Loads an object from the config server as serializeKey + ".json" and caches it in obscured
    /// prefs under serializeKey. The expiry is kept in memory only, so each start refreshes once.
    /// </summary>
    internal class Loader
    {
        private readonly string m_serializeKey;
        protected readonly TimeSpan? m_expireInterval;
        protected readonly LongPeriodExpireTimer m_expireTime = new LongPeriodExpireTimer();

        public Loader(string serializeKey, TimeSpan? interval)
        {
            m_serializeKey = serializeKey;
            m_expireInterval = interval;
        }

        protected bool Expired
        {
            get { return m_expireTime.expired; }
        }

        protected void SaveToCache(object obj)
        {
            TryCatchObscuredPrefs.SaveObject(m_serializeKey, obj);
        }

        protected T LoadFromCache<T>()
        {
            return TryCatchObscuredPrefs.LoadObject<T>(m_serializeKey);
        }

        /// <summary>
        /// onDone gets the parsed object and false, or default(T) and true when the request fails
        /// or the answer does not parse.
        /// </summary>
        protected void Load<T>(Action<T, bool> onDone)
        {
            TimeController.RunCoroutine(LoadCoroutine(onDone));
        }

        private IEnumerator LoadCoroutine<T>(Action<T, bool> onDone)
        {
            Core core = Core.Instance;
            string folder = core.DifferentPlatforms ? core.PlatformStr + "/" : "";
            var www = new WWW(core.Url + "/" + folder + m_serializeKey + ".json");
            yield return www;

            T obj = default(T);
            string error = www.error;
            if (string.IsNullOrEmpty(error))
            {
                try
                {
                    obj = JSON.Parse<T>(www.text);
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
            }

            bool isErrorExists = !string.IsNullOrEmpty(error);
            if (isErrorExists)
                core.Error(m_serializeKey + " is not loaded: " + error);
            onDone(obj, isErrorExists);
        }
    }
}
