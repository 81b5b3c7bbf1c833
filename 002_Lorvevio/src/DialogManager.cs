using LuaInterface;

/// <summary>
/// Kinds of dialog; none is the default value.
/// </summary>
public enum DialogType
{
    none,
    Bottom,
    Top,
    Notice,
    PPI,
    Editor
}

/// <summary>
/// Callback that returns an int result to its caller.
/// </summary>
public delegate int ReturnAction();
