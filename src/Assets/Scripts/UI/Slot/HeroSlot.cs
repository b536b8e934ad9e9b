/*
 * Displays a hero portrait slot with grade and enchant labels. Three entry points gather an id,
 * table data and enchant level from different sources (the player's hirable heroes, a server JSON
 * object, or any hero data object) and all funnel into Set. CopyData instead clones another slot's
 * visible state, and ClearDisplay blanks the slot and disables its button. The grade image starts
 * hidden and is shown only by Set or CopyData.
 */
using UnityEngine;
using UnityEngine.UI;
using Boomlagoon.JSON;

public class HeroSlot : MonoBehaviour {

    public int     HeroID     { get; private set; }

    public Image   SlotHeroIconImage;
    public Image   SlotHeroGradeImage;
    public Text    SlotHeroGradeText;
    public Text    SlotHeroEnchantText;

    public int            IndexNum;
    public CharacterTableData TableData;

    protected void Awake()
    {
        SlotHeroGradeImage.gameObject.SetActive(false);
    }

    protected void Start()
    {
        // The grade and enchant labels use the number font rather than the string font.
        SlotHeroGradeText.font = Singleton.Normal<LanguageManager>.Instance.GetUINumberFont();
        SlotHeroEnchantText.font = Singleton.Normal<LanguageManager>.Instance.GetUINumberFont();
    }

    public virtual void DisplayHero(int heroId)
    {
        // Negative ids are rejected with an error log, and the slot is cleared.
        if (heroId < 0)
        {
            Debug.LogError("잘못된 영웅 표시 시도");
            ClearDisplay();
            return;
        }

        HeroID = heroId;

        // Looks the hero up among the player's hirable heroes to take its table data and enchant
        // level.
        HirableHeroData heroData = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(HeroID);

        CharacterTableData tableData = heroData.TableData;
        int enchantLevel = heroData.EnchantLevel;

        Set(HeroID, tableData, enchantLevel);
    }

    public void UpdateByJson(JSONObject json)
    {
        // Reads id, hero_metadata_id and enchant_level from the JSON; the metadata id selects the
        // table data through CharacterManager.
        int id = json.GetNumber("id").ToIntSafe();

        int heroMetaId = json.GetNumber("hero_metadata_id").ToIntSafe(); // hero_metadata_id
        CharacterTableData tableData = Singleton.Normal<CharacterManager>.Instance.GetTableData(heroMetaId);

        int enchantLevel = json.GetNumber("enchant_level").ToIntSafe();     // enchant_level

        Set(id, tableData, enchantLevel);
    }

    public void UpdateByLeagueHeroData(HeroDataBase opponent)
    {
        int id = opponent.Id;

        CharacterTableData tableData = opponent.TableData;
        int enchantLevel = opponent.EnchantLevel;

        Set(id, tableData, enchantLevel);
    }

    private void Set(int heroId, CharacterTableData tableData, int enchantLevel)
    {
        HeroID = heroId;
        HirableHeroData currentHero = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(heroId);

        TableData = tableData;
        SlotHeroIconImage.gameObject.SetActive(true);
        // The sprite path is the table data's icon resource name under character_icon.
        SlotHeroIconImage.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(string.Format("character_icon/{0}", TableData.CharacterIconResource));
        // Native size comes first and is then tripled, so repeated calls don't compound the scale.
        SlotHeroIconImage.SetNativeSize();
        ((RectTransform)SlotHeroIconImage.transform).sizeDelta *= 3f;

        if (enchantLevel > 0)
        {
            SlotHeroEnchantText.text = string.Format("+{0}", enchantLevel.ToString());
        }
        else
        {
            SlotHeroEnchantText.text = string.Empty;
        }

        // Opaque white, so the sprite shows in its own colors.
        SlotHeroIconImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        SlotHeroGradeText.text = TableData.Grade.ToString();

        SlotHeroGradeImage.gameObject.SetActive(true);
    }


    public virtual void CopyData(HeroSlot hero)
    {
        // A null source clears this slot instead of copying.
        if (hero == null)
        {
            ClearDisplay();
            return;
        }

        // Copies the already loaded sprite and label texts from the source slot rather than
        // reloading them from data.
        SlotHeroIconImage.sprite = hero.SlotHeroIconImage.sprite;
        SlotHeroIconImage.SetNativeSize();
        ((RectTransform)SlotHeroIconImage.transform).sizeDelta *= 3f;

        TableData       = hero.TableData;
        HeroID      = hero.HeroID;

        SlotHeroIconImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

        // The Button is optional. When present, a filled slot is made clickable, and ClearDisplay
        // makes it unclickable again.
        var button = gameObject.GetComponent<Button>();
        if (button != null)
            button.interactable = true;

        SlotHeroGradeText.text = hero.SlotHeroGradeText.text;
        SlotHeroEnchantText.text = string.Copy(hero.SlotHeroEnchantText.text);
        SlotHeroGradeImage.gameObject.SetActive(true);
        SlotHeroIconImage.gameObject.SetActive(true);
        SlotHeroGradeImage.color = Color.white;
    }


    public void ClearDisplay()
    {
        SlotHeroGradeImage.gameObject.SetActive(false);
        SlotHeroIconImage.gameObject.SetActive(false);
        // TableData is replaced with a fresh default instance rather than set to null.
        TableData             = new CharacterTableData();
        SlotHeroIconImage.sprite = null;

        var button = gameObject.GetComponent<Button>();
        if (button != null)
            button.interactable = false;

        SlotHeroGradeText.text = null;
        SlotHeroEnchantText.text = string.Empty;

    }
}
