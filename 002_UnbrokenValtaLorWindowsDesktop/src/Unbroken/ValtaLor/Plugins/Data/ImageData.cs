namespace Unbroken.ValtaLor.Plugins.Data
{
    /// <summary>
    /// An image file and the image type (and region) it stands for.
    /// </summary>
    public class ImageData
    {
        public ImageData(string imageType, string path, string region)
        {
            ImageType = imageType;
            Path = path;
            Region = region;
        }

        public string ImageType { get; }

        public string Path { get; }

        public string Region { get; }
    }
}
