using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The tutorial mentor's speech panel: one text at a time, Next for the following one.
/// </summary>
public class TutorialPanelController : MonoBehaviour
{
    private static TutorialPanelController _instance;
    public static TutorialPanelController Instance
    {
        get
        {
            if (!_instance)
                _instance = FindObjectOfType<TutorialPanelController>();
            return _instance;
        }
    }

    public GameObject tutorialPanel;
    public Text tutorialText;

    private string[] texts = new string[0];
    private int current;
    private UnityAction endAction;

    /// <summary>
    /// Shows the first text; endAction runs when Next is pressed on the last one.
    /// </summary>
    public void ShowTexts(UnityAction endAction, params string[] texts)
    {
        this.endAction = endAction;
        this.texts = texts;
        current = 0;
        tutorialText.text = texts[0];
        tutorialPanel.SetActive(true);
    }

    /// <summary>
    /// The panel's Next button.
    /// </summary>
    public void Next()
    {
        if (!tutorialPanel.activeSelf)
            return;
        current++;
        if (current < texts.Length)
        {
            tutorialText.text = texts[current];
            return;
        }
        tutorialPanel.SetActive(false);
        if (endAction != null)
            endAction();
    }
}
