/*
 * Loads research property rows from a comma-separated text resource into a public dictionary keyed
 * by ID. TReasearch_Modifier clones this dictionary and reads its original Count values.
 * LoadAllTable parses only once. An empty numeric cell keeps the field default: Count stays 1 and
 * the other numbers stay 0.
 */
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

	/// <summary>
	/// Rows go into the dictionary passed in; the parameter shadows the field of the same name.
	/// </summary>
	private void parsePropTable(string fileName, ref Dictionary<int, TReasearch_TPropertys> PropsTable)
	{
		TextAsset textAsset = Resources.Load(fileName, typeof(TextAsset)) as TextAsset;
		if (null == textAsset)
		{
			return;
		}
		MemoryStream input = new MemoryStream(textAsset.bytes);
		string[] lines;
		using (StreamReader streamReader = new StreamReader(input))
		{
			// The first line is a header and is discarded.
			streamReader.ReadLine();
			string s = streamReader.ReadToEnd();
			lines = s.Split(new string[]
			{
				Environment.NewLine
			}, StringSplitOptions.None);
		}
		for (int i = 0; i < lines.Length; i++)
		{
			string line = lines[i];
			if (string.IsNullOrEmpty(line))
			{
				continue;
			}
			TReasearch_TPropertys prop = new TReasearch_TPropertys();
			string[] cells = line.Split(new char[]
			{
				this._separator
			});
			// Columns are read at fixed positions 0 to 9, so every row needs ten cells. ID must be
			// present, while cells 1 to 5 may be empty.
			prop.ID = Convert.ToInt32(cells[0]);
			if (string.Empty != cells[1])
			{
				prop.Type = Convert.ToInt32(cells[1]);
			}
			if (string.Empty != cells[2])
			{
				prop.Count = Convert.ToInt32(cells[2]);
			}
			if (string.Empty != cells[3])
			{
				prop.Firsted = Convert.ToInt32(cells[3]);
			}
			if (string.Empty != cells[4])
			{
				prop.ApplyUnit = Convert.ToInt32(cells[4]);
			}
			if (string.Empty != cells[5])
			{
				prop.LevelUnlocked = Convert.ToInt32(cells[5]);
			}
			// An empty list cell leaves null, and "3|7" gives [3, 7]; NextUnlocked below is parsed
			// the same way.
			prop.RemoveIDS = null;
			if (0 < cells[6].Length)
			{
				string[] removeIDs = cells[6].Split(new char[]
				{
					this._separator1
				});
				prop.RemoveIDS = new List<int>();
				for (int j = 0; j < removeIDs.Length; j++)
				{
					int removeID = Convert.ToInt32(removeIDs[j]);
					prop.RemoveIDS.Add(removeID);
				}
			}
			prop.NextUnlocked = null;
			if (0 < cells[7].Length)
			{
				string[] nextIDs = cells[7].Split(new char[]
				{
					this._separator1
				});
				prop.NextUnlocked = new List<int>();
				for (int k = 0; k < nextIDs.Length; k++)
				{
					int nextID = Convert.ToInt32(nextIDs[k]);
					prop.NextUnlocked.Add(nextID);
				}
			}
			prop.ICON = cells[8];
			prop.Name = cells[9];
			// A duplicate ID throws ArgumentException from Dictionary.Add.
			PropsTable.Add(prop.ID, prop);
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
		TReasearch_TPropertys prop;
		if (this.PropsTable.TryGetValue(ID, out prop))
		{
			return prop.ICON;
		}
		// An unknown ID returns an empty string.
		return string.Empty;
	}
}
