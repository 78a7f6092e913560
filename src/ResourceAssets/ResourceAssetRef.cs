/*
 * Identifies a resource asset by GUID and resolves its Resources-relative path through
 * ResourceAssetManager, caching the path with the GUID it came from so a changed GUID forces a
 * fresh lookup. Setting a path normalizes it and derives the GUID from it, keeping the two paired.
 * Equality and hashing use only the GUID. The loaded object sits in a non-serialized field filled
 * by LoadAsset or by the typed subclass's preload coroutine, and typed subclasses expose it cast
 * to their asset type.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using UnityEngine;

namespace ResourceAssets
{
    [Serializable]
    public class ResourceAssetRef
    {
        /// <summary>
        /// Path cache plus the GUID it was resolved for; together they let Path skip the manager
        /// lookup until AssetGuid changes.
        /// </summary>
        [JsonIgnore]
        private string _pathCache;

        [JsonIgnore] 
        private GUIDUnion _cachedPathGuid;
        
        /// <summary>
        /// The persisted identity; JSON writes it as a hex string through GUIDUnionSerializer.
        /// </summary>
        public GUIDUnion AssetGuid;
        
        [NonSerialized]
        [JsonIgnore]
        internal UnityEngine.Object ResourceAsset = null;
        
        [JsonIgnore]
        public bool IsNull { [MethodImpl(MethodImplOptions.NoInlining)] get { return string.IsNullOrEmpty(Path) || this == null; } }

        [JsonIgnore]
        public string Path 
        {
           [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Re-resolves when nothing is cached or AssetGuid was assigned directly since the
                // last lookup.
                if (_pathCache == null || _cachedPathGuid != AssetGuid)
                {
                    _pathCache = ResourceAssetManager.instance.GetAssetPathFromId(AssetGuid);
                    _cachedPathGuid = AssetGuid;
                }
                
                return _pathCache;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set 
            { 
                // Appends .asset to any non-null value lacking it, e.g. 'Items/Sword' becomes
                // 'Items/Sword.asset'; null leaves all state unchanged.
                if(value != null && !value.EndsWith(".asset"))
                {
                    value += ".asset";
                }
                
                if (value == null) return;

                // e.g. 'Assets/Game/Resources/Items/Sword.asset' becomes 'Items/Sword.asset'.
                value = CleanResourcesPath(value);
                
                _pathCache = value;
                // The GUID comes from the cleaned path and overwrites AssetGuid, replacing any
                // GUID set earlier.
                _cachedPathGuid = ResourceAssetManager.instance.GetIdFromAssetPath(value);
                AssetGuid = _cachedPathGuid;
            }
        }

        [JsonIgnore]
        public string Filename
        {
            // Text after the last slash, e.g. 'Sword.asset'; the whole path when there is no
            // slash, since LastIndexOf returns -1.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Path.Substring(Path.LastIndexOf("/", StringComparison.Ordinal) + 1);}
        }

        [JsonIgnore] 
        internal UnityEngine.Object AssetInstance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.ResourceAsset;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator ==(ResourceAssetRef a, ResourceAssetRef b)
        {
            // Two nulls are equal and one null is not; otherwise only GUIDs are compared, so refs
            // with different cached paths but one GUID are equal.
            if(ReferenceEquals(a, null) || ReferenceEquals(b, null))
            {
                return ReferenceEquals(a, b);
            }
            return ( a.AssetGuid == b.AssetGuid);
        }
    
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator !=(ResourceAssetRef a, ResourceAssetRef b)
        {
            return !( a == b );
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Equals(object obj)
        {
            try
            {
                // An object of another type fails the cast and a null obj fails on temp.Path; both
                // are caught and reported as not equal.
                ResourceAssetRef temp = (ResourceAssetRef) obj;
                Debug.Log($"Comparing asset {temp.Path}");
                return (temp == this);
            }
            catch (Exception)
            {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHashCode()
        {
            // Hashes only the GUID to agree with operator ==.
            return this.AssetGuid.GetHashCode();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal T DefinedAssetInstance<T>() where T : UnityEngine.Object
        {
            return this.ResourceAsset as T;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadAsset()
        {
            // If the load throws, the field is left null rather than holding the earlier object.
            this.ResourceAsset = null;
            this.ResourceAsset = LoadAsset<UnityEngine.Object>();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal T LoadAsset<T>() where T : UnityEngine.Object
        {
            return ResourceAssetManager.instance.LoadAssetFromId<T>(AssetGuid);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)] 
        public override string ToString()
        {
            return Path;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string CleanResourcesPath(string path)
        {
            // Backslashes become forward slashes so Windows paths match the '/Resources/' marker.
            path = path.Replace("\\", "/");
            string assetPathPreClean = "/Resources/";
            if (path.Contains(assetPathPreClean))
            {
                // Cuts after the first '/Resources/' only; a path without it comes back unchanged
                // apart from the slashes.
                int plen = path.IndexOf(assetPathPreClean) + assetPathPreClean.Length;
                path = path.Substring(plen);
            }

            return path;
        }
    }
    
    [Serializable]
    public class ResourceAssetRef<T> : ResourceAssetRef where T : UnityEngine.Object
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ResourceAssetRef() : base()
        { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ResourceAssetRef(GUIDUnion guid, string path) : base()
        {
            // Path is set afterwards and derives its own GUID, replacing this one unless path is
            // null.
            AssetGuid = guid;
            Path = path;
        }

        [JsonIgnore]
        public T Asset
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Null until LoadAsset or a preload has filled the shared field, or when that
                // object is not a T.
                return this.ResourceAsset as T;
            }
        }
    }
    

    [Serializable]
    public class ResourceAssetRef<U, T, V> : ResourceAssetRef where U : ResourceAssetContainer<U, T, V>
    where T : UnityEngine.Object 
    where V : ResourceAssetDef<T>
    
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ResourceAssetRef() : base()
        { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ResourceAssetRef(GUIDUnion guid, string path) : base()
        {
            AssetGuid = guid;
            Path = path;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ResourceAssetRef(GUIDUnion guid) : base()
        {
            AssetGuid = guid;
            // Assigning the looked-up path re-derives the GUID from it after .asset is appended
            // and the path cleaned; a null path keeps the given GUID.
            Path = ResourceAssetManager.instance.GetAssetPathFromId(guid);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ResourceAssetRef(int[] id) : base()
        {
            AssetGuid = new GUIDUnion(id);
            Path = ResourceAssetManager.instance.GetAssetPathFromId(AssetGuid);
        }
        
        [JsonIgnore]
        public T Asset
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.ResourceAsset as T;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerator PreloadAssetAsync()
        {
            // Loads synchronously before the first yield, so the asset is ready after one step;
            // the yield only hands control back for a frame when run as a coroutine.
            this.ResourceAsset = this.LoadAsset<T>();
            yield return null;
        }
    }
}
