/*
 * Shows a league tier's name and icon and, optionally, the promotion, remain and demotion
 * percentage bands for that tier. Both setters hide the whole board for TIER.NONE. SetBoard hides
 * the rate panel, while SetBoardWithRate fills it and shows it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIComponentTierBoard : MonoBehaviour
{
  public Image TierImage;
  public Text TierText;
  /// <summary>
  /// Resource path for the icon, where the tier's enum name fills the placeholder.
  /// </summary>
  private const string leagueIconDirectoryTag = "icon_league/icon_tier_{0}";
  [SerializeField]
  private GameObject PromoRatioPanel;
  [SerializeField]
  private Text PromoRateText;
  [SerializeField]
  private Text RemainsRateText;
  [SerializeField]
  private Text DemoRateText;

  public void Start()
  {
    // Every text on the board uses the current language's UI font.
    Font font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
    this.DemoRateText.font = font;
    this.RemainsRateText.font = font;
    this.PromoRateText.font = font;
    this.TierText.font = font;
  }

  public void SetBoard(TIER tier)
  {
    if (tier != TIER.NONE)
    {
      this.gameObject.SetActive(true);
      this.TierText.text = Singleton.Normal<LanguageManager>.Instance.MakeComplexString_str_what_league(tier.ToString());
      this.TierImage.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(string.Format(leagueIconDirectoryTag, tier.ToString()));
      this.PromoRatioPanel.SetActive(false);
    }
    else
      this.gameObject.SetActive(false);
  }

  /// <summary>
  /// x is the promotion share and y the demotion share, both as fractions. With x 0.2 and y 0.3,
  /// the texts read promote ~20%, remain 20~70% and demotion 70~100%.
  /// </summary>
  public void SetBoardWithRate(TIER tier, Vector2 ratePromoDemo)
  {
    if (tier != TIER.NONE)
    {
      this.TierText.text = Singleton.Normal<LanguageManager>.Instance.MakeComplexString_str_what_league(tier.ToString());
      this.TierImage.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite(string.Format(leagueIconDirectoryTag, tier.ToString()));
      // The promotion text appears only when some share promotes.
      if (ratePromoDemo.x > 0.0)
      {
        this.PromoRateText.text = string.Format("{0} : <color=#00ff00>~{1}%</color> / ", Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("promote_btn", string.Empty), (float)(ratePromoDemo.x * 100.0));
        this.PromoRateText.gameObject.SetActive(true);
      }
      else
        this.PromoRateText.gameObject.SetActive(false);
      // The remain band is hidden when the promotion and demotion shares meet with nothing between
      // them.
      if (ratePromoDemo.x != 1.0 - ratePromoDemo.y)
      {
        this.RemainsRateText.text = string.Format("{0} : {1}~{2}%", Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("str_league_state_remain", string.Empty), (float)(ratePromoDemo.x * 100.0), (float)((1.0 - ratePromoDemo.y) * 100.0));
        this.RemainsRateText.gameObject.SetActive(true);
      }
      else
        this.RemainsRateText.gameObject.SetActive(false);
      // The demotion text appears only when y is above zero.
      if ((1f - ratePromoDemo.y) < 1.0)
      {
        this.DemoRateText.text = string.Format(" / {0} : <color=#ff0000>{1}~100%</color>", Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("str_league_state_demotion", string.Empty), (float)((1.0 - ratePromoDemo.y) * 100.0));
        this.DemoRateText.gameObject.SetActive(true);
      }
      else
        this.DemoRateText.gameObject.SetActive(false);
      this.PromoRatioPanel.SetActive(true);
      this.gameObject.SetActive(true);
    }
    else
      this.gameObject.SetActive(false);
  }
}
