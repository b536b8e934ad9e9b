/*
 * Dialog data of type Dungeon that loads its head icon sprite at construction from character_icon/
 * followed by the given key.
 */
using UnityEngine;

public class DialogDataDungeonQuest : DialogData
{
    public Sprite HeadIcon;

    public DialogDataDungeonQuest(string headIconKey) : base(DialogType.Dungeon)
    {
        HeadIcon = Singleton.Normal<ResourceManager>.Instance.LoadSprite(string.Format("character_icon/{0}", headIconKey));
    }
}
