/*
 * Remembers which HeroSlot is selected and mirrors its icon sprite; passing null clears the
 * selection and makes the icon fully transparent.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectedHeroSlot : MonoBehaviour {

    public Image HeroIconImage;

    public HeroSlot SelectedHero { get; set; }

    // Use this for initialization
    void Start () {
        HeroIconImage.sprite = null;
        SelectedHero = null;
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public void SetHeroSlot(HeroSlot heroSlot)
    {
        if(heroSlot == null)
        {
            SelectedHero = null;
            HeroIconImage.sprite = null;
            HeroIconImage.color = new Color(0f, 0f, 0f, 0f);
        }
        else
        {
            SelectedHero = heroSlot;
            // The sprite is taken from the source slot, so that slot must already be showing a
            // hero.
            HeroIconImage.sprite = heroSlot.SlotHeroIconImage.sprite;
            HeroIconImage.color = new Color(255f, 255f, 255f, 255f);
        }
    }
}
