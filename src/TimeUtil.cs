/// <summary>
/// Time formatting for the forms.
/// </summary>
public static class TimeUtil
{
    /// <summary>
    /// Seconds as hours, minutes and seconds: 3725 is "01:02:05".
    /// </summary>
    public static string ToTimeString(int seconds)
    {
        return string.Format("{0:D2}:{1:D2}:{2:D2}", seconds / 3600, seconds / 60 % 60, seconds % 60);
    }
}
