/*
 * Builds .NET delegates that forward their calls into Lua functions, so Lua code can be passed to
 * C# APIs that expect a specific delegate type. A static table maps each supported delegate type
 * to a factory method. The static constructor fills that table through Register, and
 * CreateDelegate looks up the factory and runs it. Each factory wraps the LuaFunction in a
 * LuaDelegate subclass and binds that wrapper's Call method, so the delegate's Target is the
 * wrapper. RemoveDelegate depends on this to find and detach, from a multicast chain, the entry
 * built for a given LuaFunction.
 */
#pragma warning disable 169
#pragma warning disable 1591

using System;
using LuaInterface;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

public static class DelegateFactory 
{   
    /// <summary>
    /// Shape shared by every factory in dict: it takes the Lua function, which may be null, and
    /// returns a delegate of the registered type typed only as System.Delegate, so callers must
    /// cast the result.
    /// </summary>
    public delegate System.Delegate DelegateValue(LuaFunction func);
    /// <summary>
    /// Keyed by the exact delegate Type; lookups do not match related types, so
    /// Action&lt;string&gt;, Action&lt;object&gt; and Action&lt;float&gt; each need their own
    /// entry. Register fills it here.
    /// </summary>
    public static Dictionary<Type, DelegateValue> dict = new Dictionary<Type, DelegateValue>();

    /// <summary>
    /// Wrapper whose Call becomes a System.Action; the func field inherited from LuaDelegate holds
    /// the Lua function, and RemoveDelegate matches on that field.
    /// </summary>
    class System_Action_Event : LuaDelegate
    {
        public System_Action_Event(LuaFunction func) : base(func)
        {
        }
    
        public void Call()
        {
            // With no arguments and no result, the one-step Call is enough, instead of the
            // BeginPCall/PCall/EndPCall sequence that the other wrappers use.
            func.Call();
        }
    }

    static System.Action actionDelegate = null;
    class UnityEngine_Events_UnityAction_Event : LuaDelegate
    {
        public UnityEngine_Events_UnityAction_Event(LuaFunction func) : base(func)
        {
        }
    
        public void Call()
        {
            func.Call();
        }
    }

    static UnityEngine.Events.UnityAction unityActionDelegate = null;
    class UnityEngine_Camera_CameraCallback_Event : LuaDelegate
    {
        public UnityEngine_Camera_CameraCallback_Event(LuaFunction func) : base(func)
        {
        }
    
        public void Call(UnityEngine.Camera param0)
        {
            // Pattern shared by the wrappers below: BeginPCall opens a protected call, each Push
            // adds one argument in parameter order, PCall runs the function and EndPCall closes
            // the call. Reordering the pushes would shift the arguments the Lua function receives.
            func.BeginPCall();
            func.Push(param0);
            func.PCall();
            func.EndPCall();
        }
    }

    static UnityEngine.Camera.CameraCallback cameraCallbackDelegate = null;
    class UnityEngine_Application_LogCallback_Event : LuaDelegate
    {
        public UnityEngine_Application_LogCallback_Event(LuaFunction func) : base(func)
        {
        }
    
        public void Call(System.String param0, System.String param1, UnityEngine.LogType param2)
        {
            func.BeginPCall();
            func.Push(param0);
            func.Push(param1);
            // Lua receives the two strings first and the LogType as its third argument.
            func.Push(param2);
            func.PCall();
            func.EndPCall();
        }
    }

    static UnityEngine.Application.LogCallback logCallbackDelegate = null;
    class UnityEngine_Application_AdvertisingIdentifierCallback_Event : LuaDelegate
    {
        public UnityEngine_Application_AdvertisingIdentifierCallback_Event(LuaFunction func) : base(func)
        {
        }
    
        public void Call(System.String param0, System.Boolean param1, System.String param2)
        {
            func.BeginPCall();
            func.Push(param0);
            func.Push(param1);
            func.Push(param2);
            func.PCall();
            func.EndPCall();
        }
    }

