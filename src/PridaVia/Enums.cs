namespace PridaVia
{
    public enum LogCategory
    {
        NORMAL,
        RESOURCE
    }

    public enum ResourceCategory
    {
        UIForm,
        UIItem,
        UISource,
        GamePrefab,
        AudioEf,
        AudioBg
    }

    /// <summary>
    /// The lower-case name is the remote and local folder name.
    /// </summary>
    public enum AssetCategory
    {
        THUMB,
        AUDIO,
        SCORE
    }

    public enum Language
    {
        Chinese,
        English
    }

    public enum UIShowStyle
    {
        NORMAL,
        CENTERTOBIG,
        FROMTOP,
        FROMBOTTOM,
        FROMLEFT,
        FROMRIGHT
    }

    public enum UIAnimType
    {
        Normal,
        Dap
    }

    public enum DialogFormType
    {
        Normal,
        Confirm,
        LogOut,
        ChangeNick
    }

    public enum StretchType
    {
        None,
        Width,
        Heigth,
        Native
    }

    /// <summary>
    /// 节拍器拍号
    /// </summary>
    public enum Meter : byte
    {
        OneFour,
        TwoFour,
        ThreeFour,
        FourQuarter
    }

    /// <summary>
    /// 节拍器音符; the value is also the tab index
    /// </summary>
    public enum Note : byte
    {
        Crotchet,
        Quaver,
        EightSixteen,
        SixteenEight,
        Tercet,
        Semiquaver,
        FrontDotted,
        BehindDotted
    }

    /// <summary>
    /// 节拍器控制
    /// </summary>
    public enum ConrolByte : byte
    {
    }

    /// <summary>
    /// Marks a MonoBehaviour that loads images with ILoadSpriteExt.LoadSprite.
    /// </summary>
    public interface ILoadSprite
    {
    }

    /// <summary>
    /// Marks a MonoBehaviour that uploads images with IUploadSpriteExt.
    /// </summary>
    public interface IUploadSprite
    {
    }
}
