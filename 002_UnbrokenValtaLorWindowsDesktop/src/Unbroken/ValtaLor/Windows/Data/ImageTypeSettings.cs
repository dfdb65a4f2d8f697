namespace Unbroken.ValtaLor.Windows.Data
{
    /// <summary>
    /// Whether an image type is selected by default for downloads.
    /// </summary>
    public class ImageTypeSettings
    {
        public ImageTypeSettings()
        {
        }

        public ImageTypeSettings(string imageType)
        {
            ImageType = imageType;
        }

        public string ImageType { get; set; }
        public bool IsDefault { get; set; }
    }
}
