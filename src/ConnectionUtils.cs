/*
 * Checks internet access by fetching ping.txt from Core.Instance.Url on a TimeController coroutine
 * that races a timeout callback. The done and timeouted flags let only the first finisher call
 * onDone, and a timeout reports false.
 */
using System.Collections;
using UnityEngine;

namespace ObvaNex {
	public static class ConnectionUtils {
		public static void IsInternetAccessAvailable(System.Action<bool> onDone, float timeout = 2f) {
			TimeController.RunCoroutine(InternetCheckCoroutine(onDone, timeout));
		}

		private static IEnumerator InternetCheckCoroutine(System.Action<bool> onDone, float timeout) {
			bool done = false;
			bool timeouted = false;
			TimeController.AddCallback(timeout, () => {
				if (!done) {
					timeouted = true;
					onDone(false);
				}
			});
			var www = new WWW(Core.Instance.Url + "/ping.txt");
			yield return www;
			if (!timeouted) {
				done = true;
				onDone(string.IsNullOrEmpty(www.error));
			}
		}
	}
}
