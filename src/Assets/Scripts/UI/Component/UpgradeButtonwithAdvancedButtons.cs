/*
 * A Button that reveals extra upgrade buttons after rapid repeated clicks. The first click starts
 * a coroutine that counts ClickCountResetTime down in one-second steps and clears the click count
 * when it runs out. Every later click restarts both timers, and a click that arrives when the
 * count is already above 2 (the fourth in a row) shows the advanced buttons. A second coroutine
 * hides them once AdvancedButtonsActivationTime has counted down, and further clicks keep
 * extending it. Reset must be called to supply the buttons and both times, since the properties
 * have private setters.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

public class UpgradeButtonwithAdvancedButtons : Button
{
    public GameObject[] UpgradeButtons;

    public float ClickCountResetTime { get; private set; }

    public float AdvancedButtonsActivationTime { get; private set; }

    int _clickedCount = 0;
    float _clickedCountResetTimer = 0.0f;
    bool _advancedButtonsOn = false;
    float _advancedButtonsActivateTimer = 0.0f;

    protected override void OnEnable()
    {
        base.OnEnable();

        _clickedCount = 0;
        _advancedButtonsOn = false;
    }

    public void Reset(GameObject[] AdvancedButtons, float countreset, float buttonreset)
    {
        this.UpgradeButtons = AdvancedButtons;
        this.ClickCountResetTime = countreset;
        this.AdvancedButtonsActivationTime = buttonreset;

        // Reset hides every advanced button straight away.
        for (int i = 0; i < UpgradeButtons.Length; i++)
        {
            UpgradeButtons[i].SetActive(false);
        }
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);

        if (!IsActive() || !IsInteractable())
            return;

        if (_clickedCount == 0)
        {
            _clickedCountResetTimer = ClickCountResetTime;
            _advancedButtonsActivateTimer = AdvancedButtonsActivationTime;
            StartCoroutine(ResetClickCountByTimer());
        }
        else
        {
            _clickedCountResetTimer = ClickCountResetTime;
            _advancedButtonsActivateTimer = AdvancedButtonsActivationTime;
            if (_clickedCount > 2)
            {
                OnActivateAdvancedButtons();
            }
        }

        _clickedCount++;
    }

    public void OnActivateAdvancedButtons()
    {
        if (_advancedButtonsOn == true)
        {
            _advancedButtonsActivateTimer = AdvancedButtonsActivationTime;
        }
        else
        {
            _advancedButtonsOn = true;

            _advancedButtonsActivateTimer = AdvancedButtonsActivationTime;

            for (int i = 0; i < UpgradeButtons.Length; i++)
            {
                UpgradeButtons[i].SetActive(true);
            }

            StartCoroutine(DeactivateAdvancedButtonsByTimer());
        }
    }

    IEnumerator ResetClickCountByTimer()
    {
        while (_clickedCountResetTimer > 0.0f)
        {
            // The timer is checked in whole-second steps, so a reset time of 2.5 ends after 3
            // seconds. A click that refills the shared field keeps this loop running.
            yield return new WaitForSeconds(1.0f);

            _clickedCountResetTimer -= 1.0f;
        }

        _clickedCount = 0;
    }

    IEnumerator DeactivateAdvancedButtonsByTimer()
    {
        while (_advancedButtonsActivateTimer > 0.0f)
        {
            yield return new WaitForSeconds(1.0f);

            _advancedButtonsActivateTimer -= 1.0f;
        }

        for (int i = 0; i < UpgradeButtons.Length; i++)
        {
            UpgradeButtons[i].SetActive(false);
        }

        _advancedButtonsOn = false;
        _clickedCount = 0;
        // StopAllCoroutines also stops the click-count timer coroutine, which is why _clickedCount
        // is cleared here directly.
        StopAllCoroutines();
    }
}
