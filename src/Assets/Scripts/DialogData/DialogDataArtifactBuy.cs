/*
 * Opens the artifact shop dialog and holds an optional callback that takes an int.
 */
using UnityEngine;
using System;

public class DialogDataArtifactBuy : DialogData
{
    public DialogDataArtifactBuy(Action<int> callback = null) : base(DialogType.ArtifactBuy)
    {
        Callback = callback;
    }

    public Action<int> Callback { get; private set; }
}
