/*
 * Lets the player pick which reward sources and which grades (1 to 3) the server auto-dismantles
 * equipment for, with each choice shown as a toggle. Awake maps server keys to toggles. The first
 * Build fetches the saved option from the server, and later opens replay the cached copy through
 * the same GetOptionDataSuccess path. Apply turns the current toggles into the same
 * get_route/grade shape as the cache, sends it only when it differs, and closes the dialog on
 * success, on failure or when nothing changed.
 */
using System.Collections.Generic;
using UnityEngine;
using Boomlagoon.JSON;
using UnityEngine.UI;

public class DialogControllerEquipmentAutoDismantleOption : DialogController
{
    public Toggle BattleReward;
    public Toggle LotteryReward;
    public Toggle MailReward;
    public Toggle OneGrade;
    public Toggle TwoGrade;
    public Toggle ThreeGrade;
    bool isInitialize = false;

    /// <summary>
    /// Last option known to this dialog, kept as get_route and grade arrays. Build replays it, and
    /// Apply compares against it.
    /// </summary>
    JSONObject cachedJson = new JSONObject();

    /// <summary>
    /// Keys match the strings in the server's get_route array. Awake must run before any lookup.
    /// </summary>
    private Dictionary<string, Toggle> routeToggles;
    private Dictionary<int, Toggle> gradeToggles;

    protected override void Awake()
    {
        base.Awake();

        routeToggles = new Dictionary<string, Toggle>()
        {
            {"battle" , BattleReward},
            {"lottery", LotteryReward},
            {"mail", MailReward},
        };
        // Grade keys are the integers the server sends in its grade array.
        gradeToggles = new Dictionary<int, Toggle>()
        {
            {1, OneGrade},
            {2, TwoGrade},
            {3, ThreeGrade}
        };
    }

    public override void Build(DialogData data)
    {
        if (data.Type != DialogType.EquipmentAutoDismantleOption)
            return;
        // After the first successful fetch the server is not asked again. The cache is replayed
        // instead, which also resets any toggles that were changed and then closed without
        // applying.
        if (isInitialize)
        {
            GetOptionDataSuccess(cachedJson);
        }
        else
        {
            // No failure callback is passed, so isInitialize stays false until a fetch succeeds.
            APIHelper.GetEquipmentAutoDismantleOption(GetOptionDataSuccess, null);
        }
    }

    private void GetOptionDataSuccess(JSONObject json)
    {
        isInitialize = true;
        DeActiveAllToggle();
        JSONObject option = null;
        // Once the cache holds data it takes precedence over the passed JSON. Only the first
        // server response is read from its result object.
        if(cachedJson.ContainsKey("get_route") || cachedJson.ContainsKey("grade"))
        {
            option = cachedJson;
        }
        else
        {
            option = json.GetObject("result");
        }
        JSONArray routes = option.GetArray("get_route");
        JSONArray grade = option.GetArray("grade");
        // Clearing does not lose the arrays, because routes and grade still reference them, even
        // when option is the cache itself.
        cachedJson.Clear();
        cachedJson.Add("get_route", routes);
        cachedJson.Add("grade", grade);

        if (routes != null)
        {
            // Each route string must be one of the three map keys, because the dictionary indexer
            // runs before RouteToggleCallback's own key check.
            foreach (var route in routes)
            {
                string key = route.Str;
                routeToggles[key].isOn = true;
                RouteToggleCallback(key);
            }
        }
        if (grade != null)
        {
            foreach (var grd in grade)
            {
                // The server's number is truncated to int, so 2 selects TwoGrade.
                int key = (int)grd.Number;
                gradeToggles[key].isOn = true;
                GradeToggleCallback(key);
            }
        }
    }

    /// <summary>
    /// Everything starts off, so any key absent from the option stays unchecked.
    /// </summary>
    private void DeActiveAllToggle()
    {
        foreach(var item in routeToggles)
        {
            item.Value.isOn = false;
            SetToggleState(item.Value);
        }
        foreach(var item in gradeToggles)
        {
            item.Value.isOn = false;
            SetToggleState(item.Value);
        }
    }

    /// <summary>
    /// Syncs one toggle's indicator child with its isOn. It logs and returns for an unknown key, or
    /// when called before Awake has built the maps.
    /// </summary>
    public void RouteToggleCallback(string key)
    {
        if(routeToggles==null || routeToggles.ContainsKey(key) == false)
        {
            Debug.LogError("Invalid Key or Map is null");
            return;
        }
        var target = routeToggles[key];
        SetToggleState(target);
    }

    public void GradeToggleCallback(int key)
    {
        if (gradeToggles == null || gradeToggles.ContainsKey(key) == false)
        {
            Debug.LogError("Invalid Key or Map is null");
            return;
        }
        var target = gradeToggles[key];
        SetToggleState(target);
    }

    /// <summary>
    /// The toggle's first child is shown exactly when the toggle is on, so this must be re-run
    /// after every isOn change.
    /// </summary>
    private void SetToggleState(Toggle toggle)
    {
        toggle.transform.GetChild(0).gameObject.SetActive(toggle.isOn);
    }

    public void ApplyButtonCallback()
    {
        JSONObject json = new JSONObject();

        JSONArray routes = new JSONArray();
        // Only checked toggles are sent, so an empty array means no source or no grade is
        // selected.
        foreach(var route in routeToggles)
        {
            if (route.Value.isOn)
                routes.Add(route.Key);
        }

        JSONArray grade = new JSONArray();
        foreach (var grd in gradeToggles)
        {
            if (grd.Value.isOn)
                grade.Add(grd.Key);
        }

        json.Add("get_route", routes);
        json.Add("grade", grade);

        // The request is skipped only when the serialized text equals the cache's text, which also
        // depends on key and element order.
        if (cachedJson.ToString() == json.ToString())
        {
            SetOptionSuccess(null);
            return;
        }
        // The cache takes the new selection before the server answers. Since both outcomes only
        // close the dialog, the next open shows this selection either way.
        cachedJson = json;
        APIHelper.SetEquipmentAutoDismantleOption(json, SetOptionSuccess, SetOptionFail);
    }

    /// <summary>
    /// Closes without saving; the next Build restores the toggles from the cache.
    /// </summary>
    public void CloseCallback()
    {
        Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.EquipmentAutoDismantleOption);
    }

    private void SetOptionSuccess(JSONObject json)
    {
        Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.EquipmentAutoDismantleOption);
    }

    private void SetOptionFail(JSONObject json)
    {
        Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.EquipmentAutoDismantleOption);
    }
}
