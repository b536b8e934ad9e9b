using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base for table loaders. Row 0 is the header, row 1 is skipped, and rows from 2 on are checked
/// with VarifyKey and then passed to Parse.
/// </summary>
public abstract class CSVParser
{
	/// <summary>
	/// This buffer is shared by every CommaParser call on this instance, so two loads must not run
	/// on the same parser at the same time.
	/// </summary>
	private System.Text.StringBuilder curElement = new System.Text.StringBuilder (string.Empty);
	protected string[] lines;

	protected string[] _Header;

	protected CSVParser ()
	{
	}

	public void LoadFile (string filePath, bool isCommaParser = false, bool isEliminateBlank = false)
	{
		// The file is read from the csvs bundle and its text goes through the same path as
		// LoadText.
		LoadText (Singleton.MonoBehaviour<BundleManager>.Instance.GetResource<TextAsset> (BundleManager.BundleType.csvs, filePath, string.Empty, true).text, isCommaParser, isEliminateBlank);
	}

	public void LoadText (string tt, bool isCommaParser = false, bool isEliminateBlank = false)
	{
		if (tt != null)
		{
            // Normalizing CRLF first means a single '\n' split works for both line-ending styles.
            string text = tt.Replace ("\r\n", "\n");
            lines = text.Split (new char[] {'\n'});
		}
		
		// If tt is null and no earlier lines are pending, there is nothing to parse. lines is
		// cleared at the end of every load.
		if (this.lines == null)
			return;

		for (int i = 0; i < this.lines.Length; i++) 
		{
            // 마지막 라인에 `\r`이 하나 붙어있는 빈 라인이 존재함.
            // 해당 라인을 제거하기 위한 코드
            string[] words = this.lines [i].Split (new char[] { '\r' });
			// This removes every space, including spaces inside values, so "a b" becomes "ab".
			if (isEliminateBlank) 
			{
				words[0] = System.Text.RegularExpressions.Regex.Replace (words[0], @" ", string.Empty);
			}
			// Only the comma parser honours quotes. A plain split turns a,"b,c" into three cells.
			string[] param = isCommaParser ? CommaParser (words [0]) : words [0].Split (new char[] { ',' });
			// From row 2 on, a row with an empty first cell stops the whole load, so rows after a
			// blank line are never read. Rows 0 and 1 are exempt.
			if(param[0] == string.Empty && i > 1)
			{
				break;
			}
			if(param.Length == 0)
				continue;

			if(ParseData (param, i) == false)
			{
				continue;
			}
		}
		this.lines = null;
	}

	/// <summary>
	/// Quotes switch quoted mode and are dropped from the output. Commas inside quotes stay part of
	/// the value: a,"b,c",d gives a | b,c | d. A trailing comma adds an empty last cell.
	/// </summary>
	private string[] CommaParser (string v)
	{
		List<string> list = new List<string> ();
		curElement.Length = 0;
		bool isAssigned = false;
		for (int index = 0; index < v.Length; index++)
		{
			char c = v [index];
			if (c == '\"')
			{
				isAssigned = !isAssigned;
			} 
			else if (!isAssigned && c == ',')
			{
				list.Add (curElement.ToString ());
				curElement.Length = 0;
			} 
			else
			{
				curElement.Append (c);
			}
		}
		list.Add (curElement.ToString ());
		return list.ToArray ();
	}

	/// <summary>
	/// CSV 데이타 읽기 첫번째 라인을 탐색해 실제 구조체에 값을 채운다
	/// </summary>
	/// <returns><c>true</c>, 정상속성 <c>false</c> 첫번째 라인 키값 불일치</returns>
	/// <param name="inputData">Input data.</param>
	public bool ParseData(string[] inputData, int lineCount)
	{
		// lineCount is the zero-based row index, so 0 is the header row and 1 is the row kept for
		// workers.
		if(lineCount == 0)
		{
			// header
			_Header = inputData;
			return true;
		}
		else if(lineCount < 2)
		{
			// 2줄 (작업자용) 넘어가면 읽지 않음
			return true;
		}

		// key
		if(VarifyKey(inputData[0]) == false)
		{
			// The caller skips the row either way. Returning false only marks that the key was
			// rejected.
			return false;
		}

		Parse(inputData);
		return true;
	}

	// 파싱되기 전 key할당되어 있는 첫번째 라인에 대해 검증
	public virtual bool VarifyKey(string keyValue)
	{
		return true;
	}

	public abstract void LoadFileData ();
	public abstract void Parse (string[] inputData);
}
