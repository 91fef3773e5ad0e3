using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The quest panel: the current quest's title, description, progress and reward, with Claim,
/// skip-by-video and Close.
/// </summary>
public class QuestModalPanelController : MonoBehaviour
{
    private static QuestModalPanelController _instance;
    public static QuestModalPanelController Instance
    {
        get
        {
            if (!_instance)
                _instance = FindObjectOfType<QuestModalPanelController>();
            return _instance;
        }
    }

    public delegate void OnPanelClosedEvent();
    public event OnPanelClosedEvent OnPanelClosed;

    public GameObject panel;
    public Text titleText;
    public Text descriptionText;
    public Text progressText;
    public Text rewardText;
    public Text claimButtonText;
    public GameObject claimButton;
    public GameObject skipButton;

    void Update()
    {
        if (panel.activeSelf)
            Fill();
    }

    /// <summary>
    /// Opens the panel on the current quest, which counts as seen.
    /// </summary>
    public void Show()
    {
        Fill();
        panel.SetActive(true);
        QuestController.Instance.MarkSeen();
    }

    void Fill()
    {
        Quest quest = QuestController.Instance.questSaveData.currentQuest;
        LanguageController lc = LanguageController.Instance;
        titleText.text = lc.QUEST_MODAL_PANEL_TITLE;
        descriptionText.text = QuestController.Instance.GetDescription(quest);
        progressText.text = quest.percentageProgress + "%";
        rewardText.text = string.Format("{0} RP  {1} {2}", quest.rpReward.ToGoodString(true), quest.moneyReward.ToGoodString(true), lc.INGAME_MONEY);
        claimButtonText.text = lc.QUEST_MODAL_PANEL_CLAIM;
        claimButton.SetActive(quest.done);
        skipButton.SetActive(quest.skippable && !quest.done);
    }

    /// <summary>
    /// Pays the done quest and shows the next one.
    /// </summary>
    public void Claim()
    {
        QuestController.Instance.ClaimReward();
        Show();
    }

    public void Skip()
    {
        QuestController.Instance.SkipQuestWithAd();
    }

    public void Close()
    {
        panel.SetActive(false);
        if (OnPanelClosed != null)
            OnPanelClosed();
    }
}
