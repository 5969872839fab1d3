using System;

namespace Selnevel.Common.Tools
{
    /// <summary>The version of the common language runtime the program runs on.</summary>
    public static class CLRInfo
    {
        /// <summary>The runtime's major version (2 for .NET 3.5, 4 for .NET 4.x).</summary>
        public static int GetRuntimeMajorVersion()
        {
            return Environment.Version.Major;
        }
    }
}
