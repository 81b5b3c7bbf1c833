/*
 * Declares a per-tick update contract and two app version values.
 */
namespace LuaFramework
{
    public interface ITimerBehaviour
    {
        void TimerUpdate();
    }

    public enum AppVersion
    {
        Ver3_0_0,
        Ver4_0_0
    }
}
