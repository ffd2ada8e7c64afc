namespace ImageDefine
{
    /// <summary>
    /// ImagePather gives Head its own folder; Thumb and Content share the daily one.
    /// </summary>
    public enum DImageType
    {
        Head,
        Thumb,
        Content,

        // The callers' names for the same three kinds, joined by what they load.
        // Avatars:
        Profile = Head,
        ProfileImage = Head,
        profileimg = Head,
        head = Head,
        HEAD = Head,
        HighTimeLine = Head,
        IMG_USER_HEAD = Head,
        BMIDDLE = Head,
        Default = Head,
        smallpic = Head,
        PROFILE_BIG = Head,
        IMAGE_USER_PROFILE_BIG = Head,
        // Thumbnails and attachments:
        HeaderImage = Thumb,
        ORIGINAL = Thumb,
        Statues = Thumb,
        ThumbNail = Thumb,
        SMALL = Thumb,
        // Large pictures:
        IMG_STATUS_BIG = Content,
        MIDDLE_IMAGE_TYPE = Content,
        Image = Content
    }
}
