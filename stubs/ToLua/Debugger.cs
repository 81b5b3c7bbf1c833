// Stand-in for the ToLua runtime: its global Debugger (log to the console) and StringBuilderCache.
using System;
using System.Text;

/// <summary>
/// Writes to the console, where ToLua's Debugger logs through Unity's Debug class.
/// </summary>
public static class Debugger
{
    public static void Log(string str)
    {
        Console.WriteLine(str);
    }

    public static void LogWarning(string str)
    {
        Console.WriteLine("Warning: " + str);
    }

    public static void LogError(object message)
    {
        Console.WriteLine("Error: " + message);
    }
}

public static class StringBuilderCache
{
    [ThreadStatic] static StringBuilder cached;

    public static StringBuilder Acquire(int capacity = 256)
    {
        StringBuilder sb = cached;
        if (sb == null || sb.Capacity < capacity) return new StringBuilder(capacity);
        cached = null;
        sb.Length = 0;
        return sb;
    }

    public static string GetStringAndRelease(StringBuilder sb)
    {
        string s = sb.ToString();
        cached = sb;
        return s;
    }
}
