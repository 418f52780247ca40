namespace BrariVo.Common.Model
{
    /// <summary>
    /// Represents download status of a file.
    /// </summary>
    public enum DownloadState
    {
        /// <summary>
        /// Explicit values keep stored or compared states stable if members are reordered.
        /// </summary>
        Waiting = 0,
        Downloading = 1,
        Canceled = 2,
        Error = 3,
        Downloaded = 4,
        Unknown = Waiting,
        InProgress = Downloading,
        Failed = Error
    }
}
