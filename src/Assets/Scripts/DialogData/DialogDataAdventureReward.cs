/*
 * Carries the adventure result JSON, a display title and an ID into the adventure reward dialog.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class DialogDataAdventureReward : DialogData
{
    public JSONObject json;
    public string name;
    public int id;

    public DialogDataAdventureReward(JSONObject json, string name, int id) : base(DialogType.AdventureReward)
    {
        this.json = json;
        this.name = name;
        this.id = id;
    }
}
