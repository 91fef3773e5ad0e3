// Stand-in for the SmartLocalization plug-in: a small working replacement that reads
// Resources/Localization/Language.<code>.json (one flat JSON object, key -> text) from the
// program's folder. A key missing from the current language falls back to English, then to "".
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace SmartLocalization
{
    public class SmartCultureInfo
    {
        public string languageCode;
    }

    public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);

    public class LanguageManager : MonoBehaviour
    {
        static LanguageManager instance;
        Dictionary<string, string> current = new Dictionary<string, string>(), english;

        public event ChangeLanguageEventHandler OnChangeLanguage;

        public static LanguageManager Instance
        {
            get
            {
                if (!instance)
                    instance = new GameObject("LanguageManager").AddComponent<LanguageManager>();
                return instance;
            }
        }

        /// <summary>
        /// This stub returns the device language code even when there is no file for it, whereas
        /// the real plug-in gives null for a culture it does not support.
        /// </summary>
        public SmartCultureInfo GetDeviceCultureIfSupported()
        {
            CultureInfo culture = CultureInfo.CurrentUICulture;
            string code = culture.TwoLetterISOLanguageName;
            if (code == "zh")
                code = Application.systemLanguage == SystemLanguage.ChineseTraditional ? "zh-TW" : "zh-CN";
            return new SmartCultureInfo { languageCode = code };
        }

        public void ChangeLanguage(string languageCode)
        {
            current = Read(languageCode);
            OnChangeLanguage?.Invoke(this);
        }

        public string GetTextValue(string key)
        {
            if (current.TryGetValue(key, out string text))
                return text;
            if (english == null)
                english = Read("en");
            return english.TryGetValue(key, out text) ? text : string.Empty;
        }

        static Dictionary<string, string> Read(string languageCode)
        {
            string path = Path.Combine(System.AppContext.BaseDirectory, "Resources", "Localization", "Language." + languageCode + ".json");
            if (!File.Exists(path))
                return new Dictionary<string, string>();
            return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path));
        }
    }
}
