/*
 * Shows a world's localized name and description. Initialize looks up the world data by
 * worldIndex, gives both texts the UI font, and converts the data's name and description keys
 * through the language manager. worldIndex must be set before Initialize runs.
 */
using UnityEngine;
using UnityEngine.UI;
public class WorldSlot : MonoBehaviour
{
    public Text WorldNameText;
    public Text WorldDescriptionText;

    public int worldIndex;

    private CSVData.WorldData _worldData;

    public void Initialize()
    {
        _worldData = Singleton.Normal<CSVData>.Instance.GetWorldData(worldIndex);

        WorldNameText.font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();
        WorldDescriptionText.font = Singleton.Normal<LanguageManager>.Instance.GetUIStringFont();

        WorldNameText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(_worldData.Name,string.Empty);
        WorldDescriptionText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(_worldData.Description, string.Empty);
    }
}
