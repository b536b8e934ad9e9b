/*
 * Picks the UI language at startup from a saved player setting or the device language, loads the
 * UI text and number fonts, and fills the text font's glyph texture with every localized string.
 * Instantiate runs these steps in order: it sets CurrentLanguage, loads the fonts, then calls
 * SetTexts, which parses the string table into the shared CSVData singleton. Later lookups, such
 * as ConvertStringInLanguage and the string builders, read that same CSVData table for
 * CurrentLanguage. They return their defaults until SetTexts has run. ChangeLanguage switches
 * lookups at once and saves the choice, but fonts and glyphs are loaded only in Instantiate.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class LanguageManager : Singleton.Normal<LanguageManager>
{
    private Font _currentLanguageFont;
    private Font _currentNumberFont;

    public enum Language { KOREAN, ENGLISH, JAPANESE, CHINESE_SIMPLIFIED, CHINESE_TRADITIONAL, THAI, INDONESIA, NONE}
    public Language CurrentLanguage { get; private set; }
    /// <summary>
    /// Short code for the current language. The two Chinese variants get fixed codes; every other
    /// value takes the first three letters of its enum name in lower case, e.g. KOREAN gives "kor",
    /// INDONESIA gives "ind" and NONE gives "non".
    /// </summary>
    public string CurrentLanguageString
    {
        get
        {
            switch (CurrentLanguage)
            {
                case Language.CHINESE_SIMPLIFIED: return "chs";
                case Language.CHINESE_TRADITIONAL: return "cht";
                default: return CurrentLanguage.ToString().Substring(0, 3).ToLower();
            }
        }
    }
    /// <summary>
    /// All three cultures are en-US, so ConvertPriceInLanguage formats prices the same way for
    /// every build, e.g. 4.99 gives "$4.99".
    /// </summary>
    private System.Globalization.CultureInfo korPrefix = new System.Globalization.CultureInfo("en-US", false);
    private System.Globalization.CultureInfo seaPrefix = new System.Globalization.CultureInfo("en-US", false);
    private System.Globalization.CultureInfo globalPrefix = new System.Globalization.CultureInfo("en-US", false);

    /// <summary>
    /// Maps the device language to a Language value. Thai, Indonesian and any unlisted language map
    /// to ENGLISH, so this never returns THAI, INDONESIA or NONE.
    /// </summary>
    public static Language AppLangaugeFinder
    {
        get
        {
            Language result = Language.NONE;

            switch (Application.systemLanguage)
            {
                case SystemLanguage.Korean: // 한국어
                    result = Language.KOREAN;
                    break;
                case SystemLanguage.English: // 영어
                    result = Language.ENGLISH;
                    break;
                case SystemLanguage.Japanese: // 일본어
                    result = Language.JAPANESE;
                    break;
                case SystemLanguage.ChineseTraditional: // 중국어(번체)
                    result = Language.CHINESE_TRADITIONAL;
                    break;
                case SystemLanguage.ChineseSimplified: // 중국어(간체)
                    result = Language.CHINESE_SIMPLIFIED;
                    break;
                case SystemLanguage.Thai:   // 태국어
                    result = Language.ENGLISH;
                    break;
                case SystemLanguage.Indonesian: // 인도네시아어
                    result = Language.ENGLISH;
                    break;
                default:
                    result = Language.ENGLISH;
                    break;
            }

            return result;
        }
    }

    public override void Instantiate()
    {
        // 초기화.
        Language language = Language.KOREAN;

        // A choice saved by ChangeLanguage wins over the device language. The stored int is cast
        // straight back to Language, so reordering the enum would change what saved values mean.
        if (PlayerPrefs.HasKey(ConstantValue.currentSettedLanguageKey))
            language = (Language)PlayerPrefs.GetInt(ConstantValue.currentSettedLanguageKey);
        else
            language = AppLangaugeFinder;

        CurrentLanguage = language;

        // Every listed case loads the same two fonts. The text font must be set before SetTexts
        // below requests glyphs from it.
        switch (CurrentLanguage)
        {
            case Language.KOREAN:
                _currentLanguageFont = Resources.Load<Font>("fonts/NotoSansCJKkrBoldv2");
                _currentNumberFont = Resources.Load<Font>("fonts/NotoSansCJKkrBlackv1");
                break;
            case Language.THAI:
                _currentLanguageFont = Resources.Load<Font>("fonts/NotoSansCJKkrBoldv2"); 
                _currentNumberFont = Resources.Load<Font>("fonts/NotoSansCJKkrBlackv1");
                break;
            case Language.ENGLISH:
                _currentLanguageFont = Resources.Load<Font>("fonts/NotoSansCJKkrBoldv2");
                _currentNumberFont = Resources.Load<Font>("fonts/NotoSansCJKkrBlackv1");
                break;
            case Language.CHINESE_SIMPLIFIED:
                _currentLanguageFont = Resources.Load<Font>("fonts/NotoSansCJKkrBoldv2"); 
                _currentNumberFont = Resources.Load<Font>("fonts/NotoSansCJKkrBlackv1");
                break;
            case Language.CHINESE_TRADITIONAL:
                _currentLanguageFont = Resources.Load<Font>("fonts/NotoSansCJKkrBoldv2"); 
                _currentNumberFont = Resources.Load<Font>("fonts/NotoSansCJKkrBlackv1");
                break;
            case Language.INDONESIA:
                _currentLanguageFont = Resources.Load<Font>("fonts/NotoSansCJKkrBoldv2"); 
                _currentNumberFont = Resources.Load<Font>("fonts/NotoSansCJKkrBlackv1");
                break;
            case Language.JAPANESE:
                _currentLanguageFont = Resources.Load<Font>("fonts/NotoSansCJKkrBoldv2"); 
                _currentNumberFont = Resources.Load<Font>("fonts/NotoSansCJKkrBlackv1");
                break;
        }

        SetTexts(Resources.Load<TextAsset>("csvs/string_data").text);
    }

    /// <summary>
    /// Returns a lowercase language code for the current language. NONE, or any value with no case,
    /// falls back to "ko".
    /// </summary>
    public string GetIso2()
    {
        switch (CurrentLanguage)
        {
            case Language.KOREAN: return "ko";
            case Language.THAI: return "th";
            case Language.ENGLISH: return "en";
            case Language.CHINESE_SIMPLIFIED: return "zh-cn";
            case Language.CHINESE_TRADITIONAL: return "zh-tw";
            case Language.INDONESIA: return "id";
            case Language.JAPANESE: return "ja";
        }

        return "ko";
    }

    /// <summary>
    /// Parsing must run first because the next line reads the StringDatas it fills. Each entry's
    /// text for CurrentLanguage is then requested in the font texture, so those glyphs are already
    /// rendered when the UI shows them. "SKIP▶" is requested separately.
    /// </summary>
    public void SetTexts(string textData)
    {
        Singleton.Normal<CSVData>.Instance.Parsing("string", textData);

        string[] characterList = new List<CSVData.StringData>(Singleton.Normal<CSVData>.Instance.StringDatas.Values).ConvertAll((stringData) => { return stringData[CurrentLanguage]; }).ToArray();
        
        for (int i = 0; i < characterList.Length; i++)
            _currentLanguageFont.RequestCharactersInTexture(characterList[i]);

        _currentLanguageFont.RequestCharactersInTexture("SKIP▶");
    }

    /// <summary>
    /// Lookups switch at once, and the choice is saved for the next Instantiate. The fonts and the
    /// glyphs requested in Instantiate are not reloaded here.
    /// </summary>
    public void ChangeLanguage(Language targetLanguage)
    {
        CurrentLanguage = targetLanguage;
        PlayerPrefs.SetInt(ConstantValue.currentSettedLanguageKey, (int)CurrentLanguage);
    }

    /// <summary>
    /// Returns defaultValue, which is empty unless given, when id is not in the table, for example
    /// before SetTexts has parsed it.
    /// </summary>
    public string ConvertStringInLanguage(string id, string defaultValue = "")
    {
        if (!Singleton.Normal<CSVData>.Instance.StringDatas.ContainsKey(id))
            return defaultValue;

        CSVData.StringData stringData = Singleton.Normal<CSVData>.Instance.StringDatas[id];
        string convertedString = stringData[CurrentLanguage];
        return convertedString;
    }

    /// <summary>
    /// The build type selects the culture. Unlisted builds use globalPrefix.
    /// </summary>
    public string ConvertPriceInLanguage(double price)
    {
        switch (Singleton.MonoBehaviour<Config>.Instance.Build)
        {
            case Config.BuildType.KoreaTalvotor:
                return price.ToString("c", korPrefix);
            case Config.BuildType.GlobalTalvotor:
                return price.ToString("c", globalPrefix);
            case Config.BuildType.Fennerix:
            case Config.BuildType.DrasaRio:
                return price.ToString("c", seaPrefix);
            default:
                return price.ToString("c", globalPrefix);
        }
    }

    /// <summary>
    /// Turns escaped line breaks stored as literal text into real newlines. A literal \r\n is first
    /// reduced to a literal \n, then each literal \n becomes a newline character, so the text
    /// a\r\nb becomes "a", a newline, then "b".
    /// </summary>
    public string ConvertNewLine(string str)
    {
        return str.Replace("\\r\\n", "\\n").Replace("\\n", "\n");
    }

    public Font GetUIStringFont()
    {
        return _currentLanguageFont;
    }

    public Font GetUINumberFont()
    {
        return _currentNumberFont;
    }

    /// <summary>
    /// Every branch returns 0, so no language changes the UI font size.
    /// </summary>
    public int GetUIFontSizeDiff()
    {
        switch (CurrentLanguage)
        {
            case Language.KOREAN:
                return 0;
            case Language.ENGLISH:
                return 0;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Wraps content in a rich-text color tag, e.g. ("Win", "#ff0000") gives
    /// "&lt;color=#ff0000&gt;Win&lt;/color&gt;".
    /// </summary>
    public string MakeRichTextColor(string content, string htmlColor)
    {
        return string.Format("{0}{1}{2}", string.Format("<color={0}>", htmlColor), content, "</color>");
    }

    /// <summary>
    /// Looks up "league_rank_" plus tier, e.g. tier "gold" looks up "league_rank_gold", and inserts
    /// that text into the {0} of the "str_what_league" pattern. If either key is missing, an empty
    /// string stands in for it.
    /// </summary>
    public string MakeComplexString_str_what_league(string tier)
    {
        string localized = ConvertStringInLanguage(string.Format("league_rank_{0}", tier), string.Empty);
        return string.Format(ConvertStringInLanguage("str_what_league", string.Empty), localized);
    }
}
