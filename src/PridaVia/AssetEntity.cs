/*
 * Plain data holder for an asset's name, path and category.
 */
namespace PridaVia
{
    public class AssetEntity
    {
        public string Name;
        public string Path;
        public AssetCategory Category;
    }
}
