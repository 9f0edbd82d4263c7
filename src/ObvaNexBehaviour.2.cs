using System;
using UnityEngine;

namespace ObvaNex
{
    /// <summary>
    /// Keeps its own typed action and passes null to the base, so only this override invokes it.
    /// Exceptions are logged rather than propagated to the caller.
    /// </summary>
    internal class ActionHolderWParam<T> : ActionHolder
    {
        private readonly Action<T> actionWParam;
        public T param;

        public ActionHolderWParam(float _timeToExecute, Action<T> _action, T param)
            : base(_timeToExecute, null)
        {
            actionWParam = _action;
            this.param = param;
        }

        public override void Call()
        {
            if (actionWParam != null)
            {
                try
                {
                    actionWParam(param);
                }
                catch (Exception e)
                {
                    Debug.LogError("Exception in delayed callback: " + e);
                }
            }
        }
    }

    internal class PeriodTimer
    {
        private readonly float m_period;
        private float m_currentTime;

        private readonly Action m_callBack;

        public PeriodTimer(float period, Action callBack)
        {
            m_period = period;
            m_callBack = callBack;

            Reset();
        }

        /// <summary>
        /// Changes only the current countdown. After the next firing the timer reverts to m_period.
        /// </summary>
        public void Reset(float newPeriod)
        {
            m_currentTime = newPeriod;
        }

        public void Reset()
        {
            m_currentTime = m_period;
        }

        public void Update()
        {
            Update(Time.deltaTime);
        }

        /// <summary>
        /// Fires once the remaining time drops below zero, then restarts from the full period and
        /// drops the overshoot. With period 1 and two 0.6 s frames, the time reaches -0.2, fires,
        /// and goes back to 1.
        /// </summary>
        public void Update(float deltaTime)
        {
            m_currentTime -= deltaTime;
            if (m_currentTime < 0.0f)
            {
                m_callBack.Call();
                Reset();
            }
        }
    }

    internal class TimerUtils
    {
        private const char Dot = '.';

        /// <summary>
        /// Seconds since DateTime.MinValue at local time when the class is first used. CurrentTime
        /// adds Time.time to this value.
        /// </summary>
        private static readonly double m_startInSeconds;

        public static double StartTime
        {
            get { return m_startInSeconds; }
        }

        public static double CurrentTime
        {
            get { return StartTime + Time.time; }
        }

        static TimerUtils()
        {
            m_startInSeconds = DateTimeToSeconds(DateTime.Now);
        }

        public static double DateTimeToSeconds(DateTime dateTime)
        {
            return TimeSpan.FromTicks(dateTime.Ticks).TotalSeconds;
        }

        public static DateTime SecondsToDateTime(double seconds)
        {
            var result = new DateTime();
            return result.Add(TimeSpan.FromSeconds(seconds));
        }

        public static DateTime GetDayBegin()
        {
            // The day boundary is 05:00 local time, not midnight.
            return DateTime.Today.AddHours(5);
        }

        private static string ConvertTimeSpan(string source, char from, char to)
        {
            if (source != null)
            {
                var sb = new System.Text.StringBuilder();

                bool dotted = false;
                foreach (char c in source)
                {
                    if (!dotted)
                    {
                        dotted = c == Dot;
                        sb.Append(c);
                        continue;
                    }

                    if (c == from)
                    {
                        sb.Append(to);
                    }
                    else
                        sb.Append(c);
                }

                return sb.ToString();
            }

            return null;
        }

        public static string TimeSpanToJson(TimeSpan timeSpan)
        {
            var data = ConvertTimeSpan(timeSpan.ToString(), ':', '.');
            return data;
        }

        public static TimeSpan TimeSpanFromJson(string text)
        {
            text = ConvertTimeSpan(text, '.', ':');
            return TimeSpan.Parse(text);
        }
    }
}
