/*
 * Holds a member's lead hero as a hero metadata id and enchant level. It is built from the
 * "hero_metadata_id" and "enchant_level" JSON fields, or directly from values taken from the
 * player's own hero data.
 */
using Boomlagoon.JSON;

using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Ignite.DataBind;
using Ignite.DataBind.Data;

public class LeadHeroData
{
    public LeadHeroData(JSONObject json)
    {
        this.MetaDataId = (int)json.GetNumber("hero_metadata_id");
        this.EnchantLevel = (int)json.GetNumber("enchant_level");
    }

    public LeadHeroData(int metaDataId, int enchantLevel)
    {
        this.MetaDataId = metaDataId;
        this.EnchantLevel = enchantLevel;
    }

    public int MetaDataId { get; private set; }
    public int EnchantLevel { get; private set; }
}
