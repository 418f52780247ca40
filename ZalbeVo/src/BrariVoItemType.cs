namespace ZalbeVo
{
    /// <summary>
    /// Kind of a drop, read from "item_type" (e.g. "image").
    /// </summary>
    public enum BrariVoItemType
    {
        Other,
        Archive,
        Audio,
        Bookmark,
        Image,
        Text,
        Video
    }
}
