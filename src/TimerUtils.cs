/*
 * Converts between DateTime and seconds counted from DateTime's zero tick. It anchors a clock at
 * the moment the class is first used. It also rewrites TimeSpan strings into a JSON form where
 * separators after the first dot become dots.
 */
using System;
using UnityEngine;

namespace ObvaNex
{
    internal class TimerUtils
    {
        private const char Dot = '.';

        private static readonly double m_startInSeconds;

        public static double StartTime
        {
            get { return m_startInSeconds; }
        }

        public static double CurrentTime
        {
            // Adds Unity's Time.time, the seconds since startup, to the wall-clock anchor taken in
            // the static constructor.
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
            return new DateTime().Add(TimeSpan.FromSeconds(seconds));
        }

        public static DateTime GetDayBegin()
        {
            // The day boundary is five in the morning local time, not midnight.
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
                    // Characters up to and including the first dot are copied unchanged, and only
                    // later ones are converted. For 1.02:03:04 the JSON form is 1.02.03.04. A span
                    // under a day, such as 02:03:04, has no leading dot and is left as it is.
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
            return ConvertTimeSpan(timeSpan.ToString(), ':', '.');
        }

        public static TimeSpan TimeSpanFromJson(string text)
        {
            return TimeSpan.Parse(ConvertTimeSpan(text, '.', ':'));
        }
    }
}
