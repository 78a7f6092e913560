// Plays the Unity editor's part: makes the assets given as paths under Resources folders, registers them
// in a container and prints what the asset system finds for each.
using System;
using System.Collections.Generic;
using Example;
using ExitGames.Client.Photon;
using Newtonsoft.Json;
using ResourceAssets;
using UnityEditor;
using UnityEngine;

// The container asset is named with typeof(ItemContainer), which prints its full name,
// Example.ItemContainer.
const string containers = "Assets/Game/Resources/Containers/";
AssetDatabase.CreateAsset(ScriptableObject.CreateInstance<ResourcePaths>(), containers + "ResourceDefinitions.asset");
AssetDatabase.CreateAsset(ScriptableObject.CreateInstance<ResourceAssetContainerRegister>(), containers + "ResourceAssetContainerRegister.asset");
AssetDatabase.CreateAsset(ScriptableObject.CreateInstance<ItemContainer>(), containers + typeof(ItemContainer) + ".asset");

List<Item> items = new List<Item>();
// Each argument is a full asset path such as Assets/Game/Resources/Items/Sword.asset, created
// before registering so that AssetDatabase.GetAssetPath can already resolve the item.
foreach (string path in args)
{
    Item item = ScriptableObject.CreateInstance<Item>();
    AssetDatabase.CreateAsset(item, path);
    ItemContainer.Instance.TryRegisterAsset(item);
    items.Add(item);
}
// Built once, after every item is registered and before any lookup by id.
ItemContainer.Instance.RebuildLUT();
for (int i = 0; i < items.Count; i++)
{
    // Pairs each item with the def at the same position, since each registration above added one
    // def in argument order.
    items[i].ContainerGuid = ItemContainer.Instance.AssetDescriptions[i].AssetGuid;
}

foreach (Item item in items)
{
    GUIDUnion id = ItemContainer.Instance.GetAssetDefBySelfRef(item).AssetGuid;
    ResourceAssetRef<ItemContainer, Item, ItemDef> itemRef = new ResourceAssetRef<ItemContainer, Item, ItemDef>(id);
    itemRef.LoadAsset();
    // The id is written to the buffer, then the position is rewound so Deserialize below reads its
    // 16 bytes from the start.
    StreamBuffer buffer = new StreamBuffer();
    GUIDUnion.Serialize(buffer, id);
    buffer.Position = 0;
    Console.WriteLine(AssetDatabase.GetAssetPath(item));
    Console.WriteLine($"  id: {id}, path: {itemRef.Path}");
    Console.WriteLine($"  owner: {ResourceAssetContainerRegister.Instance.FindOwner(id)?.GetType()}");
    Console.WriteLine($"  loaded: {AssetDatabase.GetAssetPath(itemRef.Asset)}");
    Console.WriteLine($"  json: {JsonConvert.SerializeObject(itemRef)}");
    Console.WriteLine($"  photon: {GUIDUnion.Deserialize(buffer, 16)}");
}
