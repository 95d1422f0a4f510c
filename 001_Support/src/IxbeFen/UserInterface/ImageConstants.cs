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
