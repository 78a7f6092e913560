/*
 * ScriptableObject base that stores its own asset GUID, which containers use to find the matching
 * definition.
 */
using System.Runtime.CompilerServices;
using ResourceAssets;
using UnityEngine;

public abstract class SelfReferencingScriptableObject : ScriptableObject, ISelfReferencingResourceAsset
{
   [SerializeField]
   private GUIDUnion assetGuid;

   public GUIDUnion ContainerGuid
   {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get => assetGuid;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => assetGuid = value;
   }
}
