/*
 * Plays the rebirth animation and passes its stages to the callbacks in the dialog data. Build
 * fires the animator trigger only once for each data instance and holds the dialog open. The
 * OnAni_ methods call whichever callbacks were supplied, and OnAni_Disabler releases the hold,
 * pops the dialog and hides it.
 */
using UnityEngine;

public class DialogControllerRebirthAniatmion : DialogController
{
    DialogDataRebirthAnimation _data;
    private const string execute = "execute";
    public override void Build(DialogData data)
    {
        if (data is DialogDataRebirthAnimation == false)
        {
            return;
        }

        _data = data as DialogDataRebirthAnimation;
        // The data's flag is cleared at once, so rebuilding the dialog with the same data does not
        // restart the animation.
        if (_data.bInitalized)
        {
            _data.bInitalized = false;
            IsHolding = true;
            GetComponent<Animator>().SetTrigger(execute);
        }
        // The scale is reset on every Build, including rebuilds that do not restart the animation.
        transform.localScale = new Vector3(145f, 145f, 145f);
    }

    public void OnAni_CallBackFadeinStart()
    {
        if (_data.CallBackFadeinStart != null)
        {
            _data.CallBackFadeinStart();
        }
    }

    public void OnAni_CallbackFadeInMost()
    {
        if (_data.CallbackFadeInMost != null)
        {
            _data.CallbackFadeInMost();
        }
    }

    public void OnAni_CallbackAfterAnimation()
    {
        if (_data.CallbackAfterAnimation != null)
        {
            _data.CallbackAfterAnimation();
        }
    }

    /// <summary>
    /// This is the only place that releases the hold set in Build.
    /// </summary>
    public void OnAni_Disabler()
    {
        IsHolding = false;
        Singleton.Normal<DialogManager>.Instance.PopTargetedDialogOnce(DialogType.RebirthAnimation);
        gameObject.SetActive(false);
    }
}
