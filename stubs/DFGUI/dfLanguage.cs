// Stand-in for Daikon Forge GUI's dfLanguageManager and dfLanguageCode: the language codes and
// the static look-ups the game calls. Strings are not loaded here, so a key is its own value.
using System;
using UnityEngine;

/// <summary>
/// This enum has only these codes, whereas Daikon Forge's dfLanguageCode lists many more ISO 639-1
/// codes, so the numeric value of a member differs between the two.
/// </summary>
public enum dfLanguageCode
{
    NONE,
    CS,
    DA,
    DE,
    EN,
    ES,
    FI,
    FR,
    HU,
    IT,
    JA,
    KO,
    NL,
    NO,
    PL,
    PT,
    RO,
    RU,
    SV,
    TR,
    UK,
    ZH
}

public class dfLanguageManager : MonoBehaviour
{
    public static string GetValue(string key)
    {
        return key;
    }

    public static dfLanguageCode SystemLanguageToLanguageCode(SystemLanguage language)
    {
        switch (language.ToString())
        {
            case "Czech": return dfLanguageCode.CS;
            case "Danish": return dfLanguageCode.DA;
            case "German": return dfLanguageCode.DE;
            case "Spanish": return dfLanguageCode.ES;
            case "Finnish": return dfLanguageCode.FI;
            case "French": return dfLanguageCode.FR;
            case "Hungarian": return dfLanguageCode.HU;
            case "Italian": return dfLanguageCode.IT;
            case "Japanese": return dfLanguageCode.JA;
            case "Korean": return dfLanguageCode.KO;
            case "Dutch": return dfLanguageCode.NL;
            case "Norwegian": return dfLanguageCode.NO;
            case "Polish": return dfLanguageCode.PL;
            case "Portuguese": return dfLanguageCode.PT;
            case "Romanian": return dfLanguageCode.RO;
            case "Russian": return dfLanguageCode.RU;
            case "Swedish": return dfLanguageCode.SV;
            case "Turkish": return dfLanguageCode.TR;
            case "Ukrainian": return dfLanguageCode.UK;
            case "Chinese": return dfLanguageCode.ZH;
            default: return dfLanguageCode.EN;
        }
    }
}
