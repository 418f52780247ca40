using BrariVo.Common.Data.Uploading;
using ZalbeVo;
using System;
using static ZalbeVo.BrariVoNewItem;

namespace BrariVo.Data.Services.Uploading.AWS
{
    /// <summary>
    /// Secified file uploading details
    /// </summary>
    public class AwsDataConfiguration : DataProviderConfiguration
    {
        /// <summary>
        /// Aws server request uri
        /// </summary>
        public Uri RequestUri { get; set; }

        /// <summary>
        /// Aws request parameters
        /// </summary>
        public BrariVoNewItemParams Params { get; set; }

        /// <summary>
        /// Slug for update action
        /// </summary>
        public string Slug { get; set; }
    }
}
