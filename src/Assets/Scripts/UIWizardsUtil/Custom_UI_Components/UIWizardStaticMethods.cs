/*
 * Static UI helpers: one sets a font on every public Text field of a script through reflection,
 * and the other parses a string into an enum, ignoring case.
 */
using UnityEngine;
using System.Reflection;
using System;
using UnityEngine.UI;

public static class UIWizardStaticMethods
{
	public static void SetAllFontReflection(MonoBehaviour script, Font f_font )
	{
		FieldInfo[] fields = script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
		
		for(int i=0; i < fields.Length; i++ )
		{
			// Matches the exact type name, so only fields declared as Text itself are changed.
			if(fields[i].FieldType.ToString() == "UnityEngine.UI.Text" )
			{
				((Text)fields[i].GetValue(script)).font = f_font;
			}
		}
	}

    // 해당하는 Enum값이 없으면 throw exception
    public static T ToEnum<T>(this string value)
    {
        return (T)System.Enum.Parse(typeof(T), value, true);
    }
}
