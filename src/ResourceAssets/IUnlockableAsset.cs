namespace ResourceAssets
{
    /// <summary>
    /// A def that an unlock presents through another asset; the register asks it in GetPresentable.
    /// </summary>
    public interface IUnlockableAsset
    {
        IPresentableResourceAsset GetVisibleAssetObject();
    }
}
