/*
 * Plain data holders: an event key with a parameter list, and a named notification carrying one
 * parameter.
 */
using System.Collections.Generic;

public class ThreadEvent {
    public string Key;
    public List<object> evParams = new List<object>();
}


public class NotiData {
    public string evName;
    public object evParam;
    public NotiData(string name, object param) {
        evName = name; evParam = param;
    }
}
