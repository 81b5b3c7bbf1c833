// Stand-in for the ToLua runtime: Lua sources are read from the search bundles (zip asset bundles) in zipMap.
using System.Collections.Generic;
using UnityEngine;

namespace LuaInterface
{
    public class LuaFileUtils
    {
        static LuaFileUtils instance;

        public static LuaFileUtils Instance
        {
            get { return instance ?? (instance = new LuaFileUtils()); }
        }

        // Public: the app's ResourceManager reads and changes it.
        public Dictionary<string, AssetBundle> zipMap = new Dictionary<string, AssetBundle>();

        public void AddSearchBundle(string name, AssetBundle bundle)
        {
            zipMap[name] = bundle;
        }

        // "Core/Lua/Main.lua", "Core.Lua.Main" and "core/lua/main" all find the asset ending in "core/lua/main.lua.bytes".
        public byte[] ReadFile(string fileName)
        {
            string key = fileName.Replace('\\', '/');
            if (key.ToLowerInvariant().EndsWith(".lua")) key = key.Substring(0, key.Length - 4);
            key = key.Replace('.', '/').ToLowerInvariant() + ".lua.bytes";
            foreach (AssetBundle bundle in zipMap.Values)
            {
                foreach (string name in bundle.GetAllAssetNames())
                {
                    if (name != key && !name.EndsWith("/" + key)) continue;
                    byte[] b = bundle.LoadAsset<TextAsset>(name).bytes;
                    // Lua 5.1 does not skip a UTF-8 byte order mark.
                    if (b.Length < 3 || b[0] != 0xEF || b[1] != 0xBB || b[2] != 0xBF) return b;
                    byte[] r = new byte[b.Length - 3];
                    System.Array.Copy(b, 3, r, 0, r.Length);
                    return r;
                }
            }
            return null;
        }
    }
}
