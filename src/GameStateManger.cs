/// <summary>
/// Holds the game's current state, which changes only through ChangeStateTo; the enum has one mode.
/// </summary>
public static class GameStateManger
{
    public enum GameState
    {
        OnlineLevelChallengeMode
    }

    public static GameState currentState { get; private set; }

    public static void ChangeStateTo(GameState state)
    {
        currentState = state;
    }
}
