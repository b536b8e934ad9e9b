using System.Collections.Generic;

public partial class CSVData
{
	/// <summary>One text in every language: a column a language (english, korean, ...); a language without its text
	/// shows the English one.</summary>
	public class StringData
	{
		public string Id;
		public string Korean;
		public string English;
		public string Japanese;
		public string ChineseSimplified;
		public string ChineseTraditional;
		public string Thai;
		public string Indonesia;

		public string this[LanguageManager.Language language]
		{
			get
			{
				string text;
				switch (language)
				{
					case LanguageManager.Language.KOREAN: text = Korean; break;
					case LanguageManager.Language.JAPANESE: text = Japanese; break;
					case LanguageManager.Language.CHINESE_SIMPLIFIED: text = ChineseSimplified; break;
					case LanguageManager.Language.CHINESE_TRADITIONAL: text = ChineseTraditional; break;
					case LanguageManager.Language.THAI: text = Thai; break;
					case LanguageManager.Language.INDONESIA: text = Indonesia; break;
					default: text = English; break;
				}
				return string.IsNullOrEmpty(text) ? English : text;
			}
		}
	}

	/// <summary>The string table comes from Resources (csvs/string_data), through LanguageManager.SetTexts.</summary>
	[Table("string", Bundled = false)]
	private Dictionary<string, StringData> _stringDatas = new Dictionary<string, StringData>();

	public Dictionary<string, StringData> StringDatas
	{
		get { return _stringDatas; }
	}
}
