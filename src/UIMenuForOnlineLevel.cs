/*
 * A menu panel for online level challenges: opening it stops the challenge, closing it refreshes
 * the game, its buttons load the previous level or skip and then hide the panel, and it can show
 * or hide an info object.
 */
using UnityEngine;

public class UIMenuForOnlineLevel : UIPanelBase
{
    #region Data Region
    public GameObject infoObjsGO;
    #endregion

    /// <summary>
    /// Set in Awake, so the panel that wakes last owns it.
    /// </summary>
    public static UIMenuForOnlineLevel instance;

    protected override void Awake()
    {
        base.Awake();

        instance = this;
    }

    protected override bool Toggle(bool isEnable)
    {
        // The manager is called before the base toggle runs.
        if (isEnable == true)
        {
            OnlineLevelChallengeManager.Stop();
        }
        else
        {
            OnlineLevelChallengeManager.RefreshGame();
        }

        return base.Toggle(isEnable);
    }

    #region Button Event
    public void OnPlayLastClick()
    {
        OnlineLevelChallengeManager.LoadPreviousLevel();
        Hide();
    }

    public void OnSkipClick()
    {
        OnlineLevelChallengeManager.OnSkip();
        Hide();
    }

    public void ShowInfo()
    {
        // Nothing happens when no info object is assigned or it is already shown.
        if (infoObjsGO == null || infoObjsGO.activeSelf == true)
        {
            return;
        }

        infoObjsGO.SetActive(true);
    }

    public void HideInfo()
    {
        if (infoObjsGO == null || infoObjsGO.activeSelf == false)
        {
            return;
        }

        infoObjsGO.SetActive(false);
    }
    #endregion
}
