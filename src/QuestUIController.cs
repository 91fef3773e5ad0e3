using UnityEngine;

/// <summary>
/// The quest notification on the main screen; tapping it opens the quest panel.
/// </summary>
public class QuestUIController : MonoBehaviour
{
    private static QuestUIController _instance;
    public static QuestUIController Instance
    {
        get
        {
            if (!_instance)
                _instance = FindObjectOfType<QuestUIController>();
            return _instance;
        }
    }

    public GameObject questNotification;

    public void ShowNotification(bool show)
    {
        questNotification.SetActive(show);
    }

    /// <summary>
    /// The notification's button.
    /// </summary>
    public void OnNotificationTapped()
    {
        QuestModalPanelController.Instance.Show();
    }
}
