/// <summary>
/// Stores one double per ability, indexed by the ability enum, in two variants: a one-based set
/// whose entries default to 1 and a zero-based set whose entries default to 0 and are used as
/// bonuses. The arithmetic operators write into their left operand and return it, so a caller who
/// needs the original unchanged must Clone it first. A one-based set multiplied by a zero-based set
/// scales each entry by one plus the bonus, and dividing undoes that. The base class also converts
/// defence to a percentage, rolls a critical multiplier and builds display text.
/// </summary>
[System.Serializable]
public abstract class AbilityStyleBase
{
    public double[] vals;

    protected AbilityStyleBase()
    {
        // Length equals the number of ability enum members, so every member cast to int must fall
        // in 0..count-1 for the indexer, SetStat and Get to work.
        vals = new double[EnumUtility.GetElementCount<AbilityEnums.ABILITY>()];
    }

    public abstract AbilityStyleBase Clone();

    public string ToDefencePct(AbilityEnums.ABILITY type)
    {
        // 방어력 계산공식
        double defValue = this[type];
        // Diminishing curve: defValue 2000 gives 2000/20 = 100, then 100/(100+100) = 0.5, so the
        // result is 50; it approaches 100 as defence grows, and N0 rounds it to a whole number.
        double result = 100 * (1 - (100/ (100 + (defValue / 20))));

        return string.Format("{0}%", result.ToString("N0"));
    }

    public double this[AbilityEnums.ABILITY ability]
    {
        get
        {
            return vals[(int)ability];
        }
        set
        {
            vals[(int)ability] = value;
        }
    }

    public void SetStat(AbilityEnums.ABILITY type, double value)
    {
        vals[(int)type] = value;
    }

    public double GetCiriticalMultiplier()
    {
        double critChance = vals[(int)AbilityEnums.ABILITY.CRITCHANCE];
        // The float overload of Range includes both ends, so rnd can be exactly 0 or 1.
        float rnd = UnityEngine.Random.Range(0f, 1f);

        double percentChance = vals[(int)AbilityEnums.ABILITY.CRITCHANCE] * 0.01f;
        // With CRITCHANCE 25 the threshold is 0.25; a roll at or below it returns CRITDMG scaled
        // by 0.01, so CRITDMG 150 gives 1.5, otherwise 1; a chance of 100 or more always crits.
        if (rnd <= percentChance)
        {
            return vals[(int)AbilityEnums.ABILITY.CRITDMG] * 0.01f;
        }
        return 1;
    }
    public string ConvertToHeroDetailString(string prefix = "", bool killzero = false)
    {
        AbilityEnums.ABILITY[] displayOrder = ConstantValue.AbilityDisplayOrder;
        System.Text.StringBuilder result = new System.Text.StringBuilder();
        for (int i = 0; i < displayOrder.Length; ++i)
        {
            // Writes one line per ability in display order, each followed by a newline including
            // the last; only crit chance, crit damage and evade get a percent suffix.
            result.Append(vals[(int)displayOrder[i]].ToCustomBigNum(killzero, prefix, GetAbilitySuffix(displayOrder[i])));
            result.Append("\n");
        }
        return result.ToString();
    }

    private string GetAbilitySuffix(AbilityEnums.ABILITY abilType)
    {
        switch (abilType)
        {
            case AbilityEnums.ABILITY.CRITCHANCE:
            case AbilityEnums.ABILITY.CRITDMG:
            case AbilityEnums.ABILITY.EVADE:
                return "%";
            default:
                return string.Empty;
        }
    }

    
}


public class AbilityStyleOneBased : AbilityStyleBase
{
    public AbilityStyleOneBased(double initValue = 1)
    {
        for (int i = 0; i < vals.Length; ++i)
            vals[i] = initValue;
    }

    public override AbilityStyleBase Clone()
    {
        AbilityStyleOneBased c = new AbilityStyleOneBased(1);
        // The constructor's filled array is replaced by an exact copy, so the clone shares no
        // storage with this instance.
        c.vals = new double[vals.Length];
        for (int i = 0; i < vals.Length; ++i)
            c.vals[i] = vals[i];
        return c;
    }

