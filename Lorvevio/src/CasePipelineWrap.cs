/*
 * Registers CasePipeline as a Lua class with a read-only instance property and forwards each Lua
 * call to that object. Every callback checks its arguments first and turns any exception into a
 * Lua error through toluaL_exception.
 */
using System;
using LuaInterface;

/// <summary>
/// Lua binding of the case pipeline: CasePipeline.instance:BuildPipeline(json, cb, errorcb) and :Abort().
/// </summary>
public class CasePipelineWrap
{
	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(CasePipeline), typeof(System.Object));
		L.RegFunction("BuildPipeline", BuildPipeline);
		L.RegFunction("Abort", Abort);
		L.RegVar("instance", get_instance, null);
		L.EndClass();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int BuildPipeline(IntPtr L)
	{
		try
		{
			// Four arguments count self, because Lua's colon call passes the pipeline first; the
			// two callbacks are then converted by CheckDelegate.
			ToLua.CheckArgsCount(L, 4);
			CasePipeline obj = (CasePipeline)ToLua.CheckObject(L, 1, typeof(CasePipeline));
			obj.BuildPipeline(ToLua.CheckString(L, 2), RecoControllerWrap.CheckDelegate<Action<object>>(L, 3), RecoControllerWrap.CheckDelegate<Action<object>>(L, 4));
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Abort(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			((CasePipeline)ToLua.CheckObject(L, 1, typeof(CasePipeline))).Abort();
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_instance(IntPtr L)
	{
		try
		{
			ToLua.PushObject(L, CasePipeline.instance);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}
}
