/*
 * Shows one reward entry: an icon picked by cost type and the amount as a short big-number string.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiRewardValuePair : MonoBehaviour
{
    public Image _icon;
    public Text _value;

    public void Display(COST_TYPE type, double value)
    {
        _icon.sprite = type.ToIcon();
        _value.font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
        _value.text = value.ToBigNum();
    }
}
