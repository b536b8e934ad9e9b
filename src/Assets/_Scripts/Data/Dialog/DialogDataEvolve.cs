/*
 * Data for the evolve dialog: the table id of the hero before evolving.
 */
using UnityEngine;

public class DialogDataEvolve : DialogData
{
    public int previousTableId { get; private set; }

    public DialogDataEvolve(int previousTableid) : base(DialogType.Evolve)
    {
        previousTableId = previousTableid;
    }
}
