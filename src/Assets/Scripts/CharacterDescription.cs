/// <summary>
/// Holds two string keys for a character's name and description; Clone returns a new instance with
/// copies of both.
/// </summary>
[System.Serializable]
public class CharacterDescription
{
    public string CharacterNameKey = string.Empty;
    public string DescriptionKey = string.Empty;

    public CharacterDescription()
    {

    }

    public CharacterDescription Clone()
    {
        var c = new CharacterDescription();
        c.CharacterNameKey = string.Copy(CharacterNameKey);
        c.DescriptionKey = string.Copy(DescriptionKey);
        return c;
    }
}
