/*
 * Starts the app through Harness.App, then checks the recognizer's type, that LuaManager is
 * registered, and that bundles "core" and "lua" are present.
 */
using LuaFramework;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void StartRunsMainAndLeavesBaseMode()
        {
            // Runs first because each assertion below reads a singleton.
            Harness.App();
            Assert.IsType<Lorvevio.BaseInterface>(RecoController.instance.m_iReco);
            Assert.NotNull(AppFacade.Instance.GetManager<LuaManager>("LuaManager"));
            Assert.True(LuaFramework.ResourceManager.instance.CheckBundle("core"));
            Assert.True(LuaFramework.ResourceManager.instance.CheckBundle("lua"));
        }
    }
}
