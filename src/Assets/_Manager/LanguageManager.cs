using System;
using System.Collections;
using System.Collections.Generic;
using Assets._Common;
using Assets._Inventory.New;
using Assets._OutGame;
using Assets._Others.Tools;
using Assets._Shop;
using UnityEngine;

namespace Assets._Manager
{
    /// <summary>
    /// Loads the language file "CODE.csv" (one "KEY,Text" entry a line; the text is everything
    /// after the first comma; empty lines and lines starting with '#' are skipped) from the game
    /// data server, keeps a copy in GalmetecPrefs for offline starts, and answers the localized
    /// strings. A key with no entry is answered with the key itself.
    /// </summary>
    public class LanguageManager : PersistentSingleton<LanguageManager>
    {
        public const string ForcedLanguageKey = "ForcedLanguage";
        public const string LanguagesDir = "localization/";

        public static event Action LanguageLoaded;

        public static bool IsLanguageFileLoaded { get; private set; }

        /// <summary>
        /// When false, InitDataManager leaves heroes and items unlocalized.
        /// </summary>
        public bool LoadLanguages = true;

        /// <summary>
        /// Language codes (dfLanguageCode names) offered in the settings.
        /// </summary>
        public List<string> availableLanguages = new List<string> { "EN" };

        private static readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        private dfLanguageCode languageCode = dfLanguageCode.EN;
        public dfLanguageCode LanguageCode
        {
            get { return languageCode; }
        }

        /// <summary>
        /// Raw text of the last loaded file, kept until ClearLocalizationData.
        /// </summary>
        private string languageFileText;

        ///-------------------------------------------------------------------------
        /// <summary>
        /// Unless forced, a language saved in PlayerPrefs under ForcedLanguage wins over the one
        /// given. NONE stands for the system language; a language not in availableLanguages falls
        /// back to EN.
        /// </summary>
        public void LoadLangauge(bool forced, dfLanguageCode code)
        {
            if (!forced && PlayerPrefs.HasKey(ForcedLanguageKey))
            {
                string stored = PlayerPrefs.GetString(ForcedLanguageKey);
                if (Enum.IsDefined(typeof(dfLanguageCode), stored))
                    code = (dfLanguageCode)Enum.Parse(typeof(dfLanguageCode), stored);
            }

            if (code == dfLanguageCode.NONE)
                code = dfLanguageManager.SystemLanguageToLanguageCode(Application.systemLanguage);

            if (availableLanguages != null && availableLanguages.Count > 0 && !availableLanguages.Contains(code.ToString()))
                code = dfLanguageCode.EN;

            StartCoroutine(LoadLanguageFile(code));
        }

        ///-------------------------------------------------------------------------
        private IEnumerator LoadLanguageFile(dfLanguageCode code)
        {
            string fileName = code + ".csv";
            string url = UpdateManager.baseDataUrl + UpdateManager.DataDir + LanguagesDir + fileName;

            WWW www = new WWW(url);
            yield return www;

            string text = null;
            if (www.error == null && !string.IsNullOrEmpty(www.text))
            {
                text = www.text;
                GalmetecPrefs.SetString(fileName, text, ContainerType.File);
                GalmetecPrefs.Save();
            }
            else if (GalmetecPrefs.HasKey(fileName, false))
            {
                Debug.LogWarning("Unable to download language file " + url + " " + www.error + ", using the stored copy");
                text = GalmetecPrefs.GetString(fileName);
            }
            else if (code != dfLanguageCode.EN)
            {
                Debug.LogError("Unable to download language file " + url + " " + www.error + ", falling back to EN");
                yield return StartCoroutine(LoadLanguageFile(dfLanguageCode.EN));
                yield break;
            }
            else
            {
                Debug.LogError("Unable to download language file " + url + " " + www.error);
            }

            SetLanguage(code, text);
        }

        ///-------------------------------------------------------------------------
        private void SetLanguage(dfLanguageCode code, string text)
        {
            strings.Clear();
            languageFileText = text;
            if (text != null)
                Parse(text);

            languageCode = code;
            IsLanguageFileLoaded = true;

            Debug.Log("Language " + code + " loaded, " + strings.Count + " strings");

            if (LanguageLoaded != null)
                LanguageLoaded();
        }

        ///-------------------------------------------------------------------------
        private static void Parse(string text)
        {
            string[] lines = text.Split('\n');
            foreach (string rawLine in lines)
            {
                string line = rawLine.TrimEnd('\r');
                if (line.Length == 0 || line[0] == '#')
                    continue;

                int comma = line.IndexOf(',');
                if (comma <= 0)
                    continue;

                string key = line.Substring(0, comma).Trim();
                string value = line.Substring(comma + 1).Replace("\\n", "\n");
                strings[key] = value;
            }
        }

        ///-------------------------------------------------------------------------
        public static string GetLocalizedString(LocalizationKey key)
        {
            return GetLocalizedString(key.ToString());
        }

        public static string GetLocalizedString(string key)
        {
            if (string.IsNullOrEmpty(key))
                return string.Empty;

            string value;
            if (strings.TryGetValue(key, out value))
                return value;

            return key;
        }

        private static bool TryGetLocalizedString(string key, out string value)
        {
            value = null;
            return !string.IsNullOrEmpty(key) && strings.TryGetValue(key, out value);
        }

        ///-------------------------------------------------------------------------
        /// <summary>
        /// A hero's name and description in the init data are the keys of their localized texts.
        /// </summary>
        public static void LocalizeHeroInitValues(HeroInitValues hero)
        {
            string value;
            if (TryGetLocalizedString(hero.entityName, out value))
                hero.LocalizedEntityName = value;
            if (TryGetLocalizedString(hero.description, out value))
                hero.LocalizedDescription = value;
        }

        public static void LocalizeOutGameItem(EquipmentItem item)
        {
            string value;
            if (TryGetLocalizedString(item.Description, out value))
                item.LocalizedDescription = value;
        }

        public static void LocalizeInGameItem(Item item)
        {
            // In-game items have no localized field that the game reads.
        }

        public static void LocalizeItemsModifiers(EquipmentItemModifier modifier)
        {
            // Item modifiers have no localized field that the game reads.
        }

        ///-------------------------------------------------------------------------
        /// <summary>
        /// Frees the raw text of the loaded file; the parsed strings stay.
        /// </summary>
        public void ClearLocalizationData()
        {
            languageFileText = null;
        }
    }
}
