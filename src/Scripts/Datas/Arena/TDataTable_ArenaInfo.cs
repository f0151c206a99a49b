/*
 * Reads arena rows from a comma-separated text resource, skipping the header, into a dictionary
 * keyed by ID and a list kept in file order. A third list holds, for each arena, the index of the
 * map sprite to show. RandomMapIDS and ChooseBestMapIDS rewrite those indices, and GetElems reads
 * them, so one of them should run before GetElems for the sprite to vary. GetGameStar counts how
 * many star thresholds a score reaches. LoadAllTable parses only once, guarded by IsLoaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class TDataTable_ArenaInfo : Singleton<TDataTable_ArenaInfo>
{
	public bool IsLoaded;

	private char _separator = ',';

	private char _separator1 = '|';

	private Dictionary<int, TDataTable_ArenaInfo.TDataElem> PropsTable = new Dictionary<int, TDataTable_ArenaInfo.TDataElem>();

	private List<TDataTable_ArenaInfo.TDataElem> ElemLists = new List<TDataTable_ArenaInfo.TDataElem>();

	/// <summary>
	/// Entry i belongs to ElemLists[i]; every entry starts at 0, so the first sprite is used until
	/// an index is re-rolled.
	/// </summary>
	private List<int> ElemRndIDs = new List<int>();

	private void parsePropTable()
	{
		TextAsset textAsset = Resources.Load("TextAssets/DataArena_Tbl", typeof(TextAsset)) as TextAsset;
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
			// Rows are split on Environment.NewLine, so the asset's line endings must match the
			// running platform for each row to become its own entry.
			lines = s.Split(new string[]
			{
				Environment.NewLine
			}, StringSplitOptions.None);
		}
		for (int i = 0; i < lines.Length; i++)
		{
			string line = lines[i];
			// Blank lines, such as the one left after a trailing newline, are skipped.
			if (string.IsNullOrEmpty(line))
			{
				continue;
			}
			TDataTable_ArenaInfo.TDataElem tDataElem = new TDataTable_ArenaInfo.TDataElem();
			string[] cells = line.Split(new char[]
			{
				this._separator
			});
			// Expected columns are ID, Name, sprite list, RGB, IsLocked, six star thresholds,
			// description and unlock value, which is 13 cells; a shorter row throws
			// IndexOutOfRangeException, and a description cannot contain a comma.
			int column = 0;
			tDataElem.ID = Convert.ToInt32(cells[column++]);
			tDataElem.Name = cells[column++];
			int listColumn = column++;
			// An empty sprite cell keeps the default one-element array, so MapSprites[0] stays
			// valid.
			if (0 < cells[listColumn].Length)
			{
				tDataElem.MapSprites = cells[listColumn].Split(new char[]
				{
					this._separator1
				});
			}
			listColumn = column++;
			if (0 < cells[listColumn].Length)
			{
				string[] rgbTexts = cells[listColumn].Split(new char[]
				{
					this._separator1
				});
				// For example, "255|128|0" gives Color32(255, 128, 0, 255); fewer than three parts
				// throws when the color is built.
				byte[] rgb = new byte[rgbTexts.Length];
				for (int j = 0; j < rgbTexts.Length; j++)
				{
					rgb[j] = Convert.ToByte(rgbTexts[j]);
				}
				tDataElem.crBanner = new Color32(rgb[0], rgb[1], rgb[2], 255);
			}
			tDataElem.IsLocked = Convert.ToInt32(cells[column++]);
			tDataElem.RatStars = new int[6];
			tDataElem.RatStars[0] = Convert.ToInt32(cells[column++]);
			tDataElem.RatStars[1] = Convert.ToInt32(cells[column++]);
			tDataElem.RatStars[2] = Convert.ToInt32(cells[column++]);
			tDataElem.RatStars[3] = Convert.ToInt32(cells[column++]);
			tDataElem.RatStars[4] = Convert.ToInt32(cells[column++]);
			tDataElem.RatStars[5] = Convert.ToInt32(cells[column++]);
			tDataElem.ArenaDescr = cells[column++];
			tDataElem.UnlockValue = Convert.ToInt32(cells[column++]);
			// Dictionary.Add throws on a duplicate ID, which stops the parse before that row
			// reaches the lists.
			this.PropsTable.Add(tDataElem.ID, tDataElem);
			this.ElemLists.Add(tDataElem);
			this.ElemRndIDs.Add(0);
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

	public TDataTable_ArenaInfo.TDataElem GetDB(int ID)
	{
		TDataTable_ArenaInfo.TDataElem result;
		if (this.PropsTable.TryGetValue(ID, out result))
		{
			return result;
		}
		return null;
	}

	public void RandomMapIDS()
	{
		for (int i = 0; i < this.ElemRndIDs.Count; i++)
		{
			// Arenas with a single sprite keep index 0.
			if (1 < this.ElemLists[i].MapSprites.Length)
			{
				this.ElemRndIDs[i] = UnityEngine.Random.Range(0, this.ElemLists[i].MapSprites.Length);
			}
		}
	}

	public void ChooseBestMapIDS(int killedCount)
	{
		for (int i = 0; i < this.ElemRndIDs.Count; i++)
		{
			string name = this.ElemLists[i].Name;
			// The play count is read from PlayerPrefsManager under the key "<Name>_Play",
			// defaulting to 0.
			int keyVal = Singleton<PlayerPrefsManager>.Instance.GetKeyVal(name + "_Play", 0);
			if (1 < this.ElemLists[i].MapSprites.Length)
			{
				// More maps open as the arena is played: with a count of 3, 3/2+1 = 2, so the
				// index is 0 or 1. The result is capped at the sprite count, and Random.Range
				// excludes its upper bound.
				int openMaps = Mathf.Max(1, keyVal / 2 + 1);
				openMaps = Mathf.Min(openMaps, this.ElemLists[i].MapSprites.Length);
				this.ElemRndIDs[i] = UnityEngine.Random.Range(0, openMaps);
			}
		}
	}

	public int GetElems(int index, out string MapName, out string MapSprite, out Color crBanner, out int IsLocked, out string ArenaDescr, out int UnlockValue)
	{
		// The index wraps, so 7 with five arenas reads arena 2; an empty table throws
		// DivideByZeroException.
		index %= this.ElemLists.Count;
		MapName = this.ElemLists[index].Name;
		int keyVal = Singleton<PlayerPrefsManager>.Instance.GetKeyVal(MapName + "_Play", 0);
		MapSprite = this.ElemLists[index].MapSprites[0];
		// An arena with no recorded plays always shows its first sprite, whatever index was
		// rolled.
		if (1 <= keyVal && 1 < this.ElemLists[index].MapSprites.Length)
		{
			MapSprite = this.ElemLists[index].MapSprites[this.ElemRndIDs[index]];
		}
		crBanner = this.ElemLists[index].crBanner;
		IsLocked = this.ElemLists[index].IsLocked;
		ArenaDescr = this.ElemLists[index].ArenaDescr;
		UnlockValue = this.ElemLists[index].UnlockValue;
		// Returns the arena count so callers can bound their loop.
		return this.ElemLists.Count;
	}

	public int GetGameStar(string MapName, int currScore)
	{
		TDataTable_ArenaInfo.TDataElem tDataElem = null;
		// Arenas are matched by name, and the first match wins.
		for (int i = 0; i < this.ElemLists.Count; i++)
		{
			if (MapName == this.ElemLists[i].Name)
			{
				tDataElem = this.ElemLists[i];
				break;
			}
		}
		int stars = 0;
		if (tDataElem != null)
		{
			// Each threshold the score reaches adds one star, whatever order they are in;
			// thresholds 100, 200 and 300 with a score of 250 give 2.
			for (int j = 0; j < 6; j++)
			{
				if (currScore >= tDataElem.RatStars[j])
				{
					stars++;
				}
			}
		}
		else
		{
			// Fallback thresholds apply when the name is unknown; for example, 95000 reaches the
			// first three and gives 3 stars.
			if (currScore >= 10000)
			{
				stars++;
			}
			if (currScore >= 40000)
			{
				stars++;
			}
			if (currScore >= 90000)
			{
				stars++;
			}
			if (currScore >= 160000)
			{
				stars++;
			}
			if (currScore >= 250000)
			{
				stars++;
			}
			if (currScore >= 400000)
			{
				stars++;
			}
		}
		return stars;
	}

	public class TDataElem
	{
		public int ID;

		public string Name;

		/// <summary>
		/// The default avoids a null array when the sprite cell is empty, so index and Length
		/// checks still work.
		/// </summary>
		public string[] MapSprites = new string[] { "" };

		public Color32 crBanner;

		public int IsLocked;

		public int[] RatStars;

		public string ArenaDescr;

		public int UnlockValue;
	}
}
