using LuaInterface;

namespace Lorvevio
{
    public static class LuaTableExtensions
    {
        /// <summary>
        /// Calls the table's function field funcName with args, as written (the caller passes the
        /// table itself when the function expects self), and returns its results.
        /// </summary>
        public static object[] CallLuaFunction(this LuaTable table, string funcName, params object[] args)
        {
            LuaFunction func = (LuaFunction)table[funcName];
            try
            {
                return func.Call(args);
            }
            finally
            {
                func.Dispose();
            }
        }
    }
}
