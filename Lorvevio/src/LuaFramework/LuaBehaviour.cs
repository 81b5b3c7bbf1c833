namespace LuaFramework
{
    /// <summary>
    /// Base of the Lua-driven props (CUnityBase); they bring their own message methods.
    /// </summary>
    public class LuaBehaviour : View
    {
    }
}
