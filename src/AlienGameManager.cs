using PridaVia;
using UnityEngine;

/// <summary>
/// The score of the game and king modes, with their hit windows. Progress follows the song while
/// it plays.
/// </summary>
public class AlienGameManager : MonoBehaviour
{
    public static AlienGameManager Instance { get; private set; }

    /// <summary>Hit windows in seconds</summary>
    public float PerfectTime = 0.03f;
    public float GoodTime = 0.06f;
    public float NormalTime = 0.15f;

    /// <summary>The character hurt on a miss; the scene has none here</summary>
    public AlienPlayer AlienPlayer;

    private ScoreData mData = new ScoreData();

    public int Score { get { return mData.Score; } set { mData.Score = value; } }
    public int PerfectCount { get { return mData.PerfectCount; } set { mData.PerfectCount = value; } }
    public int GoodCount { get { return mData.GoodCount; } set { mData.GoodCount = value; } }
    public int NormalCount { get { return mData.NormalCount; } set { mData.NormalCount = value; } }
    public int MissCount { get { return mData.MissCount; } set { mData.MissCount = value; } }
    public int ErrorCount { get { return mData.ErrorCount; } set { mData.ErrorCount = value; } }
    public int Progress { get { return mData.Progress; } set { mData.Progress = value; } }
    public int ComboCount { get { return mData.ComboCount; } }
    public int MaxComboCount { get { return mData.MaxComboCount; } }
    public int HitedCount { get { return mData.HitedCount; } }
    public int PassRate { get { return mData.PassRate; } }
    public int TotalNodes { get { return mData.TotalNodes; } set { mData.TotalNodes = value; } }
    public float Time { get { return mData.Time; } set { mData.Time = value; } }

    /// <summary>
    /// Setting the total score also refreshes the score display.
    /// </summary>
    public int TotalScore
    {
        get { return mData.TotalScore; }
        set
        {
            mData.TotalScore = value;
            GameEntry.Event.CommonEvent.Dispatch(CommonEventId.Eve_OnUpdateScore);
        }
    }

    private void Awake()
    {
        Instance = this;
    }

    private void Update()
    {
        if (GameEntry.Audio.IsBgPlaying && (int)GameEntry.Audio.BgProgress != mData.Progress)
        {
            Progress = (int)GameEntry.Audio.BgProgress;
        }
    }

    public void ResetGameData()
    {
        mData.Reset();
    }

    /// <summary>
    /// A beat was played; the scene's characters would move to it.
    /// </summary>
    public void OnBeatFrame()
    {
    }
}

/// <summary>
/// The player's character of the alien scene.
/// </summary>
public class AlienPlayer : MonoBehaviour
{
    /// <summary>
    /// The hurt animation on a miss.
    /// </summary>
    public void AnimHurt()
    {
    }
}
