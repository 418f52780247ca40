/*
 * Maps the server's JSON for one drop onto properties through data-contract member names, then
 * derives display flags from them. IsGif, judged by the file name, takes precedence over ItemType:
 * a gif counts as playable and is never treated as an image or as annotable. HasExpiration merges
 * the two optional limits, and GetSlug reads the slug out of Url.
 */
using System;
using System.Runtime.Serialization;

namespace ZalbeVo
{
    /// <summary>
    /// A drop as the server describes it. Href is the item's own API resource; Url is its public
    /// link, whose last path segment is the slug.
    /// </summary>
    [DataContract]
    public class BrariVoItem
    {
        [DataMember(Name = "id")]
        public long Id { get; set; }

        [DataMember(Name = "href")]
        public string Href { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Besides naming the file, this drives IsGif and therefore IsImage, IsPlayable and
        /// IsAnnotable.
        /// </summary>
        [DataMember(Name = "file_name")]
        public string FileName { get; set; }

        [DataMember(Name = "url")]
        public string Url { get; set; }

        [DataMember(Name = "standard_url")]
        public string StandardUrl { get; set; }

        [DataMember(Name = "stats_url")]
        public string StatsUrl { get; set; }

        [DataMember(Name = "content_url")]
        public string ContentUrl { get; set; }

        [DataMember(Name = "download_url")]
        public string DownloadUrl { get; set; }

        [DataMember(Name = "thumbnail_url")]
        public string ThumbnailUrl { get; set; }

        [DataMember(Name = "remote_url")]
        public string RemoteUrl { get; set; }

        [DataMember(Name = "source")]
        public string Source { get; set; }

        /// <summary>
        /// The wire key "share_url" maps to a property with a different name, DropShareUrl.
        /// </summary>
        [DataMember(Name = "share_url")]
        public string DropShareUrl { get; set; }

        [DataMember(Name = "comments_url")]
        public string CommentsUrl { get; set; }

        [DataMember(Name = "password_url")]
        public string PasswordUrl { get; set; }

        [DataMember(Name = "expire_url")]
        public string ExpireUrl { get; set; }

        [DataMember(Name = "etag")]
        public string Etag { get; set; }

        /// <summary>
        /// Nullable, so a key the server leaves out stays null rather than becoming
        /// DateTime.MinValue.
        /// </summary>
        [DataMember(Name = "created_at")]
        public DateTime? CreatedAt { get; set; }

        [DataMember(Name = "updated_at")]
        public DateTime? UpdatedAt { get; set; }

        /// <summary>
        /// Set once the drop is in the trash.
        /// </summary>
        [DataMember(Name = "deleted_at")]
        public DateTime? DeletedAt { get; set; }

        [DataMember(Name = "expires_at")]
        public DateTime? ExpiresAt { get; set; }

        /// <summary>
        /// Null means there is no view limit, and HasExpiration reads it that way.
        /// </summary>
        [DataMember(Name = "expires_after_views")]
        public int? ExpiresAfterViews { get; set; }

        [DataMember(Name = "private")]
        public bool Private { get; set; }

        [DataMember(Name = "favorite")]
        public bool Favorite { get; set; }

        [DataMember(Name = "restricted")]
        public bool Restricted { get; set; }

        [DataMember(Name = "password_protected")]
        public bool IsPasswordProtected { get; set; }

        /// <summary>
        /// Decides IsImage and IsPlayable, but IsGif overrides it for gifs.
        /// </summary>
        [DataMember(Name = "item_type")]
        public BrariVoItemType ItemType { get; set; }

        [DataMember(Name = "comments_count")]
        public int Comments { get; set; }

        [DataMember(Name = "view_counter")]
        public int ViewCounter { get; set; }

        public bool HasExpiration
        {
            // Either limit on its own is enough, so this is false only when both are null.
            get { return ExpiresAt.HasValue || ExpiresAfterViews.HasValue; }
        }

        /// <summary>
        /// Told by the file name, as the viewer does; a gif is played, not annotated.
        /// </summary>
        public bool IsGif
        {
            // Matches any name ending in those three letters, in any case, with or without a dot,
            // so "clip.GIF" is true and a null FileName is false.
            get { return FileName != null && FileName.EndsWith("gif", StringComparison.OrdinalIgnoreCase); }
        }

        public bool IsImage
        {
            // An Image item named "a.gif" gives false here, so it is handled as playable instead.
            get { return ItemType == BrariVoItemType.Image && !IsGif; }
        }

        public bool IsPlayable
        {
            get { return ItemType == BrariVoItemType.Audio || ItemType == BrariVoItemType.Video || IsGif; }
        }

        public bool IsAnnotable
        {
            // Only non-gif images can take annotations.
            get { return IsImage; }
        }

        /// <summary>
        /// Last path segment of Url, or null when there is no Url.
        /// </summary>
        public string GetSlug()
        {
            if (string.IsNullOrEmpty(Url))
            {
                return null;
            }

            // For Url "a/b/xyz", LastIndexOf returns 3 and the result is "xyz". With no slash it
            // returns -1, so the whole Url comes back, and a trailing slash yields an empty
            // string.
            return Url.Substring(Url.LastIndexOf("/") + 1);
        }
    }
}
