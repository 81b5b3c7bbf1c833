/*
 * Parses one AR case from JSON holding an id, a name and an instance array. It maps each target id
 * to its first resource url and to its name, and groups targets by the resource file name without
 * extension. For each group it keeps a count, the names joined with "+", and the first target id
 * as the main key. An instance entry that throws while being read is skipped, and lookups return
 * null for unknown keys except GetGroupCount.
 */
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

public class CaseData
{
    int caseId;
    string caseName;

    /// <summary>
    /// Group (resource file name without extension) to target names joined with "+" in instance
    /// order.
    /// </summary>
    Dictionary<string, string> GroupName = new Dictionary<string, string>();
    Dictionary<string, string> KeyToName = new Dictionary<string, string>();
    /// <summary>
    /// Target id to the url of its first resource.
    /// </summary>
    Dictionary<string, string> KeyRecieve = new Dictionary<string, string>();
    Dictionary<string, int> GroupCounter = new Dictionary<string, int>();
    /// <summary>
    /// Group to the target id of the first instance seen in it.
    /// </summary>
    Dictionary<string, string> mainkey = new Dictionary<string, string>();

    public CaseData()
    {
    }
    public CaseData(string json)
    {
        JsonData data = JsonMapper.ToObject(json);
        // Id and name are read outside the try, so a missing or mistyped field here fails the
        // whole constructor.
        caseId = (int)data["id"];
        caseName = (string)data["name"];
        JsonData instance = data["instance"];
        for (int i = 0; i < instance.Count; i++)
        {
            // A failure partway can leave partial state: if "name" is missing, AddKey has already
            // stored the url but KeyToName gets no entry.
            try
            {
                string url = (string)instance[i]["resource"][0]["resourceData"];
                string filename = Path.GetFileNameWithoutExtension(url);
                AddKey((string)instance[i]["targetId"], url);
                KeyToName[(string)instance[i]["targetId"]] = (string)instance[i]["name"];
                // Example: instances A and B whose resourceData both end in "car.zip" give
                // GroupCounter["car"] = 2, GroupName["car"] = "A+B" (their names), and
                // mainkey["car"] = A's targetId.
                if (GroupCounter.ContainsKey(filename))
                {
                    GroupCounter[filename]++;
                    GroupName[filename] += ("+" + (string)instance[i]["name"]);
                }
                else
                {
                    GroupCounter[filename] = 1;
                    GroupName[filename] = (string)instance[i]["name"];
                    mainkey[filename] = (string)instance[i]["targetId"];
                }
            }
            catch { }
        }
    }
    /// <summary>
    /// 新增一组数据
    /// </summary>
    /// <param name="key"></param>
    /// <param name="groupUrl">文件名（不含后缀名）</param>
    public void AddKey(string key, string groupUrl)
    {
        // Overwrites the url if the key already exists.
        KeyRecieve[key] = groupUrl;
    }
    /// <summary>
    /// 移除1个Key
    /// </summary>
    /// <param name="key"></param>
    public void RemoveKey(string key)
    {
        KeyRecieve.Remove(key);
    }
    /// <summary>
    /// 是否存在key
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public bool ContainsKey(string key)
    {
        // The null check is needed because Dictionary.ContainsKey throws on a null key.
        if (key == null) return false;
        return KeyRecieve.ContainsKey(key);
    }
    /// <summary>
    /// 清空所有Key
    /// </summary>
    public void Clear()
    {
        // Only the url and main-key maps are emptied; names and group counts stay.
        KeyRecieve.Clear();
        mainkey.Clear();
    }
    /// <summary>
    /// 获取Main Key
    /// </summary>
    /// <returns></returns>
    public string GetMainKey()
    {
        // Returns whichever key the dictionary enumerates first, or null when it is empty;
        // Dictionary does not define that order.
        foreach(KeyValuePair<string,string> pair in KeyRecieve)
        {
            return pair.Key;
        }
        return null;
    }
    public string GetMainKey(string groupid)
    {
        if (mainkey.ContainsKey(groupid)) return mainkey[groupid];
        return null;
    }
    /// <summary>
    /// 获取key对应的url
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public string GetUrl(string key)
    {
        if (ContainsKey(key))
            return KeyRecieve[key];
        else
            return null;
    }


    public int GetGroupCount(string groupid)
    {
        // Throws KeyNotFoundException for a group not seen in the JSON.
        return GroupCounter[groupid];
    }
    /// <summary>
    /// 获取当前Count
    /// </summary>
    /// <returns></returns>
    public int GetCount()
    {
        return KeyRecieve.Count;
    }

    public string GetCaseName()
    {
        return caseName;
    }

    public string GetTargetName(string targetid)
    {
        string name = null;
        KeyToName.TryGetValue(targetid, out name);
        return name;
    }
    public string GetGroupName(string groupid)
    {
        string name = null;
        GroupName.TryGetValue(groupid, out name);
        return name;
    }
}
