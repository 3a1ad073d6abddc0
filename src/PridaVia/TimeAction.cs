using UnityEngine;

namespace PridaVia
{
    /// <summary>
    /// A timer: after the delay onStart runs and onUpdate gets the remaining count, which drops by
    /// one each interval; when it reaches zero onComplete runs. With a loop of 0 onComplete follows
    /// onStart at once.
    /// </summary>
    public class TimeAction
    {
        private float mDelayTime;
        private float mInterval;
        private int mLoop;
        private BaseAction mOnStart;
        private BaseAction<int> mOnUpdate;
        private BaseAction mOnComplete;

        private float mNextTime;
        private bool mStarted;
        private bool mRunning;

        public TimeAction Init(float delayTime, float interval, int loop, BaseAction onStart, BaseAction<int> onUpdate, BaseAction onComplete)
        {
            mDelayTime = delayTime;
            mInterval = interval;
            mLoop = loop;
            mOnStart = onStart;
            mOnUpdate = onUpdate;
            mOnComplete = onComplete;
            return this;
        }

        public TimeAction Run()
        {
            mStarted = false;
            mRunning = true;
            mNextTime = Time.time + mDelayTime;
            GameEntry.Time.RegisterTimeAction(this);
            return this;
        }

        public void Stop()
        {
            mRunning = false;
        }

        /// <summary>
        /// Returns false once the action is done or stopped.
        /// </summary>
        internal bool OnUpdate()
        {
            if (!mRunning || Time.time < mNextTime)
            {
                return mRunning;
            }
            if (!mStarted)
            {
                mStarted = true;
                mOnStart?.Invoke();
            }
            else
            {
                mLoop--;
            }
            if (mLoop > 0)
            {
                mOnUpdate?.Invoke(mLoop);
                mNextTime += mInterval;
                return true;
            }
            mRunning = false;
            mOnComplete?.Invoke();
            return false;
        }
    }
}
