/*
 * Builds display strings: JSON escaping helpers, equipment stat lines, equipment names with class
 * restrictions, and small formats for levels, times, guild data and counts. Most stat text comes
 * from a localization key made of "format_" plus a lowercased type name, and string.Format fills
 * the value into its localized pattern. GetEquipmentStats is the shared loop behind the equipment
 * stat methods.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;

using UnityEngine;
using static CSVData;



public static class StringFormatter
{
    public static string ToJsonType(this string value)
    {
        // Escapes quotes and turns each newline into the literal characters
        // backslash-r-backslash-n. ToViewType reverses both replacements.
        return value.Replace("\"", "\\\"").Replace("\n", "\\r\\n");
    }

    public static string ToViewType(this string value)
    {
        return value.Replace("\\\"", "\"").Replace("\\r\\n", "\n");
    }

    public static string GetEquipmentBasicStats(EquipmentData data, string separator)
    {
        // Basic stats use the table's ability types as keys and GetTotalValue for the number at
        // the same index.
        return GetEquipmentStats(data.tableData.BasicAbilityType.Length, i => data.tableData.BasicAbilityType[i].ToString().ToLower(), i => data.GetTotalValue(i), separator);
    }

    public static string GetEquipmentAdditionalStats(EquipmentData data, string separator)
    {
        return GetEquipmentStats(data.AdditionalOptions.Length, i => "additional_" + data.AdditionalOptions[i].Type.ToString().ToLower(), i => data.AdditionalOptions[i].Value, separator);
    }

    public static string GetEquipmentAdditionalStat(EquipmentData data, int metaDataId)
    {
        // Only the first option with the given MetadataID is formatted. If nothing matches, an
        // error is logged and an empty string is returned.
        var option = data.AdditionalOptions.Where(i => i.MetadataID == metaDataId).FirstOrDefault();
        if (option == null)
        {
            Debug.LogErrorFormat("Invalid MetaDataId : {0}", metaDataId);
            return string.Empty;
        }
        return GetEquipmentStats(1, i => "additional_" + option.Type.ToString().ToLower(), i => option.Value, string.Empty);
    }

    public static string GetEquipmentAdditionalMinMax(CSVData.AdditionalOptionData data)
    {
        // The localized pattern receives the minimum as {0} and the maximum as {1}.
        var format = LanguageManagerExtension.ToLocalized("format_additional_" + data.Type.ToString().ToLower() + "_min_max", string.Empty);
        return string.Format(format, data.ValueMin, data.ValueMax);
    }

    public static string GetEquipmentFullName(EquipmentData data)
    {
        // The result is the localized name, a newline, then the localized class names in
        // parentheses, such as "Name\n(A, B)" for two classes. An empty restriction list gives
        // "()".
        var builder = new StringBuilder();
        builder = builder.Append(LanguageManagerExtension.ToLocalized(data.tableData.Name, string.Empty));
        builder = builder.Append("\n");
        builder = builder.Append("(");
        for (var i = 0; i < data.tableData.ClassRestrict.Length; i++)
        {
            var stat = data.tableData.ClassRestrict[i];
            builder = builder.Append(LanguageManagerExtension.ToLocalized(stat.ToString().ToLower(), string.Empty));
            if (i < data.tableData.ClassRestrict.Length - 1)
            {
                builder = builder.Append(", ");
            }
        }
        builder = builder.Append(")");
        return builder.ToString();
    }

    private static string GetEquipmentStats(int length, Func<int, string> typeGetter, Func<int, double> valueGetter, string separator)
    {
        var builder = new StringBuilder();
        // Each stat is followed by the separator, and the trailing separator is removed once at
        // the end. With length 0 nothing is appended and an empty string is returned.
        for (int i = 0; i < length; i++)
        {
            string type = "format_" + typeGetter(i);
            var value = valueGetter(i);
            var format = string.Format(LanguageManagerExtension.ToLocalized(type, string.Empty), value);
            builder = builder.Append(format);
            builder = builder.Append(separator);
        }
        if(builder.Length > 0)
        {
            // With separator "\n" and two stats, "Atk 5\nDef 3\n" becomes "Atk 5\nDef 3".
            builder = builder.Remove(builder.Length - separator.Length, separator.Length);
        }
        return builder.ToString();
    }
    
    public static string FormatLevel(int level)
    {
        return string.Format("Lv.{0}", level);
    }

    public static string FormatPercent(int percent)
    {
        return string.Format("{0}%", percent);
    }

    public static string FormatSlash(string left, string right)
    {
        return string.Format("{0}/{1}", left, right);
    }

    public static string FormatComma(string left, string right)
    {
        return string.Format("{0},{1}", left, right);
    }
    
    public static string FormatRanking(int ranking)
    {
        return string.Format("Ranking : {0}", ranking);
    }

    public static string FormatPlus(int count)
    {
        return string.Format("+{0}", count);
    }

    public static string FormatTimeAgo(TimeSpan time)
    {
        string format = null;
        int value = 0;

        // Picks the largest unit whose total exceeds 1 and shows only that component. For example,
        // 1 day 3 hours has TotalDays 1.125 and shows Days = 1, and 90 minutes has TotalHours 1.5
        // and shows Hours = 1.
        if (time.TotalDays > 1)
        {
            format = LanguageManagerExtension.ToLocalized("format_day_ago", "{0}일 전");
            value = time.Days;
        }
        else if (time.TotalHours > 1)
        {
            format = LanguageManagerExtension.ToLocalized("format_hour_ago", string.Empty);
            value = time.Hours;
        }
        else if (time.TotalMinutes > 1)
        {
            format = LanguageManagerExtension.ToLocalized("format_minute_ago", string.Empty);
            value = time.Minutes;
        }
        else
        {
            format = LanguageManagerExtension.ToLocalized("format_second_ago", string.Empty);
            value = time.Seconds;
        }
        return string.Format(format, value);
    }

    public static string FormatTime(DateTime time)
    {
        // Zero-pads every field after the year and uses the DateTime's own fields with no time
        // zone change, so month 3, day 2 at 9:05:07 gives "-03-02 09:05:07" after the year.
        string result = string.Format("{0}-{1:00}-{2:00} {3:00}:{4:00}:{5:00}" 
                                       , time.Year
                                       , time.Month  
                                       , time.Day    
                                       , time.Hour   
                                       , time.Minute 
                                       , time.Second);


        return result;
    }

    public static string FormatGuildJoinCondtion(int stage)
    {
        string format = LanguageManagerExtension.ToLocalized("format_guild_join_condition", string.Empty);
        return string.Format(format, stage);
    }

    public static string FormatGuildMemberCount(int memberCount)
    {
        string format = "{0}/{1}";
        // The denominator is the CSVData constant guild_member_default_amount, so the result is
        // "12/30" when that constant is 30.
        return string.Format(format, memberCount, Singleton.Normal<CSVData>.Instance.GetConstantValue<int>( "guild_member_default_amount", string.Empty));
    }

    public static string FormatGuildExp(int currentLevel, double exp)
    {
        double curLevelExp = exp;
        // The target is the offset experience for the next level, so level 4 with exp 1500 shows
        // "1500/" followed by the level-5 value.
        int nextLevelExp = Singleton.Normal<CSVData>.Instance.GetGuildOffestExpByLevel(currentLevel + 1);

        return FormatSlash(curLevelExp.ToString(), nextLevelExp.ToString());
    }

    public static string FormatGuildArtifactOption(List<GuildArtifactOptionData> options)
    {
        // Options are joined with newlines, with none after the last one. An empty list gives an
        // empty string.
        string str = string.Empty;
        for(int i = 0; i < options.Count; i++)
        {
            var option = options[i];
            
            string format = "format_" + option.MetaData.Type.ToString().ToLower();
            string formStr = string.Format(LanguageManagerExtension.ToLocalized(format, string.Empty), option.Value);
            if(i != options.Count - 1)
            {
                formStr += "\n";
            }
            str += formStr;
        }
        return str;
    }
}
