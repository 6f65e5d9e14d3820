/*
 * Reports the operating system's major version and whether the system is 64-bit, both read from
 * System.Environment on every call.
 */
using System;

namespace TemplateObjet
{
    /// <summary>
    /// Version et architecture du système d'exploitation
    /// </summary>
    public static class OsVersionHelper
    {
        public struct OsVersionInfos
        {
            public int dwMajorVersion;
        }

        public static OsVersionInfos GetOsInfos()
        {
            return new OsVersionInfos { dwMajorVersion = Environment.OSVersion.Version.Major };
        }

        public static bool Is64BitOperatingSystem()
        {
            return Environment.Is64BitOperatingSystem;
        }
    }
}
