/*
 * Builds and orders the party tab's hero list. The list holds the owned heroes' IDs plus, for each
 * character category with no owned hero, the lowest table ID among non-enemy characters. One
 * HeroDataContext per ID is created at construction, each with its TOP/MIDDLE/BOTTOM position.
 * Each refresh rebuilds the ID list, sorts it and pushes each ID into the context at the same
 * index. Refreshes run on construction, tab selection, and hero-property and new-hero
 * notifications; a new hero also raises IsNew.
 */
namespace Ignite.DataBind.HUD
{
    using System.Collections.Generic;
    using Ignite.DataBind.Data;
    using Slash.Unity.DataBind.Core.Data;

    public class PartySubTabContext : Context
    {
        private MainGameManager mainGameManager;

        /// <summary>
        /// Rebuilt from scratch by every MakeIDList call, so earlier sorting does not carry over.
        /// </summary>
        private List<int> heroDataIDList;

        #region Datum Propertues

        private readonly Collection<HeroDataContext> heroes = new Collection<HeroDataContext>();

        #endregion

        #region Property

        public Collection Heroes
        {
            get
            {
                return this.heroes;
            }
        }

        #endregion

        private readonly Property<bool> isNewProperty = new Property<bool>();

        public bool IsNew
        {
            get
            {
                return this.isNewProperty.Value;
            }
            private set
            {
                this.isNewProperty.Value = value;
            }
        }

        public PartySubTabContext()
        {
            this.mainGameManager = MainGameManager.Instance;
            // Must run before CreateCollection, which takes both the context count and each
            // context's position from this list.
            this.MakeIDList();
            this.CreateCollection();
            this.UpdateCollection();

            NotificationCenter.Instance.Observe(NotificationCenter.Subject.HeroProperty, this.UpdateCollection);
            NotificationCenter.Instance.Observe(NotificationCenter.Subject.GetNewHero, this.OnNewHeroAdded);
        }

        #region 초기화

        /// <summary>
        /// 자료 리스트 만들기
        /// </summary>
        private void CreateCollection()
        {
            // The number of contexts is fixed here from the list length at construction.
            for (var i = 0; i < this.heroDataIDList.Count; i++)
            {
                this.heroes.Add(new HeroDataContext(this.GetListPosition(i), true));
            }
        }

        /// <summary>
        /// ID list를 만들어 줍니다. 
        /// </summary>
        private void MakeIDList()
        {
            // Copied into a new list so that adding category entries below leaves the player's
            // list untouched.
            heroDataIDList = new List<int>(MainGameManager.Instance.PlayerData.GetOwnHeroMetadataIDList());

            var characterDatasList = new List<KeyValuePair<int, CharacterTableData>>(
                CharacterManager.Instance.GetCharacterDatas());

            // Drops enemy-gender characters and every character whose category an owned hero
            // already has; for example, owning one hero of category X removes all X entries.
            characterDatasList.RemoveAll(
                charData =>
                {
                    return charData.Value.Profile.Gender == AbilityDataBase.GENDER.ENEMY ||
                           heroDataIDList.FindIndex(
                               id =>
                               {
                                   return CharacterManager.Instance.GetTableData(id).CharacterCategory ==
                                          charData.Value.CharacterCategory;
                               }) != -1;
                });
            // Keeps the smallest table ID per category; entries 105 and 102 in one category leave
            // 102.
            var characterCategoryIdPair = new Dictionary<string, int>();

            for (var i = 0; i < characterDatasList.Count; i++)
            {
                if (!characterCategoryIdPair.ContainsKey(characterDatasList[i].Value.CharacterCategory))
                {
                    characterCategoryIdPair[characterDatasList[i].Value.CharacterCategory] = characterDatasList[i].Key;
                }
                else if (characterCategoryIdPair[characterDatasList[i].Value.CharacterCategory] >
                         characterDatasList[i].Key)
                {
                    characterCategoryIdPair[characterDatasList[i].Value.CharacterCategory] = characterDatasList[i].Key;
                }
            }
            this.heroDataIDList.AddRange(new List<int>(characterCategoryIdPair.Values));
        }

        #endregion

        #region Update Functions

