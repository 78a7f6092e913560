/*
 * Checks the asset system against the one Host fixture: the manager's id and path mapping, refs
 * built by path or by id, container and register lookups, and the failure cases for an id no table
 * knows. Every test reads the same AssetDatabase table, ResourcePaths and register singletons that
 * Host filled. A test that changes shared state, such as emptying the register, puts it back in a
 * finally block so later tests see Host's setup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using Newtonsoft.Json;
using ResourceAssets;
using UnityEngine;
using Xunit;

/// <summary>
/// IClassFixture makes xUnit build one Host and pass it to every test of this class, so the asset
/// table is set up once.
/// </summary>
public class AssetTests : IClassFixture<Host>
{
    private readonly Host host;

    public AssetTests(Host host)
    {
        this.host = host;
    }

    [Fact]
    public void ManagerMapsIdsAndPathsThroughTheTable()
    {
        ResourceAssetManager manager = ResourceAssetManager.instance;
        GUIDUnion id = manager.GetIdFromAssetPath("Items/Sword.asset");
        // GetIdFromAssetPath hashes the path text with MD5, so this fixed string pins the hash and
        // its printing together; it equals SwordId because Host registered the asset whose
        // Resources path is this same string.
        Assert.Equal("2731654b-cea5-12f9-d465-02d0cd893abc", id.ToString());
        Assert.Equal(host.SwordId, id);
        Assert.Equal("Items/Sword.asset", ResourcePaths.Instance.GetPath(id));
        Assert.Equal("Items/Sword.asset", manager.GetAssetPathFromId(id));
        // LoadAssetFromId drops the extension with Path.ChangeExtension, giving Items/Sword, the
        // name the Resources lookup compares against exactly.
        Assert.Same(host.Sword, manager.LoadAssetFromId<Item>(id));
        // The AssetDatabase path Assets/Game/Resources/Items/Sword.asset is cut down to the part
        // after the Resources folder.
        Assert.Equal("Items/Sword.asset", manager.ResolveResourcesPath(host.Sword));
        Assert.Equal(id.ToString(), manager.GetGuidFromAssetPath(host.Sword));
    }

    [Fact]
    public void RefsSetByPathOrIdLoadTheAssetAndWriteTheIdAsJson()
    {
        // The path has no extension here; the ref adds .asset and derives the id from the path, as
        // the next asserts check.
        ResourceAssetRef<Item> byPath = new ResourceAssetRef<Item>(GUIDUnion.Empty(), "Items/Sword");
        Assert.Equal("Items/Sword.asset", byPath.Path);
        Assert.Equal(host.SwordId, byPath.AssetGuid);
        Assert.Equal("Sword.asset", byPath.Filename);
        Assert.False(byPath.IsNull);
        byPath.LoadAsset();
        Assert.Same(host.Sword, byPath.Asset);

        ResourceAssetRef<ItemContainer, Item, ItemDef> byId = new ResourceAssetRef<ItemContainer, Item, ItemDef>(host.SwordId);
        Assert.Equal("Items/Sword.asset", byId.Path);
        // PreloadAssetAsync returns an iterator, and draining it with MoveNext runs every step at
        // once without a coroutine runner.
        IEnumerator preload = byId.PreloadAssetAsync();
        while (preload.MoveNext()) { }
        Assert.Same(host.Sword, byId.Asset);

        string json = JsonConvert.SerializeObject(byId);
        // Only the id is written, so a ref of a different generic type can read it back and still
        // recover the path through the id table.
        Assert.Equal($"{{\"AssetGuid\":\"{host.SwordId}\"}}", json);
        Assert.Equal("Items/Sword.asset", JsonConvert.DeserializeObject<ResourceAssetRef<Item>>(json).Path);
    }

    [Fact]
    public void PathSetterAddsTheSuffixCleansTheResourcesPrefixAndDerivesTheId()
    {
        ResourceAssetRef<Item> reference = new ResourceAssetRef<Item>(GUIDUnion.Empty(), "Items/Sword.asset");
        reference.Path = "Assets/Game/Resources/Items/Shield";
        Assert.Equal("Items/Shield.asset", reference.Path);
        Assert.Equal(host.ShieldId, reference.AssetGuid);
        // Backslashes come out as forward slashes, and a path with no Resources folder is returned
        // unchanged.
        Assert.Equal("B/C.asset", ResourceAssetRef.CleanResourcesPath("Assets\\A\\Resources\\B\\C.asset"));
        Assert.Equal("Other/C.asset", ResourceAssetRef.CleanResourcesPath("Other/C.asset"));
    }

    [Fact]
    public void RefEqualityIsByIdAndNullSafe()
    {
        // All three are typed as the base class, so == and != go through its operators; a ref
        // built by path equals one built by id because only the ids are compared.
        ResourceAssetRef sword = new ResourceAssetRef<Item>(GUIDUnion.Empty(), "Items/Sword");
        ResourceAssetRef swordById = new ResourceAssetRef<ItemContainer, Item, ItemDef>(host.SwordId);
        ResourceAssetRef shield = new ResourceAssetRef<ItemContainer, Item, ItemDef>(host.ShieldId);
        Assert.True(sword == swordById);
        Assert.True(sword.Equals(swordById));
        Assert.True(sword != shield);
        // Comparing with null gives false and null with null gives true, so the operator checks
        // for null before it reads an id.
        Assert.False(sword == null);
        Assert.True((ResourceAssetRef) null == null);
        Assert.False(sword.Equals(null));
        Assert.False(sword.Equals("Items/Sword"));
    }

    [Fact]
    public void ContainerLooksUpItsDefs()
    {
        ItemContainer container = ItemContainer.Instance;
        // Index 0 is Sword because Host registered Sword before Shield.
        ItemDef sword = container.AssetDescriptions[0];
        Assert.Same(sword, container.GetAssetDefById(host.SwordId));
        Assert.True(container.TryGetByGuid(host.SwordId, out ItemDef found));
        Assert.Same(sword, found);
        Assert.Same(sword, container.GetAssetByPath("Items/Sword"));
        // The upper-case name still finds the def, so the name match ignores case.
        Assert.Same(sword, container.GetAssetDefByName("SWORD"));
        Assert.Same(sword, container.GetAssetDefBySelfRef(host.Sword));
        Assert.Equal(1, container.GetAssetIndex(host.ShieldId));
        Assert.True(container.HasItem(host.ShieldId));
        Assert.Same(sword, container.GetItem(host.SwordId));
        Assert.Equal(2, container.GetAllItems().Count);
        // The same argument gives the same def twice.
        Assert.Same(container.GetRandomItem(5), container.GetRandomItem(5));
        Assert.Equal(new[] { host.SwordId, host.ShieldId }, container.GetFullAssetRefList().Select(r => r.AssetGuid));
        Assert.Equal(typeof(Item).ToString(), container.Key);
        Assert.Equal(typeof(ItemDef), container.GetAssetType());
        // Each def's ref is loaded first, and GetAll then gives the assets in registration order.
        foreach (ItemDef def in container.AssetDescriptions) def.Ref.LoadAsset();
        Assert.Equal(new[] { host.Sword, host.Shield }, container.GetAll());
    }

    [Fact]
    public void UnknownIdFindsNothing()
    {
        // These ints come from no path, so no table has recorded them.
        GUIDUnion unknown = new GUIDUnion(1, 2, 3, 4);
        Assert.Null(ResourceAssetManager.instance.GetAssetPathFromId(unknown));
        Assert.Null(ResourceAssetManager.instance.LoadAssetFromId<Item>(unknown));
        // A ref whose id has no recorded path counts as null, even though the id itself is not
        // empty.
        Assert.True(new ResourceAssetRef<Item> { AssetGuid = unknown }.IsNull);
        Assert.Null(ItemContainer.Instance.GetAssetDefById(unknown));
        Assert.False(ItemContainer.Instance.TryGetByGuid(unknown, out _));
        Assert.Equal(-1, ItemContainer.Instance.GetAssetIndex(unknown));
        Assert.False(ItemContainer.Instance.HasItem(unknown));
        Assert.Null(ResourceAssetContainerRegister.Instance.FindOwner(unknown));
    }

    [Fact]
    public void RegisteringAddsADefWhoseIdAndPathComeFromTheManager()
    {
        // A fresh container that is neither in the AssetDatabase table nor in the register, so
        // ItemContainer.Instance stays as Host left it.
        ItemContainer container = ScriptableObject.CreateInstance<ItemContainer>();
        Assert.True(container.CanHoldObject(host.Sword));
        Assert.True(container.TryRegisterAsset(host.Sword));
        Assert.Equal("Items/Sword.asset", container.AssetDescriptions[0].Path);
        Assert.Equal(host.SwordId, container.AssetDescriptions[0].AssetGuid);
        // A Sprite is not an Item, so it is refused and no def is added.
        Assert.False(container.TryRegisterAsset(new Sprite()));
        Assert.Single(container.AssetDescriptions);
    }

    [Fact]
    public void RebuildLUTLogsADuplicateIdAndKeepsTheFirstDef()
    {
        ItemContainer container = ScriptableObject.CreateInstance<ItemContainer>();
        container.TryRegisterAsset(host.Sword);
        // Registering the same item twice leaves two defs with the same id, which RebuildLUT then
        // meets as a duplicate.
        container.TryRegisterAsset(host.Sword);
        StringWriter errors = new StringWriter();
        TextWriter standardError = Console.Error;
        // Debug.LogError writes to Console.Error here, so swapping the writer captures the log;
        // the finally puts it back even if RebuildLUT throws.
        Console.SetError(errors);
        try { container.RebuildLUT(); }
        finally { Console.SetError(standardError); }
        Assert.Contains("Items/Sword.asset", errors.ToString());
        Assert.Same(container.AssetDescriptions[0], container.GetAssetDefById(host.SwordId));
    }

    [Fact]
    public void RegisterLoadsEveryContainerAndFindsTheOneThatHoldsAnId()
    {
        ResourceAssetContainerRegister register = ResourceAssetContainerRegister.Instance;
        // The register holds both containers in the order Host created their assets.
        Assert.Equal(new ResourceAssetContainerBase[] { ItemContainer.Instance, BannerContainer.Instance }, register.Containers);
        Assert.Same(ItemContainer.Instance, register.GetContainer<ItemContainer, Item, ItemDef>());
        Assert.Equal(new IResourceAssetContainer[] { BannerContainer.Instance }, register.GetContainersOfSubType<IContextInfoDataContainer>());
        Assert.Same(ItemContainer.Instance, register.FindOwner(host.SwordId));
        Assert.Same(BannerContainer.Instance, register.FindOwner(host.BannerId));
        // BannerDef also describes Item assets, so a Sword fits both containers while a Sprite
        // fits none.
        Assert.Equal(2, register.GetCompatibleContainers(host.Sword).Count);
        Assert.Empty(register.GetCompatibleContainers(new Sprite()));
    }

    [Fact]
    public void RegisterContainerAddsAContainerAndClearContainersEmptiesTheRegister()
    {
        ResourceAssetContainerRegister register = ResourceAssetContainerRegister.Instance;
        // The register is shared through the fixture, so its containers are copied here and
        // registered again in the finally.
        List<ResourceAssetContainerBase> loaded = register.Containers.ToList();
        try
        {
            register.ClearContainers();
            Assert.Empty(register.Containers);
            Assert.Null(register.FindOwner(host.SwordId));
            ItemContainer added = ScriptableObject.CreateInstance<ItemContainer>();
            added.TryRegisterAsset(host.Sword);
            // RebuildLUT runs before the container is registered, so FindOwner can find the
            // Sword's id in it.
            added.RebuildLUT();
            ResourceAssetContainerRegister.RegisterContainer(typeof(ItemContainer), added);
            Assert.Same(added, register.FindOwner(host.SwordId));
        }
        finally
        {
            register.ClearContainers();
            foreach (ResourceAssetContainerBase container in loaded) ResourceAssetContainerRegister.RegisterContainer(container.GetType(), container);
        }
    }

    [Fact]
    public void PresentableAndContextComeFromTheContainerThatHoldsTheId()
    {
        ResourceAssetContainerRegister register = ResourceAssetContainerRegister.Instance;
        // BannerDef returns itself as the presentable object, and Host set it as its own context,
        // so HeaderText is its path.
        Assert.Same(BannerContainer.Instance.GetAssetDefById(host.BannerId), register.GetPresentable(host.BannerId));
        Assert.Equal("Banners/Banner.asset", register.GetContext(host.BannerId).HeaderText);
        // ItemDef implements neither interface and ItemContainer is no context container, so the
        // Sword gets null from both calls.
        Assert.Null(register.GetPresentable(host.SwordId));
        Assert.Null(register.GetContext(host.SwordId));
    }
}
