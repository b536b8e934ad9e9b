/*
 * Picks the frame sprite for a shop item's feature type. BEST, MOST and HOT each have their own
 * sprite, and any other value shows the blank sprite.
 */
using UnityEngine;
using UnityEngine.UI;


public class UiShopFeatureFrame : MonoBehaviour
{
	[SerializeField]
	public Sprite bestFeatureFrameSprite;

	[SerializeField]
	public Sprite mostFeatureFrameSprite;

	[SerializeField]
	public Sprite hotFeatureFrameSprite;

	[SerializeField]
	public Sprite blank;

	[SerializeField]
	public Image featureImage;

	public void SetFrame(ShopItem.FEATURE_TYPE featureType)
	{
		switch (featureType)
		{
			case ShopItem.FEATURE_TYPE.BEST:
				featureImage.sprite = bestFeatureFrameSprite;
				break;

			case ShopItem.FEATURE_TYPE.MOST:
				featureImage.sprite = mostFeatureFrameSprite;
				break;

			case ShopItem.FEATURE_TYPE.HOT:
				featureImage.sprite = hotFeatureFrameSprite;
				break;

			default:
				featureImage.sprite = blank;
				break;
		}
	}
}
