using System;

/// <summary>The hit result table's UNCONTROLLED: immunity to every crowd control for a while (its status, STATUS_EFFECTS.UNCONTROLLED, made as IMMUNE's).</summary>
[Serializable]
public class HitDataUncontrolledByCC : HitDataImmune
{
}
