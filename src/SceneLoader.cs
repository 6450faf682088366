/*
 * Goes back to the main menu by loading the scene named MainMenu.
 */
using UnityEngine.SceneManagement;

public static class SceneLoader
{
    public static void LoadMainmenuScene()
    {
        SceneManager.LoadScene("MainMenu");
    }
}
