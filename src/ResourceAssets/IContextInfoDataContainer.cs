/*
 * Extends asset containers with a lookup of per-asset context info by GUID.
 */
namespace ResourceAssets
{
    public interface IContextInfoDataContainer : IResourceAssetContainer
    {
        IResourceAssetContextInfo GetContext(GUIDUnion guid);
    }
}
