/*
 * Holds the live-event state sent by the server and answers game queries against it.
 * LoadData(JSONArray) resets the per-load state and passes each entry to LoadData(EVENT_TYPE,
 * JSONValue), which fills attendance events, time-shortening windows, the discount and boost
 * lists, and the no-ad target. GetShortenSeconds and CalculateTicket use a ShortenTimes window to
 * produce shorter durations and faster ticket recovery. GetCost, GetConstantValue, GetEventTitle
 * and GetBenefitEventInfo search BenefitEvents for the first event that covers a kind and id, or a
 * constant key. Instantiate must create the collections before any of this runs, because none of
 * the methods check them for null.
 */
using Boomlagoon.JSON;
using System.Collections.Generic;
using System;
using UnityEngine;

public class EventManager : Singleton.Normal<EventManager>
{
    /// <summary>
    /// Attendance events by server id. The NUM/ATTEND branch of LoadData swaps in a new dictionary
    /// rather than clearing this one.
    /// </summary>
    public Dictionary<int, AttendEventData> AttendEvents { get; private set; }
    
    /// <summary>
    /// Holds at most one window per SHORTEN_TYPE; a later entry of the same type replaces the
    /// earlier one.
    /// </summary>
    public Dictionary<SHORTEN_TYPE, ShortenTimeData> ShortenTimes { get; private set; }
    /// <summary>
    /// Only the float Key of each pair is read, by GetTermEvent.
    /// </summary>
    public Dictionary<TERM_BONUS, KeyValuePair<float, int>> TermBonus { get; private set; }
    /// <summary>
    /// Three lists indexed by EVENT_TYPE value: 0 DISCOUNT, 1 UP_REWARD, 2 UP_PROB. GetCost and
    /// GetConstantValue read only index 0. The other lookups scan the lists in index order, so an
    /// earlier list, and an earlier event within a list, wins.
    /// </summary>
    public List<BenefitEvent>[] BenefitEvents { get; private set; }
    /// <summary>
    /// Reset to NONE on each full load and set only by a NO_AD entry.
    /// </summary>
    public NO_AD_TARGET NoAdTarget { get; private set; }

    public EventManager() : base() { }

    /// <summary>
    /// Creates the collections. The three lists match the three EVENT_TYPE values that hold benefit
    /// events.
    /// </summary>
    public override void Instantiate()
    {
        BenefitEvents = new List<BenefitEvent>[3];
        for (int i = 0; i < BenefitEvents.Length; ++i)
        {
            BenefitEvents[i] = new List<BenefitEvent>();
        }

        TermBonus = new Dictionary<TERM_BONUS, KeyValuePair<float, int>>();
        AttendEvents = new Dictionary<int, AttendEventData>();
        ShortenTimes = new Dictionary<SHORTEN_TYPE, ShortenTimeData>();
    }

    /// <summary>
    /// Replaces the shorten windows, benefit lists and no-ad target with the contents of one server
    /// array. AttendEvents is replaced only if an attendance entry arrives, and TermBonus is left
    /// as it is.
    /// </summary>
    public void LoadData(JSONArray json)
    {
        var hasBeenProccess = new Dictionary<EVENT_TYPE, bool>() 
        {
            {EVENT_TYPE.UP_PROB, false},
            {EVENT_TYPE.UP_REWARD, false}
        };

        NoAdTarget = NO_AD_TARGET.NONE;
        ShortenTimes.Clear();

        for (int i = 0; i < BenefitEvents.Length; ++i)
        {
            BenefitEvents[i].Clear();
        }

        for (int e = 0; e < json.Length; ++e)
        {
        	// The type string is upper-cased and parsed by Enum.Parse, which throws on a name not
        	// in EVENT_TYPE, so one unknown type stops the rest of the load. A type of "attend"
        	// parses to the same value as NUM.
        	var eventType = (EVENT_TYPE)Enum.Parse(typeof(EVENT_TYPE), json[e].Obj.GetString("type").ToUpper());
        	if (hasBeenProccess.ContainsKey(eventType) && hasBeenProccess[eventType] == false)
        	{
                BenefitEvents[(int)eventType].Clear();
	        	hasBeenProccess[eventType] = true;
	        }

	        // Every entry goes through the single-event overload, so each UP_REWARD, UP_PROB or
	        // DISCOUNT entry appends one event to its list.
	        LoadData(eventType, json[e]);
        }
    }

