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
}
