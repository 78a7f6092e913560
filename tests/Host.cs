/*
 * Builds the shared fixture the tests run against: the asset table, ResourcePaths, the register
 * and two filled containers, with the ids of the Sword, the Shield and the banner saved for the
 * tests. BannerDef and BannerContainer give the register a container whose defs are presentable
 * and carry context info, which ItemContainer does not. The setup order matters: each container
 * asset must exist before its Instance is used, and RebuildLUT runs only after every item is
 * registered.
 */
using Example;
using ResourceAssets;
using UnityEditor;
using UnityEngine;

/// <summary>
/// Sets the host up once, as the Unity editor would: the paths asset, the register, and two containers
/// under Resources/Containers with items registered in them.
/// </summary>
public class Host
{
    public readonly Item Sword, Shield;
    public readonly GUIDUnion SwordId, ShieldId, BannerId;

    public Host()
    {
        // Every asset lies under this Resources folder, so its Resources path is what follows it,
        // such as Items/Sword.asset.
        const string resources = "Assets/Game/Resources/";
        AssetDatabase.CreateAsset(ScriptableObject.CreateInstance<ResourcePaths>(), resources + "Containers/ResourceDefinitions.asset");
        AssetDatabase.CreateAsset(ScriptableObject.CreateInstance<ResourceAssetContainerRegister>(), resources + "Containers/ResourceAssetContainerRegister.asset");
        // Container assets are named by the full type name, for example
        // Example.ItemContainer.asset.
        AssetDatabase.CreateAsset(ScriptableObject.CreateInstance<ItemContainer>(), $"{resources}Containers/{typeof(ItemContainer)}.asset");
        AssetDatabase.CreateAsset(ScriptableObject.CreateInstance<BannerContainer>(), $"{resources}Containers/{typeof(BannerContainer)}.asset");
        // Each call adds one def in order, so ItemContainer holds Sword at index 0 and Shield at
        // index 1, the indexes read below.
        Sword = Register(ItemContainer.Instance, resources + "Items/Sword.asset");
        Shield = Register(ItemContainer.Instance, resources + "Items/Shield.asset");
        Register(BannerContainer.Instance, resources + "Banners/Banner.asset");
        ItemContainer.Instance.RebuildLUT();
        BannerContainer.Instance.RebuildLUT();
        SwordId = ItemContainer.Instance.AssetDescriptions[0].AssetGuid;
        ShieldId = ItemContainer.Instance.AssetDescriptions[1].AssetGuid;
        BannerDef banner = BannerContainer.Instance.AssetDescriptions[0];
        BannerId = banner.AssetGuid;
        // The banner is its own context, which the register's GetContext test relies on.
        banner.ContextInfo = banner;
        // Only Sword gets its ContainerGuid, and Sword is the only item the tests look up by self
        // reference.
        Sword.ContainerGuid = SwordId;
    }

    /// <summary>
    /// The asset is put in the table before TryRegisterAsset, so its path can be found when the def
    /// is made.
    /// </summary>
    private static Item Register(IResourceAssetContainer container, string path)
    {
        Item item = ScriptableObject.CreateInstance<Item>();
        AssetDatabase.CreateAsset(item, path);
        container.TryRegisterAsset(item);
        return item;
    }
}

/// <summary>
/// Holds Item assets, so a Sword is compatible with BannerContainer as well as ItemContainer.
/// </summary>
public class BannerDef : ResourceAssetDef<Item>, IUnlockableAsset, IPresentableResourceAsset, IResourceAssetContextInfo
{
    public bool DisplayAsFirstItem => true;
    public IResourceAssetContextInfo ContextInfo { get; set; }
    public string HeaderText => Path;
    public string BodyText => Path;
    public Sprite Icon => null;

    public IPresentableResourceAsset GetVisibleAssetObject() => this;
}

public class BannerContainer : ResourceAssetContainer<BannerContainer, Item, BannerDef>, IUnlockableDataContainer, IContextInfoDataContainer
{
    public IUnlockableDataContainer.EUnlockCategory Category => IUnlockableDataContainer.EUnlockCategory.Quest;

    public IResourceAssetContextInfo GetContext(GUIDUnion guid) => GetAssetDefById(guid).ContextInfo;
}
