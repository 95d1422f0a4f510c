// Resource class written for this build: the sources name it but do not hold it (README, "Resources written for this build").
namespace IxbeFen
{
    /// <summary>
    /// Keys of the image resources in the application's resource dictionary (App.xaml).
    /// </summary>
    internal static class ImageConstants
    {
        internal const string ImageGrid = "ImageGrid";
    }
}
