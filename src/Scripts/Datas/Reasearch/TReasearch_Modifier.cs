using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TReasearch_Modifier
{
	protected static int RND_MAP = 9;

	public Dictionary<int, TReasearch_TPropertys> AllProps;

	public Dictionary<int, List<int>> AllSortedProps;

	public List<int>[] AllLvlUnlocked;

	public int[] AllUpMap;

	public List<int> AllUpProps;

	public List<int> AllUpRndProps;

	protected int currLevel = 1;

	public bool NeedApplyUnit(int propID)
	{
		bool result = false;
		if (this.AllProps.ContainsKey(propID))
		{
			result = (0 < this.AllProps[propID].ApplyUnit);
		}
		return result;
	}

	public void UnlockUseLevel(int Level)
	{
		int val = Level;
		val = Mathf.Min(val, 25);
		for (int i = 0; i <= val; i++)
		{
			if (this.AllLvlUnlocked[i] != null)
			{
				for (int j = 0; j < this.AllLvlUnlocked[i].Count; j++)
				{
					this.add2UpProps(this.AllLvlUnlocked[i][j]);
				}
				this.AllLvlUnlocked[i].Clear();
				this.AllLvlUnlocked[i] = null;
			}
		}
	}

	public void ModifyCount(int aID, int nCount)
	{
		if (this.AllProps.ContainsKey(aID) && 0 < this.AllProps[aID].Count)
		{
			this.AllProps[aID].Count += nCount;
			if (0 >= this.AllProps[aID].Count)
			{
				this.remove2UpProps(aID);
			}
		}
	}

	public void TryRemove(int index, int propID)
	{
		if (this.AllUpProps.Count > 0 && propID == this.AllUpMap[index])
		{
			TReasearch_TPropertys tReasearch_TPropertys = this.AllProps[propID];
			if (0 < tReasearch_TPropertys.Count)
			{
				this.used2UpProps(propID);
				tReasearch_TPropertys.Count--;
			}
			if (tReasearch_TPropertys.Count == 0)
			{
				this.remove2UpProps(propID);
			}
		}
	}

	public void CheatRemove(int propID)
	{
		if (!this.AllProps.ContainsKey(propID))
		{
			Debug.Log("propID = " + propID);
			return;
		}
		TReasearch_TPropertys tReasearch_TPropertys = this.AllProps[propID];
		if (0 < tReasearch_TPropertys.Count)
		{
			this.used2UpProps(propID);
			tReasearch_TPropertys.Count--;
		}
		if (tReasearch_TPropertys.Count == 0)
		{
			this.remove2UpProps(propID);
		}
	}

	public void ApplyShuffle()
	{
		this.fill2UpRand();
		this.fill2UpMap();
	}

	public TReasearch_TPropertys GetPropElems(int propID)
	{
		TReasearch_TPropertys result = null;
		if (this.AllProps.ContainsKey(propID))
		{
			result = this.AllProps[propID];
		}
		return result;
	}

	public int GetPropLV(int propID)
	{
		TReasearch_TPropertys propElems = this.GetPropElems(propID);
		int result = 0;
		if (propElems != null)
		{
			Dictionary<int, TReasearch_TPropertys> propsTable = Singleton<TDataTable_Reasearch>.Instance.PropsTable;
			if (1 < propsTable[propID].Count)
			{
				result = propsTable[propID].Count - propElems.Count + 1;
			}
		}
		return result;
	}

	public int GetUpRandV1(int ignRID)
	{
		int result = -1;
		for (int i = 0; i < 3; i++)
		{
			int num = this.AllUpMap[i];
			if (num != -1)
			{
				if (num != ignRID)
				{
					result = num;
					break;
				}
			}
		}
		return result;
	}

	protected void fill2UpRand()
	{
		this.AllUpRndProps.Clear();
		int count = this.AllSortedProps.Keys.Count;
		int num = TReasearch_Modifier.RND_MAP / count;
		if (0 < TReasearch_Modifier.RND_MAP % count)
		{
			num++;
		}
		foreach (KeyValuePair<int, List<int>> current in this.AllSortedProps)
		{
			List<int> value = current.Value;
			RandomUtility.ShuffleList<int>(ref value);
			for (int i = Mathf.Min(num, value.Count), j = 0; j < i; j++)
			{
				this.AllUpRndProps.Add(value[j]);
			}
		}
	}

	protected void fill2UpMap()
	{
		for (int i = 0; i < 3; i++)
		{
			this.AllUpMap[i] = -1;
		}
		int num = Mathf.Min(this.AllUpRndProps.Count, 3);
		RandomUtility.ShuffleList<int>(ref this.AllUpRndProps);
		for (int j = 0; j < num; j++)
		{
			this.AllUpMap[j] = this.AllUpRndProps[j];
		}
	}

	protected void add2LevelUnlock(int lvl, int propID)
	{
		if (this.AllLvlUnlocked[lvl] == null)
		{
			this.AllLvlUnlocked[lvl] = new List<int>();
		}
		if (!this.AllLvlUnlocked[lvl].Contains(propID))
		{
			this.AllLvlUnlocked[lvl].Add(propID);
		}
	}

	protected void add2UpProps(int propID)
	{
		if (this.AllProps.ContainsKey(propID) && 0 < this.AllProps[propID].Count)
		{
			TReasearch_TPropertys tReasearch_TPropertys = this.AllProps[propID];
			if (!this.AllUpProps.Contains(propID))
			{
				this.AllUpProps.Add(propID);
			}
			List<int> list = null;
			int type = tReasearch_TPropertys.Type;
			if (!this.AllSortedProps.ContainsKey(type))
			{
				list = new List<int>();
				this.AllSortedProps.Add(type, list);
			}
			else
			{
				list = this.AllSortedProps[type];
			}
			if (!list.Contains(propID))
			{
				list.Add(propID);
			}
		}
	}

	protected void remove2UpProps(int propID)
	{
		if (this.AllProps.ContainsKey(propID))
		{
			TReasearch_TPropertys tReasearch_TPropertys = this.AllProps[propID];
			if (this.AllUpProps.Contains(propID))
			{
				this.AllUpProps.Remove(propID);
			}
			List<int> list = null;
			int type = tReasearch_TPropertys.Type;
			if (this.AllSortedProps.ContainsKey(type))
			{
				list = this.AllSortedProps[type];
				if (list.Contains(propID))
				{
					list.Remove(propID);
				}
			}
		}
	}

	protected void used2UpProps(int propID)
	{
		if (this.AllProps.ContainsKey(propID))
		{
			TReasearch_TPropertys tReasearch_TPropertys = this.AllProps[propID];
			if (tReasearch_TPropertys.NextUnlocked != null)
			{
				for (int i = 0; i < tReasearch_TPropertys.NextUnlocked.Count; i++)
				{
					int num = tReasearch_TPropertys.NextUnlocked[i];
					if (this.AllProps.ContainsKey(num))
					{
						TReasearch_TPropertys tReasearch_TPropertys2 = this.AllProps[num];
						if (tReasearch_TPropertys2 != null && 0 > tReasearch_TPropertys2.LevelUnlocked)
						{
							int lvl = Mathf.Abs(tReasearch_TPropertys2.LevelUnlocked);
							this.add2LevelUnlock(lvl, num);
						}
						else
						{
							this.add2UpProps(num);
						}
					}
				}
			}
			if (tReasearch_TPropertys.RemoveIDS != null)
			{
				for (int j = 0; j < tReasearch_TPropertys.RemoveIDS.Count; j++)
				{
					int num2 = tReasearch_TPropertys.RemoveIDS[j];
					if (this.AllProps.ContainsKey(num2))
					{
						this.remove2UpProps(num2);
						this.AllProps[num2].Count = 0;
					}
				}
			}
		}
	}

	public void BuildAllPropertys()
	{
		this.AllUpProps = new List<int>();
		this.AllUpRndProps = new List<int>();
		this.AllProps = new Dictionary<int, TReasearch_TPropertys>();
		this.AllLvlUnlocked = new List<int>[26];
		this.AllSortedProps = new Dictionary<int, List<int>>();
		this.AllUpMap = new int[3];
		this.currLevel = 0;
		this.doCloneAllProps();
		foreach (KeyValuePair<int, TReasearch_TPropertys> current in this.AllProps)
		{
			TReasearch_TPropertys value = current.Value;
			if (0 < value.Firsted)
			{
				this.add2UpProps(value.ID);
			}
			if (0 < value.LevelUnlocked)
			{
				int lvl = Mathf.Min(value.LevelUnlocked, 25);
				this.add2LevelUnlock(lvl, value.ID);
			}
		}
		this.ApplyShuffle();
	}

	protected void doCloneAllProps()
	{
		Dictionary<int, TReasearch_TPropertys> propsTable = Singleton<TDataTable_Reasearch>.Instance.PropsTable;
		foreach (KeyValuePair<int, TReasearch_TPropertys> current in propsTable)
		{
			TReasearch_TPropertys tReasearch_TPropertys = new TReasearch_TPropertys();
			tReasearch_TPropertys.ID = current.Value.ID;
			tReasearch_TPropertys.Type = current.Value.Type;
			tReasearch_TPropertys.Count = current.Value.Count;
			tReasearch_TPropertys.Firsted = current.Value.Firsted;
			tReasearch_TPropertys.ApplyUnit = current.Value.ApplyUnit;
			tReasearch_TPropertys.LevelUnlocked = current.Value.LevelUnlocked;
			tReasearch_TPropertys.RemoveIDS = null;
			if (current.Value.RemoveIDS != null)
			{
				tReasearch_TPropertys.RemoveIDS = new List<int>();
				for (int i = 0; i < current.Value.RemoveIDS.Count; i++)
				{
					tReasearch_TPropertys.RemoveIDS.Add(current.Value.RemoveIDS[i]);
				}
			}
			tReasearch_TPropertys.NextUnlocked = null;
			if (current.Value.NextUnlocked != null)
			{
				tReasearch_TPropertys.NextUnlocked = new List<int>();
				for (int j = 0; j < current.Value.NextUnlocked.Count; j++)
				{
					tReasearch_TPropertys.NextUnlocked.Add(current.Value.NextUnlocked[j]);
				}
			}
			tReasearch_TPropertys.ICON = current.Value.ICON;
			tReasearch_TPropertys.Name = current.Value.Name;
			this.AllProps.Add(tReasearch_TPropertys.ID, tReasearch_TPropertys);
		}
	}
}
