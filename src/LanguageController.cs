/*
 * Chooses the game's display language at startup, lets the player step through or set it, and
 * stores every translated UI string in a public field for other scripts to read. Awake registers
 * OnLanguageChange with the SmartLocalization LanguageManager before it picks a language, so each
 * language switch refills the string fields from the manager and then calls
 * UIController.Instance.UpdateEverything. currentPair holds the chosen code and display name.
 * Awake, ChangeLanguage, SetLanguage and the fallback coroutine started in Start each write it and
 * tell the manager which language to load. GetPartString and GetBuildingString map game enums to
 * loaded strings, and GetSponsorString reads sponsor names from StateController.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using SmartLocalization;
using UnityEngine.UI;
using System;

/// <summary>
/// Unity runs Awake on this component before Start, so currentPair is already chosen when Start
/// writes the label and launches the fallback check. Other scripts reach the component through the
/// static Instance property.
/// </summary>
public class LanguageController : MonoBehaviour {

    /// <summary>
    /// Holds the result of the scene search in Instance. It starts null and is filled on first
    /// access, so no script has to assign it.
    /// </summary>
    private static LanguageController _instance;
    /// <summary>
    /// The selected language as a (code, display name) pair taken from availableLanguages.
    /// ChangeLanguage(bool) finds its position with Array.IndexOf, which compares both strings by
    /// value, so it must match an entry exactly to keep its place in the cycle. When Awake fails
    /// before assigning it, both parts stay null, and the coroutine later treats that as "not
    /// loaded".
    /// </summary>
    public KeyValuePair<string, string> currentPair;

    /// <summary>
    /// Code used only when startWithDefaultLanguage is true. Awake passes it through the same
    /// split-and-match steps as the device culture: "de-AT" becomes "de", and an unlisted code ends
    /// in English.
    /// </summary>
    public string defaultLanguage;
    /// <summary>
    /// When true, Awake skips both Chinese system-language checks and the device culture, and
    /// starts from defaultLanguage instead.
    /// </summary>
    public bool startWithDefaultLanguage;

    /// <summary>
    /// Fixed list of selectable languages. Keys are the codes handed to
    /// LanguageManager.ChangeLanguage, and values are the names shown in the currentLanguage label.
    /// The order sets the order for next and previous cycling, and index 0 (English) is the
    /// fallback used by SetLanguage and the coroutine. Only the two Chinese entries carry a region
    /// suffix, which is why Awake keeps the full code when it starts with "zh".
    /// </summary>
    public KeyValuePair<string, string>[] availableLanguages
    = new KeyValuePair<string, string>[]{
        new KeyValuePair<string, string>("en", "English"),
        new KeyValuePair<string, string>("pl", "Polski"),
        new KeyValuePair<string, string>("de", "Deutsch"),
        new KeyValuePair<string,string>("nl", "Nederlands"),
        new KeyValuePair<string, string>("it", "Italiano"),
        new KeyValuePair<string, string>("pt", "Português"),
        new KeyValuePair<string, string>("es", "Español"),
        new KeyValuePair<string, string>("ru", "Pусский"),
        new KeyValuePair<string, string>("tr", "Türkçe"),
        new KeyValuePair<string, string>("fr", "Français"),
        new KeyValuePair<string,string>("uk", "Yкраїнський"),
        new KeyValuePair<string,string>("ko", "한국어"),
        new KeyValuePair<string,string>("id", "bahasa Indonesia"),
        new KeyValuePair<string,string>("zh-CN", "中文 (简体)"),
        new KeyValuePair<string,string>("zh-TW", "中文(繁體)")
};

    //keys from language file
    [HideInInspector]
    public string BUILDING_UPGRADES_PAINT_GARAGE;
    /// <summary>
    /// Each string field in this block is null until OnLanguageChange first runs, then holds the
    /// trimmed text for one language-file key. HideInInspector keeps them out of the Inspector,
    /// while public access lets other scripts read the current translation directly.
    /// </summary>
    [HideInInspector]
    public string BUILDING_UPGRADES_DYNO;
    [HideInInspector]
    public string BUILDING_UPGRADES_GARAGE;
    [HideInInspector]
    public string BUILDING_UPGRADES_WIND_TUNNEL;
    [HideInInspector]
    public string BUILDING_UPGRADES_OFFICE;

    /// <summary>
    /// Upgrade panel labels, filled from keys under "UpgradePanels".
    /// </summary>
    [HideInInspector]
    public string UPGRADEPANELS_CURRENT_PS;
    [HideInInspector]
    public string UPGRADEPANELS_CURRENT_PT;
    [HideInInspector]
    public string UPGRADEPANELS_NEXT_BONUS_PER_SEC;
    [HideInInspector]
    public string UPGRADEPANELS_NEXT_BONUS_PER_TAP;
    [HideInInspector]
    public string UPGRADEPANELS_CURRENT_BONUS;
    [HideInInspector]
    public string UPGRADEPANELS_LVL;
    [HideInInspector]
    public string UPGRADEPANELS_ADD;
    [HideInInspector]
    public string UPGRADEPANELS_BUY;
    [HideInInspector]
    public string UPGRADEPANELS_PER_TAP;
    [HideInInspector]
    public string UPGRADEPANELS_PER_SEC;

    /// <summary>
    /// Office panel labels, filled from the "OfficeUpgradePanel" keys. They are loaded in the
    /// middle of the upgrade panel block in OnLanguageChange.
    /// </summary>
    [HideInInspector]
    public string OFFICE_UPGRADE_CURRENT_BONUS;
    [HideInInspector]
    public string OFFICE_UPGRADE_ADD_BONUS;

    /// <summary>
    /// Car part names. GetPartString picks one of these per Parts value, so each new part needs a
    /// field here, a load line in OnLanguageChange and a case in that switch.
    /// </summary>
    [HideInInspector]
    public string CAR_UPGRADE_PANEL_FTIRES;
    [HideInInspector]
    public string CAR_UPGRADE_PANEL_FSUS;
    [HideInInspector]
    public string CAR_UPGRADE_PANEL_STEERING;
    [HideInInspector]
    public string CAR_UPGRADE_PANEL_EXHAUST;
    [HideInInspector]
    public string CAR_UPGRADE_PANEL_RSUS;
    [HideInInspector]
    public string CAR_UPGRADE_PANEL_ELECTRONICS;
    [HideInInspector]
    public string CAR_UPGRADE_PANEL_RTIRES;
    [HideInInspector]
    public string CAR_UPGRADE_PANEL_COOLING;
    [HideInInspector]
    public string CAR_UPGRADE_PANEL_CHASSIS;
    [HideInInspector]
    public string CAR_UPGRADE_PANEL_FWING;
    [HideInInspector]
    public string CAR_UPGRADE_PANEL_FLUIDS;
    [HideInInspector]
    public string CAR_UPGRADE_PANEL_BRAKES;
    [HideInInspector]
    public string CAR_UPGRADE_PANEL_GEARBOX;
    [HideInInspector]
    public string CAR_UPGRADE_PANEL_RWING;
    [HideInInspector]
    public string CAR_UPGRADE_PANEL_ERS;
    [HideInInspector]
    public string CAR_UPGRADE_PANEL_AERODYNAMICS;
    [HideInInspector]
    public string CAR_UPGRADE_PANEL_ENGINE;
    [HideInInspector]
    public string CAR_UPGRADE_PANEL_TURBO;
    [HideInInspector]
    public string CAR_UPGRADE_PANEL_DIFFUSER;

    /// <summary>
    /// General in-game messages, all filled from "Ingame" keys.
    /// </summary>
    [HideInInspector]
    public string INGAME_NO;
    [HideInInspector]
    public string INGAME_BUILDING_UNLOCK_TEXT_PAINT;
    [HideInInspector]
    public string INGAME_BUILDING_UNLOCK_TEXT_DYNO;
    [HideInInspector]
    public string INGAME_WELCOME_AGAIN;
    [HideInInspector]
    public string INGAME_THANKS;
    [HideInInspector]
    public string INGAME_SORRY;
    [HideInInspector]
    public string INGAME_NEED_TWO_CARS_PAINT;
    [HideInInspector]
    public string INGAME_NEED_TWO_CARS_DYNO;
    [HideInInspector]
    public string INGAME_BUYBUILDING;
    [HideInInspector]
    public string INGAME_COST;
    [HideInInspector]
    public string INGAME_NOTHING;
    [HideInInspector]
    public string INGAME_STEAM;
    [HideInInspector]
    public string INGAME_OH_OK;

    /// <summary>
    /// Texts shown on return to the game, loaded from "Ingame.WelcomeBack",
    /// "Ingame.YouEarnedWhileGone" and "Ingame.HeresYourReward".
    /// </summary>
    [HideInInspector]
    public string INGAME_WELCOME_BACK;
    [HideInInspector]
    public string INGAME_YOU_EARNED_WHILE_GONE;
    [HideInInspector]
    public string INGAME_HERES_YOUR_REWARD;

    [HideInInspector]
    public string INGAME_AD_REWARD;

    [HideInInspector]
    public string INGAME_ITS_ANOHTER_DAY;


    /// <summary>
    /// Offer texts, loaded from "Ingame.BuyOffer1" through "Ingame.BuyOffer4", plus the
    /// "BuyOffer1NEW" variant.
    /// </summary>
    [HideInInspector]
    public string INGAME_BUY_OFFER_1;
    [HideInInspector]
    public string INGAME_BUY_OFFER_1_NEW;
    [HideInInspector]
    public string INGAME_BUY_OFFER_2;
    [HideInInspector]
    public string INGAME_BUY_OFFER_3;
    [HideInInspector]
    public string INGAME_BUY_OFFER_4;
    [HideInInspector]
    public string INGAME_OFFER_FOR_YOU;
    [HideInInspector]
    public string INGAME_GREAT_TO_HAVE_YOU;
    [HideInInspector]
    public string INGAME_YOU_SCORED;
    [HideInInspector]
    public string INGAME_YEAH_SURE;
    [HideInInspector]
    public string INGAME_SURE;
    [HideInInspector]
    public string INGAME_RESET_BONUS;
    [HideInInspector]
    public string INGAME_NO_BONUS;
    [HideInInspector]
    public string INGAME_ARE_YOU_SURE;
    [HideInInspector]
    public string INGAME_ARE_YOU_SURE_TO_RESET;
    [HideInInspector]
    public string INGAME_ARE_YOU_SURE_TO_RESET_NO_BONUS;
    [HideInInspector]
    public string INGAME_GIVE_ME_BONS;
    [HideInInspector]
    public string INGAME_RESEARCH_POINTS;
    [HideInInspector]
    public string INGAME_MONEY;
    [HideInInspector]
    public string INGAME_DRIVE;
    [HideInInspector]
    public string INGAME_ARE_YOU_SURE_TO_RESET_YEAR;
    [HideInInspector]
    public string INGAME_YOUR_ONDA_BROKE_DOWN_AGAIN;
    [HideInInspector]
    public string INGAME_DRIVE_WAIT_EXPLAIN;

    /// <summary>
    /// Help texts from the "HelpUI" keys. These include per-part texts for the tires, suspension,
    /// wings and aerodynamics.
    /// </summary>
    [HideInInspector]
    public string HELPUI_RESEARCH_POINTS;
    [HideInInspector]
    public string HELPUI_MONEY;
    [HideInInspector]
    public string HELPUI_GARAGE;
    [HideInInspector]
    public string HELPUI_WIND_TUNNEL;
    [HideInInspector]
    public string HELPUI_OFFICE;
    [HideInInspector]
    public string HELPUI_DRIVE;
    [HideInInspector]
    public string HELPUI_FTIRES;
    [HideInInspector]
    public string HELPUI_FSUS;
    [HideInInspector]
    public string HELPUI_RSUS;
    [HideInInspector]
    public string HELPUI_RTIRES;
    [HideInInspector]
    public string HELPUI_FWING;
    [HideInInspector]
    public string HELPUI_RWING;
    [HideInInspector]
    public string HELPUI_AERODYNAMICS;
    [HideInInspector]
    public string HELPUI_PART;
    [HideInInspector]
    public string HELPUI_YEAR2016NO;
    [HideInInspector]
    public string HELPUI_YEAR2016YES;
    [HideInInspector]
    public string HELPUI_YEAR2017;

    /// <summary>
    /// Modal dialog button captions from "ModalPanel.Yes" and "ModalPanel.OK".
    /// </summary>
    [HideInInspector]
    public string MODAL_PANEL_YES;
    [HideInInspector]
    public string MODAL_PANEL_OK;

    /// <summary>
    /// Shop panel captions from "ShopPanel.Buy" and "ShopPanel.GetMoney".
    /// </summary>
    [HideInInspector]
    public string SHOP_PANEL_BUY;
    [HideInInspector]
    public string SHOP_PANEL_GET_MONEY;

    /// <summary>
    /// Loaded from the key "MoneyOfferPanel.Ammount", spelled as the field is.
    /// </summary>
    [HideInInspector]
    public string MONEY_OFFER_PANEL_AMMOUNT;

    /// <summary>
    /// Notification strings from the "Notify" keys. The title, middle and front fields come in
    /// numbered or typed variants, and each has its own key.
    /// </summary>
    [HideInInspector]
    public string NOTIFY_TITLE1;
    [HideInInspector]
    public string NOTIFY_TITLE2;
    [HideInInspector]
    public string NOTIFY_TITLE3;
    [HideInInspector]
    public string NOTIFY_TITLE4;


    [HideInInspector]
    public string NOTIFY_MIDDLERP;
    [HideInInspector]
    public string NOTIFY_MIDDLEMONEY;
    [HideInInspector]
    public string NOTIFY_MIDDLERPMONEY;
    [HideInInspector]
    public string NOTIFY_MIDDLENONE;
    [HideInInspector]
    public string NOTIFY_BACK;

    [HideInInspector]
    public string NOTIFY_FRONT1;
    [HideInInspector]
    public string NOTIFY_FRONT2;
    [HideInInspector]
    public string NOTIFY_FRONT3;
    [HideInInspector]
    public string NOTIFY_FRONT4;

    [HideInInspector]
    public string NOTIFY_QUEST_WAITING_TITLE;
    [HideInInspector]
    public string NOTIFY_QUEST_WAITING_TEXT;

    /// <summary>
    /// First tutorial texts, one per "Tutorial" key.
    /// </summary>
    [HideInInspector]
    public string TUTORIAL_TITLE;
    [HideInInspector]
    public string TUTORIAL_GREETINGS;
    [HideInInspector]
    public string TUTORIAL_CLICK_GARAGE;
    [HideInInspector]
    public string TUTORIAL_CLICK_CAR;
    [HideInInspector]
    public string TUTORIAL_YOU_EARNED;
    [HideInInspector]
    public string TUTORIAL_CLICK_TILL_450;
    [HideInInspector]
    public string TUTORIAL_BUY_PART;
    [HideInInspector]
    public string TUTORIAL_SCROLL_TO_SEE_PARTS;
    [HideInInspector]
    public string TUTORIAL_CLICK_GARAGE_BUTTON;
    [HideInInspector]
    public string TUTORIAL_GARAGE_DESCRIPTION;
    [HideInInspector]
    public string TUTORIAL_LETS_SEE_YOUR_OFFICE;
    [HideInInspector]
    public string TUTORIAL_OFFICE_DESCRIPTION;
    [HideInInspector]
    public string TUTORIAL_SPONSORS_DESCRIPTION;
    [HideInInspector]
    public string TUTORIAL_HIRE_DESCRIPTION;
    [HideInInspector]
    public string TUTORIAL_EXITED_OFFICE;
    [HideInInspector]
    public string TUTORIAL_LETS_SEE_AERO;
    [HideInInspector]
    public string TUTORIAL_AERO_DESCRIPTION;
    [HideInInspector]
    public string TUTORIAL_EXITED_AERO;
    [HideInInspector]
    public string TUTORIAL_LETS_SEE_PAINT_AND_DYNO;
    [HideInInspector]
    public string TUTORIAL_PAINT_DESCRIPTION;
    [HideInInspector]
    public string TUTORIAL_DYNO_DESCRIPTION;
    [HideInInspector]
    public string TUTORIAL_LETS_SEE_SHOP;
    [HideInInspector]
    public string TUTORIAL_SHOP_DESCRIPTION;
    [HideInInspector]
    public string TUTORIAL_EXITED_SHOP;
    [HideInInspector]
    public string TUTORIAL_UPGRADE_GARAGE;
    [HideInInspector]
    public string TUTORIAL_UPGRADE_GARAGE_2;
    [HideInInspector]
    public string TUTORIAL_UPGRADED_GARAGE;
    [HideInInspector]
    public string TUTORIAL_OFFERED_DRIVE;
    [HideInInspector]
    public string TUTORIAL_CLICKED_DRIVE;
    [HideInInspector]
    public string TUTORIAL_DRIVE_TUTORIAL_1;
    [HideInInspector]
    public string TUTORIAL_DRIVE_TUTORIAL_2;
    [HideInInspector]
    public string TUTORIAL_DRIVE_ENDED_SUCCESS;
    [HideInInspector]
    public string TUTORIAL_DRIVE_ENDED_NO_SUCCESS;
    [HideInInspector]
    public string TUTORIAL_TUTORIAL_ENDED;
    [HideInInspector]
    public string TUTORIAL_LETS_PICK_UP;


    /// <summary>
    /// Step texts from "NewTutorial" keys. StepN_M in the key maps to STEP_N_M in the field name,
    /// for example "NewTutorial.Step5_2" to NEW_TUTORIAL_STEP_5_2.
    /// </summary>
    [HideInInspector]
    public string NEW_TUTORIAL_STEP_1_1;
    [HideInInspector]
    public string NEW_TUTORIAL_STEP_1_2;
    [HideInInspector]
    public string NEW_TUTORIAL_STEP_2_1;
    [HideInInspector]
    public string NEW_TUTORIAL_STEP_3_1;
    [HideInInspector]
    public string NEW_TUTORIAL_STEP_4_1;
    [HideInInspector]
    public string NEW_TUTORIAL_STEP_5_1;
    [HideInInspector]
    public string NEW_TUTORIAL_STEP_5_2;
    [HideInInspector]
    public string NEW_TUTORIAL_STEP_6_1;
    [HideInInspector]
    public string NEW_TUTORIAL_STEP_7_1;
    [HideInInspector]
    public string NEW_TUTORIAL_STEP_8_1;
    [HideInInspector]
    public string NEW_TUTORIAL_STEP_9_1;
    [HideInInspector]
    public string NEW_TUTORIAL_STEP_10_1;

    [HideInInspector]
    public string NEW_TUTORIAL_STEP_AERO;
    [HideInInspector]
    public string NEW_TUTORIAL_STEP_DYNO;
    [HideInInspector]
    public string NEW_TUTORIAL_STEP_PAINT;


    /// <summary>
    /// Quest descriptions. Several keys differ from the field names: QUESTS_SHOP reads
    /// "Quests.VisitShop", QUESTS_DRIVE reads "Quests.DriveCar", QUESTS_RECORD reads
    /// "Quests.BeatRecord" and QUESTS_AD reads "Quests.WatchAd".
    /// </summary>
    [HideInInspector]
    public string QUESTS_TAP_CAR;
    [HideInInspector]
    public string QUESTS_PART;
    [HideInInspector]
    public string QUESTS_SPONSOR;
    [HideInInspector]
    public string QUESTS_HIRE;
    [HideInInspector]
    public string QUESTS_SHOP;
    [HideInInspector]
    public string QUESTS_BUILDING;
    [HideInInspector]
    public string QUESTS_DRIVE;
    [HideInInspector]
    public string QUESTS_RECORD;

    [HideInInspector]
    public string QUESTS_AD;

    /// <summary>
    /// Ticket offer captions from the "TicketsOfferPanel" keys.
    /// </summary>
    [HideInInspector]
    public string TICKETS_OFFER_PANEL_REMAINING;
    [HideInInspector]
    public string TICKETS_OFFER_PANEL_TICKETS;

    /// <summary>
    /// Quest modal texts from the "QuestModalPanel" keys.
    /// </summary>
    [HideInInspector]
    public string QUEST_MODAL_PANEL_TITLE;
    [HideInInspector]
    public string QUEST_MODAL_PANEL_QUEST_LVL_20;
    [HideInInspector]
    public string QUEST_MODAL_PANEL_QUEST_DRIVE_CAR;
    [HideInInspector]
    public string QUEST_MODAL_PANEL_CLAIM;

    /// <summary>
    /// Lazy accessor. The first read searches the scene for a LanguageController and caches it. If
    /// none exists, it returns null, and callers reading the string fields through it would then
    /// fail.
    /// </summary>
    public static LanguageController Instance
    {
        get
        {
            // Unity overloads the bool conversion of objects, so a destroyed instance also counts
            // as missing and triggers a fresh FindObjectOfType search instead of returning the
            // dead reference.
            if (!_instance) _instance = FindObjectOfType(typeof(LanguageController)) as LanguageController;
            return _instance;
        }

    }

    /// <summary>
    /// UI label showing currentPair.Value. Start, ChangeLanguage, SetLanguage, OnLanguageChange and
    /// the fallback coroutine all write it, so it must be assigned in the scene before Start runs.
    /// </summary>
    public Text currentLanguage;

    /// <summary>
    /// Picks the startup language in three ways. Traditional or simplified Chinese system languages
    /// map straight to "zh-TW" or "zh-CN". Otherwise it uses the device culture (or
    /// defaultLanguage), cut to its base code and matched against availableLanguages, with English
    /// as the fallback. It then tells the manager to switch.
    /// </summary>
    void Awake()
    {
        // Any exception during setup is caught and dropped. If it occurs before currentPair is
        // assigned, the pair stays empty, and CheckIfLanguageLoaded falls back to English about
        // one second after Start.
        try
        {
            LanguageManager _thisLanguageManager = LanguageManager.Instance;
            // Subscribing before any ChangeLanguage call below lets the first language applied at
            // startup fill all the string fields through OnLanguageChange.
            _thisLanguageManager.OnChangeLanguage += OnLanguageChange;

            // Application.systemLanguage names such as ChineseTraditional are lowered and searched
            // as text. These checks run before the culture lookup, so on such devices the region
            // code from the enum decides between the two Chinese entries. A plain "Chinese" system
            // language does not match either check and falls through to the culture path.
            if (!startWithDefaultLanguage && Application.systemLanguage.ToString().ToLower().Contains("chinesetraditional"))
            {
                _thisLanguageManager.ChangeLanguage("zh-TW");
                // Looks up the display name from the list, so currentPair stays equal to its array
                // entry for later index searches.
                currentPair = availableLanguages.Where(al => al.Key == "zh-TW").FirstOrDefault();

            }
            else if (!startWithDefaultLanguage && Application.systemLanguage.ToString().ToLower().Contains("chinesesimplified"))
            {
                _thisLanguageManager.ChangeLanguage("zh-CN");
                currentPair = availableLanguages.Where(al => al.Key == "zh-CN").FirstOrDefault();
            }
            else
            {
                // The source code is defaultLanguage when forced, otherwise the device culture the
                // manager reports as supported. A null defaultLanguage makes the Split below
                // throw, which ends in the catch.
                string systemLanguageString = startWithDefaultLanguage ? defaultLanguage : _thisLanguageManager.GetDeviceCultureIfSupported().languageCode;
                // The culture is split on '-' to drop the region. For example, "pt-BR" gives
                // ["pt", "BR"], and "pt" is used.
                string[] arrayLang = systemLanguageString.Split('-');
                // Codes starting with "zh" keep their full form, because only "zh-CN" and "zh-TW"
                // exist in the list. A "zh-HK" culture therefore matches nothing and ends in
                // English.
                if (arrayLang[0] != "zh")
                {
                    systemLanguageString = arrayLang[0];
                }

                string key = string.Empty;
                // Linear scan of availableLanguages. The keys are distinct, so at most one entry
                // matches and key keeps that code.
                foreach (KeyValuePair<string, string> av in availableLanguages)
                {
                    if (av.Key == systemLanguageString)
                    {
                        key = av.Key;
                    }
                }
                // An empty key means no entry matched the code. English is then used, and a log
                // line records the switch.
                if (key == string.Empty)
                {
                    Debug.Log("Language not supported. Switching to english.");
                    key = "en";
                }

                // Rebuilds the pair from key and the matching entry's display name. Because key is
                // always a listed code at this point, the pair equals an array entry and
                // ChangeLanguage(bool) can find its index.
                currentPair = new KeyValuePair<string, string>(key, availableLanguages.Where(al => al.Key == key).FirstOrDefault().Value);
                // The manager's language change fires OnLanguageChange through the subscription
                // above, which loads the strings for this code.
                _thisLanguageManager.ChangeLanguage(key);
            }

        }
        catch (Exception)
        {
        }

    }

    /// <summary>
    /// Runs for the object's lifetime, checking once per second whether currentPair has a display
    /// name. As soon as it is null or empty (for example after Awake threw), it switches to
    /// English, sets the pair and label, and ends. While a name is present, it keeps polling.
    /// </summary>
    private IEnumerator CheckIfLanguageLoaded()
    {
        // One WaitForSeconds object is created and yielded on every pass instead of allocating a
        // new one each second.
        var wait = new WaitForSeconds(1);
        while (true)
        {
            yield return wait;
            // Only the display name is tested. A pair with a key but an empty name would also
            // trigger the English fallback.
            if (currentPair.Value == null || currentPair.Value == string.Empty)
            {
                LanguageManager.Instance.ChangeLanguage("en");
                // Index 0 of availableLanguages is the English entry, matching the "en" code
                // passed to the manager just above.
                currentPair = availableLanguages[0];
                currentLanguage.text = currentPair.Value;
                break;
            }
        }
    }

    /// <summary>
    /// Shows the language Awake picked, which is still empty if Awake failed early, then starts the
    /// once-per-second fallback check.
    /// </summary>
    void Start()
    {
        currentLanguage.text = currentPair.Value;
        StartCoroutine(CheckIfLanguageLoaded());
    }

    /// <summary>
    /// Steps to the next (true) or previous (false) entry in availableLanguages, wrapping around at
    /// both ends. It then switches the manager and label to the new entry.
    /// </summary>
    public void ChangeLanguage(bool next)
    {
        // Array.IndexOf compares pairs by value. If currentPair is not in the list, the result is
        // -1, so "next" lands on 0 (English) and "previous" lands on -2, which wraps to the last
        // entry.
        int currentIndex = System.Array.IndexOf(availableLanguages, currentPair);
        currentIndex += next ? 1 : -1;
        // Wraps around the 15 entries. From zh-TW at index 14, next gives 15, which resets to 0
        // (English). From English at 0, previous gives -1, which becomes 14.
        if (currentIndex >= availableLanguages.Length) currentIndex = 0;
        else if (currentIndex < 0) currentIndex = availableLanguages.Length - 1;
        currentPair = availableLanguages[currentIndex];
        LanguageManager.Instance.ChangeLanguage(currentPair.Key);
        currentLanguage.text = currentPair.Value;
    }
    /// <summary>
    /// Applies a language by code, such as one read back from saved data. Null, empty or unlisted
    /// codes all fall back to English, and the label is updated before the manager switches.
    /// </summary>
    public void SetLanguage(string custom)
    {
        // String == handles null, so the empty-string test first does not throw when custom is
        // null.
        if (custom == string.Empty || custom == null)
        {
            currentPair = availableLanguages[0];
        }
        else
        {

            // For an unknown code, FirstOrDefault returns the default pair, whose key is null. The
            // check below relies on that to detect the miss.
            currentPair = availableLanguages.Where(al => al.Key == custom).FirstOrDefault();

            // Catches the default pair from an unmatched code and replaces it with English.
            if (currentPair.Key == string.Empty || currentPair.Key == null)
            {
                currentPair = availableLanguages[0];
            }
        }

        currentLanguage.text = currentPair.Value;

        // The manager switch then runs OnLanguageChange, which refills the strings and writes the
        // same label text again.
        LanguageManager.Instance.ChangeLanguage(currentPair.Key);
    }
    /// <summary>
    /// Handler for the manager's language-change event. It refreshes the label, reads every key of
    /// the new language into its field with surrounding whitespace trimmed, and finally asks
    /// UIController to redraw. Any field read before the first call is still null.
    /// </summary>
    void OnLanguageChange(LanguageManager thisLanguageManager)
    {
        // currentPair is updated by every caller before it asks the manager to switch, so the
        // label here shows the newly chosen language.
        currentLanguage.text = currentPair.Value;
        //BUILDINGS

        BUILDING_UPGRADES_PAINT_GARAGE = thisLanguageManager.GetTextValue("BuildingUpgrades.PaintGarage").Trim();
        // Each line reads one key and calls Trim on the result, so a lookup that returned null
        // would throw here. The remaining fields would then keep the previous language's text, and
        // UpdateEverything would not run.
        BUILDING_UPGRADES_DYNO = thisLanguageManager.GetTextValue("BuildingUpgrades.Dyno").Trim();
        BUILDING_UPGRADES_GARAGE = thisLanguageManager.GetTextValue("BuildingUpgrades.Garage").Trim();
        BUILDING_UPGRADES_WIND_TUNNEL = thisLanguageManager.GetTextValue("BuildingUpgrades.WindTunnel").Trim();
        BUILDING_UPGRADES_OFFICE = thisLanguageManager.GetTextValue("BuildingUpgrades.Office").Trim();

        // UPGRADE PANELS

        UPGRADEPANELS_CURRENT_PS = thisLanguageManager.GetTextValue("UpgradePanels.CurrentPS").Trim();
        UPGRADEPANELS_CURRENT_PT = thisLanguageManager.GetTextValue("UpgradePanels.CurrentPT").Trim();
        UPGRADEPANELS_NEXT_BONUS_PER_SEC = thisLanguageManager.GetTextValue("UpgradePanels.NextBonusPerSec").Trim();
        UPGRADEPANELS_NEXT_BONUS_PER_TAP = thisLanguageManager.GetTextValue("UpgradePanels.NextBonusPerTap").Trim();
        UPGRADEPANELS_CURRENT_BONUS = thisLanguageManager.GetTextValue("UpgradePanels.CurrentBonus").Trim();
        UPGRADEPANELS_LVL = thisLanguageManager.GetTextValue("UpgradePanels.Lvl").Trim();
        UPGRADEPANELS_ADD = thisLanguageManager.GetTextValue("UpgradePanels.Add").Trim();
        UPGRADEPANELS_BUY = thisLanguageManager.GetTextValue("UpgradePanels.Buy").Trim();

        // The office keys are read in the middle of the upgrade panel block. Order does not matter
        // here, since every field is assigned independently before the UI refresh at the end.
        OFFICE_UPGRADE_CURRENT_BONUS = thisLanguageManager.GetTextValue("OfficeUpgradePanel.CurrentBonus").Trim();
        OFFICE_UPGRADE_ADD_BONUS = thisLanguageManager.GetTextValue("OfficeUpgradePanel.AddBonus").Trim();

        UPGRADEPANELS_PER_TAP = thisLanguageManager.GetTextValue("UpgradePanels.PerTap").Trim();
        UPGRADEPANELS_PER_SEC = thisLanguageManager.GetTextValue("UpgradePanels.PerSec").Trim();

        //CAR UPGRADE PANEL
        CAR_UPGRADE_PANEL_STEERING = thisLanguageManager.GetTextValue("CarUpgradePanel.Steering").Trim();
        CAR_UPGRADE_PANEL_EXHAUST = thisLanguageManager.GetTextValue("CarUpgradePanel.Exhaust").Trim();
        CAR_UPGRADE_PANEL_ELECTRONICS = thisLanguageManager.GetTextValue("CarUpgradePanel.Electronics").Trim();
        CAR_UPGRADE_PANEL_COOLING = thisLanguageManager.GetTextValue("CarUpgradePanel.Cooling").Trim();
        // The CHASSIS field reads the key text "CarUpgradePanel.Chasis". When editing, the key
        // string has to match the language file entry exactly, not the field name.
        CAR_UPGRADE_PANEL_CHASSIS = thisLanguageManager.GetTextValue("CarUpgradePanel.Chasis").Trim();
        CAR_UPGRADE_PANEL_FLUIDS = thisLanguageManager.GetTextValue("CarUpgradePanel.Fluids").Trim();
        CAR_UPGRADE_PANEL_BRAKES = thisLanguageManager.GetTextValue("CarUpgradePanel.Brakes").Trim();
        CAR_UPGRADE_PANEL_GEARBOX = thisLanguageManager.GetTextValue("CarUpgradePanel.Gearbox").Trim();
        CAR_UPGRADE_PANEL_ERS = thisLanguageManager.GetTextValue("CarUpgradePanel.ERS").Trim();
        CAR_UPGRADE_PANEL_ENGINE = thisLanguageManager.GetTextValue("CarUpgradePanel.Engine").Trim();
        CAR_UPGRADE_PANEL_TURBO = thisLanguageManager.GetTextValue("CarUpgradePanel.Turbo").Trim();
        CAR_UPGRADE_PANEL_DIFFUSER = thisLanguageManager.GetTextValue("CarUpgradePanel.Diffuser").Trim();
        CAR_UPGRADE_PANEL_FTIRES = thisLanguageManager.GetTextValue("CarUpgradePanel.FrontTires").Trim();
        CAR_UPGRADE_PANEL_FSUS = thisLanguageManager.GetTextValue("CarUpgradePanel.FrontSus").Trim();
        CAR_UPGRADE_PANEL_RSUS = thisLanguageManager.GetTextValue("CarUpgradePanel.RearSus").Trim();
        CAR_UPGRADE_PANEL_RTIRES = thisLanguageManager.GetTextValue("CarUpgradePanel.RearTires").Trim();
        CAR_UPGRADE_PANEL_FWING = thisLanguageManager.GetTextValue("CarUpgradePanel.FrontWing").Trim();
        CAR_UPGRADE_PANEL_RWING = thisLanguageManager.GetTextValue("CarUpgradePanel.RearWing").Trim();
        CAR_UPGRADE_PANEL_AERODYNAMICS = thisLanguageManager.GetTextValue("CarUpgradePanel.Aerodynamics").Trim();


        //INGAME
        INGAME_NO = thisLanguageManager.GetTextValue("Ingame.No").Trim();
        INGAME_BUILDING_UNLOCK_TEXT_PAINT = thisLanguageManager.GetTextValue("Ingame.BuildingUnlockTextPaint").Trim();
        INGAME_BUILDING_UNLOCK_TEXT_DYNO = thisLanguageManager.GetTextValue("Ingame.BuildingUnlockTextDyno").Trim();
        INGAME_WELCOME_AGAIN = thisLanguageManager.GetTextValue("Ingame.WelcomeAgain").Trim();
        INGAME_THANKS = thisLanguageManager.GetTextValue("Ingame.Thanks").Trim();
        INGAME_BUYBUILDING = thisLanguageManager.GetTextValue("Ingame.BuyBuilding").Trim();
        INGAME_SORRY = thisLanguageManager.GetTextValue("Ingame.Sorry").Trim();
        INGAME_NEED_TWO_CARS_PAINT = thisLanguageManager.GetTextValue("Ingame.NeedTwoCarsPaint").Trim();
        INGAME_NEED_TWO_CARS_DYNO = thisLanguageManager.GetTextValue("Ingame.NeedTwoCarsDyno").Trim();
        INGAME_COST = thisLanguageManager.GetTextValue("Ingame.Cost").Trim();
        INGAME_NOTHING = thisLanguageManager.GetTextValue("Ingame.Nothing").Trim();
        INGAME_STEAM = thisLanguageManager.GetTextValue("Ingame.Steam").Trim();
        INGAME_OH_OK = thisLanguageManager.GetTextValue("Ingame.OhOk").Trim();

        INGAME_WELCOME_BACK = thisLanguageManager.GetTextValue("Ingame.WelcomeBack").Trim();
        INGAME_YOU_EARNED_WHILE_GONE = thisLanguageManager.GetTextValue("Ingame.YouEarnedWhileGone").Trim();
        INGAME_HERES_YOUR_REWARD = thisLanguageManager.GetTextValue("Ingame.HeresYourReward").Trim();

        INGAME_AD_REWARD = thisLanguageManager.GetTextValue("Ingame.AdReward").Trim();

        INGAME_ITS_ANOHTER_DAY = thisLanguageManager.GetTextValue("Ingame.ItsAnotherDay").Trim();


        INGAME_BUY_OFFER_1 = thisLanguageManager.GetTextValue("Ingame.BuyOffer1").Trim();
        INGAME_BUY_OFFER_1_NEW = thisLanguageManager.GetTextValue("Ingame.BuyOffer1NEW").Trim();
        INGAME_BUY_OFFER_2 = thisLanguageManager.GetTextValue("Ingame.BuyOffer2").Trim();
        INGAME_BUY_OFFER_3 = thisLanguageManager.GetTextValue("Ingame.BuyOffer3").Trim();
        INGAME_BUY_OFFER_4 = thisLanguageManager.GetTextValue("Ingame.BuyOffer4").Trim();
        INGAME_OFFER_FOR_YOU = thisLanguageManager.GetTextValue("Ingame.OfferForYou").Trim();
        INGAME_GREAT_TO_HAVE_YOU = thisLanguageManager.GetTextValue("Ingame.GreatToHaveYou").Trim();
        INGAME_YEAH_SURE = thisLanguageManager.GetTextValue("Ingame.YeahSure").Trim();
        INGAME_YOU_SCORED = thisLanguageManager.GetTextValue("Ingame.YouScored").Trim();
        INGAME_SURE = thisLanguageManager.GetTextValue("Ingame.Sure").Trim();
        INGAME_RESET_BONUS = thisLanguageManager.GetTextValue("Ingame.ResetBonus").Trim();
        INGAME_NO_BONUS = thisLanguageManager.GetTextValue("Ingame.NoBonus").Trim();
        INGAME_ARE_YOU_SURE = thisLanguageManager.GetTextValue("Ingame.AreYouSure").Trim();
        INGAME_ARE_YOU_SURE_TO_RESET = thisLanguageManager.GetTextValue("Ingame.AreYouSureToReset").Trim();
        INGAME_ARE_YOU_SURE_TO_RESET_NO_BONUS = thisLanguageManager.GetTextValue("Ingame.AreYouSureToResetNoBonus").Trim();
        // The key "Ingame.GiveMeBonus" fills the field named INGAME_GIVE_ME_BONS.
        INGAME_GIVE_ME_BONS = thisLanguageManager.GetTextValue("Ingame.GiveMeBonus").Trim();
        INGAME_RESEARCH_POINTS = thisLanguageManager.GetTextValue("Ingame.ResearchPoints").Trim();
        INGAME_MONEY = thisLanguageManager.GetTextValue("Ingame.Money").Trim();
        INGAME_DRIVE = thisLanguageManager.GetTextValue("Ingame.Drive").Trim();
        INGAME_ARE_YOU_SURE_TO_RESET_YEAR = thisLanguageManager.GetTextValue("Ingame.AreYouSureToResetYear").Trim();
        INGAME_YOUR_ONDA_BROKE_DOWN_AGAIN = thisLanguageManager.GetTextValue("Ingame.YourOndaBrokeDownAgain").Trim();
        INGAME_DRIVE_WAIT_EXPLAIN = thisLanguageManager.GetTextValue("Ingame.DriveWaitExplain").Trim();

        //HELP UI
        HELPUI_RESEARCH_POINTS = thisLanguageManager.GetTextValue("HelpUI.ResearchPoints").Trim();
        HELPUI_MONEY = thisLanguageManager.GetTextValue("HelpUI.Money").Trim();
        HELPUI_GARAGE = thisLanguageManager.GetTextValue("HelpUI.Garage").Trim();
        HELPUI_WIND_TUNNEL = thisLanguageManager.GetTextValue("HelpUI.WindTunnel").Trim();
        HELPUI_OFFICE = thisLanguageManager.GetTextValue("HelpUI.Office").Trim();
        HELPUI_DRIVE = thisLanguageManager.GetTextValue("HelpUI.Drive").Trim();
        HELPUI_FTIRES = thisLanguageManager.GetTextValue("HelpUI.FTires").Trim();
        HELPUI_FSUS = thisLanguageManager.GetTextValue("HelpUI.FSus").Trim();
        HELPUI_RSUS = thisLanguageManager.GetTextValue("HelpUI.RSus").Trim();
        HELPUI_RTIRES = thisLanguageManager.GetTextValue("HelpUI.RTires").Trim();
        HELPUI_FWING = thisLanguageManager.GetTextValue("HelpUI.FWing").Trim();
        HELPUI_RWING = thisLanguageManager.GetTextValue("HelpUI.RWing").Trim();
        HELPUI_AERODYNAMICS = thisLanguageManager.GetTextValue("HelpUI.Aerodynamics").Trim();
        HELPUI_PART = thisLanguageManager.GetTextValue("HelpUI.Part").Trim();
        HELPUI_YEAR2016NO = thisLanguageManager.GetTextValue("HelpUI.Year2016No").Trim();
        HELPUI_YEAR2016YES = thisLanguageManager.GetTextValue("HelpUI.Year2016Yes").Trim();
        HELPUI_YEAR2017 = thisLanguageManager.GetTextValue("HelpUI.Year2017").Trim();

        MODAL_PANEL_OK = thisLanguageManager.GetTextValue("ModalPanel.OK").Trim();
        MODAL_PANEL_YES = thisLanguageManager.GetTextValue("ModalPanel.Yes").Trim();

        SHOP_PANEL_BUY = thisLanguageManager.GetTextValue("ShopPanel.Buy").Trim();
        SHOP_PANEL_GET_MONEY = thisLanguageManager.GetTextValue("ShopPanel.GetMoney").Trim();

        // Key text and field name both use the "Ammount" spelling.
        MONEY_OFFER_PANEL_AMMOUNT = thisLanguageManager.GetTextValue("MoneyOfferPanel.Ammount").Trim();



        NOTIFY_TITLE1 = thisLanguageManager.GetTextValue("Notify.Title1").Trim();
        NOTIFY_TITLE2 = thisLanguageManager.GetTextValue("Notify.Title2").Trim();
        NOTIFY_TITLE3 = thisLanguageManager.GetTextValue("Notify.Title3").Trim();
        NOTIFY_TITLE4 = thisLanguageManager.GetTextValue("Notify.Title4").Trim();

        NOTIFY_MIDDLERP = thisLanguageManager.GetTextValue("Notify.MiddleRP").Trim();
        NOTIFY_MIDDLEMONEY = thisLanguageManager.GetTextValue("Notify.MiddleMoney").Trim();
        NOTIFY_MIDDLERPMONEY = thisLanguageManager.GetTextValue("Notify.MiddleRPMoney").Trim();
        NOTIFY_BACK = thisLanguageManager.GetTextValue("Notify.Back").Trim();


        NOTIFY_FRONT1 = thisLanguageManager.GetTextValue("Notify.Front1").Trim();
        NOTIFY_FRONT2 = thisLanguageManager.GetTextValue("Notify.Front2").Trim();
        NOTIFY_FRONT3 = thisLanguageManager.GetTextValue("Notify.Front3").Trim();
        NOTIFY_FRONT4 = thisLanguageManager.GetTextValue("Notify.Front4").Trim();


        // NOTIFY_MIDDLENONE is loaded separately from the other middle notification texts, but
        // like all fields here it is ready before the UI refresh below.
        NOTIFY_MIDDLENONE = thisLanguageManager.GetTextValue("Notify.MiddleNone").Trim();

        NOTIFY_QUEST_WAITING_TITLE = thisLanguageManager.GetTextValue("Notify.QuestWaitingTitle").Trim();
        NOTIFY_QUEST_WAITING_TEXT = thisLanguageManager.GetTextValue("Notify.QuestWaitingText").Trim();


        TUTORIAL_TITLE = thisLanguageManager.GetTextValue("Tutorial.Title").Trim();
        TUTORIAL_GREETINGS = thisLanguageManager.GetTextValue("Tutorial.Greetings").Trim();
        TUTORIAL_CLICK_GARAGE = thisLanguageManager.GetTextValue("Tutorial.ClickGarage").Trim();
        TUTORIAL_CLICK_CAR = thisLanguageManager.GetTextValue("Tutorial.ClickCar").Trim();
        TUTORIAL_YOU_EARNED = thisLanguageManager.GetTextValue("Tutorial.YouEarned").Trim();
        TUTORIAL_CLICK_TILL_450 = thisLanguageManager.GetTextValue("Tutorial.ClickTill450").Trim();
        TUTORIAL_BUY_PART = thisLanguageManager.GetTextValue("Tutorial.BuyPart").Trim();
        TUTORIAL_SCROLL_TO_SEE_PARTS = thisLanguageManager.GetTextValue("Tutorial.ScrollToSeeParts").Trim();
        TUTORIAL_CLICK_GARAGE_BUTTON = thisLanguageManager.GetTextValue("Tutorial.ClickGarageButton").Trim();
        TUTORIAL_GARAGE_DESCRIPTION = thisLanguageManager.GetTextValue("Tutorial.GarageDescription").Trim();
        TUTORIAL_LETS_SEE_YOUR_OFFICE = thisLanguageManager.GetTextValue("Tutorial.LetsSeeYourOffice").Trim();
        TUTORIAL_OFFICE_DESCRIPTION = thisLanguageManager.GetTextValue("Tutorial.OfficeDescription").Trim();
        TUTORIAL_SPONSORS_DESCRIPTION = thisLanguageManager.GetTextValue("Tutorial.SponsorsDescription").Trim();
        TUTORIAL_HIRE_DESCRIPTION = thisLanguageManager.GetTextValue("Tutorial.HireDescription").Trim();
        TUTORIAL_EXITED_OFFICE = thisLanguageManager.GetTextValue("Tutorial.ExitedOffice").Trim();
        TUTORIAL_LETS_SEE_AERO = thisLanguageManager.GetTextValue("Tutorial.LetsSeeAero").Trim();
        TUTORIAL_AERO_DESCRIPTION = thisLanguageManager.GetTextValue("Tutorial.AeroDescription").Trim();
        TUTORIAL_EXITED_AERO = thisLanguageManager.GetTextValue("Tutorial.ExitedAero").Trim();
        TUTORIAL_LETS_SEE_PAINT_AND_DYNO = thisLanguageManager.GetTextValue("Tutorial.LetsSeePaintAndDyno").Trim();
        TUTORIAL_PAINT_DESCRIPTION = thisLanguageManager.GetTextValue("Tutorial.PaintDescription").Trim();
        TUTORIAL_DYNO_DESCRIPTION = thisLanguageManager.GetTextValue("Tutorial.DynoDescription").Trim();
        TUTORIAL_LETS_SEE_SHOP = thisLanguageManager.GetTextValue("Tutorial.LetsSeeShop").Trim();
        TUTORIAL_SHOP_DESCRIPTION = thisLanguageManager.GetTextValue("Tutorial.ShopDescription").Trim();
        TUTORIAL_EXITED_SHOP = thisLanguageManager.GetTextValue("Tutorial.ExitedShop").Trim();
        TUTORIAL_UPGRADE_GARAGE = thisLanguageManager.GetTextValue("Tutorial.UpgradeGarage").Trim();
        TUTORIAL_UPGRADE_GARAGE_2 = thisLanguageManager.GetTextValue("Tutorial.UpgradeGarage2").Trim();
        TUTORIAL_UPGRADED_GARAGE = thisLanguageManager.GetTextValue("Tutorial.UpgradedGarage").Trim();
        TUTORIAL_OFFERED_DRIVE = thisLanguageManager.GetTextValue("Tutorial.OfferedDrive").Trim();
        TUTORIAL_CLICKED_DRIVE = thisLanguageManager.GetTextValue("Tutorial.ClickedDrive").Trim();
        TUTORIAL_DRIVE_TUTORIAL_1 = thisLanguageManager.GetTextValue("Tutorial.DriveTutorial1").Trim();
        TUTORIAL_DRIVE_TUTORIAL_2 = thisLanguageManager.GetTextValue("Tutorial.DriveTutorial2").Trim();
        TUTORIAL_DRIVE_ENDED_SUCCESS = thisLanguageManager.GetTextValue("Tutorial.DriveEndedSuccess").Trim();
        TUTORIAL_DRIVE_ENDED_NO_SUCCESS = thisLanguageManager.GetTextValue("Tutorial.DriveEndedNoSuccess").Trim();
        TUTORIAL_TUTORIAL_ENDED = thisLanguageManager.GetTextValue("Tutorial.TutorialEnded").Trim();
        TUTORIAL_LETS_PICK_UP = thisLanguageManager.GetTextValue("Tutorial.LetsPickUp").Trim();


        NEW_TUTORIAL_STEP_1_1 = thisLanguageManager.GetTextValue("NewTutorial.Step1_1").Trim();
        NEW_TUTORIAL_STEP_1_2 = thisLanguageManager.GetTextValue("NewTutorial.Step1_2").Trim();
        NEW_TUTORIAL_STEP_2_1 = thisLanguageManager.GetTextValue("NewTutorial.Step2_1").Trim();
        NEW_TUTORIAL_STEP_3_1 = thisLanguageManager.GetTextValue("NewTutorial.Step3_1").Trim();
        NEW_TUTORIAL_STEP_4_1 = thisLanguageManager.GetTextValue("NewTutorial.Step4_1").Trim();
        NEW_TUTORIAL_STEP_5_1 = thisLanguageManager.GetTextValue("NewTutorial.Step5_1").Trim();
        NEW_TUTORIAL_STEP_5_2 = thisLanguageManager.GetTextValue("NewTutorial.Step5_2").Trim();
        NEW_TUTORIAL_STEP_6_1 = thisLanguageManager.GetTextValue("NewTutorial.Step6_1").Trim();
        NEW_TUTORIAL_STEP_7_1 = thisLanguageManager.GetTextValue("NewTutorial.Step7_1").Trim();
        NEW_TUTORIAL_STEP_8_1 = thisLanguageManager.GetTextValue("NewTutorial.Step8_1").Trim();
        NEW_TUTORIAL_STEP_9_1 = thisLanguageManager.GetTextValue("NewTutorial.Step9_1").Trim();
        NEW_TUTORIAL_STEP_10_1 = thisLanguageManager.GetTextValue("NewTutorial.Step10_1").Trim();

        NEW_TUTORIAL_STEP_AERO = thisLanguageManager.GetTextValue("NewTutorial.StepAero").Trim();
        NEW_TUTORIAL_STEP_DYNO= thisLanguageManager.GetTextValue("NewTutorial.StepDyno").Trim();
        NEW_TUTORIAL_STEP_PAINT = thisLanguageManager.GetTextValue("NewTutorial.StepPaint").Trim();

        QUESTS_TAP_CAR = thisLanguageManager.GetTextValue("Quests.TapCar").Trim();
        QUESTS_PART = thisLanguageManager.GetTextValue("Quests.Part").Trim();
        QUESTS_SPONSOR = thisLanguageManager.GetTextValue("Quests.Sponsor").Trim();
        QUESTS_HIRE = thisLanguageManager.GetTextValue("Quests.Hire").Trim();
        // Quest keys use longer names than the fields, for example "Quests.VisitShop" for
        // QUESTS_SHOP. The comment on the field block above lists all four.
        QUESTS_SHOP = thisLanguageManager.GetTextValue("Quests.VisitShop").Trim();
        QUESTS_BUILDING = thisLanguageManager.GetTextValue("Quests.Building").Trim();
        QUESTS_DRIVE = thisLanguageManager.GetTextValue("Quests.DriveCar").Trim();
        QUESTS_RECORD = thisLanguageManager.GetTextValue("Quests.BeatRecord").Trim();


        QUESTS_AD = thisLanguageManager.GetTextValue("Quests.WatchAd").Trim();

        TICKETS_OFFER_PANEL_REMAINING = thisLanguageManager.GetTextValue("TicketsOfferPanel.Remaining").Trim();
        TICKETS_OFFER_PANEL_TICKETS = thisLanguageManager.GetTextValue("TicketsOfferPanel.Tickets").Trim();

        QUEST_MODAL_PANEL_TITLE = thisLanguageManager.GetTextValue("QuestModalPanel.Title").Trim();
        QUEST_MODAL_PANEL_QUEST_LVL_20 = thisLanguageManager.GetTextValue("QuestModalPanel.QuestLvl20").Trim();
        QUEST_MODAL_PANEL_QUEST_DRIVE_CAR = thisLanguageManager.GetTextValue("QuestModalPanel.QuestDriveCar").Trim();
        QUEST_MODAL_PANEL_CLAIM = thisLanguageManager.GetTextValue("QuestModalPanel.Claim").Trim();


        // Called last so the UI redraw reads the fields already filled with the new language. It
        // depends on UIController.Instance existing whenever the language changes, including the
        // first change triggered from Awake.
        UIController.Instance.UpdateEverything();
    }

    /// <summary>
    /// Returns the loaded name for a car part by switching on the Parts value. Parts without a case
    /// give an empty string, and a matched part gives null if OnLanguageChange has not run yet.
    /// </summary>
    public string GetPartString(Parts part)
    {
        string returnString = string.Empty;
        switch (part)
        {
            case Parts.FrontTires:
                returnString = CAR_UPGRADE_PANEL_FTIRES;
                break;

            case Parts.FrontSuspension:
                returnString = CAR_UPGRADE_PANEL_FSUS;
                break;

            case Parts.Steering:
                returnString = CAR_UPGRADE_PANEL_STEERING;
                break;

            case Parts.Exhaust:
                returnString = CAR_UPGRADE_PANEL_EXHAUST;
                break;

            case Parts.RearSuspension:
                returnString = CAR_UPGRADE_PANEL_RSUS;
                break;

            case Parts.Electronics:
                returnString = CAR_UPGRADE_PANEL_ELECTRONICS;
                break;

            case Parts.RearTires:
                returnString = CAR_UPGRADE_PANEL_RTIRES;
                break;

            case Parts.Cooling:
                returnString = CAR_UPGRADE_PANEL_COOLING;
                break;

            case Parts.Chasis:
                returnString = CAR_UPGRADE_PANEL_CHASSIS;
                break;

            case Parts.FrontWing:
                returnString = CAR_UPGRADE_PANEL_FWING;
                break;

            case Parts.Fluids:
                returnString = CAR_UPGRADE_PANEL_FLUIDS;
                break;

            case Parts.Brakes:
                returnString = CAR_UPGRADE_PANEL_BRAKES;
                break;
            case Parts.Gearbox:
                returnString = CAR_UPGRADE_PANEL_GEARBOX;
                break;

            case Parts.RearWing:
                returnString = CAR_UPGRADE_PANEL_RWING;
                break;

            case Parts.ERS:
                returnString = CAR_UPGRADE_PANEL_ERS;
                break;

            case Parts.Aerodynamics:
                returnString = CAR_UPGRADE_PANEL_AERODYNAMICS;
                break;

            case Parts.Engine:
                returnString = CAR_UPGRADE_PANEL_ENGINE;
                break;
            case Parts.Turbo:
                returnString = CAR_UPGRADE_PANEL_TURBO;
                break;
            case Parts.Diffuser:
                returnString = CAR_UPGRADE_PANEL_DIFFUSER;
                break;
        }
        // returnString keeps its empty-string start when no case matched.
        return returnString;
    }

    /// <summary>
    /// Returns the loaded name of a building, matching Buildings values to the BUILDING_UPGRADES
    /// fields. Aero maps to the wind tunnel text, and Paint to the paint garage text.
    /// </summary>
    public string GetBuildingString(Buildings building)
    {
        string returnString = string.Empty;
        switch (building)
        {
            case Buildings.Garage:
                returnString = BUILDING_UPGRADES_GARAGE;
                break;
            case Buildings.Paint:
                returnString = BUILDING_UPGRADES_PAINT_GARAGE;
                break;
            case Buildings.Dyno:
                returnString = BUILDING_UPGRADES_DYNO;
                break;
            case Buildings.Aero:
                returnString = BUILDING_UPGRADES_WIND_TUNNEL;
                break;
            case Buildings.Office:
                returnString = BUILDING_UPGRADES_OFFICE;
                break;
            // Shop has no translated name here, so it returns the empty string set at the start,
            // as do values without a case.
            case Buildings.Shop:
                break;
        }
        return returnString;
    }

    /// <summary>
    /// Looks up a sponsor by ID in StateController.Instance.AllSponsors and returns its Name
    /// unchanged, not a translated string.
    /// </summary>
    public string GetSponsorString(int sponsorNo)
    {
        // FirstOrDefault takes the first sponsor whose ID matches, so duplicates after it are
        // ignored, and it gives null when none matches.
        Sponsor returnSponsor = StateController.Instance.AllSponsors.Where(s => s.ID == sponsorNo).FirstOrDefault();
        if (returnSponsor != null)
            return returnSponsor.Name;
        // The fixed text "SPONSOR" is returned for an unknown ID, and it is the same in every
        // language.
        return "SPONSOR";
    }
}