    /// <summary>
    /// Parses one event entry into state according to its type. Calling it alone for a benefit type
    /// appends to the existing list, since only the array overload clears the lists.
    /// </summary>
    public void LoadData(EVENT_TYPE eventType, JSONValue jsonValue)
    {
    	switch (eventType)
    	{
    		case EVENT_TYPE.NUM:
            {
                // A new dictionary is made per attendance entry, so only the last such entry in a
                // load is kept; within it, a repeated id overwrites the earlier one.
                AttendEvents = new Dictionary<int, AttendEventData>();
                var events = jsonValue.Array;
                for (int e = 0; e < events.Length; ++e)
                {
                    var ev = events[e].Obj;
                    int id = (int)ev["id"].Number;
                    AttendEventData attendEvent = new AttendEventData();
                    attendEvent.Type = EnumUtility.Parse<AttendEventData.TYPE>(ev["type"].Str.ToUpper());
                    attendEvent.Title = ev["title"].Str;
                    attendEvent.Desc = ev["desc"].Str;
                    attendEvent.Resource = ev["resource"].Str;
                    // Dates here go through ServerTime.ConvertLocalTime, while the shorten branch
                    // uses DateTime.Parse followed by ToLocalTime.
                    attendEvent.StartDate = ServerTime.ConvertLocalTime(ev["start_date"].Str);
                    attendEvent.EndDate = ServerTime.ConvertLocalTime(ev["end_date"].Str);
                    var rewards = ev["rewards"].Array;
                    for (int r = 0; r < rewards.Length; ++r)
                    {
                        var reward = rewards[r].Obj;
                        // Each reward is stored as an (img_res, amount) pair, in array order.
                        attendEvent.Rewards.Add(new KeyValuePair<string, int>(reward["img_res"].Str, (int)reward["amount"].Number));
                    }
                    AttendEvents[id] = attendEvent;
                }
                break;
            }
            case EVENT_TYPE.SHORTEN_TIME:
            {
                // Only the latest SHORTEN_TIME entry survives, and every content row in it shares
                // one start date and one end date.
                ShortenTimes.Clear();
                var ev = jsonValue.Obj;
                DateTime sd = DateTime.Parse(ev.GetString("start_date")).ToLocalTime();
                DateTime ed = DateTime.Parse(ev.GetString("end_date")).ToLocalTime();
                var contents = ev.GetArray("content");
                for (int c = 0; c < contents.Length; ++c)
                {
                    var content = contents[c].Obj;
                    ShortenTimeData std;

                    std = new ShortenTimeData();
                    // Both Percent and Point are stored. The consumers use Point (in minutes) when
                    // it is above zero and Percent otherwise.
                    std.Percent = (float)content.GetNumber("percent");
                    std.Point = (int)content.GetNumber("point");
                    std.StartDate = sd;
                    std.EndDate = ed;
                    // An unknown type string throws from Enum.Parse.
                    ShortenTimes[(SHORTEN_TYPE)Enum.Parse(typeof(SHORTEN_TYPE), content.GetString("type").ToUpper())] = std;
                }
                break;
            }
            case EVENT_TYPE.UP_REWARD:
            case EVENT_TYPE.UP_PROB:
            {
                var ev = jsonValue.Obj;
                var content = ev.GetObject("content");
                BenefitEventWithInfo up = new BenefitEventWithInfo();                
                up.Band = content.GetString("band");
                // For each kind, a map from id to display info; repeated ids overwrite.
                up.Infoes = new Dictionary<KIND_OF_EVENT, Dictionary<int, BenefitEventWithInfo.Info>>();
                var datas = content.GetObject("data");
                var dataEnum = datas.GetEnumerator();
                while (dataEnum.MoveNext())
                {
                    // Each key under data names a KIND_OF_EVENT, upper-cased before parsing, and
                    // holds an array of entries.
                    var kindOfEvent = EnumUtility.Parse<KIND_OF_EVENT>(dataEnum.Current.Key.ToUpper());
                    var questDatas = dataEnum.Current.Value.Array;
                    for (int i = 0; i < questDatas.Length; ++i)
                    {
                        var data = questDatas[i].Obj;
                        // A missing band, title or desc becomes an empty string.
                        var band = data.ContainsKey("band") ? data.GetString("band") : string.Empty;
                        var title = data.ContainsKey("title") ? data.GetString("title") : string.Empty;
                        var desc = data.ContainsKey("desc") ? data.GetString("desc") : string.Empty;
                        // The kind's map is created before the id is checked, so a kind whose
                        // entries all have unrecognised string ids still appears with an empty
                        // map.
                        if (up.Infoes.ContainsKey(kindOfEvent) == false)
                            up.Infoes[kindOfEvent] = new Dictionary<int, BenefitEventWithInfo.Info>();

                        // The id is either a number or one of three rebirth names, mapped to 0, 1
                        // and 2. Any other string leaves -1, and the check below drops the entry.
                        int rebirthId = -1;
                        if (data["id"].Type == JSONValueType.String)
                        {
                            switch (data.GetString("id"))
                            {
                                case "normal_rebirth":
                                {
                                    rebirthId = 0;
                                    break;
                                }
                                case "power_rebirth1":
                                {
                                    rebirthId = 1;
                                    break;
                                }
                                case "power_rebirth2":
                                {
                                    rebirthId = 2;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            rebirthId = (int)data.GetNumber("id");
                        }

                        if (rebirthId >= 0)
                        {
                            up.Infoes[kindOfEvent][rebirthId] = new BenefitEventWithInfo.Info();
                            up.Infoes[kindOfEvent][rebirthId].Band = band;
                            up.Infoes[kindOfEvent][rebirthId].Title = title;
                            up.Infoes[kindOfEvent][rebirthId].Desc = desc;
                        }
                    }
                }
                // eventType is UP_REWARD (1) or UP_PROB (2), which is also the list index.
                BenefitEvents[(int)eventType].Add(up);
                break;
            }
            case EVENT_TYPE.DISCOUNT:
            {
                var ev = jsonValue.Obj;
                var content = ev.GetObject("content");
                NumericEvent nu = new NumericEvent();
                nu.Band = content.GetString("band");
                nu.Infoes = new Dictionary<KIND_OF_EVENT, Dictionary<int, BenefitEventWithInfo.Info>>();
                nu.Values = new Dictionary<KIND_OF_EVENT, Dictionary<int, KeyValuePair<float, int>>>();
                // ConstantValues holds CONSTANT entries by key and then add_key, in place of the
                // id-based Values.
                nu.ConstantValues = new Dictionary<string, Dictionary<string, KeyValuePair<float, int>>>();
                var datas = content.GetObject("data");
                var dataEnum = datas.GetEnumerator();
                while (dataEnum.MoveNext())
                {
                    var kindOfEvent = EnumUtility.Parse<KIND_OF_EVENT>(dataEnum.Current.Key.ToUpper());                    
                    var questDatas = dataEnum.Current.Value.Array;
                    for (int i = 0; i < questDatas.Length; ++i)
                    {
                        var data = questDatas[i].Obj;
                        if (kindOfEvent == KIND_OF_EVENT.CONSTANT)
                        {
                            var key = data.GetString("key");
                            if (nu.ConstantValues.ContainsKey(key) == false)
                                nu.ConstantValues[key] = new Dictionary<string, KeyValuePair<float, int>>();

                            // A missing add_key is stored under the empty string, which is what
                            // the lookups' default additionalKey matches.
                            var addKey = data.ContainsKey("add_key") ? data.GetString("add_key") : string.Empty;
                            // Pairs are (percent, point), the same layout as Values.
                            nu.ConstantValues[key][addKey] = new KeyValuePair<float, int>((float)data.GetNumber("percent"), (int)data.GetNumber("point"));
                        }
                        else
                        {
                            if (nu.Values.ContainsKey(kindOfEvent) == false)
                                nu.Values[kindOfEvent] = new Dictionary<int, KeyValuePair<float, int>>();

                            var id = (int)data.GetNumber("id");
                            var band = data.ContainsKey("band") ? data.GetString("band") : string.Empty;
                            var title = data.ContainsKey("title") ? data.GetString("title") : string.Empty;
                            var desc = data.ContainsKey("desc") ? data.GetString("desc") : string.Empty;
                            // Info is kept only when at least one text field is non-empty, so an
                            // id can have a Values entry without an Infoes entry.
                            if (string.IsNullOrEmpty(band) == false || string.IsNullOrEmpty(title) == false || string.IsNullOrEmpty(desc) == false)
                            {
                                if (nu.Infoes.ContainsKey(kindOfEvent) == false)
                                    nu.Infoes[kindOfEvent] = new Dictionary<int, BenefitEventWithInfo.Info>();

                                nu.Infoes[kindOfEvent][id] = new BenefitEventWithInfo.Info();
                                nu.Infoes[kindOfEvent][id].Band = band;
                                nu.Infoes[kindOfEvent][id].Title = title;
                                nu.Infoes[kindOfEvent][id].Desc = desc;
                            }
                            // The value pair is stored for every non-CONSTANT entry, whatever the
                            // text fields hold.
                            nu.Values[kindOfEvent][id] = new KeyValuePair<float, int>((float)data.GetNumber("percent"), (int)data.GetNumber("point"));
                        }
                    }
                }
                BenefitEvents[(int)EVENT_TYPE.DISCOUNT].Add(nu);
                break;
            }
            case EVENT_TYPE.NO_AD:
            {
                // The target string is parsed as given, without the upper-casing the other
                // branches apply.
                NoAdTarget = EnumUtility.Parse<NO_AD_TARGET>(jsonValue.Obj.GetObject("content").GetString("target"));
                break;
            }
        }
    }

    /// <summary>
    /// Converts minutes to seconds, shortens, and converts back. For example, 60 minutes of a
    /// non-adventure type under an open 50 percent window becomes 30.
    /// </summary>
    public float GetShortenMinutes(SHORTEN_TYPE type, DateTime standardTime, float originMinutes)
    {
        return GetShortenSeconds(type, standardTime, originMinutes * 60f) / 60f;
    }

    /// <summary>
    /// Takes minutes but returns seconds.
    /// </summary>
    public float GetShortenSeconds(SHORTEN_TYPE type, DateTime standardTime, int originMinutes)
    {
        return GetShortenSeconds(type, standardTime, originMinutes * 60f);
    }

    /// <summary>
    /// Returns how long a task of originSeconds, starting at standardTime, actually takes when part
    /// of it overlaps the shorten window for type. Time before the window runs at normal speed,
    /// time inside it runs at decreaseRate, and any part that spills past the window's end is
    /// stretched back to normal speed. Adventure time is first cut by the player's AdventureMedal
    /// premium percent, with or without a window.
    /// </summary>
    public float GetShortenSeconds(SHORTEN_TYPE type, DateTime standardTime, float originSeconds)
    {
        if (type == SHORTEN_TYPE.ADVENTURE)
        {
            originSeconds *= (1f - (Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetPremiumItemValue(PlayerData.PremiumItemType.AdventureMedal) / 100f));
        }

        // With no window, or a window already over at standardTime, the time is unchanged.
        if (ShortenTimes.ContainsKey(type) == false || ShortenTimes[type].EndDate < standardTime)
        {
            return originSeconds;
        }

        // Seconds from standardTime until the window opens; 0 when it is already open.
        var afterStartDateSeconds = ShortenTimes[type].StartDate <= standardTime ? 0f : (float)(ShortenTimes[type].StartDate - standardTime).TotalSeconds;

        // Work that ends before the window opens is left untouched.
        if (originSeconds <= afterStartDateSeconds)
        {
            return originSeconds;
        }

        // With Point above zero, a task that starts inside the window takes Point minutes: Point
        // 10 on 3600 s gives a rate of 600/3600. Otherwise Percent 50 gives a rate of 0.5.
        var decreaseRate = ShortenTimes[type].Point > 0 ? ShortenTimes[type].Point * 60 / originSeconds : 1f - ShortenTimes[type].Percent / 100f;
        var willShorterSeconds = (originSeconds - afterStartDateSeconds) * decreaseRate;        
        var expectEndDate = standardTime.AddSeconds(willShorterSeconds);
        // The part of the shortened time that falls after the window's end, measured from
        // standardTime.
        var afterEndDateSeconds = ShortenTimes[type].EndDate >= expectEndDate ? 0f : (float)(expectEndDate - ShortenTimes[type].EndDate).TotalSeconds;
        willShorterSeconds -= afterEndDateSeconds;

        // Worked case: Percent 50, 3600 s, window open and ending 600 s after standardTime. That
        // gives 1800 s shortened and 1200 s past the end, so 600 + 1200 × 2 = 3000 s, which is 600
        // s at double speed followed by 2400 s at normal speed.
        return afterStartDateSeconds + willShorterSeconds + (afterEndDateSeconds * (1 / decreaseRate));
    }

    /// <summary>
    /// Given currentTicket as counted at standardTime, returns the ticket count now
    /// (ServerTime.Now) and when the next ticket arrives, capped at maxTicket. A full count returns
    /// DateTime.MinValue as the time. Recovery runs at the normal interval outside the shorten
    /// window for type and at interval × decreaseRate inside it.
    /// </summary>
    public KeyValuePair<int, DateTime> CalculateTicket(SHORTEN_TYPE type, DateTime standardTime, int currentTicket, int maxTicket)
    {
        if (currentTicket >= maxTicket)
        {
            return new KeyValuePair<int, DateTime>(currentTicket, DateTime.MinValue);
        }

        float recoverInterval = 0f;
        // Only the two ticket types have an interval; any other type keeps 0.
        switch (type)
        {
            case SHORTEN_TYPE.DUNGEON_TICKET:
                recoverInterval = ConstantValue.DungeonTicketRecoverInterval;
                break;
            case SHORTEN_TYPE.LEAGUE_TICKET:
                recoverInterval = ConstantValue.LeagueTicketRecoverInterval;
                break;
        }

        var now = ServerTime.Now;
        float willIncreaseSeconds = (float)(now - standardTime).TotalSeconds;
        // beforeSeconds is the part of the elapsed time that runs at the normal rate before the
        // window. It stays equal to the whole elapsed time when there is no window or the window
        // ended before standardTime.
        float beforeSeconds = willIncreaseSeconds;

        if (ShortenTimes.ContainsKey(type))
        {
            if (standardTime < ShortenTimes[type].EndDate)
            {
                // Seconds from standardTime until the window opens; 0 if it is already open.
                beforeSeconds = ShortenTimes[type].StartDate < standardTime ? 0f : (float)(ShortenTimes[type].StartDate - standardTime).TotalSeconds;
            }
        }

        // All elapsed time counts at the normal rate here. This branch is always taken when no
        // window applies, so the ShortenTimes lookups below only run with a window present.
        // Example: interval 600, 1500 s elapsed, 2 tickets, max 5 gives 2 more tickets, with the
        // next at standardTime + 1800 s.
        if (willIncreaseSeconds <= beforeSeconds)
        {
            var pastTicket = (int)(willIncreaseSeconds / recoverInterval);
            var nextTicket = currentTicket + pastTicket;
            if (nextTicket >= maxTicket)
            {
                return new KeyValuePair<int, DateTime>(maxTicket, DateTime.MinValue);
            }
            else
            {
                return new KeyValuePair<int, DateTime>(nextTicket, standardTime.AddSeconds((pastTicket + 1) * recoverInterval));
            }
        }

        var decreaseRate = ShortenTimes[type].Point > 0 ? ShortenTimes[type].Point * 60 / recoverInterval : 1f - ShortenTimes[type].Percent / 100f;
        var shortenInterval = recoverInterval * decreaseRate;
        var afterEndDateSeconds = ShortenTimes[type].EndDate >= now ? 0f : (float)(now - ShortenTimes[type].EndDate).TotalSeconds;
        // Leaves only the seconds spent inside the window.
        willIncreaseSeconds -= beforeSeconds + afterEndDateSeconds;
        // Fractional tickets earned: normal-rate time over the full interval, plus in-window time
        // over the shortened interval.
        var intervalCount = ((beforeSeconds + afterEndDateSeconds) / recoverInterval) + (willIncreaseSeconds / shortenInterval);
        var previousNextTicket = currentTicket + (int)intervalCount;

        if (previousNextTicket >= maxTicket)
        {
            return new KeyValuePair<int, DateTime>(maxTicket, DateTime.MinValue);
        }

        // Time needed to finish the current partial ticket at the shortened rate. Example:
        // interval 600 with Percent 50 (300 s inside the window), and a window covering all 1000 s
        // elapsed, gives 3.33 intervals, 3 tickets, and the next ticket in (4 − 3.33) × 300 = 200
        // s.
        var nextSeconds = (Mathf.Ceil(intervalCount) - intervalCount) * shortenInterval;
        var expectEndDate = now.AddSeconds(nextSeconds);
        // If that wait runs past the window's end, the overrun is stretched back to the normal
        // rate by 1 / decreaseRate.
        afterEndDateSeconds = ShortenTimes[type].EndDate >= expectEndDate ? 0f : (float)(expectEndDate - ShortenTimes[type].EndDate).TotalSeconds;
        nextSeconds -= afterEndDateSeconds;

        return new KeyValuePair<int, DateTime>(previousNextTicket, now.AddSeconds(nextSeconds + (afterEndDateSeconds * (1 / decreaseRate))));
    }
    
    /// <summary>
    /// Applies the first DISCOUNT event that has a value for kind and id. A positive percent cuts
    /// the cost, rounded to the nearest int (1000 at 15 gives 850). Otherwise a positive point
    /// becomes the price outright, and otherwise the cost is unchanged.
    /// </summary>
    public int GetCost(KIND_OF_EVENT kind, int id, int cost)
    {
        // Only list 0, the DISCOUNT list, is searched, and its entries are read as NumericEvent.
        var index = BenefitEvents[0].FindIndex(delegate(BenefitEvent discount)
        {
            var numeric = discount as NumericEvent;
            if (numeric.Values.ContainsKey(kind) && numeric.Values[kind].ContainsKey(id))
                return true;
            return false;
        });

        if (index == -1)
            return cost;
        else
        {
            var numeric = BenefitEvents[0][index] as NumericEvent;
            if (numeric.Values[kind][id].Key > 0)
                return Mathf.RoundToInt(cost - (cost * (numeric.Values[kind][id].Key / 100)));
            else if (numeric.Values[kind][id].Value > 0)
                return numeric.Values[kind][id].Value;
            else
                return cost;
        }
    }

    /// <summary>
    /// Same rules as the int overload, except the percent case rounds down with Math.Floor.
    /// </summary>
    public double GetCost(KIND_OF_EVENT kind, int id, double cost)
    {
        var index = BenefitEvents[0].FindIndex(delegate(BenefitEvent discount)
        {
            var numeric = discount as NumericEvent;
            if (numeric.Values.ContainsKey(kind) && numeric.Values[kind].ContainsKey(id))
                return true;
            return false;
        });

        if (index == -1)
            return cost;
        else
        {
            var numeric = BenefitEvents[0][index] as NumericEvent;
            if (numeric.Values[kind][id].Key > 0)
                return System.Math.Floor(cost - (cost * (numeric.Values[kind][id].Key / 100)));
            else if (numeric.Values[kind][id].Value > 0)
                return numeric.Values[kind][id].Value;
            else
                return cost;
        }
    }

    /// <summary>
    /// Finds the first event covering kind and id, scanning the three lists in order. A
    /// NumericEvent is matched through Values and any other event through Infoes. Returns which
    /// list the event was in, together with a band label; NUM with an empty string means nothing
    /// matched.
    /// </summary>
    public KeyValuePair<EVENT_TYPE, string> GetEventTitle(KIND_OF_EVENT kind, int id)
    {
        int indexOfIndex = -1;
        var which = System.Array.FindIndex(BenefitEvents, delegate(List<BenefitEvent> be)
        {
            // FindIndex stops at the first list whose inner search succeeds, so indexOfIndex is
            // left holding the match's position in that list.
            indexOfIndex = be.FindIndex(delegate(BenefitEvent e)
            {
                if (e is NumericEvent)
                {
                    var d = e as NumericEvent;
                    if (d.Values.ContainsKey(kind) && d.Values[kind].ContainsKey(id))
                        return true;
                    return false;
                }
                else if (e is BenefitEventWithInfo)
                {
                    var d = e as BenefitEventWithInfo;
                    if (d.Infoes.ContainsKey(kind) && d.Infoes[kind].ContainsKey(id))
                        return true;
                }
                return false;
            });
            if (indexOfIndex != -1)
                return true;
            return false;
        });

        if (which == -1 || indexOfIndex == -1)
        {
            return new KeyValuePair<EventManager.EVENT_TYPE, string>(EVENT_TYPE.NUM, string.Empty);
        }

        var info = BenefitEvents[which][indexOfIndex] as BenefitEventWithInfo;
        // Without a non-empty per-id band, the event-level Band is returned, paired with NUM
        // rather than the list's type. A discount matched only through Values ends up here.
        if (info.Infoes.ContainsKey(kind) == false || info.Infoes[kind].ContainsKey(id) == false || string.IsNullOrEmpty(info.Infoes[kind][id].Band))
        {
            return new KeyValuePair<EVENT_TYPE, string>(EVENT_TYPE.NUM, info.Band);
        }
        else
        {
            return new KeyValuePair<EVENT_TYPE, string>((EVENT_TYPE)which, info.Infoes[kind][id].Band);
        }
    }
    
    /// <summary>
    /// Returns the display info of the first event, in list order, whose Infoes contains kind and
    /// id. Discounts are included, since NumericEvent derives from BenefitEventWithInfo. Returns
    /// null when nothing matches.
    /// </summary>
    public BenefitEventWithInfo.Info GetBenefitEventInfo(KIND_OF_EVENT kind, int id)
    {
        BenefitEventWithInfo.Info info = null;
        for (int i = 0; i < BenefitEvents.Length; ++i)
        {
            var index = BenefitEvents[i].FindIndex(delegate(BenefitEvent e)
            {
                if (e is BenefitEventWithInfo)
                {
                    var d = e as BenefitEventWithInfo;
                    if (d.Infoes.ContainsKey(kind) && d.Infoes[kind].ContainsKey(id))
                        return true;
                }
                return false;
            });

            if (index != -1)
            {
                return (BenefitEvents[i][index] as BenefitEventWithInfo).Infoes[kind][id];
            }
        }
        return info;
    }

    /// <summary>
    /// Looks up a constant key (and add_key, empty by default) among the NumericEvent
    /// ConstantValues. Returns the list index as the type and the event's Band, or NUM with an
    /// empty string when nothing matches.
    /// </summary>
    public KeyValuePair<EVENT_TYPE, string> GetEventTitle(string key, string additionalKey = "")
    {
        for (int i = 0; i < BenefitEvents.Length; ++i)
        {
            var index = BenefitEvents[i].FindIndex(delegate(BenefitEvent e)
            {
                if (e is NumericEvent)
                {
                    var d = e as NumericEvent;
                    return d.ConstantValues.ContainsKey(key) && d.ConstantValues[key].ContainsKey(additionalKey);
                }
                return false;
            });
            if (index != -1)
            {
                return new KeyValuePair<EventManager.EVENT_TYPE, string>((EVENT_TYPE)i, (BenefitEvents[i][index] as BenefitEventWithInfo).Band);
            }
        }
        return new KeyValuePair<EVENT_TYPE, string>(EVENT_TYPE.NUM, string.Empty);
    }

    /// <summary>
    /// Starts from the CSV constant for key and additionalKey, then applies the first matching
    /// DISCOUNT constant. A positive percent reduces it, rounding up (10 at 25 percent gives 8); a
    /// positive point replaces it; otherwise the CSV value is kept.
    /// </summary>
    public int GetConstantValue(string key, string additionalKey = "")
    {
        var defaultValue = Singleton.Normal<CSVData>.Instance.GetConstantValue<int>(key, additionalKey);

        var index = BenefitEvents[0].FindIndex(delegate(BenefitEvent discount)
        {
            var numeric = discount as NumericEvent;
            return numeric.ConstantValues.ContainsKey(key) && numeric.ConstantValues[key].ContainsKey(additionalKey);
        });

        if (index == -1)
            return defaultValue;
        else
        {
            var numeric = BenefitEvents[0][index] as NumericEvent;
            var pair = numeric.ConstantValues[key][additionalKey];
            if (pair.Key > 0)
                return Mathf.CeilToInt(defaultValue - (defaultValue * (pair.Key / 100)));
            else if (pair.Value > 0)
                return pair.Value;
            else
                return defaultValue;
        }
    }

    /// <summary>
    /// Returns the stored float for term, or 0 when none is set.
    /// </summary>
    public float GetTermEvent(TERM_BONUS term)
    {
        if (TermBonus.ContainsKey(term) == false)
            return 0f;

        return TermBonus[term].Key;
    }
    
    // 이벤트 정보
    public class BenefitEvent
    {
        /// <summary>
        /// Event-level label, used by GetEventTitle when no per-id band applies.
        /// </summary>
        public string Band;
    }

    public class BenefitEventWithInfo : BenefitEvent
    {
        /// <summary>
        /// Per-id display texts, which start as empty strings.
        /// </summary>
        public class Info
        {
            public string Band;
            public string Title;
            public string Desc;

            public Info()
            {
                Band = Title = Desc = string.Empty;
            }
        }

        public Dictionary<KIND_OF_EVENT, Dictionary<int, Info>> Infoes;
    }

    public class NumericEvent : BenefitEventWithInfo
    {
        /// <summary>
        /// For each kind and id, a (percent, point) pair. The getters prefer a positive percent,
        /// then a positive point.
        /// </summary>
        public Dictionary<KIND_OF_EVENT, Dictionary<int, KeyValuePair<float, int>>> Values;
        /// <summary>
        /// CONSTANT entries keyed by key and then add_key, with the same (percent, point) layout.
        /// </summary>
        public Dictionary<string, Dictionary<string, KeyValuePair<float, int>>> ConstantValues;
    }

    /// <summary>
    /// Kinds of duration that can have a shorten window. ADVENTURE also gets the premium medal cut
    /// in GetShortenSeconds.
    /// </summary>
    public enum SHORTEN_TYPE
    {
        ADVENTURE,
        DUNGEON_TICKET,
        LEAGUE_TICKET,
    }

    public struct ShortenTimeData
    {
        /// <summary>
        /// Percent taken off the duration, used only when Point is 0 or less.
        /// </summary>
        public float    Percent;
        /// <summary>
        /// Target duration in minutes; when positive it overrides Percent.
        /// </summary>
        public int      Point;
        public DateTime StartDate;
        public DateTime EndDate;
    }

    public class AttendEventData
    {
        public enum TYPE
        {
            MONTHLY,
            CONTINUE,
            ACCRUE,
            DATE,
        }

        public TYPE             Type;
        public string           Title;
        public string           Desc;
        public string			Resource;
        public DateTime         StartDate;
        public DateTime         EndDate;
        public List<KeyValuePair<string, int>>  Rewards;

        public AttendEventData() { Rewards = new List<KeyValuePair<string, int>>(); }
    }

    /// <summary>
    /// The first three values double as indexes into BenefitEvents, so their order must match that
    /// array. ATTEND is an alias of NUM, and GetEventTitle returns NUM to mean no specific benefit
    /// type.
    /// </summary>
    public enum EVENT_TYPE
    {
        DISCOUNT,
        UP_REWARD,
        UP_PROB,
        NUM,
        ATTEND = NUM,
        SHORTEN_TIME,
        NO_AD,
    }

    public enum KIND_OF_EVENT
    {
        ADVENTURE,
        ARTIFACT,
        CASH_SHOP,
        DISMANTLE,
        ENCHANT_COMPOSE,
        EQUIPMENT,
        HERO,
        HONOR_SHOP,
        QUEST,
        SPECIAL_SHOP,
        TALENT,
        /// <summary>
        /// Entries of this kind are stored in ConstantValues instead of Values.
        /// </summary>
        CONSTANT,
        REBIRTH,

        NUM
    }

    public enum NO_AD_TARGET
    {
        NONE,
        ALL,        // 무과금까지
        CONSUMER,   // 무과금 제외
    }
    
    public enum TERM_BONUS
    {
        REBIRTH,
    }
}
