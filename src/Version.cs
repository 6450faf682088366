/// <summary>
/// The game's edition: LITE is 0 and FULL follows as 1.
/// </summary>
public enum Version
{
    LITE = 0,
    FULL
}
