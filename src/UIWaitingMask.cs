/// <summary>
/// A waiting mask controlled statically: Show and ManuallyHide toggle the instance set by Awake,
/// and isActivated reports whether that instance is shown.
/// </summary>
public class UIWaitingMask : UIPanelBase
{
    private static UIWaitingMask instance;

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

    public static new void Show()
    {
        instance.Toggle(true);
    }

    public static void ManuallyHide()
    {
        instance.Toggle(false);
    }
}
