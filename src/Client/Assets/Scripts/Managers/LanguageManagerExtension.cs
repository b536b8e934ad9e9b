/// <summary>
/// String and double extensions that pass an id or a price to the LanguageManager singleton and
/// return its localized string or price text.
/// </summary>
public static class LanguageManagerExtension
{
    public static string ToLocalized(this string id, string defaultValue = "")
    {
        return Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage(id, defaultValue);
    }

    public static string ToLocalPrice(this double price)
    {
        return Singleton.Normal<LanguageManager>.Instance.ConvertPriceInLanguage(price);
    }
}
