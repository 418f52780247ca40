/*
 * Turns a parsed collection payload into BrariVoItem objects, where each item gives an href, a
 * list of links keyed by rel and a list of name/value data. GetItems copies links through getLink
 * and data through getAttribute, both of which return an empty string for anything missing. It
 * then parses ids, flags, counters and dates with TryParse, so unreadable text leaves the item's
 * default. Any exception during the walk discards the whole list and yields null, as does a
 * missing collection.
 */
using System;
using System.Collections.Generic;

namespace ZalbeVo
{
    public class BrariVoItemApiV3Collection
    {
        /// <summary>
        /// Lowercase members match the payload keys as written; no DataMember attributes rename
        /// them.
        /// </summary>
        public class Collection
        {
            public List<Item> items { get; set; }
        }

        public class Item
        {
            public string href { get; set; }
            public List<Link> links { get; set; }
            public List<Datum> data { get; set; }
        }

        public class Link
        {
            public string rel { get; set; }
            public string href { get; set; }
        }

        public class Datum
        {
            public string name { get; set; }
            /// <summary>
            /// Typed object, so getAttribute turns it into text with ToString before parsing: a
            /// boolean gives "True", which bool.TryParse accepts.
            /// </summary>
            public object value { get; set; }
        }

        public Collection collection { get; set; }

