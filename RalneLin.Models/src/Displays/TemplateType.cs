namespace RalneLin.Models.Displays
{
    public enum TemplateType: byte
    {
        /// <summary>
        /// Corresponds to images with flash reference (maybe it's deprecated)
        /// </summary>
        Flash = 0,

        /// <summary>
        /// Corresponds to image, video or zips containing html5 content
        /// </summary>
        HTML5 = 1,

        /// <summary>
        /// BTV follows Online and takes the value 3.
        /// </summary>
        Online = 2,

        /// <summary>
        /// Corresponds to mp4 videos
        /// </summary>
        BTV,

        Normal,

        Horizontal,

        Configured
    }
}
