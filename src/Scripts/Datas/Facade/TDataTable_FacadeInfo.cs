using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class TDataTable_FacadeInfo : Singleton<TDataTable_FacadeInfo>
{
	public bool IsLoaded;

	private char _separator = ',';

	private char _separator1 = '|';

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
			TDataTable_FacadeInfo.TDataElem tDataElem = new TDataTable_FacadeInfo.TDataElem();
			string[] array2 = text.Split(new char[]
			{
				this._separator
			});
			int num = 0;
			tDataElem.ID = Convert.ToInt32(array2[num++]);
			tDataElem.Quality = Convert.ToInt32(array2[num++]);
			tDataElem.Name = array2[num++];
			tDataElem.ScaleVal = Convert.ToSingle(array2[num++]);
			tDataElem.AttachPosY = Convert.ToSingle(array2[num++]);
			tDataElem.AttachScale = Convert.ToSingle(array2[num++]);
			tDataElem.UnlockType = Convert.ToInt32(array2[num++]);
			tDataElem.UnlockValue = Convert.ToInt32(array2[num++]);
			tDataElem.Descrs = array2[num++];
			int num2 = num++;
			tDataElem.ExcludeWeaps = null;
			if (0 < array2[num2].Length)
			{
				string[] array3 = array2[num2].Split(new char[]
				{
					this._separator1
				});
				tDataElem.ExcludeWeaps = new List<int>();
				for (int j = 0; j < array3.Length; j++)
				{
					int item = Convert.ToInt32(array3[j]);
					tDataElem.ExcludeWeaps.Add(item);
				}
			}
			TDataTable_FacadeInfo.PropsTable.Add(tDataElem.ID, tDataElem);
			TDataTable_FacadeInfo.PropsList.Add(tDataElem);
			TDataTable_FacadeInfo.PropsQualityList.Add(tDataElem);
			for (int num3 = 0; num3 < 3; num3++)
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
		if (0 < currWeap)
		{
			currWeap += 51;
		}
		TDataTable_FacadeInfo.TDataElem tDataElem = null;
		RandomUtility.ShuffleList<TDataTable_FacadeInfo.TDataElem>(ref TDataTable_FacadeInfo.PropsQualityList);
		for (int i = 0; i < TDataTable_FacadeInfo.PropsQualityList.Count; i++)
		{
			TDataTable_FacadeInfo.TDataElem tDataElem2 = TDataTable_FacadeInfo.PropsQualityList[i];
			if (needQuality <= tDataElem2.Quality)
			{
				if (tDataElem2.ExcludeWeaps == null || !tDataElem2.ExcludeWeaps.Contains(currWeap))
				{
					tDataElem = tDataElem2;
					break;
				}
			}
		}
		if (tDataElem != null)
		{
			TDataTable_FacadeInfo.PropsQualityList.Remove(tDataElem);
			TDataTable_FacadeInfo.PropsQualityList.Add(tDataElem);
		}
		return tDataElem;
	}

	public string GetIconPath(int i)
	{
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
