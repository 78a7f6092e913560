using UnityEngine;

namespace ResourceAssets
{
    /// <summary>
    /// Marks a def's ref as not editable in the inspector.
    /// </summary>
    public class ReadonlyResourceAssetRefAttribute : PropertyAttribute
    {
    }
}
