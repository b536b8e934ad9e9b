/*
 * Shows a live countdown to the special shop's next refresh and requests a shop refresh when it
 * runs out. Initiailize stores the refresh time and localized texts, and both it and OnEnable
 * derive the remaining span from server time before starting a coroutine. The coroutine subtracts
 * one second per tick and redraws the label. Once the span turns negative, RefreshShop is notified
 * a single time until Initiailize runs again. OnDisable hides the head and stops the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpecialShopHeadController : MonoBehaviour {
    public GameObject SpecialShopHead;
    public Text Description;
    public Text RemainTime;

    private string _formattedTimeText;
    private System.DateTime _nextRefreshTime;
    /// <summary>
    /// Counted down locally each second rather than re-read from server time.
    /// </summary>
    private System.TimeSpan _renewTimeOffset;

    private Coroutine _currentCoroutine;
    private WaitForSeconds _waitForSeconds = new WaitForSeconds(1f);
    /// <summary>
    /// Set once RefreshShop has been sent, so later ticks do not send it again; only Initiailize
    /// clears it.
    /// </summary>
    private bool _waitRequest = false;
    private bool _isInitialize = false;
    public void Initiailize(System.DateTime refreshTime)
    {
        _waitRequest = false;

        _nextRefreshTime = refreshTime;
        _renewTimeOffset = _nextRefreshTime - ServerTime.RealtimeNow;

        Description.text = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("special_shop_title", "특수 상점의 상품은 상품별로 단 1번만 구매 가능하며\n8시간마다 상품이 재입고 됩니다.");
        _formattedTimeText = Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("special_shop_remain_time", "갱신까지 남은시간 : {0}");

        _isInitialize = true;
        // A coroutine can only start on an active object; otherwise OnEnable starts it from the
        // stored refresh time.
        if(gameObject.activeInHierarchy)
        {
            RenewTime();
            // Stops an earlier countdown so only one coroutine decrements the offset.
            StopUpdateTime();
            _currentCoroutine = StartCoroutine(UpdateRenewTime());
        }
    }

    private void OnEnable()
    {
        SpecialShopHead.SetActive(true);
        if (_isInitialize)
        {
            _renewTimeOffset = _nextRefreshTime - ServerTime.RealtimeNow;
            RenewTime();
            _currentCoroutine = StartCoroutine(UpdateRenewTime());
        }
    }

    private void OnDisable()
    {
        SpecialShopHead.SetActive(false);
        StopUpdateTime();
    }

    IEnumerator UpdateRenewTime()
    {
        while (true)
        {
            yield return _waitForSeconds;
            _renewTimeOffset -= new System.TimeSpan(0, 0, 1);
            RenewTime();
        }
    }

    void RenewTime()
    {
        // For example, 7h 5m 3s renders as 07:05:03; whole days are not shown.
        var formattedTimeText = "{0:00}:{1:00}:{2:00}";
        formattedTimeText = string.Format(formattedTimeText, _renewTimeOffset.Hours, _renewTimeOffset.Minutes, _renewTimeOffset.Seconds);
        if(_renewTimeOffset.TotalMinutes < 0)
        {
            _renewTimeOffset = new System.TimeSpan(0, 0, 0);
            // After the first notification this returns early, so the label keeps its last text.
            if (_waitRequest)
                return;

            Singleton.Normal<NotificationCenter>.Instance.Notify(NotificationCenter.Subject.RefreshShop);
            _waitRequest = true;
        }

        RemainTime.text = string.Format(_formattedTimeText, formattedTimeText);
    }

    void StopUpdateTime()
    {
        if (_currentCoroutine == null)
            return;

        StopCoroutine(_currentCoroutine);
        _currentCoroutine = null;
    }
}
