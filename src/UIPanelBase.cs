using UnityEngine;

public class UIPanelBase : MonoBehaviour
{
    protected virtual void Awake()
    {
        //a panel starts hidden; this first hiding does not go through Toggle.
        gameObject.SetActive(false);
    }

    protected virtual bool Toggle(bool isEnable)
    {
        gameObject.SetActive(isEnable);

        return isEnable;
    }

    public void Show()
    {
        Toggle(true);
    }

    public void Hide()
    {
        Toggle(false);
    }
}
