namespace PridaVia
{
    /// <summary>
    /// The score of one round. A Perfect is worth 2 points, a Good or a Normal 1; each raises the
    /// combo and the hit count, a Miss ends the combo. The pass rate is Score × 100 / TotalScore,
    /// where the forms set TotalScore to 2 × the hittable notes. Each setter dispatches the event
    /// that the game forms refresh their counters on.
    /// </summary>
    public class ScoreData
    {
        private int mScore;
        private int mPerfectCount;
        private int mGoodCount;
        private int mNormalCount;
        private int mMissCount;
        private int mErrorCount;
        private int mProgress;

        public int TotalScore;
        public int TotalNodes;
        public int ComboCount;
        public int MaxComboCount;
        public int HitedCount;
        /// <summary>Seconds played</summary>
        public float Time;

        public int Score
        {
            get { return mScore; }
            set
            {
                mScore = value;
                GameEntry.Event.CommonEvent.Dispatch(CommonEventId.Eve_OnUpdateScore);
            }
        }

        public int PerfectCount
        {
            get { return mPerfectCount; }
            set { Hit(ref mPerfectCount, value, 2, CommonEventId.Eve_OnUpdatePerfectCount); }
        }

        public int GoodCount
        {
            get { return mGoodCount; }
            set { Hit(ref mGoodCount, value, 1, CommonEventId.Eve_OnUpdateGoodCount); }
        }

        public int NormalCount
        {
            get { return mNormalCount; }
            set { Hit(ref mNormalCount, value, 1, CommonEventId.Eve_OnUpdateNormalCount); }
        }

        public int MissCount
        {
            get { return mMissCount; }
            set
            {
                mMissCount = value;
                ComboCount = 0;
                GameEntry.Event.CommonEvent.Dispatch(CommonEventId.Eve_OnUpdateMissCount);
            }
        }

        public int ErrorCount
        {
            get { return mErrorCount; }
            set
            {
                mErrorCount = value;
                GameEntry.Event.CommonEvent.Dispatch(CommonEventId.Eve_ErrorCount);
            }
        }

        /// <summary>Percent of the song played, 0..100</summary>
        public int Progress
        {
            get { return mProgress; }
            set
            {
                mProgress = value;
                GameEntry.Event.CommonEvent.Dispatch(CommonEventId.Eve_OnUpdateSongTime);
            }
        }

        public int PassRate
        {
            get { return TotalScore > 0 ? Score * 100 / TotalScore : 0; }
        }

        /// <summary>
        /// Stores the count and counts the new hits into the combo and the hit count before the score
        /// and count events, since the forms read the count and the combo when the count event arrives.
        /// </summary>
        private void Hit(ref int count, int newCount, int points, ushort countEventId)
        {
            int hits = newCount - count;
            count = newCount;
            if (hits > 0)
            {
                ComboCount += hits;
                if (ComboCount > MaxComboCount)
                {
                    MaxComboCount = ComboCount;
                }
                HitedCount += hits;
                Score += hits * points;
            }
            GameEntry.Event.CommonEvent.Dispatch(countEventId);
        }

        /// <summary>
        /// Clears the values of a round.
        /// </summary>
        public virtual void Reset()
        {
            mScore = mPerfectCount = mGoodCount = mNormalCount = mMissCount = mErrorCount = mProgress = 0;
            TotalScore = TotalNodes = ComboCount = MaxComboCount = HitedCount = 0;
            Time = 0;
        }
    }

    /// <summary>
    /// The score of a PK round; the course and level stay through Reset, since they are chosen
    /// before it.
    /// </summary>
    public class PkScoreData : ScoreData
    {
        public PkCourse PkCourseType;
        public int GameLevel;
    }

    /// <summary>
    /// The score of a personal-course round; the category and level stay through Reset, since they
    /// are chosen before it.
    /// </summary>
    public class PersonScoreData : ScoreData
    {
        public PersonCourse PersonCourseType;
        public int GameLevel;
    }

    /// <summary>
    /// The score of a hit-nail round; the mode stays through Reset, since it is chosen before it.
    /// </summary>
    public class HitNailScoreData : ScoreData
    {
        public HitNailCourse HitNailCourseType;
    }
}
