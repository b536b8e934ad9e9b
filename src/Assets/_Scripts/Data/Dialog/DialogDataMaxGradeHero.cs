/*
 * Data for the max grade dialog: the table id of the hero that reached max grade.
 */
using UnityEngine;

public class DialogDataMaxGradeHero : DialogData
{
    public int HeroMetadataID { get; private set; }

    public DialogDataMaxGradeHero(int metadtaid) : base(DialogType.MaxGradeHero)
    {
        HeroMetadataID = metadtaid;
    }
}
