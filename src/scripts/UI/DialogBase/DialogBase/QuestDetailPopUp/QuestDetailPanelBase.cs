/*
 * Holds shared state for quest detail panels: Initialize stores the popup data and caches the
 * quest and language managers, so subclasses must call it before using these fields.
 */
using UnityEngine;

public abstract class QuestDetailPanelBase : MonoBehaviour
{
    protected DialogDataQuestDetailPopUp _data;

    protected QuestManager _questManager;
    protected LanguageManager _languageManager;

    public virtual void Initialize(DialogDataQuestDetailPopUp data)
    {
        _data = data;

        _questManager = Singleton.MonoBehaviour<QuestManager>.Instance;
        _languageManager = Singleton.Normal<LanguageManager>.Instance;
    }
}
