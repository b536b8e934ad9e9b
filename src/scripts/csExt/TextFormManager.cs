/*
 * Keeps text-form data keyed by form type; GetFormData throws KeyNotFoundException for any type
 * missing from the map.
 */
using System.Collections.Generic;
public class TextFormManager : Singleton.Normal<TextFormManager>
{
    private Dictionary<TEXT_FORM_TYPE, TextFormData> _formMap;
    public TextFormManager()
    {
        _formMap = new Dictionary<TEXT_FORM_TYPE, TextFormData>();

    }
    private void GetFormDataFromFile()
    {

    }
    public TextFormData GetFormData(TEXT_FORM_TYPE type)
    {
        return _formMap[type];
    }
}