    static UnityEngine.Application.AdvertisingIdentifierCallback advertisingIdentifierDelegate = null;
    class UnityEngine_AudioClip_PCMReaderCallback_Event : LuaDelegate
    {
        public UnityEngine_AudioClip_PCMReaderCallback_Event(LuaFunction func) : base(func)
        {
        }
    
        /// <summary>
        /// The wrapper returns void and reads nothing back, so any value the Lua function returns
        /// is ignored.
        /// </summary>
        public void Call(System.Single[] param0)
        {
            func.BeginPCall();
            func.Push(param0);
            func.PCall();
            func.EndPCall();
        }
    }

    static UnityEngine.AudioClip.PCMReaderCallback pcmReaderDelegate = null;
    class UnityEngine_AudioClip_PCMSetPositionCallback_Event : LuaDelegate
    {
        public UnityEngine_AudioClip_PCMSetPositionCallback_Event(LuaFunction func) : base(func)
        {
        }
    
        public void Call(System.Int32 param0)
        {
            func.BeginPCall();
            func.Push(param0);
            func.PCall();
            func.EndPCall();
        }
    }

    static UnityEngine.AudioClip.PCMSetPositionCallback pcmSetPositionDelegate = null;
    class UnityEngine_RectTransform_ReapplyDrivenProperties_Event : LuaDelegate
    {
        public UnityEngine_RectTransform_ReapplyDrivenProperties_Event(LuaFunction func) : base(func)
        {
        }
    
        public void Call(UnityEngine.RectTransform param0)
        {
            func.BeginPCall();
            func.Push(param0);
            func.PCall();
            func.EndPCall();
        }
    }

    static UnityEngine.RectTransform.ReapplyDrivenProperties reapplyDrivenPropertiesDelegate = null;
    class UnityEngine_UI_InputField_OnValidateInput_Event : LuaDelegate
    {
        public UnityEngine_UI_InputField_OnValidateInput_Event(LuaFunction func) : base(func)
        {
        }
    
        /// <summary>
        /// Only wrapper with a result: the Lua function's return value becomes the validated
        /// character handed back to the InputField.
        /// </summary>
        public System.Char Call(System.String param0, System.Int32 param1, System.Char param2)
        {
            func.BeginPCall();
            func.Push(param0);
            func.Push(param1);
            func.Push(param2);
            func.PCall();
            // Reads the Lua result as a number and narrows it through ushort to a char code. For
            // example, a return of 65 yields 'A', and so does 65.9, because the cast from double
            // truncates. The read happens before EndPCall closes the call.
            System.Char ret = (System.Char)(ushort)func.CheckNumber();
            func.EndPCall();
            return ret;
        }
    }

    static UnityEngine.UI.InputField.OnValidateInput validateInputDelegate = null;
    class EventTriggerListener_VoidDelegate_Event : LuaDelegate
    {
        public EventTriggerListener_VoidDelegate_Event(LuaFunction func) : base(func)
        {
        }
    
        public void Call(UnityEngine.GameObject param0, UnityEngine.EventSystems.BaseEventData param1)
        {
            func.BeginPCall();
            func.Push(param0);
            // BaseEventData goes through PushObject rather than a typed Push overload, so Lua gets
            // it as a general object; the GameObject before it uses Push.
            func.PushObject(param1);
            func.PCall();
            func.EndPCall();
        }
    }

    static EventTriggerListener.VoidDelegate voidDelegate = null;
    class System_Action_string_Event : LuaDelegate
    {
        public System_Action_string_Event(LuaFunction func) : base(func)
        {
        }
    
        public void Call(System.String param0)
        {
            func.BeginPCall();
            func.Push(param0);
            func.PCall();
            func.EndPCall();
        }
    }

    static System.Action<System.String> actionStringDelegate = null;
    class ExtraEventListener_ShakeDelegate_Event : LuaDelegate
    {
        public ExtraEventListener_ShakeDelegate_Event(LuaFunction func) : base(func)
        {
        }
    
