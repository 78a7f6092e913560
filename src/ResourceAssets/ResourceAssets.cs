using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Object = UnityEngine.Object;

namespace ResourceAssets
{
    /// <summary>
    /// An asset always exposes both the Unity object it wraps and the identifier that containers
    /// use for lookup.
    /// </summary>
    public interface IResourceAsset
    {
        /// <summary>
        /// Excluded from JSON so that serializing an asset writes only its own data, not the Unity
        /// object it wraps.
        /// </summary>
        [JsonIgnore]
        public Object Asset { get; }
        
        /// <summary>
        /// Also excluded from JSON, so an implementer that needs the identifier serialized has to
        /// store it in a member of its own.
        /// </summary>
        [JsonIgnore]
        public GUIDUnion AssetGuid { get; }
    }
    
    public interface IUnlockableDataContainer : IResourceAssetContainer
    {
        /// <summary>
        /// Values are explicit, so a category keeps its number when members are added; appending
        /// keeps existing ones unchanged, while renumbering changes what any stored or serialized
        /// number maps to.
        /// </summary>
        public enum EUnlockCategory
        {
            /// <summary>
            /// Zero is the default for an unset field, so an uninitialised category reads as
            /// Unknown rather than as a real kind of unlock.
            /// </summary>
            Unknown = 0,
            Carryable = 1,
            Weapon = 2,
            ShipLoadout = 3,
            Quest = 4,
            Difficulty = 5,
            AlloyBonus = 6,
            CodexEntry = 7,
            Perk = 8,
            Helmet = 9,
            Shoulder = 10,
            Chest = 11,
            Suit = 12,
            Projection = 13,
            ArmorPattern = 14,
            ColorScheme = 15,
            ProjectionColor = 16,
            JetPack = 17,
            JetPackTrail = 18,
            Flashlight = 19,
            RewardPool = 20,
            Emote = 21,
            Mutator = 22
        }

        /// <summary>
        /// Each unlockable container reports exactly one category.
        /// </summary>
        public EUnlockCategory Category { get; }
    }
    
    /// <summary>
    /// Defines a container that:
    /// - Can hold an object (and has strict requirements about the object type
    /// - Can store a single blueprint asset (the object)
    /// - User is a consumer to that target objects data  
    /// </summary>
    public interface IResourceAssetContainer
    {
        /// <summary>
        /// Returns false rather than throwing when the object cannot be registered, so callers can
        /// test the outcome in one step.
        /// </summary>
        bool TryRegisterAsset(Object targetObject);
        
        /// <summary>
        /// Used for popups, mainly, if you want to check if a certain container can hold an asset of a certain type,
        /// because sometimes you want to distinct between asset types before going through the whole RegisterAsset process.
        /// </summary>
        bool CanHoldObject(Object potentialObject);

        /// <summary>
        /// Used for filters in popups, mainly. To filter the type before registration. This allows for simple pre-filter
        /// for an object picker This should exclude the basic EnumerableAssetContainer, and only checks the concrete
        /// types of all other classes.
        /// </summary>
        Type GetAssetType();
        
        /// <summary>
        /// Used to simply get the index of an asset, O() = amount of elements in this data container.
        /// Get the index of the asset store within the container, asset stores might not be zero-indexed,
        /// therefore we will most likely need this for certain use-cases.
        /// </summary>
        int GetAssetIndex(GUIDUnion guid);

        /// <summary>
        /// Used to check if an item exists with the given GUID within the container
        /// </summary>
        bool HasItem(GUIDUnion union);
        
        /// <summary>
        /// Used for getting items as a whole, mostly for reflection purposes, minor performance implication
        /// so best used from an editor window only, and for read-only access only
        /// </summary>
        IResourceAsset GetItem(GUIDUnion union);
        
        /// <summary>
        /// Used for getting items as a whole, mostly for reflection purposes, minor performance implication
        /// so best used from an editor window only, and for read-only access only
        /// </summary>
        IReadOnlyList<IResourceAsset> GetAllItems();

        /// <summary>
        /// Used for debugging, and displaying, pretty much. Nothing else!
        /// </summary>
        string Key { get; }
    }
    
    /// <summary>
    /// Defines a containers that abstract away multiple inner containers. This is useful for when we have
    /// multiple levels, without multiple select slot, such as helments with variable textures
    /// </summary>
    public interface IDefaultableResourceContainer : IUnlockableDataContainer, IResourceAssetContainer
    {
        /// <summary>
        /// Return the default asset (or unsupported asset) of this given container.
        /// </summary>
        IResourceAsset GetDefaultAsset();
    }

    /// <summary>
    /// Extends a single-default container with a list of defaults, one per slot, for containers
    /// that hold several selectable slots.
    /// </summary>
    public interface IDefaultableMultiSlotContainer : IDefaultableResourceContainer, IUnlockableDataContainer, IResourceAssetContainer 
    {
        List<IPresentableResourceAsset> GetDefaultAssets();
        
        /// <summary>
        /// Get the index of the asset store within the container, asset stores might not be zero-indexed,
        /// therefore we will most likely need this for certain use-cases.
        /// </summary>
        int GetIndexOfAsset(GUIDUnion guid);
    }

    /// <summary>
    /// Used for the self loadout slot, self loadout is a little bit of a special case
    /// due to the requirement of itself having to present different stuff than it internally holds.
    /// OR for when direct asset presentation, rather than the actual referenced objects is wanted.
    /// </summary>
    public interface IPresentableResourceAsset : IResourceAsset
    {
        /// <summary>
        /// Lets a presenter put this entry ahead of the rest of the list.
        /// </summary>
        bool DisplayAsFirstItem { get; }

        /// <summary>
        /// Settable so the context can be assigned to an asset after it is created.
        /// </summary>
        IResourceAssetContextInfo ContextInfo { get; set; }
    }

    /// <summary>
    /// When an asset need to reference its host container from within itself, for example
    /// if the asset needs to know the name of the container further in its render, or tell the
    /// container to save it self its data. As that is must more resource demanding and hard
    /// to reliably construct, rather than having certain assets just do it.
    /// </summary>
    public interface ISelfReferencingResourceAsset
    {
        /// <summary>
        /// Settable so the identifier of the host container can be assigned after the asset is
        /// created.
        /// </summary>
        GUIDUnion ContainerGuid { get; set; }
    }
    
    /// <summary>
    /// Used to pass down present-able context info to any <see cref="IPresentableResourceAsset"/>, allowing
    /// for flexible rendering of different types of assets
    /// </summary>
    public interface IResourceAssetContextInfo
    {
        /// <summary>
        /// Title text for the menu entry that presents the asset.
        /// </summary>
        string HeaderText { get; }
        
        string BodyText { get; }
        
        /// <summary>
        /// Icon for the menu entry; it is a Unity sprite, so its lifetime is managed by Unity.
        /// </summary>
        UnityEngine.Sprite Icon { get; }
    }
}
