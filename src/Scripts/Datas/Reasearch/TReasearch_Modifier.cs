/*
 * Keeps a per-run copy of the research properties and draws up to three offers from those
 * available. BuildAllPropertys must run first: it creates every collection, clones the table,
 * makes Firsted properties available and queues level-gated ones by level, then calls
 * ApplyShuffle. Available IDs are kept both in AllUpProps and grouped by Type in AllSortedProps.
 * UnlockUseLevel releases queued properties. TryRemove and CheatRemove spend one count, unlock
 * NextUnlocked and remove RemoveIDS. The offer slots in AllUpMap change only when ApplyShuffle is
 * called again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TReasearch_Modifier
{
	/// <summary>
	/// The target size of the random pool, which fill2UpRand spreads across the types.
	/// </summary>
	protected static int RND_MAP = 9;

	public Dictionary<int, TReasearch_TPropertys> AllProps;

	public Dictionary<int, List<int>> AllSortedProps;

	/// <summary>
	/// Indexed by level; each bucket is set to null once UnlockUseLevel releases it.
	/// </summary>
	public List<int>[] AllLvlUnlocked;

	/// <summary>
	/// Three offer slots holding property IDs, with -1 for an empty slot.
	/// </summary>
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
		// Releases every bucket from 0 to min(Level, MAX_LEVELS) and nulls it, so each queued
		// property is released once. MAX_LEVELS must stay below 26, the length of AllLvlUnlocked.
		int maxLevel = Mathf.Min(Level, GlobalConst.MAX_LEVELS);
		for (int i = 0; i <= maxLevel; i++)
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
		// Only properties with a positive count change. Reaching zero or below removes the
		// property from the available sets, but a slot already in AllUpMap keeps it until the next
		// ApplyShuffle.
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
		// index is an offer slot from 0 to 2, and propID must be the ID in that slot. Unlocks and
		// removals run before the count is decremented.
		if (this.AllUpProps.Count > 0 && propID == this.AllUpMap[index])
		{
			TReasearch_TPropertys prop = this.AllProps[propID];
			if (0 < prop.Count)
			{
				this.used2UpProps(propID);
				prop.Count--;
			}
			if (prop.Count == 0)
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
		TReasearch_TPropertys prop = this.AllProps[propID];
		if (0 < prop.Count)
		{
			this.used2UpProps(propID);
			prop.Count--;
		}
		if (prop.Count == 0)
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
			// The level is derived from the table's original Count: with an original of 3 and 3
			// left, it is 1, and with 1 left, it is 3. A property whose original Count is 1 always
			// reports 0.
			if (1 < propsTable[propID].Count)
			{
				result = propsTable[propID].Count - propElems.Count + 1;
			}
		}
		return result;
	}

	/// <summary>
	/// Returns the first filled slot whose ID differs from ignRID, or -1 if there is none.
	/// </summary>
	public int GetUpRandV1(int ignRID)
	{
		int result = -1;
		for (int i = 0; i < 3; i++)
		{
			int propID = this.AllUpMap[i];
			if (propID != -1)
			{
				if (propID != ignRID)
				{
					result = propID;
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
		// The quota is 9 divided by the type count, rounded up: 4 types give 2 with a remainder,
		// so 3 each, for up to 12 entries. Types whose lists were emptied still count, because
		// remove2UpProps keeps their keys, and zero types throws DivideByZeroException.
		int perType = TReasearch_Modifier.RND_MAP / count;
		if (0 < TReasearch_Modifier.RND_MAP % count)
		{
			perType++;
		}
		foreach (KeyValuePair<int, List<int>> current in this.AllSortedProps)
		{
			List<int> typeProps = current.Value;
			RandomUtility.ShuffleList<int>(ref typeProps);
			for (int i = Mathf.Min(perType, typeProps.Count), j = 0; j < i; j++)
			{
				this.AllUpRndProps.Add(typeProps[j]);
			}
		}
	}

	protected void fill2UpMap()
	{
		for (int i = 0; i < 3; i++)
		{
			this.AllUpMap[i] = -1;
		}
		// With fewer than three candidates, the remaining slots stay -1.
		int cardCount = Mathf.Min(this.AllUpRndProps.Count, 3);
		RandomUtility.ShuffleList<int>(ref this.AllUpRndProps);
		for (int j = 0; j < cardCount; j++)
		{
			this.AllUpMap[j] = this.AllUpRndProps[j];
		}
	}

	/// <summary>
	/// A bucket that UnlockUseLevel has already nulled is recreated here, and a later
	/// UnlockUseLevel call reaching that level releases it. lvl must be within the array's 26
	/// entries.
	/// </summary>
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
		// Only properties with a count left become available, and each ID is added to each list at
		// most once.
		if (this.AllProps.ContainsKey(propID) && 0 < this.AllProps[propID].Count)
		{
			TReasearch_TPropertys prop = this.AllProps[propID];
			if (!this.AllUpProps.Contains(propID))
			{
				this.AllUpProps.Add(propID);
			}
			List<int> list = null;
			int type = prop.Type;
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
			TReasearch_TPropertys prop = this.AllProps[propID];
			if (this.AllUpProps.Contains(propID))
			{
				this.AllUpProps.Remove(propID);
			}
			List<int> list = null;
			int type = prop.Type;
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
			TReasearch_TPropertys prop = this.AllProps[propID];
			if (prop.NextUnlocked != null)
			{
				for (int i = 0; i < prop.NextUnlocked.Count; i++)
				{
					int nextID = prop.NextUnlocked[i];
					if (this.AllProps.ContainsKey(nextID))
					{
						TReasearch_TPropertys nextProp = this.AllProps[nextID];
						// A negative LevelUnlocked gates the follow-up: -5 queues it in bucket 5,
						// which an UnlockUseLevel call with Level 5 or more releases. Otherwise
						// the follow-up is available at once.
						if (nextProp != null && 0 > nextProp.LevelUnlocked)
						{
							int lvl = Mathf.Abs(nextProp.LevelUnlocked);
							this.add2LevelUnlock(lvl, nextID);
						}
						else
						{
							this.add2UpProps(nextID);
						}
					}
				}
			}
			if (prop.RemoveIDS != null)
			{
				for (int j = 0; j < prop.RemoveIDS.Count; j++)
				{
					int removeID = prop.RemoveIDS[j];
					if (this.AllProps.ContainsKey(removeID))
					{
						this.remove2UpProps(removeID);
						// Setting Count to 0 keeps add2UpProps and ModifyCount from bringing the
						// removed property back.
						this.AllProps[removeID].Count = 0;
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
			TReasearch_TPropertys prop = current.Value;
			// A property can be both Firsted and level-gated, in which case it is added now and
			// queued as well.
			if (0 < prop.Firsted)
			{
				this.add2UpProps(prop.ID);
			}
			if (0 < prop.LevelUnlocked)
			{
				// A positive LevelUnlocked is capped at MAX_LEVELS, so levels beyond it are queued
				// in the last releasable bucket.
				int lvl = Mathf.Min(prop.LevelUnlocked, GlobalConst.MAX_LEVELS);
				this.add2LevelUnlock(lvl, prop.ID);
			}
		}
		this.ApplyShuffle();
	}

	/// <summary>
	/// Copies each row, including new lists, so spending counts here leaves the loaded table
	/// untouched; GetPropLV relies on the table's original Count.
	/// </summary>
	protected void doCloneAllProps()
	{
		Dictionary<int, TReasearch_TPropertys> propsTable = Singleton<TDataTable_Reasearch>.Instance.PropsTable;
		foreach (KeyValuePair<int, TReasearch_TPropertys> current in propsTable)
		{
			TReasearch_TPropertys clone = new TReasearch_TPropertys();
			clone.ID = current.Value.ID;
			clone.Type = current.Value.Type;
			clone.Count = current.Value.Count;
			clone.Firsted = current.Value.Firsted;
			clone.ApplyUnit = current.Value.ApplyUnit;
			clone.LevelUnlocked = current.Value.LevelUnlocked;
			clone.RemoveIDS = null;
			if (current.Value.RemoveIDS != null)
			{
				clone.RemoveIDS = new List<int>();
				for (int i = 0; i < current.Value.RemoveIDS.Count; i++)
				{
					clone.RemoveIDS.Add(current.Value.RemoveIDS[i]);
				}
			}
			clone.NextUnlocked = null;
			if (current.Value.NextUnlocked != null)
			{
				clone.NextUnlocked = new List<int>();
				for (int j = 0; j < current.Value.NextUnlocked.Count; j++)
				{
					clone.NextUnlocked.Add(current.Value.NextUnlocked[j]);
				}
			}
			clone.ICON = current.Value.ICON;
			clone.Name = current.Value.Name;
			this.AllProps.Add(clone.ID, clone);
		}
	}
}
