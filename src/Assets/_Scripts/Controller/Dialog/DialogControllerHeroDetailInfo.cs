/*
 * Hero detail info dialog controller; Build accepts any data and does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogControllerHeroDetailInfo : DialogController
{
    public override void Build(DialogData data)
    {
    }
}
