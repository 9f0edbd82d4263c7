/*
 * Scene component that configures the Core singleton from inspector fields once, then forwards
 * per-frame updates and quit events to a TimeController.
 */
using UnityEngine;

namespace ObvaNex
{
	public class ObvaNexBehaviour : MonoBehaviour
	{
		static ObvaNexBehaviour s_instance = null;

		public string appName;
		public string userData;
		public string serverUrl;
		public bool differentPlatforms;
		public int cacheHoursInterval;
		public bool debugMode;

		Core m_core;
		TimeController m_timeController;

		void Awake()
		{
			// Only the first instance survives: a later copy destroys its own GameObject, and the
			// first one persists across scene loads.
			if(s_instance != null) {
				Destroy(gameObject);
			} else {
				s_instance = this;
				DontDestroyOnLoad(gameObject);

				m_core = Core.Instance;
			    m_timeController = new TimeController();
				System.TimeSpan cacheInterval = new System.TimeSpan (cacheHoursInterval, 0, 0);

				// These are set before Init so that Init's own debug message obeys debugMode.
				m_core.DifferentPlatforms = differentPlatforms;
				m_core.DebugMode = debugMode;
				m_core.Init (serverUrl, appName, userData, cacheInterval);
			}
		}

        void Update()
        {
            m_timeController.Update(this);
        }

        void OnApplicationQuit()
        {
            m_timeController.OnApplicationQuit();
        }
    }
}
