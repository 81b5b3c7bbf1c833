/// <summary>
/// Exposes branerix.VideoPlayer to Lua through ToLua. Register declares the class and binds each
/// Lua-visible method name and field name to one of the static callbacks below. Each callback
/// receives the raw Lua state pointer and reads the target object from stack slot 1 and any
/// argument from slot 2. It then calls or assigns the matching member, pushes any result, and
/// returns the count of values pushed. Exceptions are caught inside each callback, except
/// Lua_ToString, and handed to toluaL_exception so they surface as Lua errors. BeginClass and
/// EndClass bracket the registrations, so every RegFunction and RegVar call must stay between them.
/// </summary>
public class branerix_VideoPlayerWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		// Naming BaseVideoPlayer as the base type links this class's registration to the base
		// class, so members registered for the base stay reachable from Lua on VideoPlayer objects
		// without being listed again here.
		L.BeginClass(typeof(branerix.VideoPlayer), typeof(branerix.BaseVideoPlayer));
		// The string is the name Lua scripts call, and the delegate is the callback that runs.
		// Renaming the string changes the script-facing API even if the C# method keeps its name.
		L.RegFunction("RegisterLoadVideoEventHandler", new LuaInterface.LuaCSFunction(RegisterLoadVideoEventHandler));
		L.RegFunction("OnEnable", new LuaInterface.LuaCSFunction(OnEnable));
		L.RegFunction("FixPlayer", new LuaInterface.LuaCSFunction(FixPlayer));
		L.RegFunction("DownLoadVideo", new LuaInterface.LuaCSFunction(DownLoadVideo));
		L.RegFunction("MulitVideoError", new LuaInterface.LuaCSFunction(MulitVideoError));
		L.RegFunction("Play", new LuaInterface.LuaCSFunction(Play));
		L.RegFunction("Pause", new LuaInterface.LuaCSFunction(Pause));
		L.RegFunction("Stop", new LuaInterface.LuaCSFunction(Stop));
		L.RegFunction("getDuration", new LuaInterface.LuaCSFunction(getDuration));
		L.RegFunction("getCurrentPosition", new LuaInterface.LuaCSFunction(getCurrentPosition));
		L.RegFunction("seekTo", new LuaInterface.LuaCSFunction(seekTo));
		L.RegFunction("playFullScreen", new LuaInterface.LuaCSFunction(playFullScreen));
		L.RegFunction("playOriginScale", new LuaInterface.LuaCSFunction(playOriginScale));
		// Mapping __eq lets Lua's == operator on two of these userdata values run op_Equality
		// instead of comparing raw references.
		L.RegFunction("__eq", new LuaInterface.LuaCSFunction(op_Equality));
		// Binding __tostring makes Lua's tostring() and print() show the C# object's ToString
		// text.
		L.RegFunction("__tostring", new LuaInterface.LuaCSFunction(Lua_ToString));
		// RegVar pairs a getter and a setter under one field name: reading obj.m_localPath in Lua
		// runs the getter, and assigning it runs the setter.
		L.RegVar("m_localPath", new LuaInterface.LuaCSFunction(get_m_localPath), new LuaInterface.LuaCSFunction(set_m_localPath));
		L.RegVar("m_webUrl", new LuaInterface.LuaCSFunction(get_m_webUrl), new LuaInterface.LuaCSFunction(set_m_webUrl));
		L.RegVar("m_isLocal", new LuaInterface.LuaCSFunction(get_m_isLocal), new LuaInterface.LuaCSFunction(set_m_isLocal));
		L.RegVar("m_isLoop", new LuaInterface.LuaCSFunction(get_m_isLoop), new LuaInterface.LuaCSFunction(set_m_isLoop));
		L.RegVar("m_isFirstCreate", new LuaInterface.LuaCSFunction(get_m_isFirstCreate), new LuaInterface.LuaCSFunction(set_m_isFirstCreate));
		L.RegVar("m_autoPlay", new LuaInterface.LuaCSFunction(get_m_autoPlay), new LuaInterface.LuaCSFunction(set_m_autoPlay));
		L.RegVar("m_isTransparent", new LuaInterface.LuaCSFunction(get_m_isTransparent), new LuaInterface.LuaCSFunction(set_m_isTransparent));
		// Only a getter is registered, so Lua code can read PlayMaterial but cannot assign it
		// through this binding.
		L.RegVar("PlayMaterial", new LuaInterface.LuaCSFunction(get_PlayMaterial), null);
		// The properties and the m_ fields are bound separately. Any link between LocalPath and
		// m_localPath is decided inside VideoPlayer, not here.
		L.RegVar("LocalPath", new LuaInterface.LuaCSFunction(get_LocalPath), new LuaInterface.LuaCSFunction(set_LocalPath));
		L.RegVar("IsLocal", new LuaInterface.LuaCSFunction(get_IsLocal), new LuaInterface.LuaCSFunction(set_IsLocal));
		L.RegVar("VideoUrl", new LuaInterface.LuaCSFunction(get_VideoUrl), new LuaInterface.LuaCSFunction(set_VideoUrl));
		L.RegVar("IsTransparent", new LuaInterface.LuaCSFunction(get_IsTransparent), new LuaInterface.LuaCSFunction(set_IsTransparent));
		L.RegVar("AbsolutePath", new LuaInterface.LuaCSFunction(get_AbsolutePath), new LuaInterface.LuaCSFunction(set_AbsolutePath));
		L.RegVar("IsLoop", new LuaInterface.LuaCSFunction(get_IsLoop), new LuaInterface.LuaCSFunction(set_IsLoop));
		L.RegVar("AutoPlay", new LuaInterface.LuaCSFunction(get_AutoPlay), new LuaInterface.LuaCSFunction(set_AutoPlay));
		L.EndClass();
	}

	/// <summary>
	/// The attribute lets the static method be handed to native Lua as a callback under
	/// ahead-of-time compilation, where a delegate to an unmarked method cannot be called back from
	/// native code.
	/// </summary>
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int RegisterLoadVideoEventHandler(System.IntPtr L)
	{
		try
		{
			// Two slots are expected: the player as self (slot 1, supplied by obj:Method(x) colon
			// syntax) and the handler. Any other count raises a Lua error before the player is
			// touched.
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			// CheckObject verifies that slot 1 holds a VideoPlayer and raises an error otherwise,
			// so the cast that follows cannot fail on a wrong type.
			branerix.VideoPlayer obj = (branerix.VideoPlayer)LuaInterface.ToLua.CheckObject(L, 1, typeof(branerix.VideoPlayer));
			// The handler must already be a C# object implementing ILoadVideoEventHandler. A plain
			// Lua table or function fails this check.
			ILoadVideoEventHandler arg0 = (ILoadVideoEventHandler)LuaInterface.ToLua.CheckObject(L, 2, typeof(ILoadVideoEventHandler));
			obj.RegisterLoadVideoEventHandler(arg0);
			// Returning 0 tells Lua the call produced no results, so the Lua expression evaluates
			// to nothing.
			return 0;
		}
		catch (System.Exception e)
		{
			// toluaL_exception turns the caught exception into a Lua error. Its return value is
			// handed back as the callback's result, so the exception never crosses into native
			// code.
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int OnEnable(System.IntPtr L)
	{
		try
		{
			// Only self is expected. Calling with dot syntax and no object, or passing extra
			// arguments, fails this count check.
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			branerix.VideoPlayer obj = (branerix.VideoPlayer)LuaInterface.ToLua.CheckObject(L, 1, typeof(branerix.VideoPlayer));
			// Calls the component's OnEnable directly, outside Unity's own enable cycle, so any
			// work it does runs again each time a script invokes it.
			obj.OnEnable();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int FixPlayer(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			branerix.VideoPlayer obj = (branerix.VideoPlayer)LuaInterface.ToLua.CheckObject(L, 1, typeof(branerix.VideoPlayer));
			obj.FixPlayer();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int DownLoadVideo(System.IntPtr L)
	{
		try
		{
			// Self plus one string argument.
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			branerix.VideoPlayer obj = (branerix.VideoPlayer)LuaInterface.ToLua.CheckObject(L, 1, typeof(branerix.VideoPlayer));
			// CheckString raises a Lua error when slot 2 is not a string, before DownLoadVideo is
			// reached.
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			obj.DownLoadVideo(arg0);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int MulitVideoError(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			branerix.VideoPlayer obj = (branerix.VideoPlayer)LuaInterface.ToLua.CheckObject(L, 1, typeof(branerix.VideoPlayer));
			obj.MulitVideoError();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int Play(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			branerix.VideoPlayer obj = (branerix.VideoPlayer)LuaInterface.ToLua.CheckObject(L, 1, typeof(branerix.VideoPlayer));
			// Play, Pause and Stop below all follow the same shape: one self argument, no return
			// values.
			obj.Play();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int Pause(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			branerix.VideoPlayer obj = (branerix.VideoPlayer)LuaInterface.ToLua.CheckObject(L, 1, typeof(branerix.VideoPlayer));
			obj.Pause();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int Stop(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			branerix.VideoPlayer obj = (branerix.VideoPlayer)LuaInterface.ToLua.CheckObject(L, 1, typeof(branerix.VideoPlayer));
			obj.Stop();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int getDuration(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			branerix.VideoPlayer obj = (branerix.VideoPlayer)LuaInterface.ToLua.CheckObject(L, 1, typeof(branerix.VideoPlayer));
			// The Int32 result goes through unchanged. Its unit is whatever
			// VideoPlayer.getDuration uses, and no conversion happens here.
			System.Int32 o = obj.getDuration();
			LuaInterface.LuaDLL.lua_pushinteger(L, o);
			// Returning 1 tells Lua that exactly one value, the integer just pushed, is the call's
			// result.
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int getCurrentPosition(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			branerix.VideoPlayer obj = (branerix.VideoPlayer)LuaInterface.ToLua.CheckObject(L, 1, typeof(branerix.VideoPlayer));
			// Read and pushed the same way as getDuration, so both values arrive in Lua as
			// integers of the same kind.
			System.Int32 o = obj.getCurrentPosition();
			LuaInterface.LuaDLL.lua_pushinteger(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int seekTo(System.IntPtr L)
	{
		try
		{
			// Self plus the target position.
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			branerix.VideoPlayer obj = (branerix.VideoPlayer)LuaInterface.ToLua.CheckObject(L, 1, typeof(branerix.VideoPlayer));
			// luaL_checknumber yields a double, and the cast truncates toward zero. For example,
			// 12.9 becomes 12 and -1.5 becomes -1, so fractional positions from Lua are silently
			// dropped.
			int arg0 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			obj.seekTo(arg0);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int playFullScreen(System.IntPtr L)
	{
		try
		{
			// Like playOriginScale below, this takes only self and returns nothing to Lua.
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			branerix.VideoPlayer obj = (branerix.VideoPlayer)LuaInterface.ToLua.CheckObject(L, 1, typeof(branerix.VideoPlayer));
			obj.playFullScreen();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int playOriginScale(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			branerix.VideoPlayer obj = (branerix.VideoPlayer)LuaInterface.ToLua.CheckObject(L, 1, typeof(branerix.VideoPlayer));
			obj.playOriginScale();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int op_Equality(System.IntPtr L)
	{
		try
		{
			// Lua passes both operands of == here, so the count is always two.
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			// ToObject is used instead of CheckObject, so no type check happens. An operand that
			// is not a UnityEngine.Object throws InvalidCastException, which the catch turns into
			// a Lua error.
			UnityEngine.Object arg0 = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 1);
			UnityEngine.Object arg1 = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 2);
			// Uses UnityEngine.Object's overloaded ==, so two references to the same native object
			// compare equal and a destroyed object compares equal to null.
			bool o = arg0 == arg1;
			LuaInterface.LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int Lua_ToString(System.IntPtr L)
	{
		// No try block surrounds this callback. The object in slot 1 is read without a type check
		// because any C# object has ToString.
		object obj = LuaInterface.ToLua.ToObject(L, 1);

		if (obj != null)
		{
			LuaInterface.LuaDLL.lua_pushstring(L, obj.ToString());
		}
		else
		{
			// When slot 1 yields no C# object, nil is pushed, so tostring() still gets one value
			// back.
			LuaInterface.LuaDLL.lua_pushnil(L);
		}

		return 1;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_m_localPath(System.IntPtr L)
	{
		// Declared outside the try so the catch can tell whether slot 1 held nothing at all.
		object o = null;

		try
		{
			// Getters are reached through field indexing rather than a direct call, so the
			// argument count is not checked: slot 1 is the indexed object.
			o = LuaInterface.ToLua.ToObject(L, 1);
			// If slot 1 held nil, o is null and this cast still succeeds. The member read on the
			// next line then throws, and the catch reports the nil-index message. A wrong type
			// fails here with InvalidCastException and its own message.
			branerix.VideoPlayer obj = (branerix.VideoPlayer)o;
			string ret = obj.m_localPath;
			LuaInterface.LuaDLL.lua_pushstring(L, ret);
			// One value is pushed, so the Lua field read yields that string.
			return 1;
		}
		catch (System.Exception e)
		{
			// Picks the message by cause. For example, reading m_localPath on a nil variable gives
			// "attempt to index m_localPath on a nil value", while a wrong object type passes
			// through the exception's text.
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_localPath on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_m_webUrl(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			branerix.VideoPlayer obj = (branerix.VideoPlayer)o;
			string ret = obj.m_webUrl;
			LuaInterface.LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_webUrl on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_m_isLocal(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			branerix.VideoPlayer obj = (branerix.VideoPlayer)o;
			System.Boolean ret = obj.m_isLocal;
			// Booleans are pushed as Lua true or false, not as numbers, so Lua code should test
			// them directly rather than compare them with 0 or 1.
			LuaInterface.LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_isLocal on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_m_isLoop(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			branerix.VideoPlayer obj = (branerix.VideoPlayer)o;
			System.Boolean ret = obj.m_isLoop;
			LuaInterface.LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_isLoop on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_m_isFirstCreate(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			branerix.VideoPlayer obj = (branerix.VideoPlayer)o;
			System.Boolean ret = obj.m_isFirstCreate;
			LuaInterface.LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_isFirstCreate on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_m_autoPlay(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			branerix.VideoPlayer obj = (branerix.VideoPlayer)o;
			System.Boolean ret = obj.m_autoPlay;
			LuaInterface.LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_autoPlay on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_m_isTransparent(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			branerix.VideoPlayer obj = (branerix.VideoPlayer)o;
			System.Boolean ret = obj.m_isTransparent;
			LuaInterface.LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_isTransparent on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_PlayMaterial(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			branerix.VideoPlayer obj = (branerix.VideoPlayer)o;
			// Material is a reference type, so it goes out through the generic ToLua.Push below
			// rather than a primitive push like the string and boolean getters use.
			UnityEngine.Material ret = obj.PlayMaterial;
			// Push hands the Material back to Lua as a wrapped C# object, so Lua receives a
			// reference to it rather than a copy of its values.
			LuaInterface.ToLua.Push(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index PlayMaterial on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_LocalPath(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			branerix.VideoPlayer obj = (branerix.VideoPlayer)o;
			string ret = obj.LocalPath;
			LuaInterface.LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index LocalPath on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_IsLocal(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			branerix.VideoPlayer obj = (branerix.VideoPlayer)o;
			System.Boolean ret = obj.IsLocal;
			LuaInterface.LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index IsLocal on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_VideoUrl(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			branerix.VideoPlayer obj = (branerix.VideoPlayer)o;
			string ret = obj.VideoUrl;
			LuaInterface.LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index VideoUrl on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_IsTransparent(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			branerix.VideoPlayer obj = (branerix.VideoPlayer)o;
			System.Boolean ret = obj.IsTransparent;
			LuaInterface.LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index IsTransparent on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_AbsolutePath(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			branerix.VideoPlayer obj = (branerix.VideoPlayer)o;
			// Read through the property, so anything the AbsolutePath getter computes or checks
			// runs on every Lua read.
			string ret = obj.AbsolutePath;
			LuaInterface.LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index AbsolutePath on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_IsLoop(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			branerix.VideoPlayer obj = (branerix.VideoPlayer)o;
			System.Boolean ret = obj.IsLoop;
			LuaInterface.LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index IsLoop on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_AutoPlay(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			branerix.VideoPlayer obj = (branerix.VideoPlayer)o;
			System.Boolean ret = obj.AutoPlay;
			LuaInterface.LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index AutoPlay on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_m_localPath(System.IntPtr L)
	{
		// Setters follow the getters' pattern: o is kept outside the try so the catch can report a
		// nil target.
		object o = null;

		try
		{
			// For an assignment, slot 1 is the object being assigned into and slot 2 is the new
			// value.
			o = LuaInterface.ToLua.ToObject(L, 1);
			branerix.VideoPlayer obj = (branerix.VideoPlayer)o;
			// A non-string value raises an error here, before the field changes, so a failed
			// assignment leaves the old value in place.
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			// Writes the field directly, so no property logic in VideoPlayer runs for this
			// assignment.
			obj.m_localPath = arg0;
			// Assignments return nothing to Lua, so 0 values are reported.
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_localPath on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_m_webUrl(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			branerix.VideoPlayer obj = (branerix.VideoPlayer)o;
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			obj.m_webUrl = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_webUrl on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_m_isLocal(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			branerix.VideoPlayer obj = (branerix.VideoPlayer)o;
			// luaL_checkboolean rejects a value that is not a boolean. Numbers such as 0 or 1 are
			// not accepted in place of false or true.
			System.Boolean arg0 = LuaInterface.LuaDLL.luaL_checkboolean(L, 2);
			// A plain field store: any effect on playback depends on VideoPlayer reading the flag
			// later.
			obj.m_isLocal = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_isLocal on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_m_isLoop(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			branerix.VideoPlayer obj = (branerix.VideoPlayer)o;
			System.Boolean arg0 = LuaInterface.LuaDLL.luaL_checkboolean(L, 2);
			obj.m_isLoop = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_isLoop on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_m_isFirstCreate(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			branerix.VideoPlayer obj = (branerix.VideoPlayer)o;
			System.Boolean arg0 = LuaInterface.LuaDLL.luaL_checkboolean(L, 2);
			obj.m_isFirstCreate = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_isFirstCreate on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_m_autoPlay(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			branerix.VideoPlayer obj = (branerix.VideoPlayer)o;
			System.Boolean arg0 = LuaInterface.LuaDLL.luaL_checkboolean(L, 2);
			obj.m_autoPlay = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_autoPlay on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_m_isTransparent(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			branerix.VideoPlayer obj = (branerix.VideoPlayer)o;
			System.Boolean arg0 = LuaInterface.LuaDLL.luaL_checkboolean(L, 2);
			obj.m_isTransparent = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index m_isTransparent on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_LocalPath(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			branerix.VideoPlayer obj = (branerix.VideoPlayer)o;
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			// Unlike the m_localPath setter, this assigns through the property, so any setter
			// logic in VideoPlayer runs.
			obj.LocalPath = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index LocalPath on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_IsLocal(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			branerix.VideoPlayer obj = (branerix.VideoPlayer)o;
			// Same boolean check as the field setters. The value then goes through the IsLocal
			// property instead of straight into m_isLocal.
			System.Boolean arg0 = LuaInterface.LuaDLL.luaL_checkboolean(L, 2);
			obj.IsLocal = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index IsLocal on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_VideoUrl(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			branerix.VideoPlayer obj = (branerix.VideoPlayer)o;
			// The URL must arrive as a Lua string. It is stored through the VideoUrl property, and
			// this callback does not check its format.
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			obj.VideoUrl = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index VideoUrl on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_IsTransparent(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			branerix.VideoPlayer obj = (branerix.VideoPlayer)o;
			System.Boolean arg0 = LuaInterface.LuaDLL.luaL_checkboolean(L, 2);
			obj.IsTransparent = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index IsTransparent on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_AbsolutePath(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			branerix.VideoPlayer obj = (branerix.VideoPlayer)o;
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			// AbsolutePath is writable from Lua through this setter, even though its getter is
			// also registered separately above.
			obj.AbsolutePath = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index AbsolutePath on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_IsLoop(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			branerix.VideoPlayer obj = (branerix.VideoPlayer)o;
			System.Boolean arg0 = LuaInterface.LuaDLL.luaL_checkboolean(L, 2);
			obj.IsLoop = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index IsLoop on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_AutoPlay(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			branerix.VideoPlayer obj = (branerix.VideoPlayer)o;
			// The last setter follows the same check, assign and report sequence as the others: a
			// failed boolean check raises before AutoPlay is touched.
			System.Boolean arg0 = LuaInterface.LuaDLL.luaL_checkboolean(L, 2);
			obj.AutoPlay = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			// The nil-target message names AutoPlay, matching the field name registered for it in
			// Register.
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index AutoPlay on a nil value" : e.Message);
		}
	}
}
