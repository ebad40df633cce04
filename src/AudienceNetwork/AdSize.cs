namespace AudienceNetwork
{
    public enum AdSize
    {
        /// <summary>
        /// The number in each name is the banner height in points.
        /// </summary>
        BANNER_HEIGHT_50, // < Fixed size: 320x50
        BANNER_HEIGHT_90, // < Fixed size: 728x90
        RECTANGLE_HEIGHT_250 // < Fixed size: 300x250
    }
}
