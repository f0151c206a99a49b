/*
 * Reads avatar facade rows from a comma-separated text resource into three static collections: a
 * dictionary by ID, a list in file order for index-based path lookups, and a list kept shuffled
 * for random picks. GetRandomQuality reshuffles that list and returns the first row that meets the
 * quality and is allowed with the given weapon. GetIconPath and GetPrefabPath build resource paths
 * from a row's Name by file-order position. LoadAllTable parses once per IsLoaded flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class TDataTable_FacadeInfo : Singleton<TDataTable_FacadeInfo>
{
	public bool IsLoaded;

	private char _separator = ',';

	private char _separator1 = '|';

	/// <summary>
	/// These collections are static, so they belong to the type rather than to an instance, while
	/// IsLoaded is an instance field.
	/// </summary>
	private static Dictionary<int, TDataTable_FacadeInfo.TDataElem> PropsTable = new Dictionary<int, TDataTable_FacadeInfo.TDataElem>();

	private static List<TDataTable_FacadeInfo.TDataElem> PropsQualityList = new List<TDataTable_FacadeInfo.TDataElem>();

	private static List<TDataTable_FacadeInfo.TDataElem> PropsList = new List<TDataTable_FacadeInfo.TDataElem>();

	private void parsePropTable()
	{
		TextAsset textAsset = Resources.Load("TextAssets/Facade_Tbl", typeof(TextAsset)) as TextAsset;
		if (null == textAsset)
		{
			return;
		}
		MemoryStream input = new MemoryStream(textAsset.bytes);
		string[] lines;
		using (StreamReader streamReader = new StreamReader(input))
		{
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
			TDataTable_FacadeInfo.TDataElem tDataElem = new TDataTable_FacadeInfo.TDataElem();
			string[] cells = line.Split(new char[]
			{
				this._separator
			});
			int column = 0;
			// Column order is ID, Quality, Name, ScaleVal, AttachPosY, AttachScale, UnlockType,
			// UnlockValue, Descrs, then the exclusion list. Convert.ToSingle parses with the
			// current culture, so decimal separators depend on the device locale.
			tDataElem.ID = Convert.ToInt32(cells[column++]);
			tDataElem.Quality = Convert.ToInt32(cells[column++]);
			tDataElem.Name = cells[column++];
			tDataElem.ScaleVal = Convert.ToSingle(cells[column++]);
			tDataElem.AttachPosY = Convert.ToSingle(cells[column++]);
			tDataElem.AttachScale = Convert.ToSingle(cells[column++]);
			tDataElem.UnlockType = Convert.ToInt32(cells[column++]);
			tDataElem.UnlockValue = Convert.ToInt32(cells[column++]);
			tDataElem.Descrs = cells[column++];
			int listColumn = column++;
			// Null means the facade excludes no weapon; GetRandomQuality checks for null before
			// calling Contains.
			tDataElem.ExcludeWeaps = null;
			if (0 < cells[listColumn].Length)
			{
				// For example, "3|7" excludes weapon IDs 3 and 7.
				string[] weapIDs = cells[listColumn].Split(new char[]
				{
					this._separator1
				});
				tDataElem.ExcludeWeaps = new List<int>();
				for (int j = 0; j < weapIDs.Length; j++)
				{
					int weapID = Convert.ToInt32(weapIDs[j]);
					tDataElem.ExcludeWeaps.Add(weapID);
				}
			}
			TDataTable_FacadeInfo.PropsTable.Add(tDataElem.ID, tDataElem);
			TDataTable_FacadeInfo.PropsList.Add(tDataElem);
			TDataTable_FacadeInfo.PropsQualityList.Add(tDataElem);
			// The quality list is reshuffled three times after each row is added, so it ends up in
			// random order.
			for (int pass = 0; pass < 3; pass++)
			{
				RandomUtility.ShuffleList<TDataTable_FacadeInfo.TDataElem>(ref TDataTable_FacadeInfo.PropsQualityList);
			}
		}
	}

	public void LoadAllTable()
	{
		if (!this.IsLoaded)
		{
			this.parsePropTable();
			this.IsLoaded = true;
		}
	}

	public int GetMaxCount()
	{
		return TDataTable_FacadeInfo.PropsList.Count;
	}

	public TDataTable_FacadeInfo.TDataElem GetDB(int ID)
	{
		TDataTable_FacadeInfo.TDataElem result;
		if (TDataTable_FacadeInfo.PropsTable.TryGetValue(ID, out result))
		{
			return result;
		}
		return null;
	}

	public TDataTable_FacadeInfo.TDataElem GetRandomQuality(int needQuality, int currWeap)
	{
		// A positive weapon ID is shifted up by the WEAPON_GLOVES value so it matches the IDs in
		// the exclusion lists; TDataTable_Heros subtracts the same offset from WeaponMastery. Zero
		// or negative IDs pass through unchanged.
		if (0 < currWeap)
		{
			currWeap += (int)EREASEARCH_UPGRADE.WEAPON_GLOVES;
		}
		TDataTable_FacadeInfo.TDataElem chosen = null;
		RandomUtility.ShuffleList<TDataTable_FacadeInfo.TDataElem>(ref TDataTable_FacadeInfo.PropsQualityList);
		for (int i = 0; i < TDataTable_FacadeInfo.PropsQualityList.Count; i++)
		{
			TDataTable_FacadeInfo.TDataElem candidate = TDataTable_FacadeInfo.PropsQualityList[i];
			// Any row at or above the needed quality qualifies, so needQuality 2 accepts quality 2
			// and 3.
			if (needQuality <= candidate.Quality)
			{
				if (candidate.ExcludeWeaps == null || !candidate.ExcludeWeaps.Contains(currWeap))
				{
					chosen = candidate;
					break;
				}
			}
		}
		// Returns null when no row qualifies. A pick is moved to the end of the list, but the next
		// call reshuffles the whole list first, so the same row can be chosen again.
		if (chosen != null)
		{
			TDataTable_FacadeInfo.PropsQualityList.Remove(chosen);
			TDataTable_FacadeInfo.PropsQualityList.Add(chosen);
		}
		return chosen;
	}

	public string GetIconPath(int i)
	{
		// The position wraps around the row count; an empty table throws DivideByZeroException.
		i %= TDataTable_FacadeInfo.PropsList.Count;
		return "Avatars/Icons/" + TDataTable_FacadeInfo.PropsList[i].Name;
	}

	public string GetPrefabPath(int i)
	{
		i %= TDataTable_FacadeInfo.PropsList.Count;
		return "Avatars/Prefabs/" + TDataTable_FacadeInfo.PropsList[i].Name;
	}

	public class TDataElem
	{
		public int ID;

		public int Quality;

		public string Name;

		public string Descrs;

		public float ScaleVal;

		public float AttachPosY;

		public float AttachScale;

		public int UnlockType;

		public int UnlockValue;

		public List<int> ExcludeWeaps;
	}
}
