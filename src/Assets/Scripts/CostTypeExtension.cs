/*
 * Maps a COST_TYPE value to its icon sprite, loaded through ResourceManager from "ui/icon_" plus
 * the lowercased icon name.
 */
using UnityEngine;

public static class CostTypeExtension
{
    public static Sprite ToIcon(this COST_TYPE target)
    {
        string iconName = string.Empty;
        // Codes from 1000000 to 1000030 share the SOUL_STONE icon, except the four
        // GROUP_SOUL_STONE kinds, which keep their own name, so GROUP_SOUL_STONE_ORC loads
        // ui/icon_group_soul_stone_orc.
        if ((int)target >= 1000000 && (int)target <= 1000030)
        {
            switch (target)
            {
                case COST_TYPE.GROUP_SOUL_STONE_ELF:
                case COST_TYPE.GROUP_SOUL_STONE_FURRY:
                case COST_TYPE.GROUP_SOUL_STONE_HUMAN:
                case COST_TYPE.GROUP_SOUL_STONE_ORC:
                    iconName = target.ToString();
                    break;
                default:
                    iconName = COST_TYPE.SOUL_STONE.ToString();
                    break;
            }
        }
        else
        {
            iconName = target.ToString();
        }
        return Singleton.Normal<ResourceManager>.Instance.LoadSprite(string.Format("ui/icon_{0}", iconName.ToLower()));
    }
}
