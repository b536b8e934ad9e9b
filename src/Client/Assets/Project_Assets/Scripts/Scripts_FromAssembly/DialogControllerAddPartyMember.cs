/*
 * Fills a scrolling list with the player's hired heroes that are not already in the normal battle
 * party, and passes the hero ID the player picks to the handlers the caller supplied. Build clears
 * the old rows and creates one NewPartyMemberListItem per eligible hero. It points each row's
 * Callback at OnClickMemberList and sizes the scroll content to fit. DialogDataAddPartyMember
 * carries the handlers, either one handler or an array of them.
 */
using UnityEngine;
using UnityEngine.UI;


public class DialogControllerAddPartyMember : DialogController
{
    private DialogDataAddPartyMember Data { get; set; }
    public RectTransform _partyScroll;
    public NewPartyMemberListItem PrefabNewPartyMemberListItem;

    /// <summary>
    /// Counts only the rows actually created in the last Build, so the content height matches the
    /// rows that are shown.
    /// </summary>
    private int _heroCount;

    public Text TitleText;

    /// <summary>
    /// Every hero the player owns, in the order PlayerData returns them. The loop index into this
    /// array becomes each row's Index and decides its TOP/MIDDLE/BOTTOM style.
    /// </summary>
    int[] _heroIDList;
    public override void Build(DialogData data)
    {
        if ((data is DialogDataAddPartyMember) == false)
        {
            Debug.LogError("Invalid dialog data!");
            return;
        }

        Data = data as DialogDataAddPartyMember;

        foreach (Transform t in _partyScroll.gameObject.transform)
        {
            // Unity's Destroy takes effect only at the end of the frame. DetachChildren therefore
            // also unparents the old rows at once, so they are not laid out next to the new ones.
            Destroy(t.gameObject);
        }
        _partyScroll.gameObject.transform.DetachChildren();

        _heroIDList = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetOwnHeroIDList();
        _heroCount = 0;
        for (int i = 0; i < _heroIDList.Length; ++i)
        {
            var _heroID = _heroIDList[i];
            bool _exist = false;

            // A linear scan of the party IDs. A hero found there is skipped, so no hero can be
            // added to the party twice.
            for (int j = 0; j < Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.NormalBattlePartyMemberIDList.Length; j++)
            {
                if (_heroID == Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.NormalBattlePartyMemberIDList[j])
                {
                    _exist = true;
                    break;
                }
            }

            if (_exist == false && Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(_heroID).IsHired)
            {
                GameObject _object = (GameObject)Instantiate(PrefabNewPartyMemberListItem.gameObject, Vector3.zero, Quaternion.identity);
                _object.transform.SetParent(_partyScroll.transform);
                _object.transform.localPosition = new Vector3(0f, 0f, 0f);
                _object.transform.localScale = new Vector3(1f, 1f, 1f);

                NewPartyMemberListItem _comp = _object.GetComponent<NewPartyMemberListItem>();
                var heroData = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(_heroID);
                _comp.HeroData = Singleton.Normal<CharacterManager>.Instance.GetTableData(heroData.TableId);

                _comp.HeroID = _heroID;
                // Index is the position in the full owned-hero list, skipped heroes included, not
                // the row's place among visible rows. The TOP/MIDDLE/BOTTOM choice below uses that
                // same position.
                _comp.Index = i;
                _comp.Callback = OnClickMemberList;
                if (i == 0)
                {
                    _comp.UpdateByData(LIST_ITEM_POSITION.TOP);
                }
                else if (i < _heroIDList.Length - 1)
                {
                    _comp.UpdateByData(LIST_ITEM_POSITION.MIDDLE);
                }
                else
                {
                    _comp.UpdateByData(LIST_ITEM_POSITION.BOTTOM);
                }
                _heroCount++;
            }
        }
        // Each row takes 146 units of height, less 4 overall. For example, 3 eligible heroes give
        // 146 * 3 - 4 = 434, and the width is fixed at 720.
        _partyScroll.sizeDelta = new Vector2(720f, (146 * _heroCount) - 4);
        TitleText.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("party_change", string.Empty);
    }

    public void OnClickCloseButton()
    {
        UISoundController.Play(UISoundType.Button);
        Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.AddPartyMember);
    }

    public void OnClickMemberList(int selectedHeroID)
    {
        // Runs every handler in array order with the same hero ID. The dialog stays open; only
        // OnClickCloseButton pops it.
        for (int i = 0; i < Data.Callback.Length; i++)
        {
            Data.Callback[i].Invoke(selectedHeroID);
        }
    }
}

public class DialogDataAddPartyMember : DialogData
{
    public DialogDataAddPartyMember(System.Action<int> callback)
        : base(DialogType.AddPartyMember)
    {
        // Wraps the single handler in a one-element array, so OnClickMemberList can loop the same
        // way for both constructors.
        Callback = new System.Action<int>[1] { callback };
    }

    public DialogDataAddPartyMember(System.Action<int>[] callback)
        : base(DialogType.AddPartyMember)
    {
        Callback = callback;
    }

    public System.Action<int>[] Callback { get; private set; }
}