        /// <summary>
        /// Vector3 is a struct and goes through the Push overload for its own type, like the other
        /// value-typed parameters here.
        /// </summary>
        public void Call(UnityEngine.Vector3 param0)
        {
            func.BeginPCall();
            func.Push(param0);
            func.PCall();
            func.EndPCall();
        }
    }

    static ExtraEventListener.ShakeDelegate shakeDelegate = null;
    class ExtraEventListener_PinchDelegate_Event : LuaDelegate
    {
        public ExtraEventListener_PinchDelegate_Event(LuaFunction func) : base(func)
        {
        }
    
        public void Call(System.Single param0)
        {
            func.BeginPCall();
            func.Push(param0);
            func.PCall();
            func.EndPCall();
        }
    }

    static ExtraEventListener.PinchDelegate pinchDelegate = null;
    class System_Action_object_Event : LuaDelegate
    {
        public System_Action_object_Event(LuaFunction func) : base(func)
        {
        }
    
        public void Call(System.Object param0)
        {
            func.BeginPCall();
            func.Push(param0);
            func.PCall();
            func.EndPCall();
        }
    }

    static System.Action<System.Object> actionObjectDelegate = null;
    class System_Action_float_Event : LuaDelegate
    {
        public System_Action_float_Event(LuaFunction func) : base(func)
        {
        }
    
        public void Call(System.Single param0)
        {
            func.BeginPCall();
            func.Push(param0);
            func.PCall();
            func.EndPCall();
        }
    }

    static System.Action<System.Single> actionFloatDelegate = null;
    class Lorvevio_RecoCall_Event : LuaDelegate
    {
        public Lorvevio_RecoCall_Event(LuaFunction func) : base(func)
        {
        }
    
        /// <summary>
        /// Parameter order on the Lua side is the table, then the RecoResult, then the GameObject.
        /// </summary>
        public void Call(LuaTable param0, RecoResult param1, UnityEngine.GameObject param2)
        {
            func.BeginPCall();
            func.Push(param0);
            // RecoResult, like BaseEventData above, is pushed through PushObject as a general
            // object.
            func.PushObject(param1);
            func.Push(param2);
            func.PCall();
            func.EndPCall();
        }
    }

    static Lorvevio.RecoCall recoCallDelegate = null;
    /// <summary>
    /// Runs Register once, before the first use of any DelegateFactory member, so CreateDelegate
    /// finds a filled table without any setup call.
    /// </summary>
    static DelegateFactory()
    {
        Register();
    }

    /// <summary>
    /// Marked NoToLua so this method is not exposed to Lua scripts.
    /// </summary>
    [NoToLua]
    public static void Register() 
    {
        // Clearing first lets Register run again, rebuilding the table instead of throwing on the
        // duplicate keys that Dictionary.Add rejects.
        dict.Clear();
        // Each entry pairs a delegate type with its factory below; bridging a new type takes a
        // wrapper class, a factory method and one line here.
        dict.Add(typeof(System.Action), new DelegateValue(DelegateFactory.System_Action));
        dict.Add(typeof(UnityEngine.Events.UnityAction), new DelegateValue(DelegateFactory.UnityEngine_Events_UnityAction));
        dict.Add(typeof(UnityEngine.Camera.CameraCallback), new DelegateValue(DelegateFactory.UnityEngine_Camera_CameraCallback));
        dict.Add(typeof(UnityEngine.Application.LogCallback), new DelegateValue(DelegateFactory.UnityEngine_Application_LogCallback));
        dict.Add(typeof(UnityEngine.Application.AdvertisingIdentifierCallback), new DelegateValue(DelegateFactory.UnityEngine_Application_AdvertisingIdentifierCallback));
        dict.Add(typeof(UnityEngine.AudioClip.PCMReaderCallback), new DelegateValue(DelegateFactory.UnityEngine_AudioClip_PCMReaderCallback));
        dict.Add(typeof(UnityEngine.AudioClip.PCMSetPositionCallback), new DelegateValue(DelegateFactory.UnityEngine_AudioClip_PCMSetPositionCallback));
        dict.Add(typeof(UnityEngine.RectTransform.ReapplyDrivenProperties), new DelegateValue(DelegateFactory.UnityEngine_RectTransform_ReapplyDrivenProperties));
        dict.Add(typeof(UnityEngine.UI.InputField.OnValidateInput), new DelegateValue(DelegateFactory.UnityEngine_UI_InputField_OnValidateInput));
        dict.Add(typeof(EventTriggerListener.VoidDelegate), new DelegateValue(DelegateFactory.EventTriggerListener_VoidDelegate));
        dict.Add(typeof(System.Action<System.String>), new DelegateValue(DelegateFactory.System_Action_string));
        dict.Add(typeof(ExtraEventListener.ShakeDelegate), new DelegateValue(DelegateFactory.ExtraEventListener_ShakeDelegate));
        dict.Add(typeof(ExtraEventListener.PinchDelegate), new DelegateValue(DelegateFactory.ExtraEventListener_PinchDelegate));
        dict.Add(typeof(System.Action<System.Object>), new DelegateValue(DelegateFactory.System_Action_object));
        dict.Add(typeof(System.Action<System.Single>), new DelegateValue(DelegateFactory.System_Action_float));
        dict.Add(typeof(Lorvevio.RecoCall), new DelegateValue(DelegateFactory.Lorvevio_RecoCall));
    }

