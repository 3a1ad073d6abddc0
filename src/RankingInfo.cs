/*
 * Holds one ranking entry's text, game level and single flag, all set together by the constructor.
 */
using PridaVia;
using B1;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RankingInfo
{
    public string Text;
    public int GameLevel;
    public bool bIsSingle;
    public RankingInfo(string text, int gameLevel, bool isSingle)
    {
        Text = text;
        GameLevel = gameLevel;
        bIsSingle = isSingle;
    }
}
