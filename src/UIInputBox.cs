/// <summary>
/// An input panel whose static isActivated tells whether the instance set by its latest Awake is
/// shown.
/// </summary>
public class UIInputBox : UIPanelBase
{
    private static UIInputBox instance;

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
}
