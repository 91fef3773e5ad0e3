using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The message box: a title, a text, an OK button and a second button.
/// </summary>
public class ModalPanelController : MonoBehaviour
{
    private static ModalPanelController _instance;
    public static ModalPanelController Instance
    {
        get
        {
            if (!_instance)
                _instance = FindObjectOfType<ModalPanelController>();
            return _instance;
        }
    }

    public GameObject modalPanelObject;
    public Text titleText;
    public Text bodyText;
    public Text okButtonText;
    public Text otherButtonText;

    private UnityAction closeAction;
    private UnityAction okAction;
    private UnityAction otherAction;

    /// <summary>
    /// Opens the box. The OK button, labelled OKButtonText (OK by default), runs noDelegate; the
    /// other button runs yesDelegate; the close button runs close when one is given. Every button
    /// closes the box. The two sizes are 0 wherever the game calls this, which keeps the panel's
    /// own sizes.
    /// </summary>
    public void Choice(string title, string text, UnityAction close, UnityAction yesDelegate, UnityAction noDelegate, int titleSize = 0, int textSize = 0, string OKButtonText = null)
    {
        titleText.text = title;
        bodyText.text = text;
        okButtonText.text = OKButtonText ?? LanguageController.Instance.MODAL_PANEL_OK;
        otherButtonText.text = LanguageController.Instance.INGAME_NO;
        closeAction = close;
        okAction = noDelegate;
        otherAction = yesDelegate;
        modalPanelObject.SetActive(true);
    }

    public void ClickOK() { Close(okAction); }

    public void ClickOther() { Close(otherAction); }

    public void ClickClose() { Close(closeAction); }

    void Close(UnityAction action)
    {
        modalPanelObject.SetActive(false);
        if (action != null)
            action();
    }
}
