using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using UnityEditor;
using UnityEngine;

namespace ResourceAssets
{
    /// <summary>
    /// Maps asset ids to Resources paths through ResourcePaths; an id is the MD5 of its path, so the
    /// same path gives the same id on every run and machine.
    /// </summary>
    public class ResourceAssetManager
    {
        private static ResourceAssetManager _instance;

        public static ResourceAssetManager instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _instance ?? (_instance = new ResourceAssetManager()); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public GUIDUnion GetIdFromAssetPath(string path)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(path));
                GUIDUnion guid = new GUIDUnion(MemoryMarshal.Cast<byte, int>(hash).ToArray());
                // Recorded so that the id resolves back to its path.
                ResourcePaths.Instance.SetPath(guid, path);
                return guid;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetAssetPathFromId(GUIDUnion guid)
        {
            return ResourcePaths.Instance.GetPath(guid);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public T LoadAssetFromId<T>(GUIDUnion guid) where T : UnityEngine.Object
        {
            string path = GetAssetPathFromId(guid);
            return path == null ? null : Resources.Load<T>(System.IO.Path.ChangeExtension(path, null));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ResolveResourcesPath(UnityEngine.Object obj)
        {
            return ResourceAssetRef.CleanResourcesPath(AssetDatabase.GetAssetPath(obj));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetGuidFromAssetPath(UnityEngine.Object obj)
        {
            return GetIdFromAssetPath(ResolveResourcesPath(obj)).ToString();
        }
    }
}