    /// <summary>
    /// A null func is allowed and yields a do-nothing delegate of type t. A type missing from dict
    /// throws LuaException with its name.
    /// </summary>
    [NoToLua]
    public static System.Delegate CreateDelegate(System.Type t, LuaFunction func = null)
    {
        DelegateValue dv = null;
    
        if (!dict.TryGetValue(t, out dv))
        {
            throw new LuaException(string.Format("Delegate {0} not register", LuaMisc.GetTypeName(t)));
        }

        return dv(func);
    }

    /// <summary>
    /// Walks obj's invocation list for the first entry whose Target is a LuaDelegate wrapping func,
    /// removes it and hands func to the LuaState for delayed disposal. For example, with a chain
    /// [a, b, c] where b wraps func, the result is [a, c].
    /// </summary>
    [NoToLua]
    public static System.Delegate RemoveDelegate(System.Delegate obj, LuaFunction func)
    {
        // func must be non-null, because its LuaState is read before the loop; that state is
        // needed later to queue the matched function for disposal.
        LuaState L = func.GetLuaState();
        System.Delegate[] ds = obj.GetInvocationList();

        for (int i = 0; i < ds.Length; i++)
        {
            // Entries not built by these factories have a Target that is not a LuaDelegate, or
            // null for static methods, so they are skipped.
            LuaDelegate ld = ds[i].Target as LuaDelegate;

            if (ld != null && ld.func == func)
            {
                // Delegate.Remove returns a new delegate without that entry, or null when it was
                // the only one left.
                obj = System.Delegate.Remove(obj, ds[i]);
                L.DelayDispose(ld.func);
                // Stops after the first match, so if the same func was added twice, each call
                // removes only one entry.
                break;
            }
        }

        // If nothing matched, obj comes back unchanged and nothing is disposed.
        return obj;
    }

    /// <summary>
    /// A null func gives an empty delegate that can still be invoked or combined. Otherwise Call is
    /// bound on a new wrapper, which makes the wrapper the delegate's Target for RemoveDelegate.
    /// </summary>
    public static System.Delegate System_Action(LuaFunction func)
    {
        if (func == null)
        {
            System.Action fn = delegate() 
            {            
            };
        
            return fn;
        }
    
        System_Action_Event target = new System_Action_Event(func);
        // Binding the method group here fixes the delegate type; the same
        // wrapper-plus-method-group step repeats in every factory below.
        System.Action d = target.Call;
        return d;    
    }

