/*
 * A list entry for a hero that can be summoned into the party. Start assigns fonts from
 * LanguageManager, and UpdateByData fills the labels and icons from HeroData. The enchant level is
 * read separately from the player's record for HeroID. The summon button passes HeroID back
 * through Callback. HeroData and HeroID must both be set before UpdateByData runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class NewPartyMemberListItem : MonoBehaviour
{
    public Sprite BackgroundEven;
    public Sprite BackgroundOdd;

    public Image _classImg;
    public Image RaceImg;
    public Image HomeTownImg;
    public Image _heroImg;
    public Image SexImg;
    public Text GradeText;
    public Text _enchantText;
    public Text _nameText;
    public Text HpText;
    public Text AtkText;
    public Text _pdefText;
    public Text _mdefText;
    public Text _buttonText;


    public CharacterTableData HeroData;
    public int HeroID;

    public int Index;

    /// <summary>
    /// Invoked with HeroID by OnClickSummon; when it is null the click does nothing.
    /// </summary>
    public Action<int> Callback;

    /// <summary>
    /// Name, grade, enchant and button labels get the string font; the four stat labels get the
    /// number font.
    /// </summary>
    public void Start()
    {
        GradeText.font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
        _enchantText.font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
        _nameText.font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
        HpText.font = Singleton.Normal<LanguageManager>.Instance.GetUINumberFont();
        AtkText.font = Singleton.Normal<LanguageManager>.Instance.GetUINumberFont();
        _pdefText.font = Singleton.Normal<LanguageManager>.Instance.GetUINumberFont();
        _mdefText.font = Singleton.Normal<LanguageManager>.Instance.GetUINumberFont();
        _buttonText.font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
    }

    public void UpdateByData(LIST_ITEM_POSITION position)
    {
        SetText();
        SetImage();
    }

    public void SetText()
    {
        _nameText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(HeroData.Description.CharacterNameKey, string.Empty);
        GradeText.text = HeroData.Grade.ToString();
        HpText.text = HeroData.TableAbilityValue[AbilityEnums.ABILITY.HP].ToBigNum();
        AtkText.text = HeroData.TableAbilityValue[AbilityEnums.ABILITY.ATK].ToBigNum();
        // Defences are formatted as a percentage by ToDefencePct, whereas HP and ATK go through
        // ToBigNum.
        _pdefText.text = HeroData.TableAbilityValue.ToDefencePct(AbilityEnums.ABILITY.P_DEF);
        _mdefText.text = HeroData.TableAbilityValue.ToDefencePct(AbilityEnums.ABILITY.M_DEF);
        // The enchant level comes from the player's record looked up by HeroID, not from HeroData,
        // so the two must describe the same hero.
        var herodata = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(HeroID);
        // An enchant level of 3 shows "+3"; zero or below leaves the label empty.
        if (herodata.EnchantLevel > 0)
        {
            _enchantText.text = $"+{herodata.EnchantLevel}";
        }
        else
        {
            _enchantText.text = string.Empty;
        }
        _buttonText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("party_spawn", string.Empty);
    }
    public void SetImage()
    {
        _heroImg.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite($"character_icon/{HeroData.CharacterIconResource}");
        // SetNativeSize first, then tripled: a 40 by 40 sprite ends up 120 by 120.
        _heroImg.SetNativeSize();
        _heroImg.rectTransform.sizeDelta = new Vector2(_heroImg.rectTransform.rect.width * 3f, _heroImg.rectTransform.rect.height * 3f);

        // These icon paths use the profile values' names as they are, without lowercasing.
        _classImg.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite($"ui/icon_class_{HeroData.Profile.Class.ToString()}");
        RaceImg.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite($"ui/icon_race_{HeroData.Profile.Race}");
        HomeTownImg.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite($"ui/icon_area_{HeroData.Profile.Area}");
        SexImg.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite($"ui/icon_gender_{HeroData.Profile.Gender}");
    }

    public void OnClickSummon()
    {
        if (Callback != null)
            Callback(HeroID);
    }
}
