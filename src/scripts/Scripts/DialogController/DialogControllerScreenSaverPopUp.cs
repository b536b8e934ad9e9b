/*
 * Runs a screen-saver dialog that spawns moving text copies inside its first child panel. Build
 * accepts only DialogDataScreenSaverPopUp, moves the dialog to the top of its siblings and
 * computes how far the text may travel. If the manager reports screen-save mode as active, a
 * coroutine spawns a new text whenever the list of live texts is empty. OnClose stops that
 * coroutine, then stops and destroys every spawned text and empties the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogControllerScreenSaverPopUp : DialogController
{
    public ScreenSaverPopText ScreenSaverText;
    public List<ScreenSaverPopText> PopTexts;

    private DialogDataScreenSaverPopUp _data;

    private RectTransform _imagePanel;
    private WaitForSeconds _wait;
    private float _maxX = 0;
    private float _maxY = 0;
    private float _speed = 3f;

    public override void Build(DialogData data)
    {
        if ((data is DialogDataScreenSaverPopUp) == false)
            return;

        // As last sibling, this dialog is drawn above its siblings in the UI hierarchy.
        transform.SetAsLastSibling();
        _data = data as DialogDataScreenSaverPopUp;
        Initialize();
    }

    void Initialize()
    {
        PopTexts = new List<ScreenSaverPopText>();
        // Spawned texts are parented to this first child, and its rect bounds their travel.
        _imagePanel = transform.GetChild(0).GetComponent<RectTransform>();

        // Half of the spare space on each axis: an 800-wide panel with 200-wide text gives 300, so
        // the text can move 300 either way from the panel centre.
        _maxX = (_imagePanel.rect.width - ScreenSaverText.GetComponent<RectTransform>().rect.width) / 2;
        _maxY = (_imagePanel.rect.height - ScreenSaverText.GetComponent<RectTransform>().rect.height) / 2;

        if (Singleton.MonoBehaviour<ScreenSaverPopUpManager>.Instance.ActiveScreenSaveMode)
            StartCoroutine(Process());
    }

    IEnumerator Process()
    {
        while (true)
        {
            yield return _wait;

            // A new text spawns only while the list is empty.
            if (PopTexts.Count == 0)
                PopText();

            yield return null;
        }
    }

    public void PopText()
    {
        var text = Instantiate(ScreenSaverText);
        text.transform.SetParent(_imagePanel);
        text.transform.localPosition = Vector3.zero;
        text.transform.localScale = Vector3.one;

        // Each text receives this controller and the travel limits, so its motion is driven by the
        // text itself.
        text.Initialize(this, _maxX, _maxY, _speed);
        PopTexts.Add(text);
    }

    public override void OnClose()
    {
        base.OnClose();
        transform.SetAsLastSibling();

        //Dialog 끌때 진행되고 있는 코루틴은 죽이기
        StopAllCoroutines();
        //중지시킨 코루틴들이 ref로 참조하던것들 다 제거
        foreach (var text in PopTexts)
        {
            text.StopAllCoroutines();
            Destroy(text.gameObject);
        }
        PopTexts.Clear();
    }
}

public class DialogDataScreenSaverPopUp : DialogData
{
    public DialogDataScreenSaverPopUp() : base(DialogType.ScreenSaverPopUp)
    {
    }
}
