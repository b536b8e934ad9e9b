/*
 * Fills one reward slot from a recommender reward entry. The entry's value supplies the icon
 * sprite and the amount text, and its key is formatted into the localized recommended-count label.
 * The overlay panel is shown exactly when isrewarded is true. The serialized references must be
 * assigned before SetData is called.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class RecommendedRewardSlot : MonoBehaviour
{
    public Image RewardIconImage;

    public Text RewardAmountText;

    public Text RecommendedCountText;

    public GameObject RewardedOverlayPanel;

    #region public interface

    public void SetData( int index,
                         bool isrewarded,
                         KeyValuePair<int, CSVData.RecommenderRewardData> data )
    {
        RewardIconImage.sprite = Singleton.Normal<ResourceManager>.Instance.LoadSprite( data.Value.ImageResource );
        // SetNativeSize resizes the image to the pixel size of the sprite just loaded, so the
        // slot's icon size follows each reward's sprite.
        RewardIconImage.SetNativeSize();
        RewardAmountText.text = data.Value.Amount.ToString();
        // The pair's key is the only format argument, so the localized string places the count
        // wherever its first placeholder is.
        RecommendedCountText.text = string.Format( Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage( "str_reward_with_recommended_count", string.Empty ), data.Key );

        if ( false == isrewarded )
        {
            RewardedOverlayPanel.SetActive( false );
        }
        else
        {
            RewardedOverlayPanel.SetActive( true );
        }
    }

    #endregion public interface
}
