/// <summary>
/// The tests expect LITE to cap online play at five levels a day.
/// </summary>
public static class GameManager
{
    //This build is the Lite version.
    public static Version version = Version.LITE;
}
