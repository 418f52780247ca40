/*
 * Version details: product name, public and internal versions, full name, user agent strings,
 * installation source and whether the build is internal.
 */
using System;

namespace BrariVo.Common.UserInterface
{
    public interface IVersionInfo
    {
        string GetName();

        string GetPublic();

        Version GetInternal();

        string GetFullName();

        string GetUserAgent();

        string GetDefaultUserAgent();

        string InstallationSource { get; }
        bool IsBuildInternal { get; }
    }
}
