/*
 * Keeps the count of video tickets the player has left and shows it, together with the three pack
 * sizes, in localised labels. Every assignment to NumberOfTicketsLeft refreshes all four texts,
 * and Start fills them once with the initial values.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Video tickets: each one left skips a rewarded video and gives its reward at once.
/// </summary>
public class TicketsController : MonoBehaviour
{
    private static TicketsController _instance;
    public static TicketsController Instance
    {
        get
        {
            if (!_instance)
                _instance = FindObjectOfType<TicketsController>();
            return _instance;
        }
    }

    public int SmallAmount = 5;
    public int MediumAmount = 15;
    public int BigAmount = 40;

    public Text TicketsLeftText;
    public Text SmallAmountText;
    public Text MediumAmountText;
    public Text BigAmountText;

    private int _numberOfTicketsLeft;
    public int NumberOfTicketsLeft
    {
        get { return _numberOfTicketsLeft; }
        // Assigning the count always rewrites the labels, even when the value has not changed.
        set
        {
            _numberOfTicketsLeft = value;
            UpdateTexts();
        }
    }

    void Start()
    {
        UpdateTexts();
    }

    /// <summary>
    /// The pack sizes are only written as text here; changing SmallAmount, MediumAmount or
    /// BigAmount later shows up only after the next refresh.
    /// </summary>
    void UpdateTexts()
    {
        TicketsLeftText.text = string.Format(LanguageController.Instance.TICKETS_OFFER_PANEL_REMAINING, NumberOfTicketsLeft);
        SmallAmountText.text = SmallAmount + " " + LanguageController.Instance.TICKETS_OFFER_PANEL_TICKETS;
        MediumAmountText.text = MediumAmount + " " + LanguageController.Instance.TICKETS_OFFER_PANEL_TICKETS;
        BigAmountText.text = BigAmount + " " + LanguageController.Instance.TICKETS_OFFER_PANEL_TICKETS;
    }
}
