/// <summary>
/// The score player of the spectrum mode: the four-line player, counting into the normal-mode
/// score.
/// </summary>
public class NotationPlayerSpectrum : NotationPlayerPerson
{
    protected override PridaVia.ScoreData ScoreData
    {
        get { return PridaVia.GameEntry.Data.Cache.CurrentNormalModeData; }
    }
}
