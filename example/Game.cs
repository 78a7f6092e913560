// The game's part, which calls the asset system: an item, its def and its container.
using ResourceAssets;

namespace Example
{
    public class Item : SelfReferencingScriptableObject
    {
    }

    public class ItemDef : ResourceAssetDef<Item>
    {
    }

    public class ItemContainer : ResourceAssetContainer<ItemContainer, Item, ItemDef>, IUnlockableDataContainer
    {
        public IUnlockableDataContainer.EUnlockCategory Category => IUnlockableDataContainer.EUnlockCategory.Carryable;
    }
}
