/*
 * Reads hero rows from a comma-separated text resource, skipping the header, into a static
 * dictionary keyed by ID. The getters look up a row by ID and fall back to 0 for armor and health,
 * and to -1 for weapon mastery, when the ID is unknown. LoadAllTable parses only once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class TDataTable_Heros : Singleton<TDataTable_Heros>
{
	public bool IsLoaded;

	private char _separator = ',';

	private char _separator1 = '|';

	private static Dictionary<int, TDataTable_Heros.TDataElem> PropsTable = new Dictionary<int, TDataTable_Heros.TDataElem>();

	private void parsePropTable()
	{
		TextAsset textAsset = Resources.Load("TextAssets/PawnHeros_Tbl", typeof(TextAsset)) as TextAsset;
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
			TDataTable_Heros.TDataElem tDataElem = new TDataTable_Heros.TDataElem();
			string[] cells = line.Split(new char[]
			{
				this._separator
			});
			int column = 0;
			// There are 16 columns, read in the order of the fields below; a shorter row throws
			// IndexOutOfRangeException, and a duplicate ID throws when it is added to the
			// dictionary.
			tDataElem.ID = Convert.ToInt32(cells[column++]);
			tDataElem.BodyID = Convert.ToInt32(cells[column++]);
			tDataElem.FacadeID = Convert.ToInt32(cells[column++]);
			tDataElem.FOV = Convert.ToInt32(cells[column++]);
			tDataElem.Vision = Convert.ToInt32(cells[column++]);
			tDataElem.GiveExpers = Convert.ToInt32(cells[column++]);
			tDataElem.PriorityGoals = Convert.ToInt32(cells[column++]);
			tDataElem.Health = Convert.ToInt32(cells[column++]);
			tDataElem.Armor = Convert.ToInt32(cells[column++]);
			tDataElem.MoveSpeed = Convert.ToSingle(cells[column++]);
			tDataElem.ArmorMastery = Convert.ToInt32(cells[column++]);
			tDataElem.WeaponMastery = Convert.ToInt32(cells[column++]);
			// A non-negative mastery is shifted down by the WEAPON_GLOVES value, the inverse of
			// the offset TDataTable_FacadeInfo.GetRandomQuality adds. Negative values, such as -1,
			// are kept as they are.
			if (0 <= tDataElem.WeaponMastery)
			{
				tDataElem.WeaponMastery -= (int)EREASEARCH_UPGRADE.WEAPON_GLOVES;
			}
			tDataElem.GeniusModif = Convert.ToInt32(cells[column++]);
			// The last three cells fill the three research modifiers, in order.
			tDataElem.ReaseachModifs = new int[3];
			tDataElem.ReaseachModifs[0] = Convert.ToInt32(cells[column++]);
			tDataElem.ReaseachModifs[1] = Convert.ToInt32(cells[column++]);
			tDataElem.ReaseachModifs[2] = Convert.ToInt32(cells[column++]);
			TDataTable_Heros.PropsTable.Add(tDataElem.ID, tDataElem);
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

	public TDataTable_Heros.TDataElem GetDB(int ID)
	{
		TDataTable_Heros.TDataElem result;
		if (TDataTable_Heros.PropsTable.TryGetValue(ID, out result))
		{
			return result;
		}
		return null;
	}

	public int GetBaseArmor(int ID)
	{
		TDataTable_Heros.TDataElem dB = this.GetDB(ID);
		if (dB != null)
		{
			return dB.Armor;
		}
		return 0;
	}

	public int GetWeaponMasterys(int ID)
	{
		TDataTable_Heros.TDataElem dB = this.GetDB(ID);
		if (dB != null)
		{
			return dB.WeaponMastery;
		}
		// Returns -1 when the ID is not in the table.
		return -1;
	}

	public int GetMaxHealth(int ID)
	{
		TDataTable_Heros.TDataElem dB = this.GetDB(ID);
		if (dB != null)
		{
			return dB.Health;
		}
		return 0;
	}

	public class TDataElem
	{
		public int ID;

		public int BodyID;

		public int FacadeID;

		public int FOV;

		public int Vision;

		public int GiveExpers;

		public int PriorityGoals;

		public int Health;

		public int Armor;

		public float MoveSpeed;

		public int ArmorMastery;

		public int WeaponMastery;

		public int GeniusModif;

		public int[] ReaseachModifs;
	}
}
