/*
 * Serves one message box: ShowNotification stores the callback, message and title on the instance
 * and shows it, and OnOkClick hides the box, then runs the stored callback.
 */
using System;
using System.Collections;

public class UIMessageBoxController : UIPanelBase
{
    private static UIMessageBoxController instance;

    private EventDelegate onOk;

    public string message { get; private set; }
    public string title { get; private set; }

    public static bool isActivated
    {
        get
        {
            return instance && instance.gameObject.activeSelf;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        instance = this;
    }

    public static void ShowNotification(EventDelegate onOk, string message, string title)
    {
        instance.onOk = onOk;
        instance.message = message;
        instance.title = title;

        instance.Show();
    }

    /// <summary>
    /// The predicate is checked once per frame, and the notification is shown on the first frame it
    /// holds.
    /// </summary>
    public static IEnumerator ShowNotificationAfterPredicateIsTrue<T>(Func<T, bool> predicate, T arg, EventDelegate onOk, string message, string title)
    {
        while (predicate(arg) == false)
        {
            yield return null;
        }

        ShowNotification(onOk, message, title);
    }

    #region Button Event
    public void OnOkClick()
    {
        // The box is hidden before the callback runs, so a callback that calls ShowNotification
        // leaves the box shown again.
        Hide();

        if (onOk != null)
        {
            onOk.Execute();
        }
    }
    #endregion
}
