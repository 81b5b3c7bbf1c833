/*
 * Global store of parsed CaseData by case id, with one current case chosen by SwitchCase. Lookups
 * index the dictionary directly, so a current id that was never added, or was removed, makes
 * ContainsKey and NowCaseData throw KeyNotFoundException.
 */
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;

public class DataBase
{
    public static DataBase instance = new DataBase();
    Dictionary<int, CaseData> CaseDict = new Dictionary<int, CaseData>();
    readonly CaseData emptyData = new CaseData();

    public int CaseId = -1;
    public string m_CaseID;

    public bool IsCloud = false;
    public int[] Info=new int[1];
    public DataBase()
    {
        // Each new DataBase replaces the static instance.
        instance = this;
        // Id -1 maps to an empty case, the current one until SwitchCase is called.
        CaseDict.Add(-1, emptyData);
    }
    public void AddCase(int id, string json)
    {
        // Adding an existing id replaces its data.
        CaseDict[id] = new CaseData(json);
    }
    public void RemoveCase(int id)
    {
        CaseDict.Remove(id);
    }
    public void ClearCase()
    {
        // Removes the -1 entry as well, so NowCaseData throws until a case is added and switched
        // to.
        CaseDict.Clear();
    }
    public void SwitchCase(int caseId)
    {
        this.CaseId = caseId;
    }
    public bool ContainsKey(string key)
    {
        return CaseDict[this.CaseId].ContainsKey(key);
    }
    public CaseData NowCaseData()
    {
        return CaseDict[this.CaseId];
    }
}
