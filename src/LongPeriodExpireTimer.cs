using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

namespace ObvaNex {
	/// <summary>
	/// Таймер для отсчета в долгих интервалах времени. 
	/// </summary>
	class LongPeriodExpireTimer : IDisposable {
		/// <summary>
		/// Unix-timestamp с момента окончания таймера.
		/// </summary>
		/// <value>The expire time.</value>
		public double expireTime {
			get {
				return m_expireTime;
			}
			set {
				m_expireTime = value;
				// Setting a past or current date only stores it; a pending coroutine keeps running
				// with its old interval.
				if (!expired) {
					// The coroutine waits the seconds left until the date, e.g. expiring at 1000
					// with current time 940 gives a 60-second wait.
					RestartTimer(m_expireTime - TimerUtils.CurrentTime);
				}
			}
		}
		private double m_expireTime;

		/// <summary>
		/// Закончился ли таймер.
		/// </summary>
		/// <value><c>true</c> if expired; otherwise, <c>false</c>.</value>
		public bool expired {
			get {
				// Uses the same clock as the setter, so expiry is judged against the stored date
				// rather than the coroutine.
				return TimerUtils.CurrentTime >= expireTime;
			}
		}

		private double m_timerInterval;
		private IEnumerator m_coroutineToRestart;
		/// <summary>
		/// Событие, возникающее когда заканчивается текущий интервал таймера.
		/// </summary>
		public Action timerIntervalExpireEvent;

		/// <summary>
		/// Устанавливает дату окончания таймера, считая от текущего времени и переданного интервала.
		/// </summary>
		/// <param name="value">Значение интервала, с помощью которого устанавливается дата окончания.</param>
		public void SetExpireTimeByInterval(TimeSpan value) {
			expireTime = TimerUtils.CurrentTime + value.TotalSeconds;
		}

		/// <summary>
		/// Корутина таймера, ожидает окончания интервала и вызывает событие.
		/// </summary>
		/// <returns>The coroutine.</returns>
		private IEnumerator Timer() {
			// The double interval is narrowed to float, so very long intervals lose sub-second
			// precision.
			yield return new WaitForSeconds((float)m_timerInterval);
			timerIntervalExpireEvent.SafeCall();
		}

		/// <summary>
		/// Останавливает таймер.
		/// </summary>
		private void Stop() {
			if (m_coroutineToRestart != null) {
				TimeController.RemoveCoroutine(m_coroutineToRestart);
				m_coroutineToRestart = null;
			}
		}

		private void Start() {
			m_coroutineToRestart = TimeController.RunCoroutine(Timer());
		}

		/// <summary>
		/// Перезапускает таймер.
		/// </summary>
		/// <param name="interval">Интервал таймера.</param>
		private void RestartTimer(double interval) {
			m_timerInterval = interval;
			// Stop before Start so that only one timer coroutine is ever tracked.
			Stop();
			Start();
		}

		/// <summary>
		/// Диспоузит таймер.
		/// </summary>
		public void Dispose() {
			Stop();
		}

		public override string ToString() {
			return TimerUtils.SecondsToDateTime(expireTime).ToString(CultureInfo.InvariantCulture);
		}
	}
}
