/*
 * Reads an assembly's product name and versions from its attributes.
 */
using System.Reflection;

namespace zalrator.Revit.Api
{
    /// <summary>
    /// AssemblyExtension
    /// </summary>
    public static class AssemblyExtension
    {
        /// <summary>GetApp</summary>
        public static string GetApp(this Assembly assembly) => assembly.GetCustomAttribute<AssemblyProductAttribute>().Product;

        /// <summary>Major, minor and build, such as 1.0.0</summary>
        public static string GetVersion(this Assembly assembly) => assembly.GetName().Version.ToString(3);

        /// <summary>
        /// The informational version, such as 1.0.0-beta, without build metadata after '+' (the
        /// build's commit), which is not part of the semantic version.
        /// </summary>
        public static string GetSemanticVersion(this Assembly assembly) => assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion.Split('+')[0];
    }
}
