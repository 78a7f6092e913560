/*
 * ScriptableObject holding a serialized GUID-to-path table, loaded lazily from
 * Resources/Containers/ResourceDefinitions and read or written by GUID.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Rendering;

namespace ResourceAssets
{
    [CreateAssetMenu(fileName = "ResourcePaths", menuName = "SYSALIN/Containers/Resource Paths", order = -50)]
    public class ResourcePaths : ScriptableObject
    {
        [SerializeField] private SerializedDictionary<GUIDUnion, string> GuidTable;
        
        private static ResourcePaths _instance = null;

        public static ResourcePaths Instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // A missing asset leaves _instance null, so every access retries the load.
                _instance = _instance != null ? _instance : Resources.Load<ResourcePaths>("Containers/ResourceDefinitions");
                return _instance;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetPath(GUIDUnion guid)
        {
            // Unknown GUIDs yield null.
            GuidTable.TryGetValue(guid, out string asset);
            return asset;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetPath(GUIDUnion guid, string path)
        {
            // Indexer assignment adds or overwrites, so each GUID keeps only its latest path.
            GuidTable[guid] = path;
        }
    }
}
