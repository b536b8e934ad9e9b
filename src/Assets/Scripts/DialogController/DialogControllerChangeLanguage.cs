/*
 * Runs a language-picker dialog. Build checks that it got DialogDataChangeLanguage, then walks
 * every value of LanguageManager.Language. For each one it enables the matching button and sets
 * that button's child Text to the localized language name. Last, it disables the button of the
 * current language. Each OnClick handler plays the button sound and calls ChangeLanguage, which
 * switches the language on LanguageManager at once and pushes an alert whose callback restarts the
 * game. OnClickClose pops this dialog by its DialogType.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DialogControllerChangeLanguage : DialogController
{
    public Button Korean;
    public Button English;
    /// <summary>
    /// Button for LanguageManager.Language.THAI, as mapped in GetButtonByLanguageType.
    /// </summary>
    public Button Tahi;
    public Button Japanese;
    public Button SimpleChinese;
    public Button TraditionalChinese;
    public Button Indonesian;

    public override void Build(DialogData data)
    {
        var _view = data as DialogDataChangeLanguage;
        // With any other data type, Build logs and returns, so no button is touched and the
        // current-language button is not disabled.
        if (_view == null)
        {
            Debug.LogError("Invalid dialog data!");
            return;
        }

        foreach (LanguageManager.Language type in Enum.GetValues(typeof(LanguageManager.Language)))
        {
            // A language with no mapped button, or a button with no child Text, throws inside this
            // block. The catch logs it and the loop moves on to the next language, so one bad
            // entry does not stop the rest from being filled.
            try
            {
                var _type = type;
                var _btn = GetButtonByLanguageType(_type);
                _btn.interactable = true;
                var _txt = _btn.GetComponentInChildren<Text>();
                _txt.text = GetButtonTextByLanguageType(_type);
            }
            catch
            {
                Debug.LogError("Select Server Button is None!");
            }
        }
        // This runs after the loop because the loop sets every button interactable, including the
        // current one. Doing it last leaves only the active language unselectable.
        GetButtonByLanguageType(Singleton.Normal<LanguageManager>.Instance.CurrentLanguage).interactable = false;
    }

    public void OnClickKorean()
    {
        UISoundController.Play(UISoundType.Button);
        ChangeLanguage(LanguageManager.Language.KOREAN);
    }

    public void OnClickEnglish()
    {
        UISoundController.Play(UISoundType.Button);
        ChangeLanguage(LanguageManager.Language.ENGLISH);
    }

    public void OnClickThai()
    {
        UISoundController.Play(UISoundType.Button);
        ChangeLanguage(LanguageManager.Language.THAI);
    }

    public void OnClickJapanese()
    {
        UISoundController.Play(UISoundType.Button);
        ChangeLanguage(LanguageManager.Language.JAPANESE);
    }

    public void OnClickSimplefiedChinese()
    {
        UISoundController.Play(UISoundType.Button);
        ChangeLanguage(LanguageManager.Language.CHINESE_SIMPLIFIED);
    }

    public void OnClickTraditionalChinese()
    {
        UISoundController.Play(UISoundType.Button);
        ChangeLanguage(LanguageManager.Language.CHINESE_TRADITIONAL);
    }

    public void OnClickIndonesian()
    {
        UISoundController.Play(UISoundType.Button);
        ChangeLanguage(LanguageManager.Language.INDONESIA);
    }

    public void OnClickClose()
    {
        UISoundController.Play(UISoundType.Button);
        Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.ChangeLanguage);
    }

    private void ChangeLanguage(LanguageManager.Language type)
    {
        // The language is stored right away. The restart happens only later, inside the alert's
        // callback, when SceneController.RestartGame is called.
        Singleton.Normal<LanguageManager>.Instance.ChangeLanguage(type);

        Action callback = () =>
        {
            SceneController.RestartGame();
        };
        var restartData = new DialogDataAlert("option_language".ToLocalized(), "requre_to_restart_desc".ToLocalized(), callback);
        Singleton.Normal<DialogManager>.Instance.PushFirst(restartData);
    }

    // 선택된 언어의 버튼 UI를 제공합니다.
    private Button GetButtonByLanguageType(LanguageManager.Language type)
    {
        // Returns null for a language with no case here. Build relies on its try/catch to get past
        // that null.
        switch (type)
        {
            case LanguageManager.Language.KOREAN: return Korean;
            case LanguageManager.Language.ENGLISH: return English;
            case LanguageManager.Language.THAI: return Tahi;
            case LanguageManager.Language.CHINESE_SIMPLIFIED: return SimpleChinese;
            case LanguageManager.Language.CHINESE_TRADITIONAL: return TraditionalChinese;
            case LanguageManager.Language.JAPANESE: return Japanese;
            case LanguageManager.Language.INDONESIA: return Indonesian;
            default:
                Debug.LogErrorFormat("Can`t find type {0}", type);
                return null;
        }
    }

    // 버튼이름에 붙어있는 텍스트를 제공합니다.
    private string GetButtonTextByLanguageType(LanguageManager.Language type)
    {
        string _key = null;
        // A mapped language yields a key that is passed through ToLocalized. An unmapped one logs
        // and returns the fixed text "Temp Data" without localizing it.
        switch (type)
        {
            case LanguageManager.Language.KOREAN: _key = "korean"; break;
            case LanguageManager.Language.ENGLISH: _key = "english"; break;
            case LanguageManager.Language.THAI: _key = "thai"; break;
            case LanguageManager.Language.CHINESE_SIMPLIFIED: _key = "simplified_chinese"; break;
            case LanguageManager.Language.CHINESE_TRADITIONAL: _key = "traditional_chinese"; break;
            case LanguageManager.Language.JAPANESE: _key = "japanese"; break;
            case LanguageManager.Language.INDONESIA: _key = "indonesian"; break;
            default:
                Debug.LogErrorFormat("Can`t find type {0}", type);
                return "Temp Data";
        }
        return _key.ToLocalized();
    }

}
