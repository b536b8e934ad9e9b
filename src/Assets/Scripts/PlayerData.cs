/*
 * Holds the signed-in player's client-side state: inventory, materials, consumables, artifacts,
 * heroes, quests, currencies, timed buffs, achievements, adventures, guild, party, skills and
 * talents. LoadData is the coroutine that takes the sign-in JSON and hands it to the OnSuccess
 * parsers in a set order, then waits on four follow-up API calls (cash shop list, achievement
 * list, completed achievements, buyable artifacts) before saving PlayerPrefs. Many values are
 * mirrored into PlayerPrefs, and for achievements and stages the higher of the server and local
 * values is kept. SynchronizationAchievement packs quests, skill times, parties, play time and
 * remaining buff seconds into one upload. Changes go out through NotificationCenter subjects and
 * through per-currency observer callbacks, and nested types model artifacts, quest income, shop
 * entries and shared enums.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;
using System.Linq;

/// <summary>
/// 플레이어 자신의 소유 변수들 관리
/// </summary>
public class PlayerData
{
    /// <summary>
    /// PlayerPrefs key holding the last total power as a string; GetLastPlayerTotalPower reads it
    /// back with double.Parse.
    /// </summary>
    private const string lastPlayerTotalPower = "last_player_total_power";
    /// <summary>
    /// PlayerPrefs key for the last quit time. Both SetLastQuitTime overloads write it and
    /// GetElapsedTimeFromLastQuitToTarget reads it, all with the same format string, so ParseExact
    /// accepts exactly what was written.
    /// </summary>
    private const string lastQuitTimeKey = "last_quittime";

    /// <summary>
    /// Period item id that HasAutoQuestItem checks; when SetPeriodItem grants this id, every quest
    /// is switched to auto through QuestManager.
    /// </summary>
    public const int _monthlyAutoQuestItemID = 120;

    /// <summary>
    /// JSON key for the id field, shared by the artifact, adventure, shop item, tip, mail, talent
    /// and player payloads parsed here.
    /// </summary>
    private const string ID = "id";

    //떨어진 효과들을 관리하기 위한 맵.
    private Dictionary<int, double> normalItemBuffs = new Dictionary<int, double>();

    //프리미엄 스토어 보상 켜져있는지
    private Dictionary<PremiumItemType, float> premiumItemBuffMap = new Dictionary<PremiumItemType, float>();

    /// <summary>
    /// Shop entries keyed by shop item id and filled by SetShopInfo; an entry can be a plain
    /// ShopInfo or a ShopInfoWithImage, and GetShopInfoWithImage tells them apart by type.
    /// </summary>
    public Dictionary<int, ShopInfo> ShopInfoes = new Dictionary<int, ShopInfo>();

    /// <summary>
    /// When true, SynchronizationAchievement returns at once, before it saves PlayerPrefs or builds
    /// the request.
    /// </summary>
    public bool BlockSynchronization = false;

    /// <summary>
    /// Per ad group name, the time string of the last claimed reward, or null when none is stored.
    /// It is created in LoadCashShopAdStartTime, which therefore has to run before
    /// GetADStartedTime, GetAdReward and the other ad methods, since they use the dictionary
    /// without a null check.
    /// </summary>
    private Dictionary<string, string> _cashShopAdStartTime;
    /// <summary>
    /// Per ad group name, the ad state. It is persisted as an int under the group name plus
    /// "_state": ShowAd writes 1 (reward ready), GetAdReward writes 2 (on cooldown) and
    /// FinishedADOnCool writes 0 (ready).
    /// </summary>
    private Dictionary<string, UIShopItemList.AD_STATE> _cashShopAdState;

    /// <summary>
    /// Base time for dungeon ticket regeneration. It is set from "dungeon_ticket_updated_time" at
    /// sign-in and by SetDungeonTicketCount, and it feeds DungeonTicketInfo, _maxDungeonTicketTime,
    /// DungeonEnterUrl and DungeonExitBody.
    /// </summary>
    private DateTime _dungeonTicketUpdatedTime;
	/// <summary>
	/// League counterpart of the dungeon ticket time, used by LeagueTicketInfo and
	/// _maxLeagueTicketTime and moved by SetLeagueTicketCount.
	/// </summary>
	private DateTime _leagueTicketUpdatedTime;

    /// <summary>
    /// Time of the last UpdateGuild that received guild data; NeedUpdate reports true once more
    /// than five minutes have passed since it.
    /// </summary>
    private DateTime lastUpdatedTime = DateTime.MinValue;

    //Check Skill Start Time
    private string[] lastParsedTime = new string[3];
    /// <summary>
    /// Parsed skill activation times, paired by index with lastParsedTime so that
    /// GetActivatedTimeAtDateTime parses a slot again only when its stored string changed. The
    /// length of three matches the array that LoadPlayerSkill builds.
    /// </summary>
    private DateTime[] activatedDateTime = new DateTime[3];

    /// <summary>
    /// Creates the collections that lookups need before LoadData runs. PeriodItems, Attends,
    /// GamePropertyBuffRemainTimes and OwnAdventureMap stay null until LoadData and
    /// OnSuccessGetPlayerData assign them.
    /// </summary>
    public PlayerData()
    {
        HirableCharactersHeroIdMap = new Dictionary<int, HirableHeroData>();
        Inventory = new Dictionary<int, EquipmentData>();
        Materials = new Dictionary<int, MaterialData>();
        Missions = new Dictionary<int, int>();
        Consumables = new Dictionary<int, ConsumableData>();
        OwnedArtifacts = new Dictionary<int, ArtifactData>();
        Quests = new List<Quest>();
        ShopInfoes = new Dictionary<int, ShopInfo>();
        PlayerTalentsByTalentId = new Dictionary<int, TalentData>();

        // Writes "0" into the stored gold string, so each new PlayerData starts the local gold
        // mirror from zero until SetGold writes it again.
        InitalizeCurrency();

        //Initialize Premium Buff
        InitializePremiumBuff();

    }

    /// <summary>
    /// LoggedIn depends only on this token being non-empty, and SynchronizationAchievement sends
    /// nothing until the token is set through SetAccessToken.
    /// </summary>
    public string AccessToken
    {
        get;
        private set;
    }

    public int ArtifactMaxSlotCount
    {
        get;
        private set;
    }

    public Dictionary<int, object> Attends
    {
        get;
        private set;
    }

    public List<int> BuyableArtifactMetadataIDList { get; private set; }

    public string[] EventArguments
    {
        get;
        set;
    }

    /// <summary>
    /// Remaining seconds per buff id, grouped by buff type. OnSuccessGetPlayerData rebuilds it with
    /// an entry for every TYPE value, each a SortedDictionary ordered by GamePropertyBuffComparer
    /// (strongest first). Before that call it is null, so DecreaseGamePropertyBuffTime returns an
    /// empty object while the indexing getters would throw.
    /// </summary>
    public Dictionary<CSVData.GamePropertyBuffData.TYPE, SortedDictionary<int, double>> GamePropertyBuffRemainTimes
    {
        get;
        private set;
    }

    public Dictionary<int, HirableHeroData> HirableCharactersHeroIdMap
    {
        get;
        private set;
    }

    public bool IsConsumer
    {
        get;
        private set;
    }

    /// <summary>
    /// True only while the newest mail id is above the id stored by SawMail and the newest mail has
    /// not expired. LoadData starts the expiry at DateTime.MaxValue, so a newest mail with no real
    /// expiry counts as unexpired.
    /// </summary>
    public bool HasNewMail
    {
        get { return (LastMailID < NewestMailID) && (NewestMailExpireDate > ServerTime.RealtimeNow); }
    }

    public bool HasAutoQuestItem
    {
        get { return HasPeriodItem(_monthlyAutoQuestItemID); }
    }

    public Dictionary<int, EquipmentData> Inventory
    {
        get;
        private set;
    }

    public Dictionary<int, MaterialData> Materials
    {
        get;
        private set;
    }

    public Dictionary<int, int> Missions
    {
        get;
        private set;
    }

    public Dictionary<int, ConsumableData> Consumables
    {
        get;
        private set;
    }

    public DateTime LastBuffSyncTime
    {
        get;
        private set;
    }

    public ulong LastMailID
    {
        get;
        private set;
    }

    /// <summary>
    /// Set to ServerTime.Now at the end of LoadData's attendance step.
    /// </summary>
    public DateTime lastUpdatedShowAttendanceReward
    {
        get;
        private set;
    }

    public JSONObject AdvancedComposeData
    {
        get;
        private set;
    }

    public JSONArray UsedComposeIds
    {
        get;
        private set;
    }

    /// <summary>
    /// Cast straight from the numeric "linked_platform" field, so it relies on
    /// LINKED_PLATFORM_TYPE's numbering matching the server's codes.
    /// </summary>
    public LINKED_PLATFORM_TYPE LinkedFlatform
    {
        get;
        private set;
    }

    public bool LoggedIn
    {
        get { return !string.IsNullOrEmpty(AccessToken); }
    }

    public ulong NewestMailID
    {
        get;
        private set;
    }

    public DateTime NewestMailExpireDate
    {
        get;
        private set;
    }

    public Dictionary<int, ArtifactData> OwnedArtifacts
    {
        get;
        private set;
    }

    public ulong PlayerID
    {
        get;
        private set;
    }

    /// <summary>
    /// Period item id mapped to its expiry. It is null until LoadData, and HasPeriodItem handles
    /// the null case, while SetPeriodItem and RefreshPeriodItems need the dictionary to exist.
    /// </summary>
    public Dictionary<int, DateTime> PeriodItems
    {
        get;
        private set;
    }

    public UserType PlayerType
    {
        get;
        private set;
    }

    public List<Quest> Quests
    {
        get;
        private set;
    }

    public int UsableInventorySlotCount
    {
        get;
        private set;
    }

    /// <summary>
    /// Inserts or replaces the equipment by id and marks it new, then raises InventoryChanged.
    /// OnSuccessGetEquipmentList, by contrast, uses Add and sets no new tag.
    /// </summary>
    public void AddEquipment(JSONObject json)
    {
        EquipmentData equip = new EquipmentData(json);
        NewTagItemHelper.SetNewTag(equip);

        Inventory[equip.ID] = equip;
        Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.InventoryChanged);
    }

    /// <summary>
    /// A call with a single argument binds to this overload rather than to the one with an optional
    /// parameter, and it forwards isSignIn as false so that newly added materials get the new tag.
    /// </summary>
    public void AddMaterial(JSONObject json)
    {
        AddMaterial(json, false);
    }

    /// <summary>
    /// Merges a material into Materials by id. For an existing entry it passes the incoming count
    /// to that entry's Add; for a new id it inserts the parsed object. Sign-in loads pass isSignIn
    /// true so that first-seen materials are not tagged as new.
    /// </summary>
    public void AddMaterial(JSONObject json, bool isSignIn = false)
    {
        MaterialData data = new MaterialData(json);

        if (Materials.ContainsKey(data.ID))
        {
            MaterialData origin = Materials[data.ID];
            // The count is checked before Add, because after Add it would be positive. An entry at
            // zero or below had run out, so a refill shows the new tag again even during sign-in.
            if (origin.Count <= 0)
            {
                NewTagItemHelper.SetNewTag(origin);
            }

            origin.Add(data.Count);
        }
        else
        {
            Materials.Add(data.ID, data);
            if (!isSignIn)
            {
                NewTagItemHelper.SetNewTag(data);
            }

        }
        Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.InventoryChanged);
    }

    public void AddConsumable(JSONObject json)
    {
        AddConsumable(json, false);
    }

    /// <summary>
    /// Consumable twin of AddMaterial: merges by id through Add, tags a refill when the existing
    /// count was zero or below, tags new ids unless isSignIn is true, and always raises
    /// InventoryChanged.
    /// </summary>
    public void AddConsumable(JSONObject json, bool isSignIn = false)
    {
        ConsumableData data = new ConsumableData(json);

        if (Consumables.ContainsKey(data.ID))
        {
            ConsumableData origin = Consumables[data.ID];
            if (origin.Count <= 0)
            {
                NewTagItemHelper.SetNewTag(origin);
            }

            origin.Add(data.Count);
        }
        else
        {
            Consumables.Add(data.ID, data);
            if (!isSignIn)
            {
                NewTagItemHelper.SetNewTag(data);
            }
        }
        Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.InventoryChanged);
    }

    /// <summary>
    /// Builds an ArtifactData from the server fields id, artifact_metadata_id, level and options.
    /// Option ids that CSVData cannot resolve are dropped. OwnedArtifacts.Add throws on a repeated
    /// id, which is why OnSuccessGetArtifactDataList clears the map first.
    /// </summary>
    public void AddOwnedArtifact(JSONObject json)
    {
        int id = (int)json[ID].Number;
        int artid = (int)json["artifact_metadata_id"].Number;
        int level = (int)json["level"].Number;
        JSONArray options = json["options"].Array;

        List<CSVData.ArtifactOptionData> opt = new List<CSVData.ArtifactOptionData>();
        for (int i = 0; i < options.Length; i++)
        {
            if (Singleton.Normal<CSVData>.Instance.GetArtifactOptionData((int)options[i].Number) != null)
                opt.Add(Singleton.Normal<CSVData>.Instance.GetArtifactOptionData((int)options[i].Number));
        }

        ArtifactData artifact = new ArtifactData(id, level, Singleton.Normal<CSVData>.Instance.GetArtifactData(artid), opt.ToArray());
        OwnedArtifacts.Add(id, artifact);
    }

    /// <summary>
    /// Registers an artifact obtained on the client at level 1, with options taken from its
    /// metadata id. It removes that metadata id from BuyableArtifactMetadataIDList, which must
    /// already be filled by OnSuccessGetBuyableArtifactMetadataIDList, and then refreshes
    /// ArtifactManager's possession data.
    /// </summary>
    public void AddOwnedArtifactbyIDs(int id, int metadataID)
    {
        int artid = id;
        int artMetaId = metadataID;
        int level = 1;

        KeyValuePair<int, CSVData.ArtifactData> metadata = Singleton.Normal<CSVData>.Instance.GetArtifactData(metadataID);
        CSVData.ArtifactOptionData[] opt = Singleton.Normal<CSVData>.Instance.GetArtifactOptionDatas(metadataID);

        ArtifactData artifact = new ArtifactData(artid, level, metadata, opt);
        OwnedArtifacts.Add(id, artifact);
        BuyableArtifactMetadataIDList.Remove(metadataID);
        Singleton.Normal<ArtifactManager>.Instance.SetPosseseionsOfArtifacts();
    }

    public void ApplyingArtifactValues()
    {
        Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.HeroProperty);
    }

    /// <summary>
    /// Charges the time elapsed since LastBuffSyncTime against every buff and returns the survivors
    /// as JSON keyed by three-digit id ("7" becomes "007") with their remaining seconds, the shape
    /// SynchronizationAchievement sends as buff_remain_times. OVERLAP buffs each lose the full
    /// elapsed time. Other buffs of a type share one budget in comparer order: the strongest drains
    /// first and any time left spills over to the next.
    /// </summary>
    public JSONObject DecreaseGamePropertyBuffTime()
    {
        JSONObject obj = new JSONObject();
        if (GamePropertyBuffRemainTimes == null) return obj;

        DateTime currentTime = ServerTime.RealtimeNow;
        if (currentTime > LastBuffSyncTime)
        {
            double elapsedTime = (currentTime - LastBuffSyncTime).TotalSeconds;
            // The sync time moves forward only on this branch, so repeated calls within the same
            // instant charge nothing twice.
            LastBuffSyncTime = currentTime;

            foreach (KeyValuePair<CSVData.GamePropertyBuffData.TYPE, SortedDictionary<int, double>> kvp in GamePropertyBuffRemainTimes)
            {
                double leftTime = elapsedTime;
                // Works on a snapshot because entries are removed or reassigned inside the loop,
                // and changing a SortedDictionary while enumerating it would throw.
                List<KeyValuePair<int, double>> list = new List<KeyValuePair<int, double>>(kvp.Value);
                for (int i = 0; i < list.Count; ++i)
                {
                    // The CSV lookup throws for an id missing from GamePropertyBuffDatas. Ids
                    // normally arrive through SetGamePropertyBuffTime or
                    // IncreaseGamePropertyBuffTime, which both reject unknown ids.
                    if (Singleton.Normal<CSVData>.Instance.GamePropertyBuffDatas[list[i].Key].ApplyType == CSVData.GamePropertyBuffData.APPLY_TYPE.OVERLAP)
                    {
                        // Compared against the snapshot value. A buff whose remaining time exactly
                        // equals the elapsed time is removed rather than kept at zero.
                        if (list[i].Value > elapsedTime)
                        {
                            GamePropertyBuffRemainTimes[kvp.Key][list[i].Key] = GamePropertyBuffRemainTimes[kvp.Key][list[i].Key] - elapsedTime;
                            obj.Add(list[i].Key.ToString("000"), GamePropertyBuffRemainTimes[kvp.Key][list[i].Key]);
                        }
                        else
                            GamePropertyBuffRemainTimes[kvp.Key].Remove(list[i].Key);
                    }
                    else
                    {
                        if (leftTime <= 0) // 버프시간 남은게 있다면
                        {
                            obj.Add(list[i].Key.ToString("000"), GamePropertyBuffRemainTimes[kvp.Key][list[i].Key]);
                            continue;
                        }
                        // Example: 100 s elapsed, with non-overlap buffs A=60 then B=200 in
                        // comparer order. A is not above 100, so it is removed and leftTime
                        // becomes 40; B is above 40, so it becomes 160 and leftTime drops to 0.
                        // Only B is returned.
                        if (list[i].Value > leftTime)
                        {
                            GamePropertyBuffRemainTimes[kvp.Key][list[i].Key] = GamePropertyBuffRemainTimes[kvp.Key][list[i].Key] - leftTime;
                            leftTime = 0;
                            obj.Add(list[i].Key.ToString("000"), GamePropertyBuffRemainTimes[kvp.Key][list[i].Key]);
                        }
                        else
                        {
                            leftTime -= list[i].Value;
                            GamePropertyBuffRemainTimes[kvp.Key].Remove(list[i].Key);
                        }
                    }
                }
            }
        }
        else
        {
            // The clock has not moved past the last sync, for example when ServerTime is behind
            // it, so the current values are reported unchanged and LastBuffSyncTime is not moved
            // backward.
            foreach (KeyValuePair<CSVData.GamePropertyBuffData.TYPE, SortedDictionary<int, double>> kvp in GamePropertyBuffRemainTimes)
            {
                foreach (KeyValuePair<int, double> remainTime in kvp.Value)
                {
                    obj.Add(remainTime.Key.ToString("000"), remainTime.Value);
                }
            }
        }
        return obj;
    }

    /// <summary>
    /// Charges the offline gap since the stored quit time against buffs whose ElapsedType is
    /// ALWAYS, using the same OVERLAP and shared-budget rules as DecreaseGamePropertyBuffTime. It
    /// neither returns JSON nor touches LastBuffSyncTime. A zero or negative gap, such as no stored
    /// quit time, changes nothing.
    /// </summary>
    public void DecreaseGamePropertyBuffTimeFromLastQuit()
    {
        double elapsedTime = GetElapsedTimeFromLastQuitToTarget(ServerTime.RealtimeNow);
        if (elapsedTime <= 0) return;

        foreach (KeyValuePair<CSVData.GamePropertyBuffData.TYPE, SortedDictionary<int, double>> kvp in GamePropertyBuffRemainTimes)
        {
            double leftTime = elapsedTime;
            // Filtering before the loop keeps buffs of other elapsed types out of the shared
            // budget, so they neither consume nor receive leftover offline time.
            List<KeyValuePair<int, double>> list = new List<KeyValuePair<int, double>>(kvp.Value).FindAll(
                matched => Singleton.Normal<CSVData>.Instance.GamePropertyBuffDatas[matched.Key].ElapsedType
                == CSVData.GamePropertyBuffData.ELAPSED_TYPE.ALWAYS);
            for (int i = 0; i < list.Count; ++i)
            {
                if (Singleton.Normal<CSVData>.Instance.GamePropertyBuffDatas[list[i].Key].ApplyType == CSVData.GamePropertyBuffData.APPLY_TYPE.OVERLAP)
                {
                    if (list[i].Value > elapsedTime)
                        GamePropertyBuffRemainTimes[kvp.Key][list[i].Key] = GamePropertyBuffRemainTimes[kvp.Key][list[i].Key] - elapsedTime;
                    else
                        GamePropertyBuffRemainTimes[kvp.Key].Remove(list[i].Key);
                }
                else
                {
                    if (leftTime <= 0)
                        continue;

                    if (list[i].Value > leftTime)
                    {
                        GamePropertyBuffRemainTimes[kvp.Key][list[i].Key] = GamePropertyBuffRemainTimes[kvp.Key][list[i].Key] - leftTime;
                        leftTime = 0;
                    }
                    else
                    {
                        leftTime -= list[i].Value;
                        GamePropertyBuffRemainTimes[kvp.Key].Remove(list[i].Key);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds the dungeon ticket count ("tc"), the ticket update time ("last") and the server time
    /// ("svt") to the body. Both times are converted to UTC and written as yyMMdd-HHmmss, the same
    /// fields DungeonEnterUrl puts in its query string.
    /// </summary>
    public JSONObject DungeonExitBody(JSONObject body)
    {
        DateTime lastLocalTime = _dungeonTicketUpdatedTime.ToUniversalTime();
        DateTime serverTime = ServerTime.Now.ToUniversalTime();

        // Set Body
        body.Add("tc", (double)_dungeonTicketCount);
        body.Add("last", lastLocalTime.ToString("yyMMdd") + "-" + lastLocalTime.ToString("HHmmss"));
        body.Add("svt", serverTime.ToString("yyMMdd") + "-" + serverTime.ToString("HHmmss"));
        return body;
    }

    /// <summary>
    /// Returns the first hero, in dictionary order, whose table CharacterCategory equals the name,
    /// or null when none matches.
    /// </summary>
    public HirableHeroData FindCharacterByGroupName(string name)
    {
        return new List<HirableHeroData>(HirableCharactersHeroIdMap.Values)
            .Find(charData => charData.TableData.CharacterCategory == name);
    }

    public ArtifactData[] GetAllArtifacts()
    {
        return (new List<ArtifactData>(OwnedArtifacts.Values)).ToArray();
    }

    /// <summary>
    /// Keeps only equipment whose OwnerID has no value, leaving out pieces that point at an owner.
    /// </summary>
    public List<EquipmentData> GetAllEquipment()
    {
        return new List<EquipmentData>(Inventory.Values).FindAll(delegate (EquipmentData equip)
        {
            return !equip.OwnerID.HasValue;
        });
    }

    public IEnumerable<MaterialData> GetAllMaterials()
    {
        return Materials.Values;
    }

    public IEnumerable<ConsumableData> GetAllConsumables()
    {
        return Consumables.Values;
    }

    public ArtifactData GetArtifact(int id)
    {
        ArtifactData foundValue = null;
        if (OwnedArtifacts.TryGetValue(id, out foundValue))
            return foundValue;
        return null;
    }

    /// <summary>
    /// Searches by metadata key, not by instance id, and returns the first match or null.
    /// </summary>
    public ArtifactData GetArtifactDataFromMetadataID(int metadataID)
    {
        return new List<ArtifactData>(OwnedArtifacts.Values)
                .Find(art => art.Metadata.Key == metadataID);
    }

    /// <summary>
    /// Looks up the buff's type in the CSV table and then returns the remaining seconds, or 0 when
    /// the id is absent or its time is at or below zero. It needs the id in GamePropertyBuffDatas
    /// and GamePropertyBuffRemainTimes already built, or the indexing throws.
    /// </summary>
    public double GetGamePropertyBuffRemainTime(int id)
    {
        CSVData.GamePropertyBuffData.TYPE type = Singleton.Normal<CSVData>.Instance.GamePropertyBuffDatas[id].Type;
        return GamePropertyBuffRemainTimes[type].ContainsKey(id) && GamePropertyBuffRemainTimes[type][id] > 0
            ? GamePropertyBuffRemainTimes[type][id] : 0;
    }

    public MaterialData GetMaterialDataById(int id)
    {
        MaterialData foundValue = null;
        if (Materials.TryGetValue(id, out foundValue))
            return foundValue;

        return null;
    }

    /// <summary>
    /// Returns the instance id of the first material, in dictionary order, with this metadata id,
    /// or -1 when none exists.
    /// </summary>
    public int GetMaterialIdByMetadataId(string id)
    {
        MaterialData foundValue = Materials.Values.FirstOrDefault(m => m.MetadataID == id);

        if (null != foundValue) return foundValue.ID;

        return -1;
    }

    /// <summary>
    /// Adds up Count over every material entry sharing the metadata id; this is 0 when none match.
    /// </summary>
    public int GetMaterialCountByMetadataId(string metadataId)
    {
        return Materials.Where(m => m.Value.MetadataID == metadataId).Sum(m => m.Value.Count);
    }

    public ConsumableData GetConsumableDataById(int id)
    {
        ConsumableData foundValue = null;
        if (Consumables.TryGetValue(id, out foundValue))
            return foundValue;
        return null;
    }

    /// <summary>
    /// Returns the seconds from the stored quit time to targetTime, or 0 when nothing is stored or
    /// the stored year is before 2016. A target earlier than the stored time gives a negative
    /// result, which callers treat like zero. A stored string not matching the format makes
    /// ParseExact throw.
    /// </summary>
    public double GetElapsedTimeFromLastQuitToTarget(DateTime targetTime)
    {
        string lastQuitTime = PlayerPrefs.GetString(lastQuitTimeKey, string.Empty);
        if (string.IsNullOrEmpty(lastQuitTime))
            return 0f;

        var lastTime = DateTime.ParseExact(lastQuitTime, "yyyy-MM-dd HH:mm:SS", null);
        if (lastTime.Year < 2016)   // 앱 최초 설치 후 스톱워치를 한번도 눌러보지 못한 경우
            return 0f;

        return (targetTime - lastTime).TotalSeconds;
    }

    /// <summary>
    /// Indexes the dictionary directly, so an unknown id throws KeyNotFoundException, unlike the
    /// TryGetValue-based getters around it.
    /// </summary>
    public EquipmentData GetEquipmentDataByID(int ID)
    {
        return Inventory[ID];
    }

    /// <summary>
    /// Takes the buffs of one type in comparer order, keeps those whose ElapsedType is among
    /// elapsedTypes when any are given, and passes the result to MakeBuffList. With no
    /// elapsedTypes, every buff of the type is considered.
    /// </summary>
    public List<KeyValuePair<int, double>> GetGamePropertyBuff(CSVData.GamePropertyBuffData.TYPE type,
    params CSVData.GamePropertyBuffData.ELAPSED_TYPE[] elapsedTypes)
    {
        List<KeyValuePair<int, double>> list = new List<KeyValuePair<int, double>>(GamePropertyBuffRemainTimes[type]);
        if (elapsedTypes.Length > 0)
            list = list.FindAll(buff => Array.IndexOf(elapsedTypes, Singleton.Normal<CSVData>.Instance.GamePropertyBuffDatas[buff.Key].ElapsedType) != -1);

        return MakeBuffList(list);
    }

    public HirableHeroData GetHirableCharacterDataByID(int id)
    {
        HirableHeroData foundValue = null;
        if (HirableCharactersHeroIdMap.TryGetValue(id, out foundValue))
            return foundValue;

        return null;
    }

    /// <summary>
    /// Never returns null: when no owned hero has this table id, a dummy built by
    /// CreateDummyHirableData stands in.
    /// </summary>
    public HirableHeroData GetHirableCharacterDataByTableID(int tableId)
    {
        var found = new List<HirableHeroData>(HirableCharactersHeroIdMap.Values)
            .Find(character => character.TableId == tableId);

        return found ?? HirableHeroData.CreateDummyHirableData(tableId);
    }

    /// <summary>
    /// Instance ids of hired heroes in dictionary key order; GetHiredHirableCharacterIds gives the
    /// same ids as a List.
    /// </summary>
    public int[] GetHiredHeroIdArray()
    {
        return new List<int>(HirableCharactersHeroIdMap.Keys)
            .FindAll(charID => HirableCharactersHeroIdMap[charID].IsHired).ToArray();
    }

    public List<int> GetHiredHirableCharacterIds()
    {
        return new List<int>(HirableCharactersHeroIdMap.Keys)
            .FindAll(charID => HirableCharactersHeroIdMap[charID].IsHired).ToList();
    }

    public List<HirableHeroData> GetHiredHirableCharacterDatas()
    {
        return new List<HirableHeroData>(HirableCharactersHeroIdMap.Values)
            .FindAll(data => data.IsHired).ToList();
    }

    /// <summary>
    /// Table ids (not instance ids) of hired heroes, used by the grade and evolve achievement
    /// checks.
    /// </summary>
    public int[] GetHiredHeroMetadataIDList()
    {
        return new List<HirableHeroData>(HirableCharactersHeroIdMap.Values)
            .FindAll(character => character.IsHired)
            .ConvertAll(character => character.TableId)
            .ToArray();
    }

    /// <summary>
    /// Returns 0 when the key is missing; a stored string that double.Parse cannot read throws.
    /// </summary>
    public double GetLastPlayerTotalPower()
    {
        double lastPlayerPower = 0f;

        if (PlayerPrefs.HasKey(lastPlayerTotalPower))
        {
            lastPlayerPower = double.Parse(PlayerPrefs.GetString(lastPlayerTotalPower));
        }

        return lastPlayerPower;
    }

    public int[] GetOwnHeroIDList()
    {
        return new List<int>(HirableCharactersHeroIdMap.Keys).ToArray();
    }

    public int[] GetOwnHeroMetadataIDList()
    {
        return HirableCharactersHeroIdMap.Values.ToList().ConvertAll(charData => charData.TableId).ToArray();
    }

    /// <summary>
    /// Fires the cash shop request and returns at once; the result is applied later by
    /// OnSuccessGetShopItemList, and failures are ignored.
    /// </summary>
    public void GetShopItemData()
    {
        APIHelper.ShopItemList(ShopType.Cash, OnSuccessGetShopItemList, OnFailedGetShopItemList);
    }

    /// <summary>
    /// True only while the current realtime is before the stored expiry; false when PeriodItems is
    /// not loaded yet or the id was never granted.
    /// </summary>
    public bool HasPeriodItem(int id)
    {
        return PeriodItems != null && PeriodItems.ContainsKey(id) && ServerTime.RealtimeNow < PeriodItems[id];
    }

    /// <summary>
    /// Adds time to a buff's remaining seconds, or starts it when it has none (for example, 30 s
    /// left plus 60 gives 90). Ids missing from the CSV table are ignored. The else branch indexes
    /// the type's inner dictionary directly, which exists for every TYPE once
    /// OnSuccessGetPlayerData has run.
    /// </summary>
    public void IncreaseGamePropertyBuffTime(int id, double time, bool withNotify = true)
    {
        if (!Singleton.Normal<CSVData>.Instance.GamePropertyBuffDatas.ContainsKey(id))
            return;

        CSVData.GamePropertyBuffData.TYPE type = Singleton.Normal<CSVData>.Instance.GamePropertyBuffDatas[id].Type;
        if (GamePropertyBuffRemainTimes.ContainsKey(type) && GamePropertyBuffRemainTimes[type].ContainsKey(id))
            GamePropertyBuffRemainTimes[type][id] += time;
        else
            GamePropertyBuffRemainTimes[type][id] = time;

        if (withNotify)
            Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.GamePropertyBuffChanged);

        // BattleManager re-applies skill property buffs on every call, even when withNotify is
        // false.
        Singleton.MonoBehaviour<BattleManager>.Instance.ApplyingGameSkillPropertyBuff();
    }

    /// <summary>
    /// Keeps every OVERLAP buff and adds only the first MAX buff found, appended at the end.
    /// Because the input follows comparer order, that first MAX buff is the strongest one. Example:
    /// [MAX 50, OVERLAP 10, MAX 20] becomes [OVERLAP 10, MAX 50].
    /// </summary>
    private List<KeyValuePair<int, double>> MakeBuffList(List<KeyValuePair<int, double>> buffList)
    {
        List<KeyValuePair<int, double>> list = buffList.FindAll(
            buff => Singleton.Normal<CSVData>.Instance.GamePropertyBuffDatas[buff.Key].ApplyType == CSVData.GamePropertyBuffData.APPLY_TYPE.OVERLAP);
        int index = buffList.FindIndex(buff => Singleton.Normal<CSVData>.Instance.GamePropertyBuffDatas[buff.Key].ApplyType == CSVData.GamePropertyBuffData.APPLY_TYPE.MAX);
        if (index != -1)
            list.Add(buffList[index]);
        return list;
    }

    public void RemoveEquipment(int id)
    {
        Inventory.Remove(id);
    }

    /// <summary>
    /// Unknown ids are ignored; the count is handed to the entry's Remove, and the entry stays in
    /// the dictionary.
    /// </summary>
    public void RemoveMaterial(int id, int count)
    {
        if (Materials.ContainsKey(id))
            Materials[id].Remove(count);
    }

    public void RemoveConsumable(int id, int count)
    {
        if (Consumables.ContainsKey(id))
            Consumables[id].Remove(count);
    }
    /// <summary>
    /// Removes the artifact by instance id and refreshes ArtifactManager's possession data.
    /// </summary>
    public void RemoveOwnedArtifactByIDs(int id, int metaDataID)
    {
        OwnedArtifacts.Remove(id);
        Singleton.Normal<ArtifactManager>.Instance.SetPosseseionsOfArtifacts();
    }

    /// <summary>
    /// Persists the newest id as seen, so HasNewMail stays false across restarts until
    /// SetNewestMail records a higher id.
    /// </summary>
    public void SawMail()
    {
        LastMailID = NewestMailID;
        PlayerPrefs.SetString(ConstantValue.LastMailID, LastMailID.ToString());
    }

    public void SetAccessToken(string accessToken)
    {
        AccessToken = accessToken;
    }

    public void SetArtifactMaxSlotCount(int count)
    {
        ArtifactMaxSlotCount = count;
    }

    /// <summary>
    /// Overwrites a buff's remaining seconds and returns false for ids missing from the CSV table.
    /// Used when loading "buff_remain_times", where the server value replaces any local value.
    /// </summary>
    public bool SetGamePropertyBuffTime(int id, double time)
    {
        if (!Singleton.Normal<CSVData>.Instance.GamePropertyBuffDatas.ContainsKey(id))
            return false;
        GamePropertyBuffRemainTimes[Singleton.Normal<CSVData>.Instance.GamePropertyBuffDatas[id].Type][id] = time;
        return true;
    }

    /// <summary>
    /// Stamps the current realtime unconditionally, unlike the overload below, which only moves the
    /// stored time forward.
    /// </summary>
    public void SetLastQuitTime()
    {
        PlayerPrefs.SetString(lastQuitTimeKey, ServerTime.RealtimeNow.ToString("yyyy-MM-dd HH:mm:SS"));
    }

    /// <summary>
    /// Stores the later of the stored quit time and lastTime, or lastTime directly when nothing is
    /// stored yet. Example: stored one hour later than the given time, so the stored value stays.
    /// Offline buff decay therefore measures from the most recent of the local and server quit
    /// times.
    /// </summary>
    public void SetLastQuitTime(DateTime lastTime)
    {
        string lastQuitTime = PlayerPrefs.GetString(lastQuitTimeKey, string.Empty);
        if (string.IsNullOrEmpty(lastQuitTime))
        {
            PlayerPrefs.SetString(lastQuitTimeKey, lastTime.ToString("yyyy-MM-dd HH:mm:SS"));
            return;
        }

        var standard = DateTime.ParseExact(lastQuitTime, "yyyy-MM-dd HH:mm:SS", null);
        PlayerPrefs.SetString(lastQuitTimeKey, (standard < lastTime ? lastTime : standard).ToString("yyyy-MM-dd HH:mm:SS"));
    }

    public void SetUsableInventorySlotCount(int count)
    {
        UsableInventorySlotCount = count;
    }

    public void SetUserType(UserType type)
    {
        PlayerType = type;
    }

    /// <summary>
    /// Each tip is deserialized. When that yields null, the tip is removed from TipManager by its
    /// id; otherwise it is added. FirstRefresh is set after the loop, even for an empty array, but
    /// not when tips is null.
    /// </summary>
    public void SetTipText(JSONArray tips)
    {
        if (tips == null)
            return;

        TipManager manager = Singleton.MonoBehaviour<TipManager>.Instance;
        foreach (var tip in tips)
        {
            CSVData.TipData data = CSVData.TipData.DeSerializeServerTip(tip);
            int tipId = (int)tip.Obj.GetNumber(ID);

            if (data == null)
            {
                manager.RemoveServerTipData(tipId, tip);
            }
            else
            {
                manager.AddServerTipData(tipId, tip);
            }
        }

        manager.FirstRefresh = true;
    }

    /// <summary>
    /// The expiry is 30 days ahead, cut back to midnight. Bought at 15:00, it expires at 00:00 of
    /// the day 30 days later, giving the player between 29 and 30 full days. PeriodItems must
    /// already exist, which LoadData ensures.
    /// </summary>
    public void SetPeriodItem(int id)
    {
        DateTime expireDate = ServerTime.RealtimeNow.AddDays(30);
        DateTime endDateFixed = new DateTime(expireDate.Year, expireDate.Month, expireDate.Day, 0, 0, 0);
        PeriodItems[id] = endDateFixed;

        if (id == _monthlyAutoQuestItemID)
            Singleton.MonoBehaviour<QuestManager>.Instance.SetAutoQuestAll();
    }

    /// <summary>
    /// Coroutine run once after sign-in. The synchronous parsing runs first, then one frame is
    /// yielded, then it waits on the shop, adventure, period item, attendance, party, event,
    /// dungeon and purchase setup, the achievement lists and the buyable artifact list, and it ends
    /// with PlayerPrefs.Save. Callers must start it with StartCoroutine; calling it directly runs
    /// nothing.
    /// </summary>
    public IEnumerator LoadData(JSONObject result)
    {
        // The locally saved party is read first, so the null check further down fills the party
        // from hired heroes only when neither PlayerPrefs nor the server supplied one.
        LoadNormalBattlePartyMember();

        bool twittershared = result["first_share"].Boolean;
        // Stores "f" when the server reports first_share as true and "t" when it is false.
        PlayerPrefs.SetString(ConstantValue.TwitterShareFirstTime, (twittershared) ? "f" : "t");

        // The last-seen mail id comes from PlayerPrefs, with "0" as the default. The newest id and
        // expiry are reset so that only this payload's newest_mail can set them.
        LastMailID = ulong.Parse(PlayerPrefs.GetString(ConstantValue.LastMailID, "0"));
        NewestMailID = 0;
        NewestMailExpireDate = DateTime.MaxValue;
        if (result.ContainsKey("newest_mail"))
            SetNewestMail(result.GetObject("newest_mail"));

        AdvancedComposeData = result.ContainsKey("advanced_compose_equipments") ? result.GetObject("advanced_compose_equipments") : null;
        UsedComposeIds = result.ContainsKey("used_compose_equipments_id") ? result.GetArray("used_compose_equipments_id") : null;

        JSONObject playerdata = result["user_property"].Obj;
        // Must run before the later steps: it creates GamePropertyBuffRemainTimes, the quests, the
        // currencies, the party from the server and the ticket times that the rest of the load and
        // the UI read.
        OnSuccessGetPlayerData(playerdata);

        JSONArray equipmentList_new = result["updated_equipments"].Array;

        // Uses Add for each item, so running LoadData again on the same instance without clearing
        // Inventory would throw on repeated equipment ids; heroes below have the same rule.
        OnSuccessGetEquipmentList(equipmentList_new);

        JSONArray artifactList = result["artifact"].Array;
        OnSuccessGetArtifactDataList(artifactList);

        JSONArray heroList = result["hero"].Array;

        OnSuccessGetHeroList_ConstructHirableHeroes(heroList);

        JSONArray materialList = result["materials"].Array;
        OnSuccessGetMaterialList(materialList);

        JSONArray consumableList = result["consumables"].Array;
        OnSuccessGetConsumableList(consumableList);

        IsConsumer = result["is_consumer"].Boolean;
        IsGuildMember = result.GetBoolean("is_guild_member");

        // Defaults to an empty array so InitalizeTalentCollection always gets a non-null array and
        // still resets the talent map.
        JSONArray talents = new JSONArray();

        if (result.ContainsKey("talent"))
        {
            talents = result["talent"].Array;
        }

        InitalizeTalentCollection(talents);

        //delay
        yield return new WaitForEndOfFrame();

        // Both callbacks clear the flag, so the coroutine moves on whether the request succeeds or
        // fails. If neither callback ever runs, the loop yields forever; the same pattern repeats
        // for the three requests below.
        bool wait = true;
        APIHelper.ShopItemList(ShopType.Cash, (json) =>
        {
            OnSuccessGetShopItemList(json);
            wait = false;
        }, json =>
        {
            OnFailedGetShopItemList(json);
            wait = false;
        }
        );
        while (wait)
            yield return new WaitForEndOfFrame();

        JSONArray adventureList = result["adventure"].Array;
        // OwnAdventureMap holds every adventure the server sent. adv_ids then chooses which of
        // them fill ExcutableAdventureList, in adv_ids order; ids missing from the map are
        // skipped.
        OnSuccessGetExcutableAdventureList(adventureList);
        JSONArray advids = result["adv_ids"].Array;
        int[] excutableAdvnetureIDList = new int[advids.Length];
        for (int i = 0; i < advids.Length; i++)
        {
            excutableAdvnetureIDList[i] = (int)advids[i].Number;
        }

        ExcutableAdventureList = new List<OwnAdventureData>();
        for (int i = 0; i < excutableAdvnetureIDList.Length; i++)
        {
            OwnAdventureData ownAdvData = null;
            if (OwnAdventureMap.TryGetValue(excutableAdvnetureIDList[i], out ownAdvData))
                ExcutableAdventureList.Add(ownAdvData);
        }

        // Recreated on each load, so period items from an earlier load are not carried over before
        // RefreshPeriodItems fills it.
        PeriodItems = new Dictionary<int, DateTime>();
        if (result.ContainsKey("period_items")) RefreshPeriodItems(result.GetArray("period_items"));

        Attends = new Dictionary<int, object>();
        if (result.ContainsKey("attend_info")) RefreshAttendInfo(result.GetObject("attend_info"));
        if (result.ContainsKey("attend_data")) RefreshAttendData(result["attend_data"]);

        lastUpdatedShowAttendanceReward = ServerTime.Now;

        //if no one member, add current hired hero
        if (NormalBattlePartyMemberIDList == null)
        {
            // Runs only when neither the saved party nor hero_party_stage produced one. Hired
            // heroes are added in id order, each at level 1, until AddNormalBattlePartyMember hits
            // the party size limit.
            int[] hiredIDList = GetHiredHeroIdArray();
            for (int i = 0; i < hiredIDList.Length; ++i)
            {
                AddNormalBattlePartyMember(hiredIDList[i]);
            }
        }


        //prase argument of event
        if (result.ContainsKey("event_args"))
        {
            // Copies the event argument strings so that later JSON changes cannot alter
            // EventArguments.
            this.EventArguments = new string[result["event_args"].Array.Length];
            for (int i = 0; i < EventArguments.Length; ++i)
            {
                this.EventArguments[i] = String.Copy(result["event_args"].Array[i].Str);
            }
        }

        // Runs after OnSuccessGetPlayerData has stored the server's dungeon step and enter count
        // in PlayerPrefs, so these are the values it reads back unless the day has changed.
        InitalizeDungeonQuestInfo();
        ReadDungeonPartyMember();

        Singleton.MonoBehaviour<Purchaser>.Instance.Initialize();

        wait = true;
        APIHelper.AcheivementList((json) =>
        {
            OnSuccessGetAcheivementList(json); wait = false;
        }, json =>
        {
            OnFailedGetAcheivementList(json); wait = false;
        });
        while (wait)
            yield return new WaitForEndOfFrame();

        wait = true;
        APIHelper.AcheivementCompleteList((json) => { 
            Singleton.Normal<GameDataManager>.Instance.OnSuccessGetCompletAchievementList(json); wait = false;
        }, json =>
        {
            Singleton.Normal<GameDataManager>.Instance.OnFailed(json); wait = false;
        });
        while (wait)
            yield return new WaitForEndOfFrame();

        wait = true;
        // After this request, BuyableArtifactMetadataIDList exists even when the call fails,
        // because only the success path creates it; AddOwnedArtifactbyIDs depends on it.
        APIHelper.ArtifactShowWindowList((json) =>
        {
            OnSuccessGetBuyableArtifactMetadataIDList(json);
            wait = false;
        }, json =>
        {
            OnFailedGetBuyableArtifactMetadataIDList(json);
            wait = false;
        });
        while (wait)
            yield return new WaitForEndOfFrame();

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Sets or overwrites each item's expiry from end_date. An entry that fails to parse is logged
    /// and skipped without stopping the others.
    /// </summary>
    public void RefreshPeriodItems(JSONArray periodItems)
    {
        for (int i = 0; i < periodItems.Length; i++)
        {
            try
            {
                DateTime endDate = DateTime.Parse(periodItems[i].Obj["end_date"].Str);
                PeriodItems[(int)periodItems[i].Obj["item_id"].Number] = endDate;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    /// <summary>
    /// Replaces Attends completely. Each key must parse as an int; array values become
    /// List&lt;int&gt; of days, number values become an int, and other value types are dropped.
    /// Entries whose key fails to parse are skipped silently by the empty catch.
    /// </summary>
    public void RefreshAttendInfo(JSONObject attendInfo)
    {
        Attends = new Dictionary<int, object>();
        var enumerator = attendInfo.GetEnumerator();
        while (enumerator.MoveNext())
        {
            try
            {
                int k = int.Parse(enumerator.Current.Key);

                switch (enumerator.Current.Value.Type)
                {
                    case JSONValueType.Array:
                        List<int> attendDays = new List<int>();
                        JSONArray array = enumerator.Current.Value.Array;
                        for (int i = 0; i < array.Length; ++i)
                        {
                            attendDays.Add((int)array[i].Number);
                        }
                        Attends[k] = new List<int>(attendDays);
                        break;
                    case JSONValueType.Number:
                        Attends[k] = (int)enumerator.Current.Value.Number;
                        break;
                    default:
                        break;
                }
            }
            catch
            {
                // ignored
            }
        }
    }

    public void RefreshAttendData(JSONValue attendData)
    {
        Singleton.Normal<EventManager>.Instance.LoadData(EventManager.EVENT_TYPE.NUM, attendData);
    }

    /// <summary>
    /// Fills AchievementData from the "ach" object, seeds the stored highest-stage pair once,
    /// mirrors each value into PlayerPrefs, and then calls LoadAchievement to take the higher of
    /// the local and server values. It ends by loading the mission progress from "ach_mission".
    /// </summary>
    public void OnSuccessGetAcheivementList(JSONObject obj)
    {
        JSONObject ach = obj["ach"].Obj;

        // Points this instance at the dictionary held by MainGameManager's PlayerData, so all
        // writes below land in that shared dictionary.
        AchievementData = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.AchievementData;

        //max stage of world1 and 2
        AchievementData[CSVData.AchievementData.TYPE.STAGE_WORLD_1] = (int)ach.GetNumber("stage_world_1");
        AchievementData[CSVData.AchievementData.TYPE.STAGE_WORLD_2] = (int)ach.GetNumber("stage_world_2");

        // Seeded only when no pair is stored yet. After that, CheckStage keeps it current, and
        // LoadAchievement uses it to raise the server values.
        if (!PlayerPrefs.HasKey(ConstantValue.PlayerAchievementHighestStage))
        {
            int[] highestStage = new int[2];     //0: 노말 스테이지, 1:이벤트 스테이지
            highestStage[0] = (int)ach.GetNumber("stage_world_1");
            highestStage[1] = (int)ach.GetNumber("stage_world_2");

            PlayerPrefsX.SetIntArray(ConstantValue.PlayerAchievementHighestStage, highestStage);

        }



        //get all achievements
        for (var i = CSVData.AchievementData.TYPE.STAGE_WORLD_1; i < CSVData.AchievementData.TYPE.NUM; i++)
        {
            // Walks the enum values from STAGE_WORLD_1 up to NUM and skips the two stage types
            // handled above, so every other achievement type is read from the payload.
            switch (i)
            {
                case CSVData.AchievementData.TYPE.STAGE_WORLD_1:
                case CSVData.AchievementData.TYPE.STAGE_WORLD_2:
                    continue;
            }
            // The server key is the enum name in lower case, e.g. ACCRUE_RUNE_STONE is read from
            // "accrue_rune_stone".
            var typeName = i.ToString();
            double value = ach.GetNumber(typeName.ToLower());
            AchievementData[i] = (int)value;

            switch (i)
            {
                case CSVData.AchievementData.TYPE.ACCRUE_RUNE_STONE:
                case CSVData.AchievementData.TYPE.ACCRUE_HONOR_COIN:
                case CSVData.AchievementData.TYPE.ACCRUE_ANCIENT_COIN:
                    PlayerPrefs.SetString(typeName, value.ToString());
                    break;

                // An existing local max hero level is not overwritten. LoadAchievement then keeps
                // whichever of the server and local values is higher.
                case CSVData.AchievementData.TYPE.MAX_HERO_LEVEL:
                    if (!PlayerPrefs.HasKey(typeName))
                    {
                        PlayerPrefs.SetInt(typeName, (int)value);
                    }
                    break;

                default:
                    PlayerPrefs.SetInt(typeName, (int)value);
                    break;
            }
        }

        LoadAchievement();
        SetMissionData(obj["ach_mission"].Obj);
    }

    /// <summary>
    /// With refresh, Missions is cleared first. Each entry's key must parse as an int, and entries
    /// at or above their CSV goal raise the daily or weekly completion notice. With refresh, every
    /// mission type that has no daily (or weekly) entry receives that cycle's level-1 mission with
    /// progress 0.
    /// </summary>
    public void SetMissionData(JSONObject missionObj, bool refresh = true)
    {
        if (refresh)
            Missions.Clear();

        var enumerator = missionObj.GetEnumerator();
        while (enumerator.MoveNext())
        {
            try
            {
                int k = int.Parse(enumerator.Current.Key);
                Missions[k] = (int)enumerator.Current.Value.Number;

                CSVData.MissionData missionData = Singleton.Normal<CSVData>.Instance.GetMissionDataById(k);
                // When the CSV has no data for k, the progress is already stored by this point;
                // the NullReferenceException that follows is caught and logged, and the loop
                // continues.
                if (Missions[k] >= missionData.Goal)
                {
                    switch (missionData.Cycle)
                    {
                        case CSVData.MissionData.CycleType.DAILY:
                            Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.CompleteDailyMission);
                            break;
                        case CSVData.MissionData.CycleType.WEEKLY:
                            Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.CompleteWeeklyMission);
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        if (refresh)
        {
            // Two full lists of mission types without NONE. The types already present per cycle
            // are removed below, and the types left over each need a starting mission.
            List<CSVData.MissionData.MissionType> dailyList = Enum.GetValues(typeof(CSVData.MissionData.MissionType)).Cast<CSVData.MissionData.MissionType>().ToList();
            List<CSVData.MissionData.MissionType> weeklyList = Enum.GetValues(typeof(CSVData.MissionData.MissionType)).Cast<CSVData.MissionData.MissionType>().ToList();

            dailyList.Remove(CSVData.MissionData.MissionType.NONE);
            weeklyList.Remove(CSVData.MissionData.MissionType.NONE);

            foreach (var data in Missions)
            {
                CSVData.MissionData missionData = Singleton.Normal<CSVData>.Instance.GetMissionDataById(data.Key);

                if (missionData.Cycle == CSVData.MissionData.CycleType.DAILY)
                {
                    dailyList.Remove(missionData.Type);
                }else if (missionData.Cycle == CSVData.MissionData.CycleType.WEEKLY)
                {
                    weeklyList.Remove(missionData.Type);
                }
                
            }

            foreach (var  dailyType in dailyList)
            {
                var data = Singleton.Normal<CSVData>.Instance.MissionDatas.Where(mission => mission.Value.Type == dailyType && mission.Value.Lv == 1 && mission.Value.Cycle == CSVData.MissionData.CycleType.DAILY).FirstOrDefault();                
                // FirstOrDefault on a dictionary returns a default pair whose Key is 0 when
                // nothing matches, so key 0 is treated as "no level-1 mission of this type".
                if(data.Key == 0) continue;

                // init mission progress
                Missions.Add(data.Key, 0);                
            }

            foreach(var weeklyType in weeklyList)
            {
                var data = Singleton.Normal<CSVData>.Instance.MissionDatas.Where(mission => mission.Value.Type == weeklyType && mission.Value.Lv == 1 && mission.Value.Cycle == CSVData.MissionData.CycleType.WEEKLY).FirstOrDefault();
                if(data.Key == 0) continue;

                //init mission progress
                Missions.Add(data.Key, 0);
            }
        }
    }

    /// <summary>
    /// The newest id only ever rises. An expiry whose year is 9999 is ignored, so the previous
    /// expiry stays. When the current scene is the game scene, the mailbox's new image is turned
    /// off.
    /// </summary>
    public void SetNewestMail(JSONObject newestMailObj)
    {
        ulong id = (ulong)newestMailObj.GetNumber(ID);
        DateTime expireDate = ServerTime.ConvertLocalTime(newestMailObj.GetString("ex_date"));

        if (NewestMailID < id)
            NewestMailID = id;

        if (expireDate.Year != 9999)
            NewestMailExpireDate = expireDate;

        if (SceneController.CurrentSceneController() is GameSceneController)
            (SceneController.CurrentSceneController() as GameSceneController).topNavigation.SetMailBoxNewImage(false);
    }
    /// <summary>
    /// Raises the newest id and the expiry independently, each only when the incoming value is
    /// larger.
    /// </summary>
    public void SetNewestMail(ulong id, DateTime expireDate)
    {
        if (NewestMailID < id)
        {
            NewestMailID = id;
        }
        if (NewestMailExpireDate < expireDate)
        {
            NewestMailExpireDate = expireDate;
        }

    }

    public void OnFailedGetAcheivementList(JSONObject json)
    {
        // ignored
    }

    /// <summary>
    /// Clears and rebuilds the owned artifacts from the server list, so AddOwnedArtifact's Add
    /// cannot hit a stale id, and then refreshes ArtifactManager's possession data.
    /// </summary>
    public void OnSuccessGetArtifactDataList(JSONArray json)
    {
        OwnedArtifacts.Clear();
        for (int i = 0; i < json.Length; ++i)
        {
            AddOwnedArtifact(json[i].Obj);
        }
        Singleton.Normal<ArtifactManager>.Instance.SetPosseseionsOfArtifacts();
    }

    /// <summary>
    /// Reuses the existing list when there is one (clearing it), so any reference held elsewhere
    /// sees the new contents. It is then filled from the "result" number array.
    /// </summary>
    public void OnSuccessGetBuyableArtifactMetadataIDList(JSONObject json)
    {
        if (BuyableArtifactMetadataIDList == null)
        {
            BuyableArtifactMetadataIDList = new List<int>();
        }
        else
        {
            BuyableArtifactMetadataIDList.Clear();
        }

        if (json["result"].Array.Length > 0)
        {
            for (int i = 0; i < json["result"].Array.Length; i++)
            {
                BuyableArtifactMetadataIDList.Add((int)json["result"].Array[i].Number);
            }
        }
    }

    public void OnFailedGetBuyableArtifactMetadataIDList(JSONObject json)
    {
        // ignored
    }

    /// <summary>
    /// Adds each item with Add and no new tag; a repeated id throws ArgumentException.
    /// </summary>
    public void OnSuccessGetEquipmentList(JSONArray json)
    {
        for (int i = 0; i < json.Length; i++)
        {
            EquipmentData equipdata = new EquipmentData(json[i].Obj);
            Inventory.Add(equipdata.ID, equipdata);
        }
    }

    /// <summary>
    /// Rebuilds OwnAdventureMap from the server list. Dispatched heroes are read only for started
    /// adventures, from hero_1_id to hero_3_id, skipping missing keys and zeros. An adventure with
    /// no heroes gets null instead of an empty array, and start_date is optional.
    /// </summary>
    public void OnSuccessGetExcutableAdventureList(JSONArray json)
    {
        OwnAdventureMap = new Dictionary<int, OwnAdventureData>();
        for (int i = 0; i < json.Length; i++)
        {
            int id = (int)json[i].Obj[ID].Number;
            int adventureMetadataId = (int)json[i].Obj["adventure_metadata_id"].Number;
            CSVData.AdventureData data = Singleton.Normal<CSVData>.Instance.GetAdventureData(adventureMetadataId);
            bool isStart = json[i].Obj["is_start"].Boolean;
            bool visible = json[i].Obj["visible"].Boolean;
            int executionCount = (int)json[i].Obj["execution_count"].Number;

            List<int> heroesInAdventure = new List<int>();
            if (isStart)
            {
                if (json[i].Obj.ContainsKey("hero_1_id") && (int)json[i].Obj["hero_1_id"].Number != 0)
                    heroesInAdventure.Add((int)json[i].Obj["hero_1_id"].Number);

                if (json[i].Obj.ContainsKey("hero_2_id") && (int)json[i].Obj["hero_2_id"].Number != 0)
                    heroesInAdventure.Add((int)json[i].Obj["hero_2_id"].Number);

                if (json[i].Obj.ContainsKey("hero_3_id") && (int)json[i].Obj["hero_3_id"].Number != 0)
                    heroesInAdventure.Add((int)json[i].Obj["hero_3_id"].Number);
            }

            string startTimeString = null;

            if (json[i].Obj.ContainsKey("start_date"))
                startTimeString = json[i].Obj["start_date"].Str;

            float successRate = (float)json[i].Obj["success_rate"].Number;

            OwnAdventureData ownAdvData;
            if (heroesInAdventure.Count > 0)
            {
                ownAdvData = new OwnAdventureData(id, adventureMetadataId, data, visible, isStart, startTimeString, heroesInAdventure.ToArray(), executionCount, successRate);
            }
            else
            {
                ownAdvData = new OwnAdventureData(id, adventureMetadataId, data, visible, isStart, startTimeString, null, executionCount, successRate);
            }

            OwnAdventureMap.Add(id, ownAdvData);
        }
    }

    /// <summary>
    /// Adds each hero under its instance id; a repeated id throws ArgumentException.
    /// </summary>
    public void OnSuccessGetHeroList_ConstructHirableHeroes(JSONArray heroDataArray)
    {
        for (int i = 0; i < heroDataArray.Length; i++)
        {
            JSONObject heroData = heroDataArray[i].Obj;

            HirableHeroData hirableHero = HirableHeroData.CreateHirableData(heroData);
            HirableCharactersHeroIdMap.Add(hirableHero.Id, hirableHero);
        }
    }

    /// <summary>
    /// Passes isSignIn true so first-seen materials are not tagged; an existing entry whose count
    /// had dropped to zero or below is still tagged when refilled.
    /// </summary>
    public void OnSuccessGetMaterialList(JSONArray json)
    {
        for (int i = 0; i < json.Length; i++)
        {
            AddMaterial(json[i].Obj, true);
        }
    }

    public void OnSuccessGetConsumableList(JSONArray json)
    {
        for (int i = 0; i < json.Length; i++)
        {
            AddConsumable(json[i].Obj, true);
        }
    }

    /// <summary>
    /// Applies the server's user_property object: quit time, premium ticket caps, dungeon progress,
    /// slot counts, nickname, buff times, skill times, stage, quests, party, currencies, ticket
    /// times and player id. The offline buff decay runs last, once both the buff map and the quit
    /// time are in place.
    /// </summary>
    public void OnSuccessGetPlayerData(JSONObject result)
    {
        // Runs first so that the offline decay at the end measures from the later of the stored
        // and server quit times.
        SetLastQuitTime(ServerTime.ConvertLocalTime(result["last_time"].Str));

        int accrueStage = (int)result["accrue_stage"].Number;
        int playerAccrueStageCount = PlayerPrefs.GetInt(ConstantValue.PlayerAccrueStageCount, 1);

        // SetPremiumItemValue assigns the caps directly instead of going through
        // UpdatePremiumItemValue, so no ticket refill happens during load.
        SetPremiumItemValue(PremiumItemType.DungeonTicketLimitUpgrade, (int)result["max_ticket_dungeon"].Number);
        SetPremiumItemValue(PremiumItemType.LeagueTicketLimitUpgrade, (int)result["league_max_ticket"].Number);

        TodaysDungeonEnterCount = (int)result["dungeon_enter"].Number;
        TodaysDungeonStep = (int)result["dungeon_step"].Number;

        // Mirrors the server's dungeon values into PlayerPrefs; InitalizeDungeonQuestInfo reads
        // them back later in LoadData.
        PlayerPrefs.SetInt(ConstantValue.DungeonEnterCount, TodaysDungeonEnterCount);
        PlayerPrefs.SetInt(ConstantValue.CurrentDungeonStage, TodaysDungeonStep);

        ArtifactMaxSlotCount = (int)result["artifact_slot"].Number;
        UsableInventorySlotCount = (int)result["inventory_slot"].Number;

        LinkedFlatform = (LINKED_PLATFORM_TYPE)(int)result["linked_platform"].Number;

        if (result.ContainsKey("user_nickname"))
        {
            PlayerPrefs.SetString("player_nick_name", result["user_nickname"].Str);
            PlayerNickName = result["user_nickname"].Str;
        }

        // Builds an entry for every TYPE value with the strength comparer, so later indexing by
        // any type cannot miss, and any earlier buff state is discarded.
        GamePropertyBuffRemainTimes = new Dictionary<CSVData.GamePropertyBuffData.TYPE, SortedDictionary<int, double>>();
        CSVData.GamePropertyBuffData.TYPE[] types = Enum.GetValues(typeof(CSVData.GamePropertyBuffData.TYPE)) as CSVData.GamePropertyBuffData.TYPE[];
        for (int i = 0; i < types.Length; ++i)
            GamePropertyBuffRemainTimes[types[i]] = new SortedDictionary<int, double>(new GamePropertyBuffComparer());

        JSONObject remainTimes = null;
        if (result.ContainsKey("buff_remain_times"))
            remainTimes = result["buff_remain_times"].Obj;

        if (remainTimes != null)
        {
            var enumerator = remainTimes.GetEnumerator();
            while (enumerator.MoveNext())
            {
                int key = 0;
                // Keys that are not integers are skipped, and SetGamePropertyBuffTime rejects ids
                // unknown to the CSV table.
                try { key = int.Parse(enumerator.Current.Key); } catch { continue; }

                SetGamePropertyBuffTime(key, enumerator.Current.Value.Number);
            }
        }
        // Starts the online decay clock now, so the next DecreaseGamePropertyBuffTime charges only
        // the time after this load.
        LastBuffSyncTime = ServerTime.RealtimeNow;

        LoadPlayerSkill(result["skill_cooltimes"].Array);

        int localCount = PlayerPrefs.GetInt(CSVData.AchievementData.TYPE.ACCRUE_REBIRTH.ToString(), 0);
        int serverCount = (int)result["accrue_rebirth"].Number;
        
        int currentStage = (int)result["stage"].Number;

        if (PlayerPrefs.HasKey("is_first_signup"))
            PlayerPrefs.DeleteKey("is_first_signup");

        Singleton.Normal<PlayerPrefsManager>.Instance.Set_NormalBattleCurrentStage(currentStage);
        this.AccrueStage = accrueStage;
        PlayerPrefs.SetInt(ConstantValue.PlayerAccrueStageCount, accrueStage);

        PlayerPrefsX.SetBool("is_introOn", false);

        // The selected world is reset to 1, and only quests that appear in world 1's AppearQuest
        // list are built.
        int world = 1;
        PlayerPrefs.SetInt(ConstantValue.NormalBattleCurrentSelectedWorld, world);
        List<int> questList = new List<int>(Singleton.Normal<CSVData>.Instance.GetWorldData(world).AppearQuest);

        Quests = new List<Quest>();
        JSONArray openQuestList = result["quest"].Array;
        JSONArray openQuestLevelList = result["quest_level"].Array;
        JSONArray autoSettingList = result["quest_auto"].Array;
        // The four arrays are parallel: index i in each describes the same quest, in the same
        // layout SynchronizationAchievement sends.
        JSONArray startTimeList = result["quest_start_time"].Array;

        //컨슈머용. 컨슈머는 퀘스트가 오픈되어있지 않음.
        if (openQuestList == null || openQuestList.Length == 0)
        {
            // An empty open-quest list leaves Quests empty and lets QuestManager clear its quests,
            // passing whether the accrue stage is above 1.
            Singleton.MonoBehaviour<QuestManager>.Instance.ClearQuest(this.AccrueStage > 1);
        }
        else
        {
            for (int i = 0; i < openQuestList.Length; i++)
            {
                int questId = (int)openQuestList[i].Number;

                // Quests outside world 1's list or missing from the CSV are skipped. Each open
                // quest is removed from questList, so what remains afterwards are world 1's quests
                // that are not yet open.
                if (questList.IndexOf(questId) == -1)
                    continue;
                if (!Singleton.Normal<CSVData>.Instance.QuestDatas.ContainsKey(questId))
                    continue;

                if (autoSettingList[i].Boolean)
                {
                    Quests.Add(new AutoQuest(questId, (int)openQuestLevelList[i].Number, DateTime.Parse(startTimeList[i].Str)));
                }
                else
                {
                    Quests.Add(new OpenedQuest(questId, (int)openQuestLevelList[i].Number, DateTime.Parse(startTimeList[i].Str)));
                }
                questList.Remove(questId);
            }

            for (int i = 0; i < questList.Count; ++i)
            {
                // Unopened quests are added as base Quest objects, whose State is CLOSED and whose
                // income is zero.
                if (Singleton.Normal<CSVData>.Instance.QuestDatas.ContainsKey(questList[i]))
                    Quests.Add(new Quest(questList[i]));
            }
        }

        // Quests are ordered by ascending ID, whatever order the server or questList used.
        Quests.Sort(delegate (Quest questA, Quest questB)
        {
            return questA.ID.CompareTo(questB.ID);
        });

        JSONArray normalPartyMemberIDArr = result["hero_party_stage"].Array;
        JSONArray normalPartyMemberLevelArr = result["hero_level_stage"].Array;
        if (normalPartyMemberIDArr != null)
        {
            for (int i = 0; i < normalPartyMemberIDArr.Length; ++i)
            {
                // Server party members are appended through AddNormalBattlePartyMember, which
                // ignores duplicates and stops at the party limit, and each level is written by
                // the server array's index i.
                AddNormalBattlePartyMember((int)normalPartyMemberIDArr[i].Number);
                SaveNormalBattlePartyMemberLevel(i, (int)normalPartyMemberLevelArr[i].Number);
            }
        }

        PlayerPrefsX.SetBool("is_introOn", false);


        PlayerPrefs.SetInt("Reinstall", serverCount > 0 || (!PlayerPrefs.HasKey(ConstantValue.PlayerAccrueStageCount) && this.AccrueStage > 1) ? 1 : 0);

        //Refresh Currency
        foreach (KeyValuePair<COST_TYPE, CSVData.MoenyData> pair in Singleton.Normal<CSVData>.Instance.MonenyDatas)
        {
            // Makes sure each currency in the money table has an entry (a CurrencyRegular by
            // default). The balance is overwritten only when the payload has the lower-case enum
            // name as a key, e.g. GOLD from "gold". These writes go to MainGameManager's
            // PlayerData.
            if (!Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.CurrencyMap.ContainsKey(pair.Key))
            {
                Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.CurrencyMap[pair.Key] = new CurrencyRegular();
            }

            string key = pair.Key.ToString().ToLower();
            if (result.ContainsKey(key))
            {
                Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.CurrencyMap[pair.Key].value = result[key].Number;
            }
        }

        // Ticket regeneration times come from the server as strings and are converted to local
        // time, like the quit time.
        _dungeonTicketUpdatedTime = ServerTime.ConvertLocalTime(result["dungeon_ticket_updated_time"].Str);
		_leagueTicketUpdatedTime = ServerTime.ConvertLocalTime(result["league_ticket_updated_time"].Str);

        // The player id is taken from the payload's id field. Only when the external SDK reports a
        // connection is the id passed to it as its user id.
        PlayerID = (ulong)result[ID].Number;
        if (TapjoyUnity.Tapjoy.IsConnected)
            TapjoyUnity.Tapjoy.SetUserID(PlayerID.ToString());

        // Last step: the offline gap is charged against the buff times loaded above.
        DecreaseGamePropertyBuffTimeFromLastQuit();
    }

    /// <summary>
    /// Refills every slot in ExcutableAdventureList that is not executed. Each such slot takes the
    /// next server entry with is_start false, walking a shared index so that no server entry is
    /// used twice; the old slot is marked finished and replaced by the map's adventure with updated
    /// metadata. Once the server list runs out, the remaining slots keep their old adventures.
    /// </summary>
    public void OnSuccessRefreshAdventureList(JSONArray json)
    {
        //list update
        int advIndex = 0;
        for (int i = 0; i < this.ExcutableAdventureList.Count; ++i)
        {
            if (!ExcutableAdventureList[i].IsExcuted)
            {
                while (true)
                {
                    if (advIndex < json.Length)
                    {
                        if (!json[advIndex].Obj["is_start"].Boolean)
                        {
                            ExcutableAdventureList[i].SetFinish();

                            // The new adventure must already exist in OwnAdventureMap, or the
                            // indexer throws.
                            OwnAdventureData newAdv = OwnAdventureMap[(int)json[advIndex].Obj[ID].Number];
                            int adventureMetadataId = (int)json[advIndex].Obj["adventure_metadata_id"].Number;
                            CSVData.AdventureData data = Singleton.Normal<CSVData>.Instance.GetAdventureData(adventureMetadataId);
                            newAdv.SetMetadata(adventureMetadataId, data);
                            ExcutableAdventureList[i] = newAdv;

                            advIndex++;
                            break;
                        }
                        else
                        {
                            advIndex++;
                        }
                    }
                    else
                    {
                        break;
                    }
                }

            }
        }

        int[] advIDs = new int[this.ExcutableAdventureList.Count];
        for (int i = 0; i < advIDs.Length; ++i)
        {
            advIDs[i] = ExcutableAdventureList[i].AdventureID;
        }
    }

    /// <summary>
    /// Cost, title and description default to 0 or empty when missing. An entry with an image is
    /// recreated and its download started only when its source differs from the image entry already
    /// stored; with an unchanged source the old entry, its sprite and its old texts are kept.
    /// </summary>
    public void SetShopInfo(JSONObject shopObj)
    {
        int id = (int)shopObj[ID].Number;
        int cost = shopObj.ContainsKey("cost") ? ((int)shopObj["cost"].Number) : 0;
        string title = shopObj.ContainsKey("title") ? shopObj["title"].Str : string.Empty;
        string description = shopObj.ContainsKey("desc") ? shopObj["desc"].Str : string.Empty;

        if (shopObj.ContainsKey("image_src"))
        {
            string imageSrc = shopObj["image_src"].Str;
            if (string.IsNullOrEmpty(imageSrc))
            {
                ShopInfoes[id] = new ShopInfo(cost, title, description);
            }
            else
            {
                string prev = (ShopInfoes.ContainsKey(id) && ShopInfoes[id] is ShopInfoWithImage) ? (ShopInfoes[id] as ShopInfoWithImage).ImageSrc : string.Empty;
                if (prev != imageSrc)
                {
                    ShopInfoes[id] = new ShopInfoWithImage(cost, title, description, shopObj["image_src"].Str);
                    Singleton.MonoBehaviour<Coroutiner>.Instance.StartCoroutine((ShopInfoes[id] as ShopInfoWithImage).DownloadImage());
                }
            }
        }
        else
        {
            ShopInfoes[id] = new ShopInfo(cost, title, description);
        }
    }

    public ShopInfoWithImage GetShopInfoWithImage(int id)
    {
        return ShopInfoes.ContainsKey(id) && ShopInfoes[id] is ShopInfoWithImage ? ShopInfoes[id] as ShopInfoWithImage : null;
    }

    /// <summary>
    /// Applies the cash shop list. The presence of the special package id sets "special_package_on"
    /// to 0, and its absence deletes that key. For each stepped item, the reward of the step before
    /// it decides the premium value of its group.
    /// </summary>
    public void OnSuccessGetShopItemList(JSONObject json)
    {
        bool specialPackageOn = false;
        JSONArray items = json.GetArray("cash");
        for (int i = 0; i < items.Length; i++)
        {
            JSONObject item = items[i].Obj;
            SetShopInfo(item);

            int id = (int)item[ID].Number;

            if (id == ConstantValue.SpecialPackageShopItemId)
            {
                PlayerPrefs.SetInt("special_package_on", 0);
                specialPackageOn = true;
            }

            CSVData.ShopItemData data = Singleton.Normal<CSVData>.Instance.GetShopItem(id);

            if (data != null && data.ItemType == CSVData.ShopItemData.Type.STEPPED)
            {
                List<KeyValuePair<int, CSVData.ShopItemData>> group = Singleton.Normal<CSVData>.Instance.GetShopItemsByGroup(data.ItemGroup);
                // Orders the group with Ismax items last and the others by ascending cost, so
                // neighbouring indices are neighbouring steps.
                group.Sort(delegate (KeyValuePair<int, CSVData.ShopItemData> itemA, KeyValuePair<int, CSVData.ShopItemData> itemB)
                {
                    if (itemA.Value.Ismax)
                        return 1;
                    if (itemB.Value.Ismax)
                        return -1;
                    return itemA.Value.Cost.CompareTo(itemB.Value.Cost);
                });
                int index = group.FindIndex(item1 => item1.Key == id);
                // Index 0 (the cheapest step on sale) or -1 (not found) changes nothing. Example:
                // steps costing 100, 200 and a max step, with 200 on sale: index 1, so the 100
                // step's reward sets the value.
                if (index > 0)
                {
                    CSVData.RewardData prevReward = Singleton.Normal<CSVData>.Instance.GetRewardData(group[index - 1].Value.RewardName);
                    PremiumItemType premiumType = PremiumItemType.None;
                    switch (data.ItemGroup)
                    {
                        case "adventurer_medal":
                            premiumType = PremiumItemType.AdventureMedal;
                            break;

                        case "necklace_of_memories":
                            premiumType = PremiumItemType.NecklaceOfMemoriesValue;
                            break;

                        case "goddess_blessing":
                            premiumType = PremiumItemType.GoddessBlessingValue;
                            break;

                        case "ancient_seal":
                            premiumType = PremiumItemType.AncientSeal;
                            break;
                    }

                    if (premiumType != PremiumItemType.None)
                    {
                        // For these group types, UpdatePremiumItemValue assigns the value instead
                        // of adding it, so repeated calls do not stack.
                        UpdatePremiumItemValue(premiumType, (float)prevReward.Amount[0]);
                    }
                }
            }
        }

        if (!specialPackageOn)
            PlayerPrefs.DeleteKey("special_package_on");
    }

    public void OnFailedGetShopItemList(JSONObject json)
    {
        // ignored
    }

    /// <summary>
    /// Running count of cleared stages. CheckStage raises it by one per call, LoadAchievement
    /// raises it to the stored count, and it is mirrored to PlayerAccrueStageCount.
    /// </summary>
    public int AccrueStage
    {
        get;
        private set;
    }

    /// <summary>
    /// The public field and the property share one dictionary; OnSuccessGetAcheivementList can
    /// rebind it to MainGameManager's instance.
    /// </summary>
    public Dictionary<CSVData.AchievementData.TYPE, double> _achievementData = new Dictionary<CSVData.AchievementData.TYPE, double>();
    public Dictionary<CSVData.AchievementData.TYPE, double> AchievementData
    {
        get { return _achievementData; }
        private set { _achievementData = value; }
    }

    /// <summary>
    /// The next uncompleted achievement's target value. id.Value throws when no uncompleted
    /// achievement exists, which is why every caller checks IsExistUnCompletedAchievement first.
    /// </summary>
    private double GetTargetAchievementValue(CSVData.AchievementData.TYPE type)
    {
        int? id = Singleton.Normal<CSVData>.Instance.GetUmcompletedAchievementIdByType(type);

        return Singleton.Normal<CSVData>.Instance.GetAchievementDataById(id.Value).Value;
    }

    /// <summary>
    /// 구글점수랑 게임센터점수 동기화용 데이타
    /// </summary>
    public Dictionary<CSVData.AchievementData.TYPE, List<CSVData.AchievementData>> GameserviceAchievementTargets
    {
        get;
        private set;
    }

    /// <summary>
    /// Raises AccrueStage to the stored count, and raises both stage records and the max hero level
    /// to the local values when those are higher than the server's. It then loads the game service
    /// targets, and, with a Google player signed in, requests the achievement states, subscribes
    /// the loaded handler and prunes targets already unlocked. It always returns true.
    /// </summary>
    public bool LoadAchievement()
    {
        if (this.AccrueStage < PlayerPrefs.GetInt(ConstantValue.PlayerAccrueStageCount, 1))
            this.AccrueStage = PlayerPrefs.GetInt(ConstantValue.PlayerAccrueStageCount, 1);

        if (AchievementData.ContainsKey(CSVData.AchievementData.TYPE.STAGE_WORLD_1))
        {
            int serverStage = (int)AchievementData[CSVData.AchievementData.TYPE.STAGE_WORLD_1];
            int highestStage = PlayerPrefsX.GetIntArray(ConstantValue.PlayerAchievementHighestStage, 0, 2)[0];

            if (serverStage < highestStage)
            {
                AchievementData[CSVData.AchievementData.TYPE.STAGE_WORLD_1] = highestStage;
            }
        }

        if (AchievementData.ContainsKey(CSVData.AchievementData.TYPE.STAGE_WORLD_2))
        {
            int serverStage = (int)AchievementData[CSVData.AchievementData.TYPE.STAGE_WORLD_2];
            int highestStage = PlayerPrefsX.GetIntArray(ConstantValue.PlayerAchievementHighestStage, 0, 2)[1];

            if (serverStage < highestStage)
            {
                AchievementData[CSVData.AchievementData.TYPE.STAGE_WORLD_2] = highestStage;
            }
        }

        if (AchievementData.ContainsKey(CSVData.AchievementData.TYPE.MAX_HERO_LEVEL))
        {
            int serverValue = (int)AchievementData[CSVData.AchievementData.TYPE.MAX_HERO_LEVEL];
            int localValue = PlayerPrefs.GetInt(CSVData.AchievementData.TYPE.MAX_HERO_LEVEL.ToString());

            if (serverValue < localValue)
            {
                AchievementData[CSVData.AchievementData.TYPE.MAX_HERO_LEVEL] = localValue;
            }
        }

        GameserviceAchievementTargets = Singleton.Normal<CSVData>.Instance.GetGameServiceAchievement();
        if (SA.Pattern.Singleton<GooglePlayManager>.Instance.player != null)
        {
            SA.Pattern.Singleton<GooglePlayManager>.Instance.LoadAchievements();
            // OnLoadGoogleAchievements unsubscribes itself, so each call here leads to one
            // handling of the loaded results.
            GooglePlayManager.ActionAchievementsLoaded += OnLoadGoogleAchievements;

            var enumerator = GameserviceAchievementTargets.GetEnumerator();
            while (enumerator.MoveNext())
            {
                // ResetGameServiceAchievement acts on four types only; targets of other types stay
                // as they are.
                ResetGameServiceAchievement(enumerator.Current.Key);
            }
        }
        return true;
    }

    /// <summary>
    /// Each call counts one cleared stage. A stage higher than the recorded one for world 1 or 2 is
    /// recorded, persisted, checked against the next achievement target and compared with the game
    /// service target; world 1 also posts a leaderboard score. Worlds other than 1 and 2 only add
    /// to the count.
    /// </summary>
    public void CheckStage(int world, int stage)
    {
        this.AccrueStage++;         //누적 스테이지 카운트
        PlayerPrefs.SetInt(ConstantValue.PlayerAccrueStageCount, this.AccrueStage);

        if (world == 1)
        {
            // Needs both stage entries in AchievementData, which OnSuccessGetAcheivementList sets;
            // otherwise the indexer throws.
            if (AchievementData[CSVData.AchievementData.TYPE.STAGE_WORLD_1] < stage)
            {
                AchievementData[CSVData.AchievementData.TYPE.STAGE_WORLD_1] = stage;

                // The stored pair is rebuilt from both worlds each time, in the [world 1, world 2]
                // order that LoadAchievement reads by index.
                int[] highestStage = new int[2];
                highestStage[0] = (int)AchievementData[CSVData.AchievementData.TYPE.STAGE_WORLD_1];
                highestStage[1] = (int)AchievementData[CSVData.AchievementData.TYPE.STAGE_WORLD_2];
                PlayerPrefsX.SetIntArray(ConstantValue.PlayerAchievementHighestStage, highestStage);


                if (Singleton.Normal<CSVData>.Instance.IsExistUnCompletedAchievement(CSVData.AchievementData.TYPE.STAGE_WORLD_1)
                    && GetTargetAchievementValue(CSVData.AchievementData.TYPE.STAGE_WORLD_1) <= stage)
                {
                    Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.AccomplishedAchievement);
                }
                CompareToGameServiceAchievement(CSVData.AchievementData.TYPE.STAGE_WORLD_1, stage);

                // Achieve high stage to social network
                switch (Application.platform)
                {
                    // A score goes to the platform leaderboard only when a player is signed in to
                    // the platform service; other platforms submit nothing.
                    case RuntimePlatform.Android:
                        if (SA.Pattern.Singleton<GooglePlayManager>.Instance.player != null)
                        {
                            SA.Pattern.Singleton<GooglePlayManager>.Instance.SubmitScoreById("YOUR_STAGE_LEADERBOARD_ID", stage);
                        }
                        break;

                    case RuntimePlatform.IPhonePlayer:
                        if (GameCenterManager.Player != null)
                        {
                            GameCenterManager.ReportScore((long)stage, "YOUR_STAGE_LEADERBOARD_ID", 0L);
                        }
                        break;
                }
            }
        }
        else if (world == 2)
        {
            if (AchievementData[CSVData.AchievementData.TYPE.STAGE_WORLD_2] < stage)
            {
                AchievementData[CSVData.AchievementData.TYPE.STAGE_WORLD_2] = stage;

                int[] highestStage = new int[2];
                highestStage[0] = (int)AchievementData[CSVData.AchievementData.TYPE.STAGE_WORLD_1];
                highestStage[1] = (int)AchievementData[CSVData.AchievementData.TYPE.STAGE_WORLD_2];
                PlayerPrefsX.SetIntArray(ConstantValue.PlayerAchievementHighestStage, highestStage);


                if (Singleton.Normal<CSVData>.Instance.IsExistUnCompletedAchievement(CSVData.AchievementData.TYPE.STAGE_WORLD_2)
                    && GetTargetAchievementValue(CSVData.AchievementData.TYPE.STAGE_WORLD_2) <= stage)
                {
                    Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.AccomplishedAchievement);
                }
                CompareToGameServiceAchievement(CSVData.AchievementData.TYPE.STAGE_WORLD_2, stage);
            }
        }
    }

    /// <summary>
    /// Adds one rebirth to the record and persists it, raises the achievement notice when the
    /// target is reached, sets a past artifact refresh time only when no such key exists,
    /// broadcasts IsRebirth and reports a custom "Rebirth" event to the external tracking SDK.
    /// </summary>
    public void Rebirth()
    {
        AchievementData[CSVData.AchievementData.TYPE.ACCRUE_REBIRTH] += 1;
        PlayerPrefs.SetInt(CSVData.AchievementData.TYPE.ACCRUE_REBIRTH.ToString(), (int)AchievementData[CSVData.AchievementData.TYPE.ACCRUE_REBIRTH]);

        if (Singleton.Normal<CSVData>.Instance.IsExistUnCompletedAchievement(CSVData.AchievementData.TYPE.ACCRUE_REBIRTH)
            && GetTargetAchievementValue(CSVData.AchievementData.TYPE.ACCRUE_REBIRTH) <= AchievementData[CSVData.AchievementData.TYPE.ACCRUE_REBIRTH])
        {
            Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.AccomplishedAchievement);
        }

        // If Rebirth, Artifact slot effect expries
        if (!PlayerPrefs.HasKey("NextArtifactRefrashTime"))            
            PlayerPrefs.SetString("NextArtifactRefrashTime", ServerTime.Now.AddMinutes(-30).ToString("yyyy-MM-dd HH:mm:ss"));




        Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.IsRebirth);

        //cash tree
        com.vitiglobal.cashtree.sdk.Cashtree.TrackEventCustom("Rebirth", new string[0]);
    }

    /// <summary>
    /// Takes the larger of the recorded max hero level and every party member's level and writes it
    /// to PlayerPrefs only; AchievementData keeps the old value until LoadAchievement merges the
    /// stored value back in.
    /// </summary>
    public void CheckHeroLevel()
    {
        int value = (int)AchievementData[CSVData.AchievementData.TYPE.MAX_HERO_LEVEL];

        for (int i = 0; i < NormalBattlePartyMemberLevelList.Length; i++)
        {
            if (value < NormalBattlePartyMemberLevelList[i])
            {
                value = NormalBattlePartyMemberLevelList[i];
            }
        }

        PlayerPrefs.SetInt(CSVData.AchievementData.TYPE.MAX_HERO_LEVEL.ToString(), value);

        if (Singleton.Normal<CSVData>.Instance.IsExistUnCompletedAchievement(CSVData.AchievementData.TYPE.MAX_HERO_LEVEL)
            && GetTargetAchievementValue(CSVData.AchievementData.TYPE.MAX_HERO_LEVEL) <= value)
        {
            Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.AccomplishedAchievement);
        }
    }

    /// <summary>
    /// The stored record only rises. The notice and the tracking event fire whenever the hired
    /// count reaches the next target, and the game service comparison runs on every call.
    /// </summary>
    public void AchieveHiredHeroCount()
    {
        int hireCount = GetHiredHeroIdArray().Length;

        if (hireCount > AchievementData[CSVData.AchievementData.TYPE.POSSESS_HERO_ALL])
        {
            AchievementData[CSVData.AchievementData.TYPE.POSSESS_HERO_ALL] = hireCount;
            PlayerPrefs.SetInt(CSVData.AchievementData.TYPE.POSSESS_HERO_ALL.ToString(), hireCount);
        }

        if (Singleton.Normal<CSVData>.Instance.IsExistUnCompletedAchievement(CSVData.AchievementData.TYPE.POSSESS_HERO_ALL)
            && hireCount >= GetTargetAchievementValue(CSVData.AchievementData.TYPE.POSSESS_HERO_ALL))
        {
            Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.AccomplishedAchievement);

            //cash tree
            com.vitiglobal.cashtree.sdk.Cashtree.TrackEventCustom("HireNewHero", new string[0]);
        }

        CompareToGameServiceAchievement(CSVData.AchievementData.TYPE.POSSESS_HERO_ALL, hireCount);
    }

    /// <summary>
    /// Records the level only when it beats the current max, and only then compares it with the
    /// game service target. The notice is checked against the passed level on every call.
    /// </summary>
    public void CheckHeroEnchant(int level)
    {
        int value = (int)AchievementData[CSVData.AchievementData.TYPE.MAX_HERO_ENCHANT];

        if (level > value)
        {
            AchievementData[CSVData.AchievementData.TYPE.MAX_HERO_ENCHANT] = level;
            PlayerPrefs.SetInt(CSVData.AchievementData.TYPE.MAX_HERO_ENCHANT.ToString(), level);

            //Add-ons method for comparison with the game service achievement points
            CompareToGameServiceAchievement(CSVData.AchievementData.TYPE.MAX_HERO_ENCHANT, level);
        }

        if (Singleton.Normal<CSVData>.Instance.IsExistUnCompletedAchievement(CSVData.AchievementData.TYPE.MAX_HERO_ENCHANT)
           && level >= GetTargetAchievementValue(CSVData.AchievementData.TYPE.MAX_HERO_ENCHANT))
        {
            Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.AccomplishedAchievement);
        }
    }

    /// <summary>
    /// The grade 5 count uses Grade &gt;= 5, so grade 6 heroes count toward both records. Each
    /// record is persisted only when it grows.
    /// </summary>
    public void SetHeroGradeAchievement()
    {
        int gradefiveValue = (int)AchievementData[CSVData.AchievementData.TYPE.POSSESS_HERO_GRADE_5];
        int gradesixValue = (int)AchievementData[CSVData.AchievementData.TYPE.POSSESS_HERO_GRADE_6];

        List<int> heroList = new List<int>(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHiredHeroMetadataIDList());

        int gradefivelist = heroList.Where(id => Singleton.Normal<CharacterManager>.Instance.GetTableData(id).Grade >= 5).Count();
        int gradesixlist = heroList.Where(id => Singleton.Normal<CharacterManager>.Instance.GetTableData(id).Grade == 6).Count();

        if (gradefivelist > gradefiveValue)
        {
            AchievementData[CSVData.AchievementData.TYPE.POSSESS_HERO_GRADE_5] = gradefivelist;
            PlayerPrefs.SetInt(CSVData.AchievementData.TYPE.POSSESS_HERO_GRADE_5.ToString(), gradefivelist);
        }

        if (gradesixlist > gradesixValue)
        {
            AchievementData[CSVData.AchievementData.TYPE.POSSESS_HERO_GRADE_6] = gradesixlist;
            PlayerPrefs.SetInt(CSVData.AchievementData.TYPE.POSSESS_HERO_GRADE_6.ToString(), gradesixlist);
        }

        if (Singleton.Normal<CSVData>.Instance.IsExistUnCompletedAchievement(CSVData.AchievementData.TYPE.POSSESS_HERO_GRADE_5)
          && gradefivelist >= GetTargetAchievementValue(CSVData.AchievementData.TYPE.POSSESS_HERO_GRADE_5))
        {
            Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.AccomplishedAchievement);
        }

        if (Singleton.Normal<CSVData>.Instance.IsExistUnCompletedAchievement(CSVData.AchievementData.TYPE.POSSESS_HERO_GRADE_6)
          && gradesixlist >= GetTargetAchievementValue(CSVData.AchievementData.TYPE.POSSESS_HERO_GRADE_6))
        {
            Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.AccomplishedAchievement);
        }
    }

    /// <summary>
    /// Counts hired heroes whose table data marks them as evolved and keeps the record only when
    /// the count grows.
    /// </summary>
    public void CheckEvolvedHeroCount()
    {
        int value = (int)AchievementData[CSVData.AchievementData.TYPE.POSSESS_HERO_EVOLVE];

        int[] hiredheros = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHiredHeroMetadataIDList();

        int evolvecount = 0;
        for (int i = 0; i < hiredheros.Length; i++)
        {
            if (Singleton.Normal<CharacterManager>.Instance.GetTableData(hiredheros[i]).Evolve)
            {
                evolvecount++;
            }
        }

        if (evolvecount > value)
        {
            AchievementData[CSVData.AchievementData.TYPE.POSSESS_HERO_EVOLVE] = evolvecount;
            PlayerPrefs.SetInt(CSVData.AchievementData.TYPE.POSSESS_HERO_EVOLVE.ToString(), evolvecount);
        }

        if (Singleton.Normal<CSVData>.Instance.IsExistUnCompletedAchievement(CSVData.AchievementData.TYPE.POSSESS_HERO_EVOLVE)
            && evolvecount >= GetTargetAchievementValue(CSVData.AchievementData.TYPE.POSSESS_HERO_EVOLVE))
        {
            Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.AccomplishedAchievement);
        }
    }

    /// <summary>
    /// Uses MainGameManager's PlayerData artifact count, not necessarily this instance's, and keeps
    /// the record only when it grows.
    /// </summary>
    public void CheckPossessArtifcatCount()
    {
        int value = (int)AchievementData[CSVData.AchievementData.TYPE.POSSESS_ARTIFACT];

        int artifactcount = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.OwnedArtifacts.Count;

        if (artifactcount > value)
        {
            AchievementData[CSVData.AchievementData.TYPE.POSSESS_ARTIFACT] = artifactcount;
            PlayerPrefs.SetInt(CSVData.AchievementData.TYPE.POSSESS_ARTIFACT.ToString(), artifactcount);
        }

        if (Singleton.Normal<CSVData>.Instance.IsExistUnCompletedAchievement(CSVData.AchievementData.TYPE.POSSESS_ARTIFACT)
            && artifactcount >= GetTargetAchievementValue(CSVData.AchievementData.TYPE.POSSESS_ARTIFACT))
        {
            Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.AccomplishedAchievement);
        }
    }

    /// <summary>
    /// Counter pattern shared by the action achievements below: the stored PlayerPrefs count, not
    /// AchievementData, is the source; it goes up by one, is written to both, and the notice fires
    /// once the next uncompleted target is reached.
    /// </summary>
    public void AdventureTry()
    {
        int adventureTryPlayCount = PlayerPrefs.GetInt(CSVData.AchievementData.TYPE.ADVENTURE_TRY.ToString(), 0);
        adventureTryPlayCount++;

        AchievementData[CSVData.AchievementData.TYPE.ADVENTURE_TRY] = adventureTryPlayCount;
        PlayerPrefs.SetInt(CSVData.AchievementData.TYPE.ADVENTURE_TRY.ToString(), adventureTryPlayCount);

        if (Singleton.Normal<CSVData>.Instance.IsExistUnCompletedAchievement(CSVData.AchievementData.TYPE.ADVENTURE_TRY)
            && adventureTryPlayCount >= GetTargetAchievementValue(CSVData.AchievementData.TYPE.ADVENTURE_TRY))
        {
            Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.AccomplishedAchievement);
        }
    }

    /// <summary>
    /// Adventure success counter, following the stored-count pattern above. It also compares with
    /// the game service target and reports a tracking event.
    /// </summary>
    public void AdventureSuccessed()
    {
        int adventureSuccessedPlayCount = PlayerPrefs.GetInt(CSVData.AchievementData.TYPE.ADVENTURE_SUCCESS.ToString(), 0);
        adventureSuccessedPlayCount++;

        AchievementData[CSVData.AchievementData.TYPE.ADVENTURE_SUCCESS] = adventureSuccessedPlayCount;
        PlayerPrefs.SetInt(CSVData.AchievementData.TYPE.ADVENTURE_SUCCESS.ToString(), adventureSuccessedPlayCount);

        if (Singleton.Normal<CSVData>.Instance.IsExistUnCompletedAchievement(CSVData.AchievementData.TYPE.ADVENTURE_SUCCESS)
            && adventureSuccessedPlayCount >= GetTargetAchievementValue(CSVData.AchievementData.TYPE.ADVENTURE_SUCCESS))
        {
            Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.AccomplishedAchievement);
        }

        //Add-ons method for comparison with the game service achievement points
        CompareToGameServiceAchievement(CSVData.AchievementData.TYPE.ADVENTURE_SUCCESS, adventureSuccessedPlayCount);

        com.vitiglobal.cashtree.sdk.Cashtree.TrackEventCustom("CompleteAdventure", new string[0]);
    }

    /// <summary>
    /// Failure only reports the tracking event and updates no counter.
    /// </summary>
    public void AdventureFailed()
    {
        //cash tree
        com.vitiglobal.cashtree.sdk.Cashtree.TrackEventCustom("CompleteAdventure", new string[0]);
    }

    public void AchieveEnterDungeon()
    {
        com.vitiglobal.cashtree.sdk.Cashtree.TrackEventCustom("EnterDungeon", new string[0]);
    }

    /// <summary>
    /// Accrues the ancient coin total as a string in PlayerPrefs. Example: stored "150" plus 25
    /// gives 175, which is written to both AchievementData and PlayerPrefs before the target check.
    /// </summary>
    public void GotAncientCoin(double amount)
    {
        string type = CSVData.AchievementData.TYPE.ACCRUE_ANCIENT_COIN.ToString();

        //안티 해킹.
        double localValue = Convert.ToDouble(PlayerPrefs.GetString(type, "0"));
        localValue += amount;

        AchievementData[CSVData.AchievementData.TYPE.ACCRUE_ANCIENT_COIN] = localValue;
        PlayerPrefs.SetString(type, localValue.ToString());

        if (Singleton.Normal<CSVData>.Instance.IsExistUnCompletedAchievement(CSVData.AchievementData.TYPE.ACCRUE_ANCIENT_COIN)
            && localValue >= GetTargetAchievementValue(CSVData.AchievementData.TYPE.ACCRUE_ANCIENT_COIN))
        {
            Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.AccomplishedAchievement);
        }
    }

    /// <summary>
    /// Rune stone version of the accrual above, fed by SetRuneStone with the positive difference.
    /// </summary>
    public void GotRunestone(double amount)
    {
        string type = CSVData.AchievementData.TYPE.ACCRUE_RUNE_STONE.ToString();

        //안티 해킹.
        double localValue = Convert.ToDouble(PlayerPrefs.GetString(type, "0"));
        localValue += amount;

        AchievementData[CSVData.AchievementData.TYPE.ACCRUE_RUNE_STONE] = localValue;
        PlayerPrefs.SetString(type, localValue.ToString());

        if (Singleton.Normal<CSVData>.Instance.IsExistUnCompletedAchievement(CSVData.AchievementData.TYPE.ACCRUE_RUNE_STONE)
            && localValue >= GetTargetAchievementValue(CSVData.AchievementData.TYPE.ACCRUE_RUNE_STONE))
        {
            Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.AccomplishedAchievement);
        }
    }

    /// <summary>
    /// Honor coin version of the accrual above, fed by SetHonorCoin with the positive difference.
    /// </summary>
    public void GotHonorCoin(double amount)
    {
        string type = CSVData.AchievementData.TYPE.ACCRUE_HONOR_COIN.ToString();

        //안티 해킹.
        double localValue = Convert.ToDouble(PlayerPrefs.GetString(type, "0"));
        localValue += amount;

        AchievementData[CSVData.AchievementData.TYPE.ACCRUE_HONOR_COIN] = localValue;
        PlayerPrefs.SetString(type, localValue.ToString());

        if (Singleton.Normal<CSVData>.Instance.IsExistUnCompletedAchievement(CSVData.AchievementData.TYPE.ACCRUE_HONOR_COIN)
            && localValue >= GetTargetAchievementValue(CSVData.AchievementData.TYPE.ACCRUE_HONOR_COIN))
        {
            Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.AccomplishedAchievement);
        }
    }


    /// <summary>
    /// League attempt counter following the stored-count pattern.
    /// </summary>
    public void LeagueAchievement()
    {
        int leagueTryPlayCount = PlayerPrefs.GetInt(CSVData.AchievementData.TYPE.LEAGUE_TRY.ToString(), 0);
        leagueTryPlayCount++;

        AchievementData[CSVData.AchievementData.TYPE.LEAGUE_TRY] = leagueTryPlayCount;
        PlayerPrefs.SetInt(CSVData.AchievementData.TYPE.LEAGUE_TRY.ToString(), leagueTryPlayCount);

        if (Singleton.Normal<CSVData>.Instance.IsExistUnCompletedAchievement(CSVData.AchievementData.TYPE.LEAGUE_TRY)
            && leagueTryPlayCount >= GetTargetAchievementValue(CSVData.AchievementData.TYPE.LEAGUE_TRY))
        {
            Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.AccomplishedAchievement);
        }
    }

    /// <summary>
    /// League win counter. The leaderboard score is submitted only inside the branch where the next
    /// uncompleted target is reached, while the tracking event goes out on every call.
    /// </summary>
    public void LeagueWin()
    {
        int leagueWinPlayCount = PlayerPrefs.GetInt(CSVData.AchievementData.TYPE.LEAGUE_WIN.ToString(), 0);
        leagueWinPlayCount++;

        AchievementData[CSVData.AchievementData.TYPE.LEAGUE_WIN] = leagueWinPlayCount;
        PlayerPrefs.SetInt(CSVData.AchievementData.TYPE.LEAGUE_WIN.ToString(), leagueWinPlayCount);

        if (Singleton.Normal<CSVData>.Instance.IsExistUnCompletedAchievement(CSVData.AchievementData.TYPE.LEAGUE_WIN)
            && leagueWinPlayCount >= GetTargetAchievementValue(CSVData.AchievementData.TYPE.LEAGUE_WIN))
        {
            Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.AccomplishedAchievement);

            //Achieve league wins to social network
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    if (SA.Pattern.Singleton<GooglePlayManager>.Instance.player != null)
                    {
                        SA.Pattern.Singleton<GooglePlayManager>.Instance.SubmitScoreById("YOUR_LEAGUE_WIN_LEADERBOARD_ID", leagueWinPlayCount);
                    }
                    break;

                case RuntimePlatform.IPhonePlayer:
                    if (GameCenterManager.Player != null)
                    {
                        GameCenterManager.ReportScore((long)leagueWinPlayCount, "YOUR_LEAGUE_WIN_LEADERBOARD_ID", 0L);
                    }
                    break;
            }
        }
        com.vitiglobal.cashtree.sdk.Cashtree.TrackEventCustom("LeagueWin", new string[0]);
    }

    /// <summary>
    /// Honor shop purchase counter following the stored-count pattern.
    /// </summary>
    public void BuyHonorShopItem()
    {
        int honorshopBuyCount = PlayerPrefs.GetInt(CSVData.AchievementData.TYPE.BUY_GOODS_HONOR_SHOP.ToString(), 0);
        honorshopBuyCount++;

        AchievementData[CSVData.AchievementData.TYPE.BUY_GOODS_HONOR_SHOP] = honorshopBuyCount;
        PlayerPrefs.SetInt(CSVData.AchievementData.TYPE.BUY_GOODS_HONOR_SHOP.ToString(), honorshopBuyCount);

        if (Singleton.Normal<CSVData>.Instance.IsExistUnCompletedAchievement(CSVData.AchievementData.TYPE.BUY_GOODS_HONOR_SHOP)
            && honorshopBuyCount >= GetTargetAchievementValue(CSVData.AchievementData.TYPE.BUY_GOODS_HONOR_SHOP))
        {
            Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.AccomplishedAchievement);
        }
    }

    /// <summary>
    /// Cash shop purchase counter following the stored-count pattern.
    /// </summary>
    public void AchieveBuyShopItem()
    {
        int cashShopBuyCount = PlayerPrefs.GetInt(CSVData.AchievementData.TYPE.BUY_GOODS_CASH_SHOP.ToString(), 0);
        cashShopBuyCount++;

        AchievementData[CSVData.AchievementData.TYPE.BUY_GOODS_CASH_SHOP] = cashShopBuyCount;
        PlayerPrefs.SetInt(CSVData.AchievementData.TYPE.BUY_GOODS_CASH_SHOP.ToString(), cashShopBuyCount);

        if (Singleton.Normal<CSVData>.Instance.IsExistUnCompletedAchievement(CSVData.AchievementData.TYPE.BUY_GOODS_CASH_SHOP)
            && cashShopBuyCount >= GetTargetAchievementValue(CSVData.AchievementData.TYPE.BUY_GOODS_CASH_SHOP))
        {
            Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.AccomplishedAchievement);
        }
    }

    public void AchieveIapPurchase()
    {
        com.vitiglobal.cashtree.sdk.Cashtree.TrackEventCustom("PurchaseIap", new string[0]);
    }

    internal void AchieveWatchVideoAd()
    {
        com.vitiglobal.cashtree.sdk.Cashtree.TrackEventCustom("WatchVideoAd", new string[0]);
    }

    /// <summary>
    /// Special shop purchase counter following the stored-count pattern.
    /// </summary>
    public void BuySpecialShopItem()
    {
        int specialshopBuyCount = PlayerPrefs.GetInt(CSVData.AchievementData.TYPE.BUY_GOODS_SPECIAL_SHOP.ToString(), 0);
        specialshopBuyCount++;

        AchievementData[CSVData.AchievementData.TYPE.BUY_GOODS_SPECIAL_SHOP] = specialshopBuyCount;
        PlayerPrefs.SetInt(CSVData.AchievementData.TYPE.BUY_GOODS_SPECIAL_SHOP.ToString(), specialshopBuyCount);

        if (Singleton.Normal<CSVData>.Instance.IsExistUnCompletedAchievement(CSVData.AchievementData.TYPE.BUY_GOODS_SPECIAL_SHOP)
            && specialshopBuyCount >= GetTargetAchievementValue(CSVData.AchievementData.TYPE.BUY_GOODS_SPECIAL_SHOP))
        {
            Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.AccomplishedAchievement);
        }
    }
    /// <summary>
    /// Talent open counter following the stored-count pattern.
    /// </summary>
    public void OpenTalent()
    {
        int talentOpenCount = PlayerPrefs.GetInt(CSVData.AchievementData.TYPE.OPEN_TALENT.ToString(), 0);
        talentOpenCount++;

        AchievementData[CSVData.AchievementData.TYPE.OPEN_TALENT] = talentOpenCount;
        PlayerPrefs.SetInt(CSVData.AchievementData.TYPE.OPEN_TALENT.ToString(), talentOpenCount);

        if (Singleton.Normal<CSVData>.Instance.IsExistUnCompletedAchievement(CSVData.AchievementData.TYPE.OPEN_TALENT)
            && talentOpenCount >= GetTargetAchievementValue(CSVData.AchievementData.TYPE.OPEN_TALENT))
        {
            Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.AccomplishedAchievement);
        }
    }

    /// <summary>
    /// Talent level-up counter following the stored-count pattern.
    /// </summary>
    public void LevelUpTalent()
    {
        int talentUpgradeCount = PlayerPrefs.GetInt(CSVData.AchievementData.TYPE.LEVEL_UP_TALENT.ToString(), 0);
        talentUpgradeCount++;

        AchievementData[CSVData.AchievementData.TYPE.LEVEL_UP_TALENT] = talentUpgradeCount;
        PlayerPrefs.SetInt(CSVData.AchievementData.TYPE.LEVEL_UP_TALENT.ToString(), talentUpgradeCount);

        if (Singleton.Normal<CSVData>.Instance.IsExistUnCompletedAchievement(CSVData.AchievementData.TYPE.LEVEL_UP_TALENT)
            && talentUpgradeCount >= GetTargetAchievementValue(CSVData.AchievementData.TYPE.LEVEL_UP_TALENT))
        {
            Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.AccomplishedAchievement);
        }
    }

    /// <summary>
    /// Equipment enchant counter following the stored-count pattern.
    /// </summary>
    public void EnchantEquipment()
    {
        int equipEnchantCount = PlayerPrefs.GetInt(CSVData.AchievementData.TYPE.ENCHANT_EQUIPMENT.ToString(), 0);
        equipEnchantCount++;

        AchievementData[CSVData.AchievementData.TYPE.ENCHANT_EQUIPMENT] = equipEnchantCount;
        PlayerPrefs.SetInt(CSVData.AchievementData.TYPE.ENCHANT_EQUIPMENT.ToString(), equipEnchantCount);

        if (Singleton.Normal<CSVData>.Instance.IsExistUnCompletedAchievement(CSVData.AchievementData.TYPE.ENCHANT_EQUIPMENT)
            && equipEnchantCount >= GetTargetAchievementValue(CSVData.AchievementData.TYPE.ENCHANT_EQUIPMENT))
        {
            Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.AccomplishedAchievement);
        }
    }

    /// <summary>
    /// Equipment compose counter following the stored-count pattern.
    /// </summary>
    public void ComposeEquipment()
    {
        int equipComposeCount = PlayerPrefs.GetInt(CSVData.AchievementData.TYPE.COMPOSE_EQUIPMENT.ToString(), 0);
        equipComposeCount++;

        AchievementData[CSVData.AchievementData.TYPE.COMPOSE_EQUIPMENT] = equipComposeCount;
        PlayerPrefs.SetInt(CSVData.AchievementData.TYPE.COMPOSE_EQUIPMENT.ToString(), equipComposeCount);

        if (Singleton.Normal<CSVData>.Instance.IsExistUnCompletedAchievement(CSVData.AchievementData.TYPE.COMPOSE_EQUIPMENT)
            && equipComposeCount >= GetTargetAchievementValue(CSVData.AchievementData.TYPE.COMPOSE_EQUIPMENT))
        {
            Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.AccomplishedAchievement);
        }
    }

    /// <summary>
    /// Invincible potion counter; AddNormalItemBuff calls it for buffs of that type.
    /// </summary>
    public void UseInvinciblePotion()
    {
        int potionUseCount = PlayerPrefs.GetInt(CSVData.AchievementData.TYPE.USE_INVINCIBLE_POTION.ToString(), 0);
        potionUseCount++;

        AchievementData[CSVData.AchievementData.TYPE.USE_INVINCIBLE_POTION] = potionUseCount;
        PlayerPrefs.SetInt(CSVData.AchievementData.TYPE.USE_INVINCIBLE_POTION.ToString(), potionUseCount);

        if (Singleton.Normal<CSVData>.Instance.IsExistUnCompletedAchievement(CSVData.AchievementData.TYPE.USE_INVINCIBLE_POTION)
            && potionUseCount >= GetTargetAchievementValue(CSVData.AchievementData.TYPE.USE_INVINCIBLE_POTION))
        {
            Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.AccomplishedAchievement);
        }
    }

    /// <summary>
    /// Slow scroll counter; AddNormalItemBuff calls it for buffs of that type.
    /// </summary>
    public void UseSlowScroll()
    {
        int scrollUseCount = PlayerPrefs.GetInt(CSVData.AchievementData.TYPE.USE_SLOW_SCROLL.ToString(), 0);
        scrollUseCount++;

        AchievementData[CSVData.AchievementData.TYPE.USE_SLOW_SCROLL] = scrollUseCount;
        PlayerPrefs.SetInt(CSVData.AchievementData.TYPE.USE_SLOW_SCROLL.ToString(), scrollUseCount);

        if (Singleton.Normal<CSVData>.Instance.IsExistUnCompletedAchievement(CSVData.AchievementData.TYPE.USE_SLOW_SCROLL)
            && scrollUseCount >= GetTargetAchievementValue(CSVData.AchievementData.TYPE.USE_SLOW_SCROLL))
        {
            Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.AccomplishedAchievement);
        }
    }

    public void PossessEquipmentGrade6()
    {

    }

    /// <summary>
    /// Uploads the player's progress. It returns early when blocked or not logged in; PlayerPrefs
    /// is saved in every case except when blocked. The body holds gold, world, stage, accrue stage,
    /// open quests, skill times, both parties, party levels, remaining buff seconds and play time,
    /// and it is sent through SerializeMyProperty with the given callbacks.
    /// </summary>
    public void SynchronizationAchievement(
        Action<JSONObject> onSuccess = null,
        Action<JSONObject> onFailed = null,
        int worldNumber = 0,
        int stage = 0)
    {
        if (BlockSynchronization)
            return;

        PlayerPrefs.Save();

        if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData == null ||
            !Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.LoggedIn)
            return;

        JSONObject param = new JSONObject();
        param.Add("gold", Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Gold);
        // A world or stage of 0 means "use the stored value", defaulting to 1 when nothing is
        // stored.
        param.Add("world", worldNumber == 0 ? PlayerPrefs.GetInt(ConstantValue.NormalBattleCurrentSelectedWorld, 1) : worldNumber);
        param.Add("stage", stage == 0 ? PlayerPrefs.GetInt(ConstantValue.NormalBattleCurrentStage, 1) : stage);
        param.Add("accrue_stage", this.AccrueStage);

        JSONArray openQuestIDList = new JSONArray();
        JSONArray openQuestLevelList = new JSONArray();
        JSONArray openQuestAutoSettingList = new JSONArray();
        JSONArray openQuestStartTimeList = new JSONArray();

        if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests != null)
        {
            // OpenedQuest includes AutoQuest, which is flagged true in quest_auto; closed base
            // quests are not sent. The arrays stay parallel, as OnSuccessGetPlayerData expects
            // when reading them back.
            List<OpenedQuest> openQuests = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.Quests.FindAll(quest => quest is OpenedQuest).ConvertAll(quest => quest as OpenedQuest);

            for (int i = 0; i < openQuests.Count; ++i)
            {
                openQuestIDList.Add(openQuests[i].ID);
                openQuestLevelList.Add(openQuests[i].Level);
                openQuestAutoSettingList.Add(openQuests[i] is AutoQuest);
                openQuestStartTimeList.Add(openQuests[i].StartTimeString);
            }

            param.Add("quest", openQuestIDList);
            param.Add("quest_level", openQuestLevelList);
            param.Add("quest_auto", openQuestAutoSettingList);
            param.Add("quest_start_time", openQuestStartTimeList);
        }

        JSONArray playerSkillStartTimes = new JSONArray();

        if (PlayerSkillLastActivatedTime != null)
        {
            for (int i = 0; i < PlayerSkillLastActivatedTime.Length; ++i)
            {
                playerSkillStartTimes.Add(PlayerSkillLastActivatedTime[i]);
            }
        }

        param.Add("skill_cooltimes", playerSkillStartTimes);

        JSONArray selectedhirablesHeroMetadataID = new JSONArray();
        if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.NormalBattlePartyMemberIDList != null)
        {
            for (int i = 0; i < Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.NormalBattlePartyMemberIDList.Length; ++i)
            {
                selectedhirablesHeroMetadataID.Add(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.NormalBattlePartyMemberIDList[i]);
            }
        }
        param.Add("hero_party_stage", selectedhirablesHeroMetadataID);

        JSONArray normalBattlePartyMemberLevelList = new JSONArray();
        if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.NormalBattlePartyMemberLevelList != null)
        {
            for (int i = 0; i < Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.NormalBattlePartyMemberLevelList.Length; ++i)
            {
                normalBattlePartyMemberLevelList.Add(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.NormalBattlePartyMemberLevelList[i]);
            }
        }
        param.Add("hero_level_stage", normalBattlePartyMemberLevelList);

        JSONArray dungeonlyAttendHeroes = new JSONArray();
        if (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.DungeonPartyMemberIDList != null)
            for (int i = 0; i < Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.DungeonPartyMemberIDList.Count; ++i)
            {
                dungeonlyAttendHeroes.Add(Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.DungeonPartyMemberIDList.ElementAt(i));
            }
        param.Add("hero_party_dungeon", dungeonlyAttendHeroes);


        // Calling DecreaseGamePropertyBuffTime here means every sync also charges the elapsed buff
        // time and moves LastBuffSyncTime.
        param.Add("buff_remain_times", DecreaseGamePropertyBuffTime());
        param.Add("play_time", Singleton.MonoBehaviour<MainGameManager>.Instance.PlayTime.TotalSeconds);
        // The play time is read before UpdatePlayTime runs, so the body carries the value as it
        // was before this update.
        Singleton.MonoBehaviour<MainGameManager>.Instance.UpdatePlayTime();

        APIHelper.SerializeMyProperty(param, onSuccess, onFailed);
    }

    /// <summary>
    /// For four achievement types, drops every target that Google Play already reports as unlocked,
    /// so CompareToGameServiceAchievement starts from the first still-locked target. Other types
    /// are left as they are.
    /// </summary>
    public void ResetGameServiceAchievement(CSVData.AchievementData.TYPE type)
    {
        switch (type)
        {
            case CSVData.AchievementData.TYPE.STAGE_WORLD_1:
                if (GameserviceAchievementTargets.ContainsKey(CSVData.AchievementData.TYPE.STAGE_WORLD_1))
                {
                    List<CSVData.AchievementData> list = GameserviceAchievementTargets[CSVData.AchievementData.TYPE.STAGE_WORLD_1];
                    int localStage = PlayerPrefs.GetInt(ConstantValue.NormalBattleCurrentStage);

                    list.RemoveAll(delegate (CSVData.AchievementData ach)
                    {
                        GPAchievement achievement = SA.Pattern.Singleton<GooglePlayManager>.Instance.GetAchievement(ach.GoogleAchievementID);
                        return achievement != null && achievement.State == GPAchievementState.STATE_UNLOCKED;
                    });
                }
                break;

            case CSVData.AchievementData.TYPE.POSSESS_HERO_ALL:
                if (GameserviceAchievementTargets.ContainsKey(CSVData.AchievementData.TYPE.POSSESS_HERO_ALL))
                {
                    List<CSVData.AchievementData> list = GameserviceAchievementTargets[CSVData.AchievementData.TYPE.POSSESS_HERO_ALL];
                    int localValue = PlayerPrefs.GetInt(CSVData.AchievementData.TYPE.POSSESS_HERO_ALL.ToString());

                    list.RemoveAll(delegate (CSVData.AchievementData ach)
                    {
                        GPAchievement achievement = SA.Pattern.Singleton<GooglePlayManager>.Instance.GetAchievement(ach.GoogleAchievementID);
                        return achievement != null && achievement.State == GPAchievementState.STATE_UNLOCKED;
                    });
                }
                break;

            case CSVData.AchievementData.TYPE.MAX_HERO_ENCHANT:
                if (GameserviceAchievementTargets.ContainsKey(CSVData.AchievementData.TYPE.MAX_HERO_ENCHANT))
                {
                    List<CSVData.AchievementData> list = GameserviceAchievementTargets[CSVData.AchievementData.TYPE.MAX_HERO_ENCHANT];
                    int localValue = PlayerPrefs.GetInt(CSVData.AchievementData.TYPE.MAX_HERO_ENCHANT.ToString());

                    list.RemoveAll(delegate (CSVData.AchievementData ach)
                    {
                        GPAchievement achievement = SA.Pattern.Singleton<GooglePlayManager>.Instance.GetAchievement(ach.GoogleAchievementID);
                        return achievement != null && achievement.State == GPAchievementState.STATE_UNLOCKED;
                    });
                }
                break;

            case CSVData.AchievementData.TYPE.ADVENTURE_SUCCESS:
                if (GameserviceAchievementTargets.ContainsKey(CSVData.AchievementData.TYPE.ADVENTURE_SUCCESS))
                {
                    List<CSVData.AchievementData> list = GameserviceAchievementTargets[CSVData.AchievementData.TYPE.ADVENTURE_SUCCESS];
                    int localValue = PlayerPrefs.GetInt(CSVData.AchievementData.TYPE.ADVENTURE_SUCCESS.ToString());

                    list.RemoveAll(delegate (CSVData.AchievementData ach)
                    {
                        GPAchievement achievement = SA.Pattern.Singleton<GooglePlayManager>.Instance.GetAchievement(ach.GoogleAchievementID);
                        return achievement != null && achievement.State == GPAchievementState.STATE_UNLOCKED;
                    });
                }
                break;
        }
    }

    /// <summary>
    /// Only the first remaining target of the type is checked. Once the value reaches it, Android
    /// unlocks it when it is not unlocked yet, while iOS submits the percentage value / target ×
    /// 100 (at least 100 here) for a template not yet marked open; either way the target is dropped
    /// and the type removed when none remain. An empty target list removes the type at once.
    /// </summary>
    public void CompareToGameServiceAchievement(CSVData.AchievementData.TYPE type, int value)
    {
        if (GameserviceAchievementTargets.ContainsKey(type))
        {
            if (GameserviceAchievementTargets[type].Count > 0)
            {
                CSVData.AchievementData data = GameserviceAchievementTargets[type][0];

                if (value >= data.Value)
                {
                    switch (Application.platform)
                    {
                        case RuntimePlatform.Android:
                            if (SA.Pattern.Singleton<GooglePlayManager>.Instance.player != null)
                            {
                                GPAchievement googleAch = SA.Pattern.Singleton<GooglePlayManager>.Instance.GetAchievement(data.GoogleAchievementID);
                                if (googleAch != null && googleAch.State != GPAchievementState.STATE_UNLOCKED)
                                {
                                    SA.Pattern.Singleton<GooglePlayManager>.Instance.UnlockAchievementById(data.GoogleAchievementID);

                                    CSVData.AchievementData toBeRemoved = GameserviceAchievementTargets[type].Find(
                                        a => a.GoogleAchievementID == data.GoogleAchievementID);
                                    GameserviceAchievementTargets[type].Remove(toBeRemoved);
                                    if (GameserviceAchievementTargets[type].Count == 0)
                                    {
                                        GameserviceAchievementTargets.Remove(type);
                                    }
                                }
                            }
                            break;

                        case RuntimePlatform.IPhonePlayer:
                            if (GameCenterManager.Player != null)
                            {
                                GK_AchievementTemplate achTemp = GameCenterManager.GetAchievement(data.GoogleAchievementID);
                                if (achTemp != null && !achTemp.IsOpen)
                                {
                                    float temp = (float)(value / data.Value * 100d);
                                    GameCenterManager.SubmitAchievement(temp, data.GoogleAchievementID);

                                    if (value >= data.Value)
                                    {
                                        CSVData.AchievementData toBeRemoved = GameserviceAchievementTargets[type].Find(
                                            a => a.GoogleAchievementID == data.GoogleAchievementID);
                                        GameserviceAchievementTargets[type].Remove(toBeRemoved);
                                        if (GameserviceAchievementTargets[type].Count == 0)
                                        {
                                            GameserviceAchievementTargets.Remove(type);
                                        }
                                    }
                                }
                            }
                            break;
                    }
                }
            }
            else
            {
                GameserviceAchievementTargets.Remove(type);
            }
        }
    }

    /// <summary>
    /// Handles the Google Play achievement load once, unsubscribing first. On success, every target
    /// whose recorded value has reached its goal and that is still locked gets unlocked and
    /// removed. A type is removed from the targets when the count for it reaches zero. Example:
    /// three targets, two unlocked, count 1, type kept.
    /// </summary>
    public void OnLoadGoogleAchievements(GooglePlayResult result)
    {
        GooglePlayManager.ActionAchievementsLoaded -= OnLoadGoogleAchievements;

        if (result.IsSucceeded)
        {
            Dictionary<CSVData.AchievementData.TYPE, int> checkedMap = new Dictionary<CSVData.AchievementData.TYPE, int>();

            foreach (var pair in GameserviceAchievementTargets)
            {
                int checkedItemCount = pair.Value.Count;

                for (int i = 0; i < pair.Value.Count; ++i)
                {
                    double realValue = AchievementData[pair.Value[i].Type];

                    if (realValue >= pair.Value[i].Value)
                    {
                        GPAchievement googleAch = SA.Pattern.Singleton<GooglePlayManager>.Instance.GetAchievement(pair.Value[i].GoogleAchievementID);
                        if (googleAch != null && googleAch.State != GPAchievementState.STATE_UNLOCKED)
                        {
                            SA.Pattern.Singleton<GooglePlayManager>.Instance.UnlockAchievementById(pair.Value[i].GoogleAchievementID);
                            checkedItemCount--;

                            if (!checkedMap.ContainsKey(pair.Value[i].Type))
                            {
                                checkedMap.Add(pair.Value[i].Type, checkedItemCount);
                            }
                            else
                            {
                                checkedMap[pair.Value[i].Type] = checkedItemCount;
                            }
                            // Stepping i back after RemoveAt keeps the element that slid into slot
                            // i from being skipped.
                            pair.Value.RemoveAt(i);
                            --i;
                        }
                    }
                }
            }

            // Types are removed in a second loop because removing keys from
            // GameserviceAchievementTargets while enumerating it would throw.
            foreach (var pair in checkedMap)
            {
                if (pair.Value == 0)
                {
                    GameserviceAchievementTargets.Remove(pair.Key);
                }
            }
        }
    }

    #region Adventure

    /// <summary>
    /// 처음 로그인 했을 때에만 서버의 데이터를 토대로 한 번 재조정하고 그 다음부터는 계속 저장해서 씀.
    /// </summary>
    public Dictionary<int, OwnAdventureData> OwnAdventureMap
    {
        get;
        private set;
    }

    /// <summary>
    /// Adventure slots in the order given by adv_ids; FinishedAdventure and
    /// OnSuccessRefreshAdventureList replace entries in place to keep that order.
    /// </summary>
    public List<OwnAdventureData> ExcutableAdventureList
    {
        get;
        private set;
    }

    public OwnAdventureData GetOwnAdventureData(int id)
    {
        OwnAdventureData foundValue = null;
        if (OwnAdventureMap.TryGetValue(id, out foundValue))
            return foundValue;

        return null;
    }

    /// <summary>
    /// Returns null rather than an empty array when no slot is executed.
    /// </summary>
    public OwnAdventureData[] GetExcutedAdventureList()
    {
        List<OwnAdventureData> list = ExcutableAdventureList.FindAll(adv => adv.IsExcuted);
        return list.Count > 0 ? list.ToArray() : null;
    }

    /// <summary>
    /// Returns null rather than an empty array when there are no slots.
    /// </summary>
    public int[] GetExcutableAdventureIDList()
    {
        return ExcutableAdventureList.Count > 0 ? ExcutableAdventureList.ConvertAll(adv => adv.AdventureID).ToArray() : null;
    }

    /// <summary>
    /// Filters on IsExcutable and returns an empty array, not null, when none match.
    /// </summary>
    public int[] GetExcutedAdventureIDList()
    {
        return ExcutableAdventureList.FindAll(adv => adv.IsExcutable).ConvertAll(adv => adv.AdventureID).ToArray();
    }

    /// <summary>
    /// Returns false when no slot has this id. Otherwise it starts the adventure and schedules the
    /// finish alarm for the run duration as shortened by EventManager from the recorded start time.
    /// </summary>
    public bool ExcuteAdventure(int id, int[] heroes, float successRate)
    {
        OwnAdventureData data = ExcutableAdventureList.Find(adv => adv.AdventureID == id);
        if (data == null)//fail
            return false;

        data.SetStart(heroes, successRate);

        Singleton.MonoBehaviour<Coroutiner>.Instance.SetAdventureFinishiedAlarm(
            Singleton.Normal<EventManager>.Instance.GetShortenSeconds(EventManager.SHORTEN_TYPE.ADVENTURE, data.AdventureStartTime, data.TableData.RunDuration));
        return true;
    }

    /// <summary>
    /// Inserts at index, or appends when the index is at or past the end, and then marks the
    /// adventure executable.
    /// </summary>
    public void AddAdventureSlot(int index, OwnAdventureData data)
    {
        if (index < ExcutableAdventureList.Count)
        {
            ExcutableAdventureList.Insert(index, data);
        }
        else
        {
            ExcutableAdventureList.Add(data);
        }
        data.SetExcutable();

        int[] advIDs = new int[this.ExcutableAdventureList.Count];
        for (int i = 0; i < advIDs.Length; ++i)
        {
            advIDs[i] = ExcutableAdventureList[i].AdventureID;
        }
    }

    /// <summary>
    /// Puts the new adventure into the finished one's slot. When the finished adventure is not in
    /// the list, index stays 0 and the new one goes to the front. The new id must exist in
    /// OwnAdventureMap, or newAdv is null and SetMetadata throws.
    /// </summary>
    public void FinishedAdventure(int finishedID, int newadventureID, int newadventureMetadataid)
    {
        OwnAdventureData data = GetOwnAdventureData(finishedID);

        int index = 0;
        for (int i = 0; i < ExcutableAdventureList.Count; ++i)
        {
            if (ExcutableAdventureList[i] == data)
            {
                index = i;
                ExcutableAdventureList.RemoveAt(i);
                break;
            }
        }


        OwnAdventureData newAdv = GetOwnAdventureData(newadventureID);
        CSVData.AdventureData metaData = Singleton.Normal<CSVData>.Instance.GetAdventureData(newadventureMetadataid);
        newAdv.SetMetadata(newadventureMetadataid, metaData);

        AddAdventureSlot(index, newAdv);
    }

    /// <summary>
    /// Returns DateTime.MaxValue when no slot has the id.
    /// </summary>
    public DateTime GetAdventureStartTime(int adventureid)
    {
        OwnAdventureData remove = ExcutableAdventureList.Find(adventrue => adventrue.AdventureID == adventureid);
        return remove == null ? DateTime.MaxValue : remove.AdventureStartTime;
    }

    /// <summary>
    /// Collects the dispatched hero ids of every executed slot; a hero appearing in two slots is
    /// listed twice.
    /// </summary>
    public List<int> GetAllExctuedAdventuresDispatchedHeroes()
    {
        List<int> heroList = new List<int>();
        for (int i = 0; i < ExcutableAdventureList.Count; ++i)
        {
            if (ExcutableAdventureList[i].IsExcuted)
            {
                for (int j = 0; j < ExcutableAdventureList[i].DispatchedHeroIDList.Length; ++j)
                    heroList.Add(ExcutableAdventureList[i].DispatchedHeroIDList[j]);
            }
        }

        return heroList;
    }

    /// <summary>
    /// Looks in OwnAdventureMap, not only the slots, and returns null for an unknown id or whatever
    /// hero array the adventure holds (possibly null).
    /// </summary>
    public int[] GetExcutedAdventureDispatchedHeroes(int adventureid)
    {
        OwnAdventureData data;

        if (OwnAdventureMap.TryGetValue(adventureid, out data))
        {
            return data.DispatchedHeroIDList;
        }

        return null;
    }

    /// <summary>
    /// Hired heroes minus those dispatched to executed adventures; Except also removes duplicates
    /// from the result.
    /// </summary>
    public List<int> GetAllExecutableAdventureHeroesID()
    {
        List<int> allHeroList = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHiredHeroIdArray().ToList();
        List<int> excutedList = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetAllExctuedAdventuresDispatchedHeroes().ToList();

        return allHeroList.Except(excutedList).ToList();
    }

    public int GetAdventuresCount()
    {
        return OwnAdventureMap.Count;
    }
    #endregion

    /// <summary>
    /// Creates the ad dictionaries when needed, then loads the gold, gem and buff groups from
    /// PlayerPrefs. A start time is added only for a group not yet in memory, so in-memory times
    /// win, while states are always refreshed from storage. Gold's stored int is cast directly,
    /// while gem and buff map 0, 1 and 2 by switch and fall back to AD_READY.
    /// </summary>
    public void LoadCashShopAdStartTime()
    {
        if (_cashShopAdStartTime == null)
        {
            _cashShopAdStartTime = new Dictionary<string, string>();
        }

        if (_cashShopAdState == null)
        {
            _cashShopAdState = new Dictionary<string, UIShopItemList.AD_STATE>();
        }

        string gold_start_time = PlayerPrefs.GetString(ConstantValue.CashShopADGoldGroupName);
        UIShopItemList.AD_STATE gold_state = (UIShopItemList.AD_STATE)PlayerPrefs.GetInt(ConstantValue.CashShopADGoldGroupName + "_state", 0);

        if (!_cashShopAdStartTime.ContainsKey(ConstantValue.CashShopADGoldGroupName))
        {
            if (string.IsNullOrEmpty(gold_start_time))
            {
                _cashShopAdStartTime.Add(ConstantValue.CashShopADGoldGroupName, null);
            }
            else
            {
                _cashShopAdStartTime.Add(ConstantValue.CashShopADGoldGroupName, gold_start_time);
            }
        }

        if (_cashShopAdState.ContainsKey(ConstantValue.CashShopADGoldGroupName))
        {
            _cashShopAdState[ConstantValue.CashShopADGoldGroupName] = gold_state;
        }
        else
        {
            _cashShopAdState.Add(ConstantValue.CashShopADGoldGroupName, gold_state);
        }

        //--
        string gem_start_time = PlayerPrefs.GetString(ConstantValue.CashShopAdGemGroupName);
        int temp_gem_state = PlayerPrefs.GetInt(ConstantValue.CashShopAdGemGroupName + "_state", 0);

        UIShopItemList.AD_STATE gem_state;
        switch (temp_gem_state)
        {
            case 0:
                gem_state = UIShopItemList.AD_STATE.AD_READY;
                break;
            case 1:
                gem_state = UIShopItemList.AD_STATE.AD_REWARD_READY;
                break;
            case 2:
                gem_state = UIShopItemList.AD_STATE.AD_ONCOOL;
                break;
            default:
                gem_state = UIShopItemList.AD_STATE.AD_READY;
                break;

        }

        if (!_cashShopAdStartTime.ContainsKey(ConstantValue.CashShopAdGemGroupName))
        {
            if (string.IsNullOrEmpty(gem_start_time))
            {
                _cashShopAdStartTime.Add(ConstantValue.CashShopAdGemGroupName, null);
            }
            else
            {
                _cashShopAdStartTime.Add(ConstantValue.CashShopAdGemGroupName, gem_start_time);
            }
        }

        if (_cashShopAdState.ContainsKey(ConstantValue.CashShopAdGemGroupName))
        {
            _cashShopAdState[ConstantValue.CashShopAdGemGroupName] = gem_state;
        }
        else
        {
            _cashShopAdState.Add(ConstantValue.CashShopAdGemGroupName, gem_state);
        }

        //--
        string buff_start_time = PlayerPrefs.GetString(ConstantValue.CashShopAdBuffGroupName);
        int temp_buff_state = PlayerPrefs.GetInt(ConstantValue.CashShopAdBuffGroupName + "_state", 0);

        UIShopItemList.AD_STATE buff_state;
        switch (temp_buff_state)
        {
            case 0:
                buff_state = UIShopItemList.AD_STATE.AD_READY;
                break;
            case 1:
                buff_state = UIShopItemList.AD_STATE.AD_REWARD_READY;
                break;
            case 2:
                buff_state = UIShopItemList.AD_STATE.AD_ONCOOL;
                break;
            default:
                buff_state = UIShopItemList.AD_STATE.AD_READY;
                break;

        }
        if (!_cashShopAdStartTime.ContainsKey(ConstantValue.CashShopAdBuffGroupName))
        {
            if (string.IsNullOrEmpty(buff_start_time))
            {
                _cashShopAdStartTime.Add(ConstantValue.CashShopAdBuffGroupName, null);
            }
            else
            {
                _cashShopAdStartTime.Add(ConstantValue.CashShopAdBuffGroupName, buff_start_time);
            }
        }
        if (_cashShopAdState.ContainsKey(ConstantValue.CashShopAdBuffGroupName))
        {
            _cashShopAdState[ConstantValue.CashShopAdBuffGroupName] = buff_state;
        }
        else
        {
            _cashShopAdState.Add(ConstantValue.CashShopAdBuffGroupName, buff_state);
        }
    }

    public string GetADStartedTime(string groupname)
    {
        string foundValue = null;
        if (_cashShopAdStartTime.TryGetValue(groupname, out foundValue))
            return foundValue;

        return null;
    }

    /// <summary>
    /// Unknown groups report AD_READY.
    /// </summary>
    public UIShopItemList.AD_STATE GetADState(string groupname)
    {
        UIShopItemList.AD_STATE foundValue = UIShopItemList.AD_STATE.AD_READY;
        if (_cashShopAdState.TryGetValue(groupname, out foundValue))
            return foundValue;

        return UIShopItemList.AD_STATE.AD_READY;
    }

    /// <summary>
    /// Only groups already known to _cashShopAdState move to reward-ready; unknown names are
    /// ignored.
    /// </summary>
    public void ShowAd(string groupname)
    {
        if (_cashShopAdState.ContainsKey(groupname))
        {
            _cashShopAdState[groupname] = UIShopItemList.AD_STATE.AD_REWARD_READY;
            PlayerPrefs.SetInt(groupname + "_state", 1);
        }
    }

    /// <summary>
    /// Records the current server time as the group's start time, sets it on cooldown, and persists
    /// both with state 2. Unknown groups are added instead of ignored.
    /// </summary>
    public void GetAdReward(string groupname)
    {
        string date = ServerTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        if (_cashShopAdStartTime.ContainsKey(groupname))
        {
            _cashShopAdStartTime[groupname] = date;
        }
        else
        {
            _cashShopAdStartTime.Add(groupname, date);
        }

        if (_cashShopAdState.ContainsKey(groupname))
        {
            _cashShopAdState[groupname] = UIShopItemList.AD_STATE.AD_ONCOOL;
        }
        else
        {
            _cashShopAdState.Add(groupname, UIShopItemList.AD_STATE.AD_ONCOOL);
        }

        PlayerPrefs.SetString(groupname, date);
        PlayerPrefs.SetInt(groupname + "_state", 2);
    }

    /// <summary>
    /// Returns a known group to ready and persists state 0; unknown names are ignored.
    /// </summary>
    public void FinishedADOnCool(string groupname)
    {
        if (_cashShopAdState.ContainsKey(groupname))
        {
            _cashShopAdState[groupname] = UIShopItemList.AD_STATE.AD_READY;
            PlayerPrefs.SetInt(groupname + "_state", 0);
        }
    }

    /// <summary>
    /// Picks the hired hero with the highest enchant level, breaking ties by higher grade; on a
    /// full tie the earlier one in id order stays. It returns null when no hero is hired.
    /// </summary>
    public HirableHeroData GetBestHeroData()
    {
        HirableHeroData bestHero = null;

        foreach (int id in GetHiredHeroIdArray())
        {
            HirableHeroData hero = GetHirableCharacterDataByID(id);

            if (bestHero == null)
            {
                bestHero = hero;
            }
            else
            {
                int bestEn = bestHero.EnchantLevel, heroEn = hero.EnchantLevel;

                if (bestEn < heroEn)
                {
                    bestHero = hero;
                }
                else if (bestEn == heroEn)
                {
                    int bestGrd = bestHero.Grade, heroGrd = hero.Grade;

                    if (bestGrd < heroGrd)
                    {
                        bestHero = hero;
                    }
                }
            }
        }

        return bestHero;
    }


    public void InitalizeCurrency()
    {
        // 현재 골드는 NormalBattlePlayer의 onStart에 서버에서 받은 데이터로 초기화 함.
        PlayerPrefs.SetString(ConstantValue.PlayerDataGold, "0");
    }

    /// <summary>
    /// Per currency type, per observer instance id, a combined handler. RaiseCurrency calls these
    /// handlers with the currency object.
    /// </summary>
    private Dictionary<COST_TYPE, Dictionary<int, CurrencyHandler>> _notifyCurrencyMap = new Dictionary<COST_TYPE, Dictionary<int, CurrencyHandler>>();
    public Dictionary<COST_TYPE, CurrencyBase> CurrencyMap = new Dictionary<COST_TYPE, CurrencyBase>();

    /// <summary>
    /// A second callback for the same instance and type is combined with +=, so registering the
    /// same callback twice makes it fire twice.
    /// </summary>
    public void ObserveCurrency(int instanceId, COST_TYPE type, CurrencyHandler callback)
    {
        if (!_notifyCurrencyMap.ContainsKey(type))
        {
            _notifyCurrencyMap[type] = new Dictionary<int, CurrencyHandler>();
        }

        if (!_notifyCurrencyMap[type].ContainsKey(instanceId))
        {
            _notifyCurrencyMap[type].Add(instanceId, callback);
        }
        else
        {
            _notifyCurrencyMap[type][instanceId] += callback;
        }
    }

    /// <summary>
    /// Removes the instance's handlers from every currency type at once.
    /// </summary>
    public void RemoveAllCurrencyObservers(int instanceId)
    {
        foreach (KeyValuePair<COST_TYPE, Dictionary<int, CurrencyHandler>> kvp in _notifyCurrencyMap)
        {
            kvp.Value.Remove(instanceId);
        }
    }

    /// <summary>
    /// Truncates the ticket balance with ToIntSafe; the indexer throws when CurrencyMap has no
    /// DUNGEON_TICKET entry.
    /// </summary>
    private int _dungeonTicketCount
    {
        get
        {
            return CurrencyMap[COST_TYPE.DUNGEON_TICKET].value.ToIntSafe();
        }
    }

    /// <summary>
    /// Computed by EventManager from the last update time, the current count and the dungeon ticket
    /// cap; UpdatePremiumItemValue compares its Key with that cap.
    /// </summary>
    public KeyValuePair<int, DateTime> DungeonTicketInfo
    {
        get { return Singleton.Normal<EventManager>.Instance.CalculateTicket(EventManager.SHORTEN_TYPE.DUNGEON_TICKET, _dungeonTicketUpdatedTime, _dungeonTicketCount, (int)GetPremiumItemValue(PremiumItemType.DungeonTicketLimitUpgrade)); }
    }

    /// <summary>
    /// GET form of the dungeon enter request, with the same tc, last and svt values that
    /// DungeonExitBody adds to a body.
    /// </summary>
    public string DungeonEnterUrl
    {
        get
        {
            DateTime lastLocalTime = _dungeonTicketUpdatedTime.ToUniversalTime();
            DateTime serverTime = ServerTime.Now.ToUniversalTime();
            return string.Format("{0}?tc={1}&last={2}&svt={3}", ConstantValue.URLInfinityDungeonEnter,
                _dungeonTicketCount,
                lastLocalTime.ToString("yyMMdd") + "-" + lastLocalTime.ToString("HHmmss"),
                serverTime.ToString("yyMMdd") + "-" + serverTime.ToString("HHmmss"));
        }
    }

    /// <summary>
    /// Sets the balance directly, without RaiseCurrency, so currency observers are not called;
    /// PlayerProperty is notified instead. Passing the default DateTime leaves the regeneration
    /// base time unchanged.
    /// </summary>
    public void SetDungeonTicketCount(int count, DateTime updatedTime = default(DateTime))
    {
        CurrencyMap[COST_TYPE.DUNGEON_TICKET].value = count;
        if (updatedTime != default(DateTime))
            _dungeonTicketUpdatedTime = updatedTime;
        Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.PlayerProperty);
    }

    /// <summary>
    /// Seconds until the tickets are full: interval × (cap − count), passed through EventManager's
    /// shortening, minus the seconds since the last update. If the shortening returns its input,
    /// then interval 600, cap 5, count 3 and 300 s elapsed give 1200 − 300 = 900.
    /// </summary>
    public double _maxDungeonTicketTime
    {
        get
        {
            return Singleton.Normal<EventManager>.Instance.GetShortenSeconds(EventManager.SHORTEN_TYPE.DUNGEON_TICKET, _dungeonTicketUpdatedTime,
                ConstantValue.DungeonTicketRecoverInterval * ((int)GetPremiumItemValue(PremiumItemType.DungeonTicketLimitUpgrade) - _dungeonTicketCount)) -
                ((ServerTime.Now - _dungeonTicketUpdatedTime).TotalSeconds);
        }
    }

	private int _leagueTicketCount
	{
		get { return CurrencyMap[COST_TYPE.LEAGUE_TICKET].value.ToIntSafe(); }
	}

	public KeyValuePair<int, DateTime> LeagueTicketInfo
	{
        get { return Singleton.Normal<EventManager>.Instance.CalculateTicket(EventManager.SHORTEN_TYPE.LEAGUE_TICKET, _leagueTicketUpdatedTime, _leagueTicketCount, (int)GetPremiumItemValue(PremiumItemType.LeagueTicketLimitUpgrade)); }
	}

	/// <summary>
	/// With issend false, only the count changes and the regeneration base time is kept.
	/// </summary>
	public void SetLeagueTicketCount(int count, DateTime updatedTime, bool issend = true)
	{
        if (issend)
        {
            CurrencyMap[COST_TYPE.LEAGUE_TICKET].value = count;
            _leagueTicketUpdatedTime = updatedTime;
        }
        else
        {
            CurrencyMap[COST_TYPE.LEAGUE_TICKET].value = count;
        }
	}

	/// <summary>
	/// League counterpart of _maxDungeonTicketTime, using the league interval, cap, count and
	/// update time.
	/// </summary>
	public double _maxLeagueTicketTime
	{
        get
        {
            return Singleton.Normal<EventManager>.Instance.GetShortenSeconds(EventManager.SHORTEN_TYPE.LEAGUE_TICKET, _leagueTicketUpdatedTime,
                ConstantValue.LeagueTicketRecoverInterval * ((int)GetPremiumItemValue(PremiumItemType.LeagueTicketLimitUpgrade) - _leagueTicketCount)) -
                ((ServerTime.Now - _leagueTicketUpdatedTime).TotalSeconds);
        }
	}

    /// <summary>
    /// Calls every non-null handler registered for the type with its currency object; types with no
    /// observers return at once.
    /// </summary>
    private void RaiseCurrency(COST_TYPE type)
    {
        if (!_notifyCurrencyMap.ContainsKey(type))
            return;

        foreach (KeyValuePair<int, CurrencyHandler> kvp in _notifyCurrencyMap[type])
        {
            if (kvp.Value != null)
            {
                kvp.Value(CurrencyMap[type]);
            }
        }
    }

    /// <summary>
    /// Creates a CurrencyRegular on first read, so reading an unseen type adds an entry and returns
    /// its starting value. It reads and writes MainGameManager's PlayerData rather than this
    /// instance.
    /// </summary>
    private double GetCurrency(COST_TYPE type)
    {
        if (!Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.CurrencyMap.ContainsKey(type))
        {
            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.CurrencyMap[type] = new CurrencyRegular();
        }

        return Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.CurrencyMap[type].value;
    }

    /// <summary>
    /// Sets the balance on MainGameManager's PlayerData, creating the entry if needed, then calls
    /// the type's observers and broadcasts PlayerProperty.
    /// </summary>
    public void SetPropertyCurrency(COST_TYPE type, double value)
    {
        if (!Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.CurrencyMap.ContainsKey(type))
        {
            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.CurrencyMap[type] = new CurrencyRegular();
        }
        Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.CurrencyMap[type].value = value;
        RaiseCurrency(type);
        Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.PlayerProperty);
    }

    /// <summary>
    /// The private setters of these currency properties route through SetPropertyCurrency, so
    /// assigning them also notifies observers.
    /// </summary>
    public double Gem
    {
        get { return GetCurrency(COST_TYPE.GEM); }
        private set { SetPropertyCurrency(COST_TYPE.GEM, value); }
    }

    public double Gold
    {
        get { return GetCurrency(COST_TYPE.GOLD); }
        private set { SetPropertyCurrency(COST_TYPE.GOLD, value); }
    }

    public double RuneStone
    {
        get { return GetCurrency(COST_TYPE.RUNE_STONE); }
        private set { SetPropertyCurrency(COST_TYPE.RUNE_STONE, value); }
    }

    public double HonorCoin
    {
        get { return GetCurrency(COST_TYPE.HONOR_COIN); }
        private set { SetPropertyCurrency(COST_TYPE.HONOR_COIN, value); }
    }

    public double AncientCoin
    {
        get { return GetCurrency(COST_TYPE.ANCIENT_COIN); }
        private set { SetPropertyCurrency(COST_TYPE.ANCIENT_COIN, value); }
    }

    /// <summary>
    /// Applies only the keys present. Gem is cast to int first, dropping any fraction, while the
    /// other currencies keep their doubles.
    /// </summary>
    public void SetCurrencyLegacyWay(JSONObject json)
    {
        if (json.ContainsKey("gem"))
        {
            int gem = (int)json["gem"].Number;
            SetGem(gem);
        }

        if (json.ContainsKey("rune_stone"))
        {
            double runestone = json["rune_stone"].Number;
            SetRuneStone(runestone);
        }

        if (json.ContainsKey("ancient_coin"))
        {
            double ancientcoin = json["ancient_coin"].Number;
            SetAncientCoin(ancientcoin);
        }

        if (json.ContainsKey("honor_coin"))
        {
            double honorcoin = json["honor_coin"].Number;
			SetHonorCoin(honorcoin);
        }
    }

    /// <summary>
    /// An increase is counted toward the ancient coin total before the balance is stored; a
    /// decrease counts nothing. The cast at the end needs the game scene to be current, or it
    /// throws.
    /// </summary>
    public void SetAncientCoin(double value)
    {
        if (AncientCoin < value)
            GotAncientCoin(value - AncientCoin);
        SetPropertyCurrency(COST_TYPE.ANCIENT_COIN, value);
        ((GameSceneController)SceneController.CurrentSceneController()).StateController.UpdateByPlayerData();
    }

    /// <summary>
    /// Only an increase is reported, both as an added property and to the rune stone accrual.
    /// Example: 100 to 130 reports 30; 130 to 100 reports nothing.
    /// </summary>
    public void SetRuneStone(double value)
    {
        if (value > RuneStone)
        {
            Singleton.Normal<NotificationCenter>.Instance.PropertyAdded(COST_TYPE.RUNE_STONE, value - RuneStone);
            GotRunestone(value - RuneStone);
        }
        RuneStone = value;
        Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.PlayerProperty);
    }

    public void SetGem(double value)
    {
        Gem = value;
    }

    /// <summary>
    /// Negative values are ignored. The new gold is mirrored into the stored gold string and the
    /// game scene state is refreshed, which needs the game scene to be current.
    /// </summary>
    public void SetGold(double value)
    {
        if (value < 0)
            return;
        Gold = value;
        PlayerPrefs.SetString(ConstantValue.PlayerDataGold, Gold.ToString());
        ((GameSceneController)SceneController.CurrentSceneController()).StateController.UpdateByPlayerData();
    }

    /// <summary>
    /// An increase is counted toward the honor coin total before the balance changes.
    /// </summary>
    public void SetHonorCoin(double value)
    {
        if (value > HonorCoin)
        {
            GotHonorCoin(value - HonorCoin);
        }
        HonorCoin = value;
    }

    /// <summary>
    /// Sets a balance only when both cost_type and cost_amount are present, parsing the type name
    /// into COST_TYPE.
    /// </summary>
    public void UpdateCostWithServer(JSONObject json)
    {
        if (json.ContainsKey("cost_type") && json.ContainsKey("cost_amount"))
        {
            SetPropertyCurrency(EnumUtility.Parse<COST_TYPE>(json.GetString("cost_type")), json.GetNumber("cost_amount"));
        }
    }

    /// <summary>
    /// Returns the new count minus the current balance, truncated to int. Example: 40 gems held and
    /// count 55 gives 15. Unknown type names return the count itself.
    /// </summary>
    public int GetCurrencyDelta(string type, int count)
    {
        if (type == "gem")
            return (int)(count - Gem);

        if (type == "rune_stone")
            return (int)(count - RuneStone);

        if (type == "ancient_coin")
            return (int)(count - AncientCoin);

        if (type == "honor_coin")
            return (int)(count - HonorCoin);


        return count;
    }

    /// <summary>
    /// Rewrites {type, count} as {type: count} and reuses the legacy path, so only gem, rune_stone,
    /// ancient_coin and honor_coin have any effect.
    /// </summary>
    public void SetCurrencyWrapper(JSONObject currency)
    {
        JSONObject json = new JSONObject();
        json.Add(currency.GetString("type"), new JSONValue(currency.GetNumber("count")));

        SetCurrencyLegacyWay(json);
    }

    public void AddGroupSoulStone(COST_TYPE soulStoneType, double value)
    {
        SetPropertyCurrency(soulStoneType, GetCurrency(soulStoneType) + value);
    }

    /// <summary>
    /// Unknown types are logged and report false. Otherwise it is true when the cost is at most the
    /// balance, e.g. 100 against 100.
    /// </summary>
    public bool CheckCurrency(COST_TYPE type, double value)
    {
        if (!CurrencyMap.ContainsKey(type))
        {
            Debug.LogError(type.ToString() + "와(과) 같은 재화는 확인할 수 없어");
            return false;
        }
        if (value <= CurrencyMap[type].value)
        {
            return true;
        }
        return false;
    }

    #region Dungeon Quest

    /// <summary>
    /// Dungeon party hero ids; ReadDungeonPartyMember loads them from PlayerPrefs during LoadData,
    /// and SynchronizationAchievement uploads them.
    /// </summary>
    public List<int> DungeonPartyMemberIDList = new List<int>();
    /// <summary>
    /// The in-memory list is replaced before saving, so it changes even when the PlayerPrefs write
    /// fails and false is returned.
    /// </summary>
    public bool WriteDungeonPartyMember(List<int> heroIds)
    {
        DungeonPartyMemberIDList = heroIds;

        if (!PlayerPrefsX.SetIntArray(ConstantValue.PlayerPrefsKeyDungeonBattlePartyMemberIDList, DungeonPartyMemberIDList.ToArray()))
        {
            return false;
        }
        return true;
    }

    private void ReadDungeonPartyMember()
    {
        int[] arr = PlayerPrefsX.GetIntArray(ConstantValue.PlayerPrefsKeyDungeonBattlePartyMemberIDList);
        DungeonPartyMemberIDList = arr.ToList();
    }

    public DateTime LastDungeonExitTime { get; private set; }
    public int TodaysDungeonStep { get; private set; }
    public int TodaysDungeonEnterCount { get; private set; }
    public int CurrentSpawnedMonsterMetadataID { get; private set; }
    public double CurrentSpawnedMonsterHP { get; private set; }
    public bool IsMonsterRemained { get; private set; }

    /// <summary>
    /// Seeds the exit time with now when none is stored. When the Day component of now differs from
    /// the stored exit time, the step resets to 1 and the enter count to 0; otherwise both come
    /// from PlayerPrefs.
    /// </summary>
    private void InitalizeDungeonQuestInfo()
    {
        if (!PlayerPrefs.HasKey(ConstantValue.LatestDungeonExitTimeKey))
        {
            PlayerPrefs.SetString(ConstantValue.LatestDungeonExitTimeKey, ServerTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            PlayerPrefs.Save();
        }

        DateTime latestTime = DateTime.Parse(PlayerPrefs.GetString(ConstantValue.LatestDungeonExitTimeKey));

        if (ServerTime.Now.Day != latestTime.Day)
        {
            PlayerPrefs.SetInt(ConstantValue.CurrentDungeonStage, 1);
            PlayerPrefs.SetInt(ConstantValue.DungeonEnterCount, 0);
            PlayerPrefs.Save();
            TodaysDungeonStep = 1;
            TodaysDungeonEnterCount = 0;
        }
        else
        {
            TodaysDungeonStep = PlayerPrefs.GetInt(ConstantValue.CurrentDungeonStage);
            TodaysDungeonEnterCount = PlayerPrefs.GetInt(ConstantValue.DungeonEnterCount);
        }
    }

    /// <summary>
    /// Resets only the in-memory values: the step goes to 0, unlike the day rollover, which sets it
    /// to 1.
    /// </summary>
    public void ResetDungeonQuest()
    {
        TodaysDungeonStep = 0;
        TodaysDungeonEnterCount = 0;
        CurrentSpawnedMonsterMetadataID = 0;
        CurrentSpawnedMonsterHP = 0;
    }

    /// <summary>
    /// Persists the current step, enter count and exit time so InitalizeDungeonQuestInfo can tell
    /// on the next load whether the day changed.
    /// </summary>
    public void DungeonExit()
    {
        PlayerPrefs.SetInt(ConstantValue.CurrentDungeonStage, TodaysDungeonStep);
        PlayerPrefs.SetInt(ConstantValue.DungeonEnterCount, TodaysDungeonEnterCount);
        PlayerPrefs.SetString(ConstantValue.LatestDungeonExitTimeKey, ServerTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
        PlayerPrefs.Save();
    }
    public void DungeonEnter(int step, int enterCount)
    {
        TodaysDungeonStep = step;
        TodaysDungeonEnterCount = enterCount;
    }

    public void DungeonStageUp()
    {
        TodaysDungeonStep++;
    }

    public void SetMonsterSpawn(int id, double hp)
    {
        CurrentSpawnedMonsterMetadataID = id;
        CurrentSpawnedMonsterHP = hp;
    }

    public void SetMonsterRemained(bool remain)
    {
        IsMonsterRemained = remain;
    }

    #endregion

    /// <summary>
    /// Stores the requested total minus the time already remaining, so ApplyNormalItemBuff's later
    /// increase adds only the difference. Example: total 600 with 200 remaining stores 400. Potion
    /// and scroll buffs also bump their use counters.
    /// </summary>
    public void AddNormalItemBuff(int id, double value)
    {
        normalItemBuffs[id] = value - Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetGamePropertyBuffRemainTime(id);

        switch (Singleton.Normal<CSVData>.Instance.GetPropertyBuffDataByID(id).Type)
        {
            case CSVData.GamePropertyBuffData.TYPE.INVINCIBLE_POTION:
                Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.UseInvinciblePotion();
                break;
            case CSVData.GamePropertyBuffData.TYPE.SLOW_SCROLL:
                Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.UseSlowScroll();
                break;
        }
    }

    /// <summary>
    /// With pending buffs, it first brings remaining times up to date, then adds each pending
    /// amount without per-buff notices, syncs once and notifies once. The pending map is cleared in
    /// every case.
    /// </summary>
    public void ApplyNormalItemBuff()
    {
        if (normalItemBuffs.Count > 0)
        {
            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.DecreaseGamePropertyBuffTime();

            foreach (KeyValuePair<int, double> buff in normalItemBuffs)
                Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.IncreaseGamePropertyBuffTime(buff.Key, buff.Value, false);
            Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.SynchronizationAchievement();

            Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.GamePropertyBuffChanged);
        }
        normalItemBuffs.Clear();
    }

    /// <summary>
    /// Gives every premium type except None a zero value, so GetPremiumItemValue does not log for
    /// them before the server values arrive.
    /// </summary>
    public void InitializePremiumBuff()
    {
        premiumItemBuffMap[PremiumItemType.AdventureMedal] = 0f;
        premiumItemBuffMap[PremiumItemType.GoddessBlessingValue] = 0f;
        premiumItemBuffMap[PremiumItemType.NecklaceOfMemoriesValue] = 0f;
        premiumItemBuffMap[PremiumItemType.DungeonTicketLimitUpgrade] = 0f;
        premiumItemBuffMap[PremiumItemType.LeagueTicketLimitUpgrade] = 0f;
        premiumItemBuffMap[PremiumItemType.AncientSeal] = 0f;
    }

    /// <summary>
    /// For the two ticket caps, when the current ticket count equals the old cap, tickets are reset
    /// to that old cap at the current time, and then the cap is raised by value. Example: cap 5
    /// with 5 tickets and +2 gives 5 tickets and cap 7. Every other type is overwritten with value.
    /// </summary>
    public void UpdatePremiumItemValue(PremiumItemType type, float value)
    {
        //Update remain value of dungeon ticket for the next generation.
        if (type == PremiumItemType.DungeonTicketLimitUpgrade)
        {
            if (DungeonTicketInfo.Key == GetPremiumItemValue(type))
            {
                int nextRemainTicketCount = (int)GetPremiumItemValue(PremiumItemType.DungeonTicketLimitUpgrade);
                SetDungeonTicketCount(nextRemainTicketCount, ServerTime.Now);
            }

            premiumItemBuffMap[type] += value;
            return;
        }
        else if (type == PremiumItemType.LeagueTicketLimitUpgrade)
        {
            if (LeagueTicketInfo.Key == GetPremiumItemValue(type))
            {
                int nextRemainCountOfLeagueTicket = (int)GetPremiumItemValue(type);
                SetLeagueTicketCount(nextRemainCountOfLeagueTicket, ServerTime.Now);
            }

            premiumItemBuffMap[type] += value;
            return;
        }

        premiumItemBuffMap[type] = value;
    }

    public void SetPremiumItemValue(PremiumItemType type, float value)
    {
        premiumItemBuffMap[type] = value;
    }

    /// <summary>
    /// Logs and returns 0 for a type with no entry.
    /// </summary>
    public float GetPremiumItemValue(PremiumItemType type)
    {
        if (!premiumItemBuffMap.ContainsKey(type))
        {
            Debug.LogErrorFormat("Premium Item Map {0} is Empty", type.ToString());
            return 0;
        }

        return premiumItemBuffMap[type];
    }

    #region Guild 

    public bool IsGuildMember { get; private set; }
    public GuildData GuildData { get; private set; }

    public List<GuildSignupMemberData> GuildSignupMemberDatas { get; private set; }
    public Dictionary<int, GuildArtifactData> GuildArtifactDatas { get; private set; }

    /// <summary>
    /// Null when members are not loaded. First throws when no member has the MASTER position.
    /// </summary>
    public GuildSignupMemberData GuildMaster
    {
        get
        {
            if (GuildSignupMemberDatas == null)
                return null;

            return GuildSignupMemberDatas.First(data => data.Position == CSVData.GuildPositionData.PositionType.MASTER);
        }
    }

    /// <summary>
    /// Null both when members are not loaded and when nobody holds the SUBMASTER position.
    /// </summary>
    public GuildSignupMemberData GuildSubMaster
    {
        get
        {
            if (GuildSignupMemberDatas == null)
                return null;

            var subMasters = GuildSignupMemberDatas.Where(data => data.Position == CSVData.GuildPositionData.PositionType.SUBMASTER);
            return subMasters.Count() > 0 ? subMasters.First() : null;
        }
    }

    /// <summary>
    /// Matches the member whose UserId equals PlayerID cast to int; First throws when the player is
    /// not in the list.
    /// </summary>
    public GuildSignupMemberData MyGuildMemberData
    {
        get
        {
            if (GuildSignupMemberDatas == null)
                return null;

            return GuildSignupMemberDatas.First(data => data.UserId == (int)PlayerID);
        }
    }

    public bool NeedUpdate
    {
        get
        {
            if (GuildData == null || GuildSignupMemberDatas == null || (ServerTime.Now - lastUpdatedTime).TotalMinutes > 5)
                return true;
            return false;
        }
    }

    /// <summary>
    /// A null result or one missing guild or guild_members clears the guild state and still
    /// notifies UpdateGuild. Otherwise guild data, members and guild artifacts are rebuilt, reusing
    /// existing containers, and lastUpdatedTime is set only on this path.
    /// </summary>
    public void UpdateGuild(JSONObject result)
    {
        if (result == null || !result.ContainsKey("guild") || !result.ContainsKey("guild_members"))
        {
            GuildData = null;
            GuildSignupMemberDatas = null;
            IsGuildMember = false;
            Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.UpdateGuild);
            return;
        }

        JSONObject guildInfo = result.GetObject("guild");
        JSONArray guildMembers = result.GetArray("guild_members");
        IsGuildMember = true;

        GuildData = new GuildData(guildInfo);

        if (GuildSignupMemberDatas == null)
        {
            GuildSignupMemberDatas = new List<GuildSignupMemberData>();
        }
        else
        {
            GuildSignupMemberDatas.Clear();
        }

        foreach (JSONValue val in guildMembers)
        {
            GuildSignupMemberDatas.Add(new GuildSignupMemberData(val.Obj));
        }

        //guild artifact
        if (GuildArtifactDatas == null)
        {
            GuildArtifactDatas = new Dictionary<int, GuildArtifactData>();
        }
        else
        {
            GuildArtifactDatas.Clear();
        }

        if (result.ContainsKey("guild_artifact"))
        {
            JSONArray artifacts = result.GetArray("guild_artifact");
            foreach (JSONValue val in artifacts)
            {
                int id = (int)val.Obj.GetNumber("metadata_id");
                int level = (int)val.Obj.GetNumber("level");

                GuildArtifactDatas[id] = new GuildArtifactData(id, level);
            }
        }

        Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.UpdateGuild);
        lastUpdatedTime = ServerTime.Now;
    }

    /// <summary>
    /// Puts the player's own entry first, then orders the others by ascending Position value, with
    /// equal ranks comparing as 0.
    /// </summary>
    public void SortGuildSignupmemberDatas()
    {
        GuildSignupMemberDatas.Sort(delegate (GuildSignupMemberData a, GuildSignupMemberData b)
        {
            int aRank = (int)a.Position;
            int bRank = (int)b.Position;
            if (a.UserId == (int)Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.PlayerID)
                return -1;
            if (b.UserId == (int)Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.PlayerID)
                return +1;
            if (aRank < bRank)
                return -1;
            else if (aRank == bRank)
                return 0;
            else
                return 1;
        }
        );
    }

    public GuildArtifactData GetGuildArtifactDataById(int id)
    {
        if (GuildArtifactDatas.ContainsKey(id))
            return GuildArtifactDatas[id];

        return null;
    }

    /// <summary>
    /// Adds the option values of the given type across all guild artifacts as percentages and
    /// returns a multiplier: options of 5 and 10 give 1.15. GuildArtifactDatas must exist, which
    /// needs a successful UpdateGuild.
    /// </summary>
    public float GetGuildAritfactValue(CSVData.GuildArtifactOptionData.GuildArtifactOptionType type)
    {
        float value = 0;
        foreach (var options in GuildArtifactDatas.Select(data => data.Value.Options))
        {
            foreach (var typeOption in options.Where(option => option.MetaData.Type == type))
            {
                value += typeOption.Value;
            }
        }

        return (1 + value / 100);
    }
    #endregion Guild

    #region Nickname

    /// <summary>
    /// Kept only in PlayerPrefs. The getter returns empty when no name is stored, and the setter
    /// saves at once and broadcasts UpdateNickName.
    /// </summary>
    public string PlayerNickName
    {
        get
        {
            if(PlayerPrefs.HasKey("player_nick_name"))
            {
                return PlayerPrefs.GetString("player_nick_name");
            } 
            return String.Empty;
        }
        set
        {
            PlayerPrefs.SetString("player_nick_name", value);
            PlayerPrefs.Save();
            Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.UpdateNickName);
        }
    }

    #endregion

    #region Normal Battle Party Hero & Level

    /// <summary>
    /// Parallel to NormalBattlePartyMemberLevelList: index i of both describes the same party slot.
    /// </summary>
    public int[] NormalBattlePartyMemberIDList
    {
        get;
        private set;
    }



    public int[] NormalBattlePartyMemberLevelList
    {
        get;
        private set;
    }

    /// <summary>
    /// Fills only the arrays that are still null, so values already set in memory are never
    /// overwritten by stored ones.
    /// </summary>
    public void LoadNormalBattlePartyMember()
    {
        if (NormalBattlePartyMemberIDList == null && PlayerPrefs.HasKey(ConstantValue.PlayerPrefsKeyNormalBattlePartyMemberIDList))
            NormalBattlePartyMemberIDList = PlayerPrefsX.GetIntArray(ConstantValue.PlayerPrefsKeyNormalBattlePartyMemberIDList);

        if (NormalBattlePartyMemberLevelList == null && PlayerPrefs.HasKey(ConstantValue.PlayerPrefsKeyNormalBattlePartyMemberLevelList))
            NormalBattlePartyMemberLevelList = PlayerPrefsX.GetIntArray(ConstantValue.PlayerPrefsKeyNormalBattlePartyMemberLevelList);
    }

    /// <summary>
    /// Both stored arrays are emptied before the in-memory ones; when a write fails, it returns
    /// false and memory is left as it was.
    /// </summary>
    public bool ClearNormalBattlePartyMember()
    {
        int[] empty = new int[0];
        if (!PlayerPrefsX.SetIntArray(ConstantValue.PlayerPrefsKeyNormalBattlePartyMemberIDList, empty))
        {
            return false;
        }
        if (!PlayerPrefsX.SetIntArray(ConstantValue.PlayerPrefsKeyNormalBattlePartyMemberLevelList, empty))
        {
            return false;
        }
        PlayerPrefs.Save();

        NormalBattlePartyMemberIDList = empty;
        NormalBattlePartyMemberLevelList = empty;
        return true;
    }

    /// <summary>
    /// Refuses when the party is full or the hero is already in it. It builds both arrays one
    /// longer, with the new hero at level 1, and saves both before swapping them into memory, so a
    /// failed save leaves the in-memory party unchanged.
    /// </summary>
    public bool AddNormalBattlePartyMember(int newHeroId)
    {
        if (NormalBattlePartyMemberIDList == null)
        {
            NormalBattlePartyMemberIDList = new int[0];
            NormalBattlePartyMemberLevelList = new int[0];
        }

        if (NormalBattlePartyMemberIDList.Length >= ConstantValue.NormalBattleMaxNumOfPartyMember)
        {
            return false;
        }

        if (Array.FindIndex(NormalBattlePartyMemberIDList, id => id == newHeroId) >= 0)
        {
            return false;
        }

        //ID
        int[] newIDList = new int[NormalBattlePartyMemberIDList.Length + 1];

        if (NormalBattlePartyMemberLevelList.Length > 0)
        {
            NormalBattlePartyMemberIDList.CopyTo(newIDList, 0);
        }
        newIDList[newIDList.Length - 1] = newHeroId;

        if (!PlayerPrefsX.SetIntArray(ConstantValue.PlayerPrefsKeyNormalBattlePartyMemberIDList, newIDList))
        {
            return false;
        }

        //level
        int[] newLevelList = new int[newIDList.Length];

        if (NormalBattlePartyMemberLevelList.Length > 0)
        {
            NormalBattlePartyMemberLevelList.CopyTo(newLevelList, 0);
        }
        newLevelList[newLevelList.Length - 1] = 1;

        if (!PlayerPrefsX.SetIntArray(ConstantValue.PlayerPrefsKeyNormalBattlePartyMemberLevelList, newLevelList))
        {
            return false;
        }

        PlayerPrefs.Save();

        NormalBattlePartyMemberIDList = newIDList;
        NormalBattlePartyMemberLevelList = newLevelList;

        return true;
    }

    /// <summary>
    /// Replaces the hero in a slot and resets that slot's level to 1. The arrays are changed in
    /// place before saving, so memory changes even when a save fails.
    /// </summary>
    public bool SaveNormalBattlePartyMember(int index, int newheroID)
    {
        NormalBattlePartyMemberIDList[index] = newheroID;
        if (!PlayerPrefsX.SetIntArray(ConstantValue.PlayerPrefsKeyNormalBattlePartyMemberIDList, NormalBattlePartyMemberIDList))
        {
            return false;
        }
        NormalBattlePartyMemberLevelList[index] = 1;
        if (!PlayerPrefsX.SetIntArray(ConstantValue.PlayerPrefsKeyNormalBattlePartyMemberLevelList, NormalBattlePartyMemberLevelList))
        {
            return false;
        }

        PlayerPrefs.Save();
        return true;
    }

    /// <summary>
    /// Grows the level array to index + 1 when needed, padding with zeros: index 2 on a one-element
    /// array gives [old, 0, newLevel]. The result is then saved.
    /// </summary>
    public bool SaveNormalBattlePartyMemberLevel(int index, int newLevel)
    {
        if (NormalBattlePartyMemberLevelList == null)
        {
            NormalBattlePartyMemberLevelList = new int[index + 1];
        }
        else if (NormalBattlePartyMemberLevelList.Length <= index)
        {
            int[] newLevelList = new int[index + 1];
            NormalBattlePartyMemberLevelList.CopyTo(newLevelList, 0);
            NormalBattlePartyMemberLevelList = newLevelList;
        }
        NormalBattlePartyMemberLevelList[index] = newLevel;

        if (!PlayerPrefsX.SetIntArray(ConstantValue.PlayerPrefsKeyNormalBattlePartyMemberLevelList, NormalBattlePartyMemberLevelList))
        {
            return false;
        }

        PlayerPrefs.Save();

        return true;
    }

    /// <summary>
    /// Returns 0 for a hero not in the party.
    /// </summary>
    public int GetLevelOfNormalBattlePartyMemberFromID(int heroID)
    {
        for (int i = 0; i < NormalBattlePartyMemberIDList.Length; ++i)
        {
            if (NormalBattlePartyMemberIDList[i] == heroID)
            {
                return NormalBattlePartyMemberLevelList[i];
            }
        }
        return 0;
    }

    /// <summary>
    /// Adds HeroLevelUpPrice for each level from the current one upward: level 4 with amount 3
    /// costs price(4) + price(5) + price(6). It returns -1 when the hero is not in the party or
    /// gold is short. Otherwise it saves the new level and refreshes the live hero but leaves gold
    /// alone, returning the cost for the caller to charge.
    /// </summary>
    public double GetLevelUpPriceInHeroList(int heroID, int levelupAmount)
    {
        double spendGold = 0;

        for (int i = 0; i < NormalBattlePartyMemberIDList.Length; ++i)
        {
            if (NormalBattlePartyMemberIDList[i] == heroID)
            {
                for (int j = 0; j < levelupAmount; ++j)
                {
                    spendGold += Calculator.HeroLevelUpPrice(GetLevelOfNormalBattlePartyMemberFromID(heroID) + j);
                }


                if (Gold < spendGold)
                    return -1;


                SaveNormalBattlePartyMemberLevel(i, NormalBattlePartyMemberLevelList[i] + levelupAmount);

                CharacterBase heroInstance = Singleton.MonoBehaviour<BattleManager>.Instance.FindHeroInstanceByServerId(heroID);
                if (heroInstance != null)
                {
                    heroInstance.UpdateLevelUp();
                }

                return spendGold;
            }
        }

        return -1;
    }
    #endregion

    #region Normal battle skill

    /// <summary>
    /// Skill activation time strings per slot, uploaded as skill_cooltimes.
    /// </summary>
    public string[] PlayerSkillLastActivatedTime { get; private set; }

    /// <summary>
    /// Parses the slot again only when its string changed since the last call, which saves a
    /// DateTime.Parse each time. Index must be below 3, the cache size, and the slot must hold a
    /// parsable time, since Parse throws on a placeholder such as "none".
    /// </summary>
    public DateTime GetActivatedTimeAtDateTime(int index)
    {
        if (PlayerSkillLastActivatedTime[index] != lastParsedTime[index])
        {
            lastParsedTime[index] = PlayerSkillLastActivatedTime[index];
            activatedDateTime[index] = DateTime.Parse(lastParsedTime[index]);
        }

        return activatedDateTime[index];
    }

    /// <summary>
    /// Appends one empty (null) slot and saves the array before adopting it, so a failed save keeps
    /// the old array.
    /// </summary>
    public bool AddPlayerSkill()
    {
        string[] newSkillArr;

        if (PlayerSkillLastActivatedTime == null || PlayerSkillLastActivatedTime.Length == 0)
        {
            newSkillArr = new string[1];
        }
        else
        {
            newSkillArr = new string[PlayerSkillLastActivatedTime.Length + 1];
            PlayerSkillLastActivatedTime.CopyTo(newSkillArr, 0);
        }

        if (!PlayerPrefsX.SetStringArray(ConstantValue.PlayerSkillStartTimeKey, newSkillArr))
        {
            return false;
        }

        PlayerSkillLastActivatedTime = newSkillArr;
        return true;
    }

    /// <summary>
    /// When the array is too short, it is grown to index + 1 with empty strings, the old times are
    /// copied in and the slot is stamped with the current server time. When it is long enough, the
    /// slot is stamped in place. Each result is saved before it is assigned.
    /// </summary>
    public bool SetPlayerSkillStart(int index)
    {
        string[] newSkillArr;

        //no skill
        if (PlayerSkillLastActivatedTime == null)
        {
            newSkillArr = new string[index + 1];
            for (int i = 0; i < newSkillArr.Length; ++i)
            {
                newSkillArr[i] = string.Empty;
            }
        }
        else if (PlayerSkillLastActivatedTime.Length < index + 1)
        {
            newSkillArr = new string[index + 1];
            for (int i = 0; i < newSkillArr.Length; ++i)
            {
                newSkillArr[i] = string.Empty;
            }
            PlayerSkillLastActivatedTime.CopyTo(newSkillArr, 0);

            newSkillArr[index] = ServerTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }
        else
        {
            newSkillArr = PlayerSkillLastActivatedTime;
            newSkillArr[index] = ServerTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        if (!PlayerPrefsX.SetStringArray(ConstantValue.PlayerSkillStartTimeKey, newSkillArr))
        {
            return false;
        }

        PlayerSkillLastActivatedTime = newSkillArr;
        return true;
    }

    /// <summary>
    /// Starts three slots at "none" and overwrites them from index 0 with the server strings, then
    /// saves. A server array longer than three throws IndexOutOfRangeException.
    /// </summary>
    public void LoadPlayerSkill(JSONArray skillCoolTimes)
    {
        PlayerSkillLastActivatedTime = new string[3];

        for (int i = 0; i < 3; ++i)
        {
            PlayerSkillLastActivatedTime[i] = "none";
        }

        if (skillCoolTimes != null)
        {
            for (int i = 0; i < skillCoolTimes.Length; ++i)
            {
                PlayerSkillLastActivatedTime[i] = skillCoolTimes[i].Str;
            }
        }

        PlayerPrefsX.SetStringArray(ConstantValue.PlayerSkillStartTimeKey, PlayerSkillLastActivatedTime);
    }

    /// <summary>
    /// Resets only the stored array; PlayerSkillLastActivatedTime in memory is unchanged.
    /// </summary>
    public void ClearPlayerSkill()
    {
        PlayerPrefsX.SetStringArray(ConstantValue.PlayerSkillStartTimeKey, new string[1]);
    }

    #endregion

    #region Talent

    public Dictionary<int, TalentData> PlayerTalentsByTalentId { get; private set; }
    public delegate void TalentEventHandler(List<TalentData> talents);

    /// <summary>
    /// Talent change handlers keyed by int, which this class creates but does not call.
    /// </summary>
    public Dictionary<int, TalentEventHandler> TalentChangesByPlayer = new Dictionary<int, TalentEventHandler>();

    /// <summary>
    /// PlayerTalentsByTalentId를 초기화하고 입력한 JSONArray의 값으로 채움
    /// </summary>
    private void InitalizeTalentCollection(JSONArray jsonArr)
    {
        // A new map is created on each load. Add throws on a repeated talent id in the payload.
        PlayerTalentsByTalentId = new Dictionary<int, TalentData>();
        for (int i = 0; i < jsonArr.Length; i++)
        {
            JSONObject obj = jsonArr[i].Obj;
            int id = System.Convert.ToInt32(obj.GetNumber(ID));
            PlayerTalentsByTalentId.Add(id, new TalentData(obj, false));
        }
    }

    /// <summary>
    /// 입력한 TalentData를 보유자로 동일한 카테고리 & 동일한 능력은 중복으로 활성화 하지 못하게 끔 함
    /// </summary>
    public void OverwriteTalent(TalentData newTalent)
    {
        // After storing the talent, every other talent in the same group with the same
        // AvilableHeroLevel is deselected, so at most one of each such pair stays selected.
        PlayerTalentsByTalentId[newTalent.Id] = newTalent;

        foreach (KeyValuePair<int, TalentData> kvp in PlayerTalentsByTalentId)
        {
            if (kvp.Value.Id != newTalent.Id && kvp.Value.IsSameGroup(newTalent) && kvp.Value.TableData.AvilableHeroLevel == newTalent.TableData.AvilableHeroLevel)
            {
                kvp.Value.IsSelected = false;
            }
        }
    }

    /// <summary>
    /// 특수상황! talentUI에서만 사용!, 서버에 보내지 못한 처리중인 데이터를 대체하여 반환함. 개발한도내에서 최대한 쓰지 않는것을 권장함.
    /// </summary>
    public List<TalentData> GetServerDataSwapedTalents(List<int> targetTalent)
    {
        // Ids the player does not own come back as placeholder TalentData(id, 0, false), so the
        // result has one entry per requested id in the same order.
        List<TalentData> result = new List<TalentData>();

        for (int i = 0; i < targetTalent.Count; i++)
        {
            if (PlayerTalentsByTalentId.ContainsKey(targetTalent[i]))
            {
                result.Add(PlayerTalentsByTalentId[targetTalent[i]]);
            }
            else
            {
                result.Add(new TalentData(targetTalent[i], 0, false));
            }
        }

        return result;
    }

    /// <summary>
    /// 입력한 카테고리의 현재 선택된 캐릭터 레벨 및 성공횟수, 활성화 정보를 반환함
    /// </summary>
    public List<TalentData> GetPerfactTalentList(string category)
    {
        // Every talent of the category in CSV order, with owned data where present and
        // placeholders otherwise.
        List<int> talentIds = Singleton.Normal<CSVData>.Instance.GetTalentIds(category);
        return GetServerDataSwapedTalents(talentIds);
    }

    /// <summary>
    /// 재능 응용 카테고리들 입력하여 TalentData형식의 리스트로 반환함
    /// </summary>
    public List<TalentData> GetActiveTalents(string category)
    {
        // Only owned talents of the category that are currently selected, in CSV order.
        List<int> talentIds = Singleton.Normal<CSVData>.Instance.GetTalentIds(category);
        List<TalentData> result = new List<TalentData>();

        for (int i = 0; i < talentIds.Count; i++)
        {
            if (PlayerTalentsByTalentId.ContainsKey(talentIds[i]) && PlayerTalentsByTalentId[talentIds[i]].IsSelected)
            {
                result.Add(PlayerTalentsByTalentId[talentIds[i]]);
            }
        }

        return result;
    }

    #endregion

    /// <summary>
    /// Owned artifact instance: instance id, level, CSV metadata pair and an option array of its
    /// own, filled by calling CopyOption on each passed option. Only the level can change
    /// afterwards.
    /// </summary>
    public class ArtifactData
    {
        public ArtifactData(int id, int level, KeyValuePair<int, CSVData.ArtifactData> metadata, CSVData.ArtifactOptionData[] options)
        {
            ArtifactId = id;
            CurrentLevel = level;
            Metadata = metadata;
            Options = new CSVData.ArtifactOptionData[options.Length];

            for (int i = 0; i < options.Length; ++i)
                options[i].CopyOption(out Options[i]);
        }

        public int ArtifactId
        {
            get;
            private set;
        }

        public int CurrentLevel
        {
            get;
            private set;
        }

        public KeyValuePair<int, CSVData.ArtifactData> Metadata
        {
            get;
            private set;
        }

        public CSVData.ArtifactOptionData[] Options
        {
            get;
            private set;
        }

        public void LevelDataUpdate(int level)
        {
            CurrentLevel = level;
        }
    }

    /// <summary>
    /// Orders buff ids by descending CSV Value, breaking ties by descending id, so distinct ids
    /// never compare equal and the SortedDictionary keeps every buff. Example: value 50 sorts
    /// before value 20.
    /// </summary>
    private class GamePropertyBuffComparer : IComparer<int>
    {
        public int Compare(int buffA, int buffB)
        {
            int compareResult = Singleton.Normal<CSVData>.Instance.GamePropertyBuffDatas[buffB].Value.CompareTo(Singleton.Normal<CSVData>.Instance.GamePropertyBuffDatas[buffA].Value);
            return compareResult == 0 ? buffB.CompareTo(buffA) : compareResult;
        }
    }

    /// <summary>
    /// Closed quest: it holds only the id and a cost array sized by LEVEL_UP_STEP.NUM, and all
    /// income methods return 0.
    /// </summary>
    public class Quest
    {
        protected Quest()
        {
        }

        public Quest(int id)
        {
            ID = id;
            LevelUpCost = new double[(int)LEVEL_UP_STEP.NUM];
        }

        /// <summary>
        /// OPEN and ONE share 0, so TEN is 1, HUNDRED is 2 and NUM is 3, and the cost array has
        /// three slots.
        /// </summary>
        public enum LEVEL_UP_STEP
        {
            OPEN = 0,
            ONE = 0,

            TEN,
            HUNDRED,
            NUM,
        }

        public enum STATE
        {
            CLOSED = 0,
            OPENED,
            AUTO,
        }

        public virtual STATE State
        {
            get { return STATE.CLOSED; }
        }
        public int ID
        {
            get;
            protected set;
        }
        public double[] LevelUpCost
        {
            get;
            protected set;
        }
        public double Output
        {
            get;
            protected set;
        }
        public float ProductionTime
        {
            get;
            protected set;
        }

        /// <summary>
        /// Multiplies the open cost by (1 − buff). The default buff of 1 gives 0; a buff of 0.2
        /// gives 80% of the cost.
        /// </summary>
        public virtual double GetOpenQuestCost(int queestId, float buff = 1)
        {
            buff = (1 - buff);
            return Singleton.Normal<CSVData>.Instance.QuestDatas[queestId].FacilityOpenCost * buff;
        }

        /// <summary>
        /// Fills only slot 0 with the open cost, lowered by the quest_open artifact percentage: 10
        /// gives 0.9 × cost.
        /// </summary>
        public virtual void CalculateLevelUpCost(float buff = 1f)
        {
            LevelUpCost[(int)LEVEL_UP_STEP.OPEN] = Singleton.Normal<CSVData>.Instance.QuestDatas[ID].FacilityOpenCost *
                (1 - Singleton.Normal<ArtifactManager>.Instance.PossesionArtifactOptionMap[eArtifactOptionType.quest_open] / 100f);
        }

        public virtual void CalculateOutput(float buff = 1f)
        {
            Output = Singleton.Normal<CSVData>.Instance.QuestDatas[ID].BasicOutput * buff;
        }

        public void CalculateProductionTime(float buff = 1f)
        {
            ProductionTime = Singleton.Normal<CSVData>.Instance.QuestDatas[ID].ProductionTime * buff;
        }

        public virtual double Income(DateTime targetTime, float artifactBuff = 1f, params KeyValuePair<DateTime, float>[] timeLimitBuffs)
        {
            return 0;
        }

        public virtual double IncomePerMinute(int elapsedMinute, float artifactAndGoldBuff = 1f)
        {
            return 0;
        }

        public virtual double IncomeWithStart(DateTime targetTime, float artifactBuff = 1f, params KeyValuePair<DateTime, float>[] timeLimitBuffs)
        {
            return 0;
        }
    }

    /// <summary>
    /// Open quest with a level and a production start. StartTime at DateTime.MaxValue means not
    /// producing, and Income then returns 0.
    /// </summary>
    public class OpenedQuest : Quest
    {
        public OpenedQuest(int questID) : base(questID)
        {
            Level = 1;
            StartTime = DateTime.MaxValue;
        }

        public OpenedQuest(int questID, int level, DateTime startTime) : base(questID)
        {
            Level = level;
            StartTime = startTime;
        }

        /// <summary>
        /// Converts an existing quest. A closed quest starts at level 1, producing now when
        /// withStart is true. An OPENED one keeps its level and start. A quest whose State is AUTO
        /// matches neither branch, leaving Level at 0 and StartTime at DateTime.MinValue.
        /// </summary>
        public OpenedQuest(Quest quest, bool withStart = true)
        {
            ID = quest.ID;
            LevelUpCost = new double[(int)LEVEL_UP_STEP.NUM];
            System.Array.Copy(quest.LevelUpCost, LevelUpCost, (int)LEVEL_UP_STEP.NUM);
            Output = quest.Output;
            ProductionTime = quest.ProductionTime;

            if (quest.State == Quest.STATE.CLOSED)
            {
                Level = 1;
                StartTime = withStart ? ServerTime.RealtimeNow : DateTime.MaxValue;
            }
            else if (quest.State == Quest.STATE.OPENED)
            {
                OpenedQuest openedQuest = quest as OpenedQuest;
                Level = openedQuest.Level;
                StartTime = openedQuest.StartTime;
            }
        }

        public override STATE State
        {
            get
            {
                return STATE.OPENED;
            }
        }

        public int Level
        {
            get;
            private set;
        }

        public DateTime StartTime
        {
            get;
            protected set;
        }

        public string StartTimeString
        {
            get { return StartTime.ToString("yyyy-MM-dd HH:mm:ss"); }
        }

        /// <summary>
        /// Base output plus one increment per level above 1: base 10, increment 2, level 5 gives
        /// 18.
        /// </summary>
        protected double PureOutput
        {
            get { return Singleton.Normal<CSVData>.Instance.QuestDatas[ID].BasicOutput + (Level - 1) * Singleton.Normal<CSVData>.Instance.QuestDatas[ID].IncreaseOutputOfUpgrade; }
        }

        /// <summary>
        /// Each step sums BasicCostOfUpgrade × factor^(Level − 1 + j) over 1, 10 or 100 levels,
        /// times buff. Example: level 1, factor 1.1, base 100: ONE costs 100, TEN costs 100 × (1 +
        /// 1.1 + … + 1.1^9).
        /// </summary>
        public override void CalculateLevelUpCost(float buff = 1f)
        {
            CSVData.QuestData data = Singleton.Normal<CSVData>.Instance.QuestDatas[ID];
            for (LEVEL_UP_STEP i = LEVEL_UP_STEP.OPEN; i < LEVEL_UP_STEP.NUM; ++i)
            {
                int loopCount = 1;
                switch (i)
                {
                    case LEVEL_UP_STEP.ONE:
                        break;
                    case LEVEL_UP_STEP.TEN:
                        loopCount = 10;
                        break;
                    case LEVEL_UP_STEP.HUNDRED:
                        loopCount = 100;
                        break;
                }

                double levelUpCost = 0;
                double tempCost = 0;
                for (int j = 0; j < loopCount; ++j)
                {
                    tempCost = System.Math.Pow(ConstantValue.questUpgradeCostIncreaseFactor, Level - 1 + j) * data.BasicCostOfUpgrade;

                    levelUpCost += tempCost;
                }

                LevelUpCost[(int)i] = levelUpCost * buff;
            }
        }

        public override void CalculateOutput(float buff = 1f)
        {
            Output = PureOutput * buff;
        }

        /// <summary>
        /// Pays one cycle's output only once ProductionTime has passed since the start. Every timed
        /// buff whose end is at or after the cycle end adds its value to the multiplier; buffs
        /// ending earlier add nothing.
        /// </summary>
        public override double Income(DateTime targetTime, float artifactBuff = 1f, params KeyValuePair<DateTime, float>[] timeLimitBuffs)
        {
            if (StartTime >= targetTime)
                return 0;

            DateTime endTime = StartTime.AddSeconds(ProductionTime);
            if (targetTime < endTime)
                return 0;

            for (int i = 0; i < timeLimitBuffs.Length; ++i)
            {
                if (timeLimitBuffs[i].Key >= endTime)
                    artifactBuff += timeLimitBuffs[i].Value;
            }

            return PureOutput * artifactBuff;
        }

        /// <summary>
        /// Output per second × 60 × minutes × buff: output 30 over 60 s gives 30 per minute.
        /// </summary>
        public override double IncomePerMinute(int elapsedMinute, float artifactAndGoldBuff = 1f)
        {
            return PureOutput / ProductionTime * 60 * elapsedMinute * artifactAndGoldBuff;
        }

        /// <summary>
        /// After a payout the quest stops (StartTime set to MaxValue), so it has to be started
        /// again to produce.
        /// </summary>
        public override double IncomeWithStart(DateTime targetTime, float artifactBuff = 1f, params KeyValuePair<DateTime, float>[] timeLimitBuffs)
        {
            double income = Income(targetTime, artifactBuff, timeLimitBuffs);
            if (income > 0)
                StartTime = DateTime.MaxValue;
            return income;
        }

        public void LevelUp(int amount)
        {
            Level += amount;
        }

        public void Start()
        {
            StartTime = ServerTime.RealtimeNow;
        }

        public void Stop()
        {
            StartTime = DateTime.MaxValue;
        }
    }

    /// <summary>
    /// Quest that restarts itself: income counts every whole cycle since the start.
    /// </summary>
    public class AutoQuest : OpenedQuest
    {
        public AutoQuest(Quest quest) : base(quest, true)
        {
        }

        public AutoQuest(int questID, int level, DateTime startTime) : base(questID, level, startTime)
        {
        }

        public override STATE State
        {
            get
            {
                return STATE.AUTO;
            }
        }

        /// <summary>
        /// Counts whole cycles from the start to targetTime. A timed buff lasting past targetTime
        /// adds its full value; one that ends in between adds its value times the share of cycles
        /// done before it ended. Example: 10 cycles, +0.5 ending after 4 cycles adds 0.2.
        /// </summary>
        public override double Income(DateTime targetTime, float artifactBuff = 1f, params KeyValuePair<DateTime, float>[] timeLimitBuffs)
        {
            if (StartTime >= targetTime)
                return 0;

            int cycleCount = Mathf.FloorToInt((float)((targetTime - StartTime).TotalSeconds / ProductionTime));
            if (cycleCount == 0)
                return 0;

            for (int i = 0; i < timeLimitBuffs.Length; ++i)
            {
                if (timeLimitBuffs[i].Key >= targetTime)
                {
                    artifactBuff += timeLimitBuffs[i].Value;
                }
                else if (timeLimitBuffs[i].Key > StartTime)
                {
                    int limitedCycleCount = Mathf.FloorToInt((float)((timeLimitBuffs[i].Key - StartTime).TotalSeconds / ProductionTime));
                    artifactBuff += (timeLimitBuffs[i].Value * ((float)limitedCycleCount / cycleCount));
                }
            }

            return PureOutput * artifactBuff * cycleCount;
        }

        /// <summary>
        /// Moves the start forward by the whole cycles just paid and keeps the partial cycle:
        /// production 60 and 150 s elapsed leave 30 s, so the start becomes targetTime − 30 s.
        /// </summary>
        public override double IncomeWithStart(DateTime targetTime, float artifactBuff = 1f, params KeyValuePair<DateTime, float>[] timeLimitBuffs)
        {
            double income = Income(targetTime, artifactBuff, timeLimitBuffs);
            double remainTimeAsSecond = (targetTime - StartTime).TotalSeconds % ProductionTime;
            StartTime = targetTime.AddSeconds(-remainTimeAsSecond);
            return income;
        }
    }

    /// <summary>
    /// Shop display data taken from the server's cost, title and desc fields.
    /// </summary>
    public class ShopInfo
    {
        public ShopInfo(int cost, string title, string desc)
        {
            Cost = cost;
            Title = title;
            Desc = desc;
        }

        public int Cost { get; private set; }
        public string Title { get; private set; }
        public string Desc { get; private set; }
    }

    public class ShopInfoWithImage : ShopInfo
    {
        public ShopInfoWithImage(int cost, string title, string desc, string imageSrc) : base(cost, title, desc)
        {
            ImageSrc = imageSrc;
            ImageSprite = null;
        }

        public string ImageSrc { get; private set; }
        public Sprite ImageSprite { get; private set; }

        /// <summary>
        /// Fetches StorageUrl plus ImageSrc and builds a sprite from the whole texture with its
        /// pivot at the bottom-left corner. ImageSprite stays null until the download finishes.
        /// </summary>
        public IEnumerator DownloadImage()
        {
            WWW www = new WWW(Singleton.MonoBehaviour<Config>.Instance.StorageUrl + ImageSrc);
            yield return www;

            Texture2D texture = www.texture;
            Rect rect = new Rect(0, 0, texture.width, texture.height);
            ImageSprite = Sprite.Create(texture, rect, Vector2.zero);
            www.Dispose();
        }
    }

    public enum GroupSoulStoneType : int
    {
        HUMAN = 0,
        ELF,
        ORC,
        FURRY,
        NONE,
    }

    /// <summary>
    /// Numbered to match the server's linked_platform codes that LinkedFlatform is cast from.
    /// </summary>
    public enum LINKED_PLATFORM_TYPE : int
    {
        NONE_LINKED = 0,
        GOOGLE_PLAY,
        GAME_CENTER,
        FACEBOOK
    }

    /// <summary>
    /// None marks "no premium type" in OnSuccessGetShopItemList and is the one value
    /// InitializePremiumBuff does not set.
    /// </summary>
    public enum PremiumItemType : int
    {
        None = 0,
        GoddessBlessingValue,
        AdventureMedal,
        NecklaceOfMemoriesValue,
        DungeonTicketLimitUpgrade,
        LeagueTicketLimitUpgrade,
        AncientSeal,
    }

    public enum UserType
    {
        DEFAULT = 0,
        A = 1,
        B = 2
    }
}
