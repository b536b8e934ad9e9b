/*
 * A hero slot that receives hero data and a click handler directly instead of looking the hero up
 * by id. Each DisplayHero overload fills the grade, icon and enchant label, replaces the button's
 * listeners with the given handler and hides the check panel. ClearDisplay blanks everything,
 * swaps in BlankSprite and removes the listeners. SetChecker shows a number of check images in
 * that panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeroSlotBetter : MonoBehaviour
{
    public Image _slotHeroIconImage;
    public Image _slotHeroGradeImage;
    public Text _slotHeroGradeText;
    public Text _slotHeroEnchantText;

    public Button _mainButton;

    public Sprite BlankSprite;

    /// <summary>
    /// Template that SetChecker places into _checkImagePanel.
    /// </summary>
    public GameObject CheckImagePrefab;
    [SerializeField]
    private Transform _checkImagePanel;

    public void ClearDisplay()
    {
        _slotHeroGradeImage.gameObject.SetActive(false);
        _slotHeroGradeText.text = string.Empty;
        _slotHeroIconImage.gameObject.SetActive(false);
        _slotHeroIconImage.sprite = BlankSprite;
        _slotHeroEnchantText.text = string.Empty;

        _mainButton.interactable = false;
        // Listeners are removed so a cleared slot keeps no handler from its previous hero.
        _mainButton.onClick.RemoveAllListeners();
        _checkImagePanel.gameObject.SetActive(false);
    }

    public void DisplayHero(HirableHeroData heroData, UnityEngine.Events.UnityAction buttonClickHandler)
    {
        HirableHeroData data = heroData;
        _slotHeroGradeImage.gameObject.SetActive(true);
        _slotHeroGradeText.text = data.Grade.ToString();
        _slotHeroIconImage.gameObject.SetActive(true);
        _slotHeroIconImage.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(string.Format("character_icon/{0}", data.TableData.CharacterIconResource));
        // Native size and then times 3, so a 40x40 sprite becomes 120x120 however often the slot
        // is redrawn.
        _slotHeroIconImage.SetNativeSize();
        ((RectTransform)_slotHeroIconImage.transform).sizeDelta *= 3f;

        int enchantLevel = data.EnchantLevel;
        _slotHeroEnchantText.text = (enchantLevel > 0) ? string.Format("+{0}", enchantLevel.ToString()) : string.Empty;

        _mainButton.interactable = true;
        // Old listeners are removed first; otherwise each redraw would add one more handler, and a
        // click would fire them all.
        _mainButton.onClick.RemoveAllListeners();
        _mainButton.onClick.AddListener(buttonClickHandler);
        _checkImagePanel.gameObject.SetActive(false);
    }

    public void DisplayHero(HeroDataBase heroData, UnityEngine.Events.UnityAction buttonClickHandler)
    {
        HeroDataBase data = heroData;

        _slotHeroGradeImage.gameObject.SetActive(true);
        _slotHeroGradeText.text = data.Grade.ToString();
        _slotHeroIconImage.gameObject.SetActive(true);

        _slotHeroIconImage.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(string.Format("character_icon/{0}", data.TableData.CharacterIconResource));
        _slotHeroIconImage.SetNativeSize();
        ((RectTransform)_slotHeroIconImage.transform).sizeDelta *= 3f;

        int enchantLevel = data.EnchantLevel;
        _slotHeroEnchantText.text = (enchantLevel > 0) ? string.Format("+{0}", enchantLevel.ToString()) : string.Empty;

        _mainButton.interactable = true;
        _mainButton.onClick.RemoveAllListeners();
        _mainButton.onClick.AddListener(buttonClickHandler);
        _checkImagePanel.gameObject.SetActive(false);
    }

    public void DisplayHero(HirableHeroData heroData, int checkCount, UnityEngine.Events.UnityAction buttonClickHandler)
    {
        // The called overload hides the check panel, so SetChecker has to run after it for the
        // checks to show.
        DisplayHero(heroData, buttonClickHandler);
        SetChecker(checkCount);
    }

    public void SetChecker(int CheckCount)
    {
        // UiHelper generates or activates CheckCount items from the prefab, and the per-item
        // callback is empty.
        UiHelper.GenerateListItemByActivating<Image>(CheckImagePrefab, _checkImagePanel, CheckCount, (target, idx) =>
        {
        });
        _checkImagePanel.gameObject.SetActive(true);
    }
}
