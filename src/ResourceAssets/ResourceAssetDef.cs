/*
 * Base for an asset definition that stores one ResourceAssetRef and exposes its GUID, path and
 * loaded object as properties, all hidden from JSON so only the Ref is written.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace ResourceAssets
{
    public abstract class ResourceAssetDef<T> : IResourceAsset where T : UnityEngine.Object
    {
        /// <summary>
        /// Created per def by this initializer, so the properties below reach a null Ref only if it
        /// is replaced.
        /// </summary>
        [ReadonlyResourceAssetRef]
        public ResourceAssetRef Ref = new ResourceAssetRef();
        
        // Not Serialized
        [Newtonsoft.Json.JsonIgnore]
        public T Asset 
        { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Ref.DefinedAssetInstance<T>(); }
        }
        
        [Newtonsoft.Json.JsonIgnore]
        public bool IsNull => this.Ref == null || this.Ref.IsNull;

        [Newtonsoft.Json.JsonIgnore]
        public string Path { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.Ref.Path; } 
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.Ref.Path = value; } 
        }

        [Newtonsoft.Json.JsonIgnore]
        public GUIDUnion AssetGuid 
        { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.Ref.AssetGuid; } 
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.Ref.AssetGuid = value; } 
        }

        [Newtonsoft.Json.JsonIgnore]
        UnityEngine.Object IResourceAsset.Asset => Asset;
    }

}