    public static System.Delegate UnityEngine_Events_UnityAction(LuaFunction func)
    {
        if (func == null)
        {
            UnityEngine.Events.UnityAction fn = delegate() 
            {            
            };
        
            return fn;
        }
    
        UnityEngine_Events_UnityAction_Event target = new UnityEngine_Events_UnityAction_Event(func);
        UnityEngine.Events.UnityAction d = target.Call;
        return d;    
    }

    /// <summary>
    /// Same two paths as System_Action: an empty fallback for null, or a wrapper bound with its
    /// Camera parameter.
    /// </summary>
    public static System.Delegate UnityEngine_Camera_CameraCallback(LuaFunction func)
    {
        if (func == null)
        {
            UnityEngine.Camera.CameraCallback fn = delegate(UnityEngine.Camera param0) 
            {            
            };
        
            return fn;
        }
    
        UnityEngine_Camera_CameraCallback_Event target = new UnityEngine_Camera_CameraCallback_Event(func);
        UnityEngine.Camera.CameraCallback d = target.Call;
        return d;    
    }

    public static System.Delegate UnityEngine_Application_LogCallback(LuaFunction func)
    {
        if (func == null)
        {
            UnityEngine.Application.LogCallback fn = delegate(System.String param0, System.String param1, UnityEngine.LogType param2) 
            {            
            };
        
            return fn;
        }
    
        UnityEngine_Application_LogCallback_Event target = new UnityEngine_Application_LogCallback_Event(func);
        UnityEngine.Application.LogCallback d = target.Call;
        return d;    
    }

    public static System.Delegate UnityEngine_Application_AdvertisingIdentifierCallback(LuaFunction func)
    {
        if (func == null)
        {
            UnityEngine.Application.AdvertisingIdentifierCallback fn = delegate(System.String param0, System.Boolean param1, System.String param2) 
            {            
            };
        
            return fn;
        }
    
        UnityEngine_Application_AdvertisingIdentifierCallback_Event target = new UnityEngine_Application_AdvertisingIdentifierCallback_Event(func);
        UnityEngine.Application.AdvertisingIdentifierCallback d = target.Call;
        return d;    
    }

    public static System.Delegate UnityEngine_AudioClip_PCMReaderCallback(LuaFunction func)
    {
        if (func == null)
        {
            UnityEngine.AudioClip.PCMReaderCallback fn = delegate(System.Single[] param0) 
            {            
            };
        
            return fn;
        }
    
        UnityEngine_AudioClip_PCMReaderCallback_Event target = new UnityEngine_AudioClip_PCMReaderCallback_Event(func);
        UnityEngine.AudioClip.PCMReaderCallback d = target.Call;
        return d;    
    }

    public static System.Delegate UnityEngine_AudioClip_PCMSetPositionCallback(LuaFunction func)
    {
        if (func == null)
        {
            UnityEngine.AudioClip.PCMSetPositionCallback fn = delegate(System.Int32 param0) 
            {            
            };
        
            return fn;
        }
    
        UnityEngine_AudioClip_PCMSetPositionCallback_Event target = new UnityEngine_AudioClip_PCMSetPositionCallback_Event(func);
        UnityEngine.AudioClip.PCMSetPositionCallback d = target.Call;
        return d;    
    }

    public static System.Delegate UnityEngine_RectTransform_ReapplyDrivenProperties(LuaFunction func)
    {
        if (func == null)
        {
            UnityEngine.RectTransform.ReapplyDrivenProperties fn = delegate(UnityEngine.RectTransform param0) 
            {            
            };
        
            return fn;
        }
    
        UnityEngine_RectTransform_ReapplyDrivenProperties_Event target = new UnityEngine_RectTransform_ReapplyDrivenProperties_Event(func);
        UnityEngine.RectTransform.ReapplyDrivenProperties d = target.Call;
        return d;    
    }

