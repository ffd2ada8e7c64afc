namespace ImageDefine
{
    /// <summary>
    /// ImagePather gives Head its own folder; Thumb and Content share the daily one.
    /// </summary>
    public enum DImageType
    {
        Head,
        Thumb,
        Content
    }
}
