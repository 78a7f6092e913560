/*
 * Loads every container asset under Resources/Containers, calls each one's load hook, and indexes
 * them by concrete type so callers can fetch a container by type or search all containers for a
 * GUID. The register itself is a lazily loaded singleton, and loading it fills both the container
 * list and the type dictionary. GUID searches walk the list in load order and return the first
 * container that reports holding the item. RegisterContainer adds to the same two collections, and
 * GetContainer triggers a full reload when their sizes differ.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace ResourceAssets
{
    [CreateAssetMenu(fileName = "ContainerRegister", menuName = "SYSALIN/Containers/ContainerRegister", order = -50)]
    public class ResourceAssetContainerRegister : ScriptableObject
    {
        /// <summary>
        /// Null until first access; Instance loads it and its containers together.
        /// </summary>
        private static ResourceAssetContainerRegister instance;

        private Dictionary<Type, List<IResourceAssetContainer>> typedContainers;
        
        public Dictionary<Type, ResourceAssetContainerBase> RegisteredContainers;

        /// <summary>
        /// Every container in load order; the GUID searches scan this list, not the dictionary.
        /// </summary>
        public List<ResourceAssetContainerBase> Containers;
        
        
        public static ResourceAssetContainerRegister Instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // If the register asset is missing, callers receive null.
                ValidateContainerInstance();
                return instance;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ValidateContainerInstance()
        {
            if (instance == null)
            {
                instance = Resources.Load("Containers/ResourceAssetContainerRegister") as ResourceAssetContainerRegister;
                if (instance != null)
                {
                    // Fills the containers before any caller sees the instance.
                    instance.LoadContainers();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ValidateLoadedContainers()
        {
            // A size mismatch forces a full reload; equal sizes are taken as in sync.
            if(Containers.Count != RegisteredContainers.Count) LoadContainers();
        }
        
        /// <summary>
        /// This function is costly. Don't call it all the time. Explicitly call it when you want to
        /// trigger the re-cache of conatiners.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadContainers()
        {
            // The old collections are emptied before being replaced, so anyone still holding the
            // old dictionary sees it empty.
            if (typedContainers != null)
            {
                typedContainers.Clear();
            }
            if (RegisteredContainers != null)
            {
                RegisteredContainers.Clear();
            }
            typedContainers = new Dictionary<Type, List<IResourceAssetContainer>>();
            RegisteredContainers = new Dictionary<Type, ResourceAssetContainerBase>();
            
            // Loads every ResourceAssetContainerBase, including subclasses, found under any
            // Resources/Containers folder.
            Containers = Resources.LoadAll<ResourceAssetContainerBase>("Containers").ToList();
            foreach (var container in Containers)
            {
                // The hook runs before indexing; if Add then throws on a repeated type, the
                // containers after it are neither hooked nor indexed.
                container.OnContainerInstanceLoaded();

                RegisteredContainers.Add(container.GetType(), container);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IReadOnlyList<IResourceAssetContainer> GetContainersOfSubType<T>() where T : IResourceAssetContainer
        {
            // Builds a new list with a type test over all containers on every call.
            List<IResourceAssetContainer> containers = new List<IResourceAssetContainer>();
            foreach (var container in Containers)
            {
                if (container is T tContainer)
                {
                    containers.Add(tContainer);
                }
            }

            return containers;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IUnlockableDataContainer FindOwner(GUIDUnion guid)
        {
            // The first unlockable container whose lookup holds the GUID wins; null if none.
            var unlockableDataContainers = GetContainersOfSubType<IUnlockableDataContainer>();
            foreach (var container in unlockableDataContainers)
            {
                if (container.HasItem(guid))
                {
                    // The cast cannot fail because the list only holds IUnlockableDataContainer
                    // matches.
                    return container as IUnlockableDataContainer;
                }
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<IResourceAssetContainer> GetCompatibleContainers(UnityEngine.Object targetObject)
        {
            // Every compatible container is returned, so one object can fit several.
            List<IResourceAssetContainer> output = new List<IResourceAssetContainer>();
            foreach (var container in Containers)
            {
                // Base entries that do not implement IResourceAssetContainer are skipped.
                if (container is IResourceAssetContainer asset)
                {
                    if (asset.CanHoldObject(targetObject))
                    {
                        output.Add(asset);
                    }
                }
            }

            return output;
        }

        // Find the visual object by guid.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IPresentableResourceAsset GetPresentable(GUIDUnion guid)
        {
            var unlockableDataContainers = GetContainersOfSubType<IUnlockableDataContainer>();
            foreach (var container in unlockableDataContainers)
            {
                if (container.HasItem(guid))
                {
                    IResourceAsset asset = container.GetItem(guid);
                    // A holder whose item is not an IUnlockableAsset does not end the search, so a
                    // later container can still answer.
                    if (asset is IUnlockableAsset unlockableAsset)
                    {
                        return unlockableAsset.GetVisibleAssetObject();
                    }
                }
            }
            
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterContainer<T>(Type type, T container) where T : ResourceAssetContainerBase
        {
           // Going through Instance loads the register first; a missing register asset leaves inst
           // null.
           var inst = Instance;
           // Keyed by the type the caller passes, not the container's own type; a repeated key
           // throws before the list is touched.
           inst.RegisteredContainers.Add(type, container);
           inst.Containers.Add(container);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearContainers()
        {
            // Leaves both sizes at zero, so ValidateLoadedContainers sees nothing to reload and
            // GetContainer then reports every type as missing.
            RegisteredContainers.Clear();
            Containers.Clear();
            typedContainers.Clear();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ResourceAssetContainer<U, T, V> GetContainer<U,T,V>() 
        where U : ResourceAssetContainerBase
        where T : UnityEngine.Object
        where V : ResourceAssetDef<T>
        {
            try
            {
                // The dictionary is checked before validation, so a container missing from it is
                // reported even if a reload would find it.
                if (RegisteredContainers.TryGetValue(typeof(U), out ResourceAssetContainerBase outputContainer))
                {
                    ValidateLoadedContainers();
                    // Null when the registered object is not a container of exactly these U, T and
                    // V.
                    return outputContainer as ResourceAssetContainer<U, T, V>;
                }
                else
                {
                    Debug.LogError($"Unable to locate Asset of Type: {typeof(U).ToString()}");
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Logs and rethrows, e.g. when RegisteredContainers is null.
                Debug.LogError(ex);
                throw;
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IResourceAssetContextInfo GetContext(GUIDUnion item)
        {
            // Scans in load order; a holder that returns null context does not stop the search.
            foreach (ResourceAssetContainerBase container in Containers)
            {
                if (container is IContextInfoDataContainer iCont)
                {
                    if (!iCont.HasItem(item))
                    {
                        continue;
                    }
                    IResourceAssetContextInfo context = iCont.GetContext(item);
                    if (context != null) return context;
                }
            }

            return null;
        }
    }
}
