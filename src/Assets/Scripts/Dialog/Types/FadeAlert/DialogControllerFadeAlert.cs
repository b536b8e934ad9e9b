/*
 * Shows a text alert that stays fully opaque for the data's wait time, then fades out in Update
 * over one second, invokes the optional callback and pops itself. Build sizes the box from the
 * message's line count and resets the timers. The _faded flag allows the fade only after a Build.
 * Any DialogPush notification closes the alert early through pop.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogControllerFadeAlert : DialogController
{
    public Text TextMessage;
    public Image BackGroundImg;
    public RectTransform AlertRectTransform;

    private float _stackedTime;
    private float _fadeInTime;
    private float _waitTime;

    private bool _faded = false;

    private DialogDataFadeAlert Data { get; set; }

    protected override void Start()
    {
        base.Start();
        Singleton.Normal<NotificationCenter>.Instance.Observe(NotificationCenter.Subject.DialogPush, pop);
    }

    public override void Build(DialogData data)
    {
        if (!(data is DialogDataFadeAlert))
        {
            Debug.LogError("Invalid dialog data!");
            return;
        }
        Data = data as DialogDataFadeAlert;

        TextMessage.text = Data.Message;

        // Each line adds 30 to the height on top of 36 padding, so a two-line message gives a 750
        // by 96 box.
        int lineCount = Data.Message.Split('\n').Length;

        AlertRectTransform.sizeDelta = new Vector2(750, (30 * lineCount) + 36);

        BackGroundImg.color = new Color(1, 1, 1, 1);
        TextMessage.color = new Color(1, 1, 1, 1);
        _faded = true;

        _fadeInTime = 1f;
        _stackedTime = 0;

        _waitTime = Data.WaitTime;
    }

    public void Update()
    {
        // Until the wait runs out, each frame subtracts deltaTime; only after that does FadeIn
        // advance.
        if (_faded && _waitTime <= 0f)
        {
            if (FadeIn(Time.deltaTime))
            {
                if (Data.Callback != null)
                    Data.Callback();

                Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.FadeAlert);
            }
        }
        else
            _waitTime -= Time.deltaTime;
    }

    public bool FadeIn(float dt)
    {
        bool done = false;
        _stackedTime += dt;
        // The background fades from 0.78 rather than the 1 set in Build, so it drops a step on the
        // first fade frame. At 0.5s of the 1s fade, image alpha is 0.39 and text alpha is 0.5.
        float imgAlpha = Mathf.Lerp(.78f, 0, _stackedTime / _fadeInTime);
        float textAlpha = Mathf.Lerp(1f, 0f, _stackedTime / _fadeInTime);
        if (imgAlpha > 0f || textAlpha > 0f)
        {
            BackGroundImg.color = new Color(1, 1, 1, imgAlpha);
            TextMessage.color = new Color(1, 1, 1, textAlpha);
        }
        else
        {
            BackGroundImg.color = Color.clear;
            TextMessage.color = new Color(1, 1, 1, 1);
            // Clearing _faded stops further fading until the next Build sets it again.
            _faded = false;
            done = true;
            _stackedTime = 0;
        }

        return done;
    }
    
    /// <summary>
    /// This runs on every DialogPush notification. The active check keeps an alert that is not
    /// shown from popping the dialog.
    /// </summary>
    public void pop()
    {
        if (gameObject.activeInHierarchy)
        {
            Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.FadeAlert);
        }
    }

    public override void OnClose()
    {
        base.OnClose();
    }
}
