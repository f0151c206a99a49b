using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class TDataTable_Reasearch : Singleton<TDataTable_Reasearch>
{
	public bool IsLoaded;

	public Dictionary<int, TReasearch_TPropertys> PropsTable = new Dictionary<int, TReasearch_TPropertys>();

	private char _separator = ',';

	private char _separator1 = '|';

	private void parsePropTable(string fileName, ref Dictionary<int, TReasearch_TPropertys> PropsTable)
	{
		TextAsset textAsset = Resources.Load(fileName, typeof(TextAsset)) as TextAsset;
		if (null == textAsset)
		{
			return;
		}
		MemoryStream input = new MemoryStream(textAsset.bytes);
		string[] array;
		using (StreamReader streamReader = new StreamReader(input))
		{
			streamReader.ReadLine();
			string s = streamReader.ReadToEnd();
			array = s.Split(new string[]
			{
				Environment.NewLine
			}, StringSplitOptions.None);
		}
		for (int i = 0; i < array.Length; i++)
		{
			string text = array[i];
			if (string.IsNullOrEmpty(text))
			{
				continue;
			}
			TReasearch_TPropertys tReasearch_TPropertys = new TReasearch_TPropertys();
			string[] array2 = text.Split(new char[]
			{
				this._separator
			});
			tReasearch_TPropertys.ID = Convert.ToInt32(array2[0]);
			if (string.Empty != array2[1])
			{
				tReasearch_TPropertys.Type = Convert.ToInt32(array2[1]);
			}
			if (string.Empty != array2[2])
			{
				tReasearch_TPropertys.Count = Convert.ToInt32(array2[2]);
			}
			if (string.Empty != array2[3])
			{
				tReasearch_TPropertys.Firsted = Convert.ToInt32(array2[3]);
			}
			if (string.Empty != array2[4])
			{
				tReasearch_TPropertys.ApplyUnit = Convert.ToInt32(array2[4]);
			}
			if (string.Empty != array2[5])
			{
				tReasearch_TPropertys.LevelUnlocked = Convert.ToInt32(array2[5]);
			}
			tReasearch_TPropertys.RemoveIDS = null;
			if (0 < array2[6].Length)
			{
				string[] array3 = array2[6].Split(new char[]
				{
					this._separator1
				});
				tReasearch_TPropertys.RemoveIDS = new List<int>();
				for (int j = 0; j < array3.Length; j++)
				{
					int item = Convert.ToInt32(array3[j]);
					tReasearch_TPropertys.RemoveIDS.Add(item);
				}
			}
			tReasearch_TPropertys.NextUnlocked = null;
			if (0 < array2[7].Length)
			{
				string[] array4 = array2[7].Split(new char[]
				{
					this._separator1
				});
				tReasearch_TPropertys.NextUnlocked = new List<int>();
				for (int k = 0; k < array4.Length; k++)
				{
					int item2 = Convert.ToInt32(array4[k]);
					tReasearch_TPropertys.NextUnlocked.Add(item2);
				}
			}
			tReasearch_TPropertys.ICON = array2[8];
			tReasearch_TPropertys.Name = array2[9];
			PropsTable.Add(tReasearch_TPropertys.ID, tReasearch_TPropertys);
		}
	}

	public void LoadAllTable()
	{
		if (!this.IsLoaded)
		{
			this.parsePropTable("TextAssets/Reasearch_Tbl", ref this.PropsTable);
			this.IsLoaded = true;
		}
	}

	public string GetIcon(int ID)
	{
		TReasearch_TPropertys tReasearch_TPropertys;
		if (this.PropsTable.TryGetValue(ID, out tReasearch_TPropertys))
		{
			return tReasearch_TPropertys.ICON;
		}
		return string.Empty;
	}
}
