/*
 * Keeps a serialized list of asset definitions for one asset type and, built from that list, a
 * dictionary from GUID to definition for fast lookup. Each concrete container loads itself lazily
 * from Resources by its type name. Unity's deserialization callback rebuilds the dictionary, and
 * most GUID lookups also build it if it is still null. Lookups by path or name scan the list and
 * return the first match. Registering an asset creates a V, fills its GUID and path through
 * ResourceAssetManager, and appends it to both list and dictionary.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using UnityEngine;

namespace ResourceAssets
{
    /// <summary>
    /// U is the concrete container type, used as the singleton and the load key; T is the Unity
    /// asset type it holds; V is the definition type wrapping a T.
    /// </summary>
    public abstract class ResourceAssetContainer<U, T, V> : ResourceAssetContainerBase, ISerializationCallbackReceiver, IResourceAssetContainer
    where U : ResourceAssetContainerBase
    where T : UnityEngine.Object
    where V : ResourceAssetDef<T>
    {
        /// <summary>
        /// Static fields of a generic class exist once per closed type, so each concrete U has its
        /// own cached instance.
        /// </summary>
        private static U instance;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Type GetAssetType()
        {
            return typeof(V);
        }

        public static U Instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get 
            {
                if (instance == null)
                {
                    // The Resources path is Containers/ plus the type name of U; a missing asset
                    // leaves instance null so the next access retries, and an asset of another
                    // type makes the cast throw.
                    instance = (U) Resources.Load($"Containers/{typeof(U)}");
                    // The load hook runs only on the access that actually loads the instance.
                    instance?.OnContainerInstanceLoaded();
                }
                return instance;
            }
        }


        // Dictionary LUTs for defs by GUID
        protected Dictionary<GUIDUnion, V> assetDefLUT;

        // Serialized Member non-UID keys
        [SerializeField]
        private string containerKey;

        /// <summary>
        /// Serialized source of truth; the GUID dictionary is always rebuilt from this list.
        /// </summary>
        public List<V> AssetDescriptions;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ValidateContainerKey(string value)
        {
            // Stage 1 turns each run of characters other than letters, digits, dot, at, underscore
            // and hyphen into one space, e.g. ' my key!!' becomes ' my key ', which stages 2 and 3
            // turn into 'my_key'.
            string output = Regex.Replace(value, "([^a-zA-Z0-9\\.@_-])+", " ");
            
            // Stage 2) Trim all whitespace.
            output = output.Trim();

            // Stage 3) Remove whitepsace with underscore.
            output = Regex.Replace(output, "([\\s])+", "_");
 
            // Stage 4) Strip leading '_'s
            output = output.TrimStart('_', '-', '.');
            
            // Stage 5) Replace double '_' with 1 '_'
            while(output.Contains("__"))
            {
                // Looped because one Replace pass turns '___' into '__'.
                output = output.Replace("__", "_");
            }

            // If all stages yield a (.Length == 0), then fallback to default.
            if (output.Length == 0) return false;
            
            // Only written for a non-empty result; an empty one leaves the stored key as it was.
            containerKey = output;
            return true;
        }
        
        // Public interface. Will always return the value of the typename, and not the value of the Name field.
        public string Key
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get 
            {
                // Each read overwrites the serialized field with the name of T, so a key stored by
                // ValidateContainerKey does not survive a read.
                containerKey = $"{typeof(T)}";
                return containerKey;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public V GetAssetByPath(string assetPath)
        {
            // Substring match in list order, so a short fragment can match several defs and the
            // first wins.
            foreach (V desc in AssetDescriptions)
            {
                if (desc.Path.Contains(assetPath)) return desc;
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public V GetAssetDefById(GUIDUnion assetId, bool verbose = true)
        {
            // Builds the lookup on first use if it was never built.
            if (assetDefLUT == null)
            {
                RebuildLUT();
            }
            
            // Unknown ids return null rather than throwing.
            if(!assetDefLUT.TryGetValue(assetId, out V returnVal)) return null;
            return returnVal;
        }

        /// <summary>
        /// Function exists only to make casting an ISelfReferencingResourceAsset into a V easy without LINQ.
        /// </summary>
        /// <param name="asset"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public V GetAssetDefBySelfRef(ISelfReferencingResourceAsset asset)
        {
            // The key is the GUID the asset stores about itself, not one derived from its path;
            // asset must not be null.
            return GetAssetDefById(asset.ContainerGuid);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<ResourceAssetRef> GetFullAssetRefList()
        {
            // Entries are the defs' own Ref objects, not copies, so changes made through the
            // returned list reach the defs.
            List<ResourceAssetRef> refs = new List<ResourceAssetRef>(AssetDescriptions.Count);
            
            foreach (V asset in AssetDescriptions)
            {
                refs.Add(asset.Ref);
            }

            return refs;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryGetByGuid(GUIDUnion guid, out V asset)
        {
            if (assetDefLUT == null)
            {
                RebuildLUT();
            }

            return assetDefLUT.TryGetValue(guid, out asset);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<T> GetAll()
        {
            foreach(V assetDef in AssetDescriptions)
            {
                // Yields null for null defs and for defs whose Ref has not loaded its object yet,
                // so callers must check each element.
                yield return assetDef?.Asset;
            }
        }
        
        /// <summary>
        /// This function will iterate sequentially through each document, and do an iax on the asset name.
        /// If there are multiple assets with an identical name, it will return the FIRST of the assets.
        /// This is a design flaw, but the work is already done where usages of this code is already written.
        /// </summary>
        /// <param name="assetName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public V GetAssetDefByName(string assetName)
        {
            foreach (var assetDef in AssetDescriptions)
            {
                // Only the last path segment is compared, case-insensitively and by substring,
                // e.g. 'sword' matches 'Items/LongSword.asset'.
                string[] strBreakdown = assetDef.Path.Split('/');
                if (strBreakdown[strBreakdown.Length-1].ToLower().Contains(assetName.ToLower()))
                {
                    return assetDef;
                }
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetAssetIndex(GUIDUnion guid)
        {
            for (int i = 0; i < AssetDescriptions.Count; i++)
            {
                // Scans the list rather than the dictionary so the result is the list position; -1
                // when absent.
                if (AssetDescriptions[i].AssetGuid == guid)
                {
                    return i;
                }
            }

            return -1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnBeforeSerialize()
        {
            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnAfterDeserialize()
        {
            // Unity calls this after loading serialized data, so the lookup matches the freshly
            // loaded list.
            RebuildLUT();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RebuildLUT()
        {
            // Reuses an existing dictionary; Clear drops entries for defs removed from the list.
            if (assetDefLUT == null) assetDefLUT = new Dictionary<GUIDUnion, V>();
            assetDefLUT.Clear();

            try
            {
                foreach (var assetDef in AssetDescriptions)
                {
                    // A duplicate GUID keeps the first def and logs an error naming this container
                    // instead of throwing.
                    if (!assetDefLUT.TryAdd(assetDef.AssetGuid, assetDef)) 
                        Debug.LogError($"Failed to add {assetDef.Path} to the Asset Description LUT. Container: {this.GetType().ToString()}", this);
                }
            }
            catch (Exception ex)
            {
                // Other failures, such as a null def or a null list, are logged and rethrown with
                // the lookup left partly filled.
                Debug.LogError(ex);
                throw;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasItem(GUIDUnion union)
        {
            // Unlike TryGetByGuid this does not build the lookup, so it must already exist.
            return this.assetDefLUT.ContainsKey(union);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IResourceAsset GetItem(GUIDUnion union)
        {
            // An unknown GUID yields null, since TryGetValue sets the out value to its default.
            TryGetByGuid(union, out V asset);
            return asset;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IResourceAsset GetRandomItem(int seed)
        {
            // The same seed and list give the same pick, e.g. with 5 defs Next returns 0 to 4; an
            // empty list makes Next return 0 and the indexing throw.
            System.Random rand = new System.Random(seed);
            
            int totalAssets = AssetDescriptions.Count;
            int idx = rand.Next(totalAssets);
            
            return AssetDescriptions[idx];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IReadOnlyList<IResourceAsset> GetAllItems()
        {
            // List<V> is returned directly through IReadOnlyList covariance, which works because V
            // is a class; the new empty list covers a null list.
            return AssetDescriptions as IReadOnlyList<IResourceAsset> ?? new List<IResourceAsset>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CanHoldObject(UnityEngine.Object potentialObject)
        {
            // The as-cast yields null for other types, and Unity's overloaded comparison also
            // treats destroyed objects as null.
            return (potentialObject as T) != null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool TryRegisterAsset(UnityEngine.Object targetObject)
        {
            if (CanHoldObject(targetObject))
            {
                // Needs a parameterless constructor on V; its Ref comes from the field initializer
                // in ResourceAssetDef.
                V newItem = Activator.CreateInstance<V>();

                // Setting Path next rewrites AssetGuid from the cleaned path, so this GUID remains
                // only if the resolved path is null.
                newItem.AssetGuid = new GUIDUnion(ResourceAssetManager.instance.GetGuidFromAssetPath(targetObject));
                newItem.Path = ResourceAssetManager.instance.ResolveResourcesPath(targetObject);

                AssetDescriptions.Add(newItem);
                // Kept in step with an already built lookup; a duplicate id keeps the first def, as in RebuildLUT.
                assetDefLUT?.TryAdd(newItem.AssetGuid, newItem);

                return true;
            }

            return false;
        }
    }
}

public interface IPreloadableAsset
{
    bool PreloadAsset { get; }
}

public interface IPreloadableAssetContainer
{
    List<ResourceAssets.ResourceAssetRef> AssetsToPreload();
}

namespace ResourceAssets
{
    // ScriptableObject does not support generics, and why would they.
    public abstract class ResourceAssetContainerBase : ScriptableObject
    {
        /// <summary>
        /// Called after a container is loaded by Instance or by the register; does nothing unless
        /// overridden.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void OnContainerInstanceLoaded()
        {
        }
    }
}
