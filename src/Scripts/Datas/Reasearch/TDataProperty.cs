/*
 * Holds one research property row. TDataTable_Reasearch keeps the loaded originals, and
 * TReasearch_Modifier works on copies whose Count it spends.
 */
using System.Collections.Generic;

public class TReasearch_TPropertys
{
	public int ID;

	public int Type;

	public int Count = 1;

	public int Firsted;

	public int ApplyUnit;

	public int LevelUnlocked;

	public List<int> RemoveIDS;

	public List<int> NextUnlocked;

	public string ICON = string.Empty;

	public string Name = string.Empty;
}