        /// <summary>
        /// 자료 리스트를 Update 합니다 
        /// </summary>
        private void UpdateCollection()
        {
            this.MakeIDList();
            // Heroes with hirable data come before those without, which are ordered by grade
            // descending. Hired heroes come first and are ordered by enchant level, grade, then
            // hero stones, all descending. Unhired heroes with enough stones for promotion come
            // next, by grade descending. The rest are ordered by stones descending, then grade
            // ascending. All remaining ties fall back to ascending ID.
            this.heroDataIDList.Sort((idA, idB) => 
            { 
                var tableDataA = CharacterManager.Instance.GetTableData(idA);
                var tableDataB = CharacterManager.Instance.GetTableData(idB);

                var hireableHeroDataA = this.mainGameManager.PlayerData.GetHirableCharacterDataByTableID(idA);
                var hireableHeroDataB = this.mainGameManager.PlayerData.GetHirableCharacterDataByTableID(idB);

                if (hireableHeroDataA == null)
                {
                    if (hireableHeroDataB == null)
                    {
                        var gardChange = tableDataB.Grade.CompareTo(tableDataA.Grade);
                        return gardChange == 0 ? idA.CompareTo(idB) : gardChange;
                    }
                    return 1;
                }
                else if (hireableHeroDataB == null)
                {
                    return -1;
                }
                
                if (hireableHeroDataA.IsHired)
                {
                    if (hireableHeroDataB.IsHired)
                    {                        
                        var changed = hireableHeroDataB.EnchantLevel.CompareTo(hireableHeroDataA.EnchantLevel);
                        if (changed == 0)
                        {
                            changed = hireableHeroDataB.Grade.CompareTo(hireableHeroDataA.Grade);
                        }
                        if (changed == 0)
                        {
                            changed = hireableHeroDataB.HeroStone.value.CompareTo(hireableHeroDataA.HeroStone.value);
                        }
                        return changed == 0 ? idA.CompareTo(idB) : changed;
                    }
                    return -1;
                }

                if (hireableHeroDataB.IsHired)
                {
                    return 1;
                }

                // The promotion threshold is indexed by grade minus one, so a grade 1 hero uses
                // element 0.
                if (hireableHeroDataA.HeroStone.value >= ConstantValue.requiredSoulstoneForHeroPromotion[tableDataA.Grade - 1])
                {
                    if (hireableHeroDataB.HeroStone.value >= ConstantValue.requiredSoulstoneForHeroPromotion[tableDataB.Grade - 1])
                    {                        
                        var gardChange = tableDataB.Grade.CompareTo(tableDataA.Grade);
                        return gardChange == 0 ? idA.CompareTo(idB) : gardChange;
                    }
                    return -1;
                }

                if (hireableHeroDataB.HeroStone.value >= ConstantValue.requiredSoulstoneForHeroPromotion[tableDataB.Grade - 1])
                {
                    return 1;
                }
                var change = hireableHeroDataB.HeroStone.value.CompareTo(hireableHeroDataA.HeroStone.value);
                if (change == 0)
                {
                    change = -tableDataB.Grade.CompareTo(tableDataA.Grade);
                }
                return change == 0 ? idA.CompareTo(idB) : change;
            });
            // Only the IDs move; each context keeps the list position it was given at
            // construction.
            for (var i = 0; i < heroDataIDList.Count; i++)
            {
                var data = this.heroes[i];
                data.UpdateData(this.heroDataIDList[i]);
            }
        }

        /// <summary>
        /// ListItem의 위치를 확인합니다.
        /// </summary>
        /// <param name="index">index</param>
        /// <returns>LIST_ITEM_POSITION</returns>
        private LIST_ITEM_POSITION GetListPosition(int index)
        {
            // With 4 entries, index 0 is TOP, 1 and 2 are MIDDLE, and 3 is BOTTOM; a single entry
            // is TOP.
            if (index == 0)
            {
                return LIST_ITEM_POSITION.TOP;
            }
            if (index < this.heroDataIDList.Count - 1)
            {
                return LIST_ITEM_POSITION.MIDDLE;
            }
            return LIST_ITEM_POSITION.BOTTOM;
        }

        #endregion

        #region Event Hnadler

        /// <summary>
        /// 탭 사운드를 재생하고 페이지를 Update 합니다.
        /// </summary>
        public void OnSelected()
        {
            this.IsNew = false;
            UISoundController.Play(UISoundType.Tab);
            this.UpdateCollection();
        }

        /// <summary>
        /// 영웅이 추가될 시 이벤트를 IsNew 처리 합니다.
        /// </summary>
        private void OnNewHeroAdded()
        {
            // Raises the tab's new flag before rebuilding so that the added hero appears in the
            // list.
            this.IsNew = true;
            this.UpdateCollection();
        }

        #endregion
    }
}
