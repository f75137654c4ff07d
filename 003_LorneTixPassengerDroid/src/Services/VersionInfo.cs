/*
 * Builds version strings from the static fields of a type whose full name contains
 * ".GitVersionInformation", found by reflection in MainActivity's assembly. If no such type
 * exists, both version strings stay "---" and the other properties remain null.
 */
using System;
using System.Linq;
using System.Reflection;
using LorneTix.Passenger.Services;

namespace LorneTix.Passenger.Droid.Services
{
    public class VersionInfo : IVersionInfo
    {
        public string Major { get; }
        public string Minor { get; }
        public string Patch { get; }
        public string BranchName { get; }
        public string Sha { get; }
        public string CommitsSinceVersionSource { get; }
        public string Version { get; }
        public string SemanticVersion { get; }

        public VersionInfo()
        {
            var assembly = typeof(MainActivity).Assembly;
            var types = assembly.GetTypes();
            SemanticVersion = "---";
            Version = SemanticVersion;

            // SingleOrDefault throws if more than one type matches, and returns null if none does.
            var infoType = types.SingleOrDefault(x => x.FullName.Contains(".GitVersionInformation"));
            if (infoType == null) return;

            // The fields are static, so they are read with a null instance. A missing field makes
            // GetField return null, which then throws.
            Major = infoType.GetField("Major").GetValue(null) as string;
            Minor = infoType.GetField("Minor").GetValue(null) as string;
            Patch = infoType.GetField("Patch").GetValue(null) as string;
            BranchName = infoType.GetField("BranchName").GetValue(null) as string;
            Sha = infoType.GetField("Sha").GetValue(null) as string;
            CommitsSinceVersionSource = infoType.GetField("CommitsSinceVersionSource").GetValue(null) as string;

            SemanticVersion = Major + "." + Minor + "." + Patch + "." + CommitsSinceVersionSource;
            Version = SemanticVersion + ".Branch." + BranchName + ".Sha." + Sha.Substring(0, 7);
        }
    }
}
