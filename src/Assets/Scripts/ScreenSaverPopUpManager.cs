/*
 * Shows a screen saver popup after 60 seconds with no new touch while the mode is enabled, and
 * keeps the on/off choice in PlayerPrefs. Each new touch restarts the wait and closes a popup that
 * is already showing. Initialize loads the saved setting once.
 */
using UnityEngine;
using System.Collections;

public class ScreenSaverPopUpManager : Singleton.MonoBehaviour<ScreenSaverPopUpManager>
{
    #region private member

    private bool _activeScreenSaveMode;

    /// <summary>
    /// Initialize builds _wait from this value, so changes made afterwards have no effect.
    /// </summary>
    private float _targetSecond = 60.0f;
    private bool _touch;
    private WaitForSeconds _wait;
    private bool isInitialize;

    #endregion

    #region Properties

    public bool ActiveScreenSaveMode
    {
        get { return _activeScreenSaveMode; }
        set
        {
            _activeScreenSaveMode = value;

            // Saved as a float, 1 or 0, matching how Initialize reads it back.
            PlayerPrefs.SetFloat("ACTIVE_SCREEN_SAVE_MODE", _activeScreenSaveMode == true ? 1 : 0);

            if (_activeScreenSaveMode == true)
            {
                StopAllCoroutines();
                StartCoroutine(this.PushScreenSaver());
            }
            else
            {
                StopAllCoroutines();
            }
        }
    }

    private bool Touch
    {
        set
        {
            // Only the change from no touch to touch resets, so holding a finger does not restart
            // the timer every frame.
            if (value != this._touch && value == true)
            {
                ResetCoroutine();
            }

            this._touch = value;
        }
    }

    #endregion

    #region public method

    public void Initialize()
    {
        // Runs once; later calls return without reloading the setting.
        if (isInitialize == true)
        {
            return;
        }
        else
        {
            isInitialize = true;
        }

        _wait = new WaitForSeconds(_targetSecond);
        _activeScreenSaveMode = PlayerPrefs.GetFloat("ACTIVE_SCREEN_SAVE_MODE", 0) == 1;
        if (_activeScreenSaveMode == true)
        {
            StartCoroutine(PushScreenSaver());
        }
    }

    #endregion

    #region private method

    protected void OnDestroy()
    {
        StopAllCoroutines();
    }

    private IEnumerator PushScreenSaver()
    {
        if (_activeScreenSaveMode == true)
        {
            // Waits a single period. After the popup is pushed, no further popup appears until the
            // next touch or a re-enable restarts this routine.
            yield return _wait;

            if (Singleton.Normal<DialogManager>.Instance.CheckDialogTypeActive(DialogType.ScreenSaverPopUp) == false)
            {
                Singleton.Normal<DialogManager>.Instance.PushFirst(new DialogDataScreenSaverPopUp());
            }
        }
    }

    private void Update()
    {
        if (Input.touchCount != 0)
        {
            this.Touch = true;
        }
        else
        {
            this.Touch = false;
        }
    }

    private void ResetCoroutine()
    {
        // Restarts the wait from zero and closes a popup that is already showing.
        StopAllCoroutines();
        StartCoroutine(this.PushScreenSaver());
        if (Singleton.Normal<DialogManager>.Instance.CheckDialogTypeActive(DialogType.ScreenSaverPopUp))
        {
            Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.ScreenSaverPopUp);
        }
    }

    #endregion
}