    /// <summary>
    /// Unlike the void factories, the fallback for a null func must return a value, so it returns
    /// default(char), which is '\0', for every input.
    /// </summary>
    public static System.Delegate UnityEngine_UI_InputField_OnValidateInput(LuaFunction func)
    {
        if (func == null)
        {
            UnityEngine.UI.InputField.OnValidateInput fn = delegate(System.String param0, System.Int32 param1, System.Char param2) 
            {                
                return default(System.Char);
            };
        
            return fn;
        }
    
        UnityEngine_UI_InputField_OnValidateInput_Event target = new UnityEngine_UI_InputField_OnValidateInput_Event(func);
        UnityEngine.UI.InputField.OnValidateInput d = target.Call;
        return d;    
    }

    /// <summary>
    /// Fallback and wrapper both take the GameObject and BaseEventData pair, so the delegate type
    /// is the same whether or not a Lua function is given.
    /// </summary>
    public static System.Delegate EventTriggerListener_VoidDelegate(LuaFunction func)
    {
        if (func == null)
        {
            EventTriggerListener.VoidDelegate fn = delegate(UnityEngine.GameObject param0, UnityEngine.EventSystems.BaseEventData param1) 
            {            
            };
        
            return fn;
        }
    
        EventTriggerListener_VoidDelegate_Event target = new EventTriggerListener_VoidDelegate_Event(func);
        EventTriggerListener.VoidDelegate d = target.Call;
        return d;    
    }

    public static System.Delegate System_Action_string(LuaFunction func)
    {
        if (func == null)
        {
            System.Action<System.String> fn = delegate(System.String param0) 
            {            
            };
        
            return fn;
        }
    
        System_Action_string_Event target = new System_Action_string_Event(func);
        System.Action<System.String> d = target.Call;
        return d;    
    }

    public static System.Delegate ExtraEventListener_ShakeDelegate(LuaFunction func)
    {
        if (func == null)
        {
            ExtraEventListener.ShakeDelegate fn = delegate(UnityEngine.Vector3 param0) 
            {            
            };
        
            return fn;
        }
    
        ExtraEventListener_ShakeDelegate_Event target = new ExtraEventListener_ShakeDelegate_Event(func);
        ExtraEventListener.ShakeDelegate d = target.Call;
        return d;    
    }

    public static System.Delegate ExtraEventListener_PinchDelegate(LuaFunction func)
    {
        if (func == null)
        {
            ExtraEventListener.PinchDelegate fn = delegate(System.Single param0) 
            {            
            };
        
            return fn;
        }
    
        ExtraEventListener_PinchDelegate_Event target = new ExtraEventListener_PinchDelegate_Event(func);
        ExtraEventListener.PinchDelegate d = target.Call;
        return d;    
    }

    public static System.Delegate System_Action_object(LuaFunction func)
    {
        if (func == null)
        {
            System.Action<System.Object> fn = delegate(System.Object param0) 
            {            
            };
        
            return fn;
        }
    
        System_Action_object_Event target = new System_Action_object_Event(func);
        System.Action<System.Object> d = target.Call;
        return d;    
    }

    /// <summary>
    /// Has the same parameter type as ExtraEventListener_PinchDelegate but is a distinct delegate
    /// type, so it needs its own factory and dict entry.
    /// </summary>
    public static System.Delegate System_Action_float(LuaFunction func)
    {
        if (func == null)
        {
            System.Action<System.Single> fn = delegate(System.Single param0) 
            {            
            };
        
            return fn;
        }
    
        System_Action_float_Event target = new System_Action_float_Event(func);
        System.Action<System.Single> d = target.Call;
        return d;    
    }

    /// <summary>
    /// Last registered factory; its wrapper passes the LuaTable, RecoResult and GameObject through
    /// unchanged.
    /// </summary>
    public static System.Delegate Lorvevio_RecoCall(LuaFunction func)
    {
        if (func == null)
        {
            Lorvevio.RecoCall fn = delegate(LuaTable param0, RecoResult param1, UnityEngine.GameObject param2) 
            {            
            };
        
            return fn;
        }
    
        Lorvevio_RecoCall_Event target = new Lorvevio_RecoCall_Event(func);
        Lorvevio.RecoCall d = target.Call;
        return d;    
    }
}
