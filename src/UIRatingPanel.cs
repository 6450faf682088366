/*
 * A rating panel that a coroutine shows after a delay; a rate click submits the rating to
 * OnlineLevelChallengeManager and then hides the panel.
 */
using System.Collections;
using UnityEngine;

public class UIRatingPanel : UIPanelBase
{
    private static UIRatingPanel instance;

    protected override void Awake()
    {
        base.Awake();

        instance = this;
    }

    public static IEnumerator ShowRatingPanelCoroutine(float wait)
    {
        yield return new WaitForSeconds(wait);

        instance.Show();
    }

    #region Button Event
    public void OnRateClick(int rate)
    {
        OnlineLevelChallengeManager.SubmitRatting(rate);
        Hide();
    }
    #endregion
}
