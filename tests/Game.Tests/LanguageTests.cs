/*
 * Checks how LanguageManager picks a language and looks up its text. Each test resets the engine,
 * registers the program's start, instantiates the BuildInfo resource and creates a manager that
 * ships only EN and PL. Load calls LoadLangauge and then steps the engine five times before any
 * text is read. The tests cover the English fallback, a saved player choice against forced and
 * unforced loads, and a key with no text.
 */
using System.Collections.Generic;
using Assets._Manager;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The rules of picking, loading and looking up the language.</summary>
    [Collection("Engine")]
    public class LanguageTests
    {
        readonly LanguageManager languages;

        public LanguageTests()
        {
            Engine.Reset();
            ProgramStart.Register();
            Object.Instantiate(Resources.Load("BuildInfo"));
            languages = new GameObject("LanguageManager").AddComponent<LanguageManager>();
            // Only these two codes count as shipped, which is why DE falls back to English.
            languages.availableLanguages = new List<string> { "EN", "PL" };
        }

        void Load(bool forced, dfLanguageCode code)
        {
            languages.LoadLangauge(forced, code);
            for (int i = 0; i < 5; i++)
                Engine.Step();
        }

        [Fact]
        public void ALanguageTheGameDoesNotShipFallsBackToEnglish()
        {
            Load(true, dfLanguageCode.DE);

            Assert.Equal(dfLanguageCode.EN, languages.LanguageCode);
            Assert.Equal("Do you want to quit?", LanguageManager.GetLocalizedString(LocalizationKey.POPUP_DO_YOU_WANT_TO_QUIT));
        }

        [Fact]
        public void TheLanguageThePlayerChoseWinsUnlessTheLoadIsForced()
        {
            // A saved choice of PL is stored under ForcedLanguageKey before either load.
            PlayerPrefs.SetString(LanguageManager.ForcedLanguageKey, "PL");

            // The unforced load asks for EN yet yields Polish text, because the saved choice wins.
            Load(false, dfLanguageCode.EN);
            Assert.Equal("Tak", LanguageManager.GetLocalizedString(LocalizationKey.POPUP_BUTTON_YES));

            // A forced load ignores the saved choice.
            Load(true, dfLanguageCode.EN);
            Assert.Equal("Yes", LanguageManager.GetLocalizedString(LocalizationKey.POPUP_BUTTON_YES));
        }

        [Fact]
        public void AKeyWithoutTextShowsTheKeyItself()
        {
            Load(true, dfLanguageCode.EN);
            Assert.Equal("NO_SUCH_KEY", LanguageManager.GetLocalizedString("NO_SUCH_KEY"));
        }
    }
}
