/*
 * Hands the guild list dialog a JSON object given at construction.
 */
using Boomlagoon.JSON;

public class DialogDataGuildList : DialogData
{
    public JSONObject Json { get; private set; }

    public DialogDataGuildList(JSONObject json)
        : base(DialogType.GuildList)
    {
        Json = json;
    }
}
