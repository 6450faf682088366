public static class LocalizeHelper
{
    ///<summary>
    /// The texts are written in English, the game's only language.
    ///</summary>
    public static string Localize(string text, params object[] args)
    {
        return string.Format(text, args);
    }
}
