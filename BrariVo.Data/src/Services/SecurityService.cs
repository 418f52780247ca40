/*
 * Reads and updates an item's security settings at v2/items/{slug}/security. The slug comes from
 * the item's Url, then StandardUrl, then StatsUrl, stopping at the first that gives a non-empty
 * slug. If none does, BrariVoInvalidDataException is thrown before any request is sent.
 */
using System.Threading.Tasks;
using BrariVo.Data.Core;
using BrariVo.Data.Exceptions;
using ZalbeVo;
using RestSharp;

namespace BrariVo.Data.Services
{
    public class SecurityService : AuthorizedServiceBase, ISecurityService
    {
        public SecurityService(IBrariVoContextLocator contextLocator)
            : base(contextLocator)
        {
        }

        string GetSecurityEndpoint(BrariVoItem item)
        {
            // Starts empty so each later check can tell whether an earlier source already gave a
            // slug.
            string slug = string.Empty;
            if (!string.IsNullOrEmpty(item.Url))
            {
                slug = ExtractSlug(item.Url);
            }
            if (string.IsNullOrEmpty(slug) && !string.IsNullOrEmpty(item.StandardUrl))
            {
                slug = ExtractSlug(item.StandardUrl);
            }
            if (string.IsNullOrEmpty(slug) && !string.IsNullOrEmpty(item.StatsUrl))
            {
                slug = ExtractSlug(item.StatsUrl);
            }

            if (string.IsNullOrEmpty(slug))
            {
                // The exception data records the item's id and every URL-like field; null or empty
                // fields show as "[null]", so each key has a readable value.
                throw new BrariVoInvalidDataException("Not possible to extract Slug")
                {
                    Data = {
                        { "endpoint", "v2/items/{slug}/security" },
                        { "item_id",  item.Id },
                        { "url",      string.IsNullOrEmpty(item.Url) ? "[null]" : item.Url },
                        { "standard_url",     string.IsNullOrEmpty(item.StandardUrl) ? "[null]" : item.StandardUrl },
                        { "stats_url",     string.IsNullOrEmpty(item.StatsUrl) ? "[null]" : item.StatsUrl },
                        { "file_name",     string.IsNullOrEmpty(item.FileName) ? "[null]" : item.FileName },
                        { "href",     string.IsNullOrEmpty(item.Href) ? "[null]" : item.Href },
                        { "source",     string.IsNullOrEmpty(item.Source) ? "[null]" : item.Source }
                    }
                };
            }
            return $"v2/items/{slug}/security";
        }

        public Task<BrariVoDropSecurity> GetSecurity(BrariVoItem item)
        {
            string url = GetSecurityEndpoint(item);
            return ExecuteAsync<BrariVoDropSecurity>(url, Method.GET);
        }

        public Task UpdateSecurity(BrariVoItem data, BrariVoRestriction restriction)
        {
            var url = GetSecurityEndpoint(data);
            // The restriction object is the PUT body; the caller gets no result value.
            return ExecuteAsync<object>(url, Method.PUT, restriction);
        }
    }
}