        public List<BrariVoItem> GetItems()
        {
            // Null, not an empty list, so callers can tell a missing collection from one with no
            // items.
            if (collection == null)
            {
                return null;
            }

            List<BrariVoItem> items = new List<BrariVoItem>();

            // A null items, links or data list, or a null rel or name met during a search, throws
            // inside this block and ends the whole call.
            try
            {
                foreach (Item item in collection.items)
                {
                    BrariVoItem newItem = new BrariVoItem();

                    string href = item.href;

                    List<Link> links = item.links;
                    List<Datum> data = item.data;

                    newItem.Href = href;
                    // Every missing link becomes string.Empty, never null.
                    newItem.Url = getLink(links, "canonical");
                    newItem.ThumbnailUrl = getLink(links, "icon");
                    newItem.ContentUrl = getLink(links, "embed");
                    newItem.DownloadUrl = getLink(links, "download");
                    newItem.Source = getLink(links, "file");
                    // Both DownloadUrl and RemoteUrl take the "download" link, so they always hold
                    // the same text.
                    newItem.RemoteUrl = getLink(links, "download");
                    newItem.DropShareUrl = getLink(links, "share");
                    newItem.PasswordUrl = getLink(links, "password");
                    newItem.ExpireUrl = getLink(links, "expire");
                    newItem.CommentsUrl = getLink(links, "comments");
                    newItem.StatsUrl = getLink(links, "stats");

                    // Parsed as long: "42" sets Id to 42, while "4.2" or a missing id leaves Id
                    // unchanged.
                    string strId = getAttribute(data, "id");
                    long lId;
                    if (!string.IsNullOrEmpty(strId) && long.TryParse(strId, out lId))
                    {
                        newItem.Id = lId;
                    }

                    newItem.Name = getAttribute(data, "name");
                    newItem.Etag = getAttribute(data, "etag");

                    // bool.TryParse ignores case and accepts only true or false text, so "1" or
                    // "yes" leaves Favorite as it was; the same holds for the three flags below.
                    string strFavorite = getAttribute(data, "favorite");
                    bool boolFavorite;
                    if (!string.IsNullOrEmpty(strFavorite))
                    {
                        if (bool.TryParse(strFavorite, out boolFavorite))
                        {
                            newItem.Favorite = boolFavorite;
                        }
                    }

                    string strPrivate = getAttribute(data, "private");
                    bool boolPrivate;
                    if (!string.IsNullOrEmpty(strPrivate))
                    {
                        if (bool.TryParse(strPrivate, out boolPrivate))
                        {
                            newItem.Private = boolPrivate;
                        }
                    }

                    string strPasswordProtected = getAttribute(data, "password_protected");
                    bool boolPasswordProtected;
                    if (!string.IsNullOrEmpty(strPasswordProtected))
                    {
                        if (bool.TryParse(strPasswordProtected, out boolPasswordProtected))
                        {
                            newItem.IsPasswordProtected = boolPasswordProtected;
                        }
                    }

                    string strRestricted = getAttribute(data, "restricted");
                    bool boolRestricted;
                    if (!string.IsNullOrEmpty(strRestricted))
                    {
                        if (bool.TryParse(strRestricted, out boolRestricted))
                        {
                            newItem.Restricted = boolRestricted;
                        }
                    }

                    // Data "comments" is the count, kept in Comments; the link with the same rel
                    // went to CommentsUrl above.
                    string strCommentCounter = getAttribute(data, "comments");
                    int intCommentCounter;
                    if (!string.IsNullOrEmpty(strCommentCounter))
                    {
                        if (int.TryParse(strCommentCounter, out intCommentCounter))
                        {
                            newItem.Comments = intCommentCounter;
                        }
                    }

                    string strViewCounter = getAttribute(data, "views");
                    int intViewCounter;
                    if (!string.IsNullOrEmpty(strViewCounter))
                    {
                        if (int.TryParse(strViewCounter, out intViewCounter))
                        {
                            newItem.ViewCounter = intViewCounter;
                        }
                    }

                    // DateTime.TryParse follows the current culture; an ISO string ending in Z is
                    // converted to local time.
                    string strCreatedAt = getAttribute(data, "created");
                    DateTime dtCreatedAt;
                    if (!string.IsNullOrEmpty(strCreatedAt))
                    {
                        if (DateTime.TryParse(strCreatedAt, out dtCreatedAt))
                        {
                            newItem.CreatedAt = dtCreatedAt;
                        }
                    }

                    string strUpdatedAt = getAttribute(data, "updated");
                    DateTime dtUpdatedAt;
                    if (!string.IsNullOrEmpty(strUpdatedAt))
                    {
                        if (DateTime.TryParse(strUpdatedAt, out dtUpdatedAt))
                        {
                            newItem.UpdatedAt = dtUpdatedAt;
                        }
                    }

                    // An unreadable expiry is skipped, not treated as an error; the item keeps its
                    // own ExpiresAt.
                    string strExpiresAt = getAttribute(data, "expires");
                    DateTime dtExpiresAt;
                    if (!string.IsNullOrEmpty(strExpiresAt))
                    {
                        if (DateTime.TryParse(strExpiresAt, out dtExpiresAt))
                        {
                            newItem.ExpiresAt = dtExpiresAt;
                        }
                    }

                    string strExpiresAfterViews = getAttribute(data, "expires_after_views");
                    if (!string.IsNullOrEmpty(strExpiresAfterViews))
                    {
                        int intExpiresAfterViews = 0;
                        if (int.TryParse(strExpiresAfterViews, out intExpiresAfterViews))
                        {
                            newItem.ExpiresAfterViews = intExpiresAfterViews;
                        }
                    }

                    // Added only after every field is set; a throw on a later item still drops
                    // this one with the rest.
                    items.Add(newItem);
                }
            }
            catch
            {
                // Every exception is swallowed, and items already built are dropped.
                return null;
            }

            return items;
        }

        /// <summary>
        /// Returns the href of the first link whose rel equals attribute exactly, case included;
        /// duplicates after it are ignored. A null list throws.
        /// </summary>
        public string getLink(List<Link> links, string attribute)
        {
            Link link = links.Find(x => x.rel.Equals(attribute));

            if (link == null || link.href == null)
            {
                return string.Empty;
            }

            return link.href;
        }

        /// <summary>
        /// Same lookup over data by name: the first exact match wins, and a missing datum or null
        /// value gives an empty string.
        /// </summary>
        public string getAttribute(List<Datum> data, string attribute)
        {
            Datum datum = data.Find(x => x.name.Equals(attribute));

            if (datum == null || datum.value == null)
            {
                return string.Empty;
            }

            // Numbers become their ToString text: an id of 42 yields "42" for long.TryParse.
            return datum.value.ToString();
        }
    }
}
