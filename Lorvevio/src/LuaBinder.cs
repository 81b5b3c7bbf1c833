using LuaInterface;

/// <summary>
/// Registers every wrap into a new Lua state, each in its module (the class tables of the
/// branerix and Lorvevio types in their namespace's module, the others global).
/// </summary>
public static class LuaBinder
{
	public static void Bind(LuaState L)
	{
		L.BeginModule(null);
		ViewWrap.Register(L);
		ManagerWrap.Register(L);
		DialogTypeWrap.Register(L);
		DownloadManagerWrap.Register(L);
		ExtraEventListenerWrap.Register(L);
		HiAREngineBehaviourWrap.Register(L);
		TartgetDynamicWrap.Register(L);
		UnityAPIWrap.Register(L);
		RecoControllerWrap.Register(L);
		CasePipelineWrap.Register(L);
		LuaImageTargetWrap.Register(L);
		RecoResultWrap.Register(L);
		L.BeginModule("Lorvevio");
		Lorvevio_RecoInterfaceWrap.Register(L);
		L.EndModule();
		L.BeginModule("branerix");
		branerix_TargetWrap.Register(L);
		branerix_ImageTargetWrap.Register(L);
		branerix_VideoPlayerWrap.Register(L);
		L.EndModule();
		L.EndModule();
	}
}
