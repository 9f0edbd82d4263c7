/*
 * Counts a period down by frame time, calls the callback once the count drops below zero, and
 * restarts from the constructor's period, even after Reset(newPeriod).
 */
using System;
using UnityEngine;

namespace ObvaNex
{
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

        public void Update(float deltaTime)
        {
            m_currentTime -= deltaTime;
            // Period 1 stepped by 0.5 reads 0.5, then 0, and fires on the third step; any
            // overshoot is dropped.
            if (m_currentTime < 0.0f)
            {
                m_callBack.Call();
                Reset();
            }
        }
    }
}