    /// <summary>
    /// Adds c2 into c1 entry by entry and returns c1 itself, so a + b changes a; c2 needs at least
    /// as many entries as c1.
    /// </summary>
    public static AbilityStyleOneBased operator +(AbilityStyleOneBased c1, AbilityStyleOneBased c2)
    {
        for (int i = 0; i < c1.vals.Length; ++i)
            c1.vals[i] += c2.vals[i];
        return c1;
    }

    public static AbilityStyleOneBased operator +(AbilityStyleOneBased c1, AbilityStyleZeroBased c2)
    {
        for (int i = 0; i < c1.vals.Length; ++i)
            c1.vals[i] += c2.vals[i];
        return c1;
    }

    public static AbilityStyleOneBased operator -(AbilityStyleOneBased c1, AbilityStyleOneBased c2)
    {
        for (int i = 0; i < c1.vals.Length; ++i)
            c1.vals[i] -= c2.vals[i];
        return c1;
    }

    public static AbilityStyleOneBased operator *(AbilityStyleOneBased c1, double c2)
    {
        for (int i = 0; i < c1.vals.Length; ++i)
            c1.vals[i] *= c2;
        return c1;
    }

    public static AbilityStyleOneBased operator *(AbilityStyleOneBased c1, AbilityStyleOneBased c2)
    {
        for (int i = 0; i < c1.vals.Length; ++i)
            c1.vals[i] *= c2.vals[i];
        return c1;
    }

    public double Get(AbilityEnums.ABILITY type)
    {
        return vals[(int)type];
    }

    public AbilityStyleOneBased MulHpAtk(double modValue)
    {
        // Scales only ATK and HP in place and returns this for chaining.
        this[AbilityEnums.ABILITY.ATK] *= modValue;
        this[AbilityEnums.ABILITY.HP] *= modValue;
        return this;
    }
}



public class AbilityStyleZeroBased : AbilityStyleBase
{
    public AbilityStyleZeroBased(double initValue = 0)
    {
        for (int i = 0; i < vals.Length; ++i)
            vals[i] = initValue;
    }

    public override AbilityStyleBase Clone()
    {
        AbilityStyleZeroBased c = new AbilityStyleZeroBased(0);
        c.vals = new double[vals.Length];
        for (int i = 0; i < vals.Length; ++i)
            c.vals[i] = vals[i];
        return c;
    }

    public static AbilityStyleZeroBased operator +(AbilityStyleZeroBased c1, AbilityStyleZeroBased c2)
    {
        for (int i = 0; i < c1.vals.Length; ++i)
            c1.vals[i] += c2.vals[i];
        return c1;
    }
    public static AbilityStyleZeroBased operator *(AbilityStyleZeroBased c1, double c2)
    {
        for (int i = 0; i < c1.vals.Length; ++i)
            c1.vals[i] *= c2;
        return c1;
    }

    public static AbilityStyleOneBased operator *(AbilityStyleOneBased c1, AbilityStyleZeroBased c2)
    {
        // ATK 100 with a bonus of 0.2 becomes 100 * 1.2 = 120, written into c1.
        for (int i = 0; i < c1.vals.Length; ++i)
            c1.vals[i] *= (1 + c2.vals[i]);
        return c1;
    }

    public static AbilityStyleOneBased operator /(AbilityStyleOneBased c1, AbilityStyleZeroBased c2)
    {
        // Inverse of the multiply above: 120 / (1 + 0.2) gives back 100.
        for (int i = 0; i < c1.vals.Length; ++i)
            c1.vals[i] = c1.vals[i] / (1 + c2.vals[i]);
        return c1;
    }
    public AbilityStyleZeroBased MulHpAtk(double modValue)
    {
        this[AbilityEnums.ABILITY.ATK] *= modValue;
        this[AbilityEnums.ABILITY.HP] *= modValue;
        return this;
    }
}
