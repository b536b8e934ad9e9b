/*
 * Fades an Image from one color to another and back in real time. Build checks the dialog data and
 * starts a coroutine that fades in, pauses, fires a callback, fades back, clears the image, fires
 * a second callback and pops the EffectFadeIO dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class DialogControllerEffectFadeIO : DialogController
{
    public Image FadeImage;

    private DialogDataEffectFadeIO _data;
    private IEnumerator _fadeInOutSequence;

    public override void OnClose()
    {
        base.OnClose();
        FadeImage.color = Color.clear;
    }

    public override void Build(DialogData data)
    {
        if (!(data is DialogDataEffectFadeIO))
        {
            Debug.LogError("Invalid dialog data!");
            return;
        }

        _data = data as DialogDataEffectFadeIO;

        // Unflagged data only clears the image. A flagged request is used up by resetting
        // IsInitalized, so a later Build with the same object starts no new fade.
        if (_data.IsInitalized == false)
        {
            FadeImage.color = Color.clear;
            return;
        }

        _data.IsInitalized = false;

        // Stops any running sequence so two coroutines never write FadeImage.color at once.
        if (_fadeInOutSequence != null)
        {
            StopCoroutine(_fadeInOutSequence);
            _fadeInOutSequence = null;
        }

        // In inverse mode the fade runs from TargetColor to clear and back.
        _fadeInOutSequence = _data.IsInverse ? FadeInOutSequence(_data.TargetColor, Color.clear) : FadeInOutSequence(_data.StartColor, _data.TargetColor);

        StartCoroutine(_fadeInOutSequence);
    }

    private IEnumerator FadeInOutSequence(Color startColor, Color endColor)
    {
        FadeImage.color = startColor;
        var elapsedTime = 0.0f;
        // Real time keeps the pace when Time.timeScale is 0. For example, with FadeOutTime 0.5, at
        // 0.25 s the Lerp factor is 0.5.
        var coroutineStartTime = Time.realtimeSinceStartup;

        while (elapsedTime < _data.FadeOutTime)
        {
            FadeImage.color = Color.Lerp(startColor, endColor, elapsedTime / _data.FadeOutTime);
            elapsedTime = Time.realtimeSinceStartup - coroutineStartTime;
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSecondsRealtime(_data.FadePauseTime);

        // This callback runs while the image still shows endColor.
        if (_data.FadeOutFinishCallBack != null)
            _data.FadeOutFinishCallBack();

        coroutineStartTime = Time.realtimeSinceStartup;
        elapsedTime = 0.0f;
        while (elapsedTime < _data.FadeInTime)
        {
            FadeImage.color = Color.Lerp(endColor, startColor, elapsedTime / _data.FadeInTime);
            elapsedTime = Time.realtimeSinceStartup - coroutineStartTime;
            yield return new WaitForEndOfFrame();
        }

        FadeImage.color = Color.clear;

        if (_data.FadeInFinishCallBack != null)
            _data.FadeInFinishCallBack();


        Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.EffectFadeIO);
    }
}
