// Stand-in for the Unity editor's AssetDatabase: an in-memory table of assets by path, such as
// "Assets/Game/Resources/Items/Sword.asset".
using System.Collections.Generic;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public static class AssetDatabase
    {
        internal static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();

        public static void CreateAsset(Object asset, string path) => Assets[path] = asset;

        public static string GetAssetPath(Object asset)
        {
            foreach (KeyValuePair<string, Object> entry in Assets)
            {
                if (entry.Value == asset) return entry.Key;
            }
            return "";
        }
    }
}
