/*
 * Holds paths and switches for the Lua runtime. Source folders sit under the project's data path
 * for the editor, and a per-platform folder sits under persistentDataPath for device builds.
 */
using UnityEngine;

/// <summary>
/// 逻辑中需要用到常量
/// </summary>
public static class LuaConst
{
    public static string _luaDir = Application.dataPath + "/SDK/LuaFramework/Lua"; //lua逻辑代码目录
    public static string toluaDir = Application.dataPath + "/SDK/LuaFramework/ToLua/Lua"; //tolua需要lua文件

    public static string osDir = "Android";

    /// <summary>
    /// Static initializers run in textual order, so osDir is already set here; this yields
    /// persistentDataPath + "/Android/Lua".
    /// </summary>
    public static string luaResDir = string.Format("{0}/{1}/Lua", Application.persistentDataPath, osDir); //手机端lua逻辑代码目录

    public static string zbsDir = luaResDir + "/mobdebug/";   //ZeroBraneStudio目录
    public static bool openLuaSocket = true;                  //是否打开Lua Socket库，用于mobdebug
    public static bool openZbsDebugger = false;               //是否开启ZeroBraneStudio调试

    /// <summary>
    /// Wraps _luaDir. Setting it changes no other path, because luaResDir and zbsDir are each
    /// computed once.
    /// </summary>
    public static string luaDir
    {
        get
        {
            return _luaDir;
        }
        set
        {
            _luaDir = value;
        }
    }
}
