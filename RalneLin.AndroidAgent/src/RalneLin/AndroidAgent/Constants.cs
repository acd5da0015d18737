/*
 * Holds compile-time string constants for the package name, file provider authority and process
 * names, each built by appending a suffix to the package name; the null HTTP suffix makes
 * HttpServiceProcess equal PackageName.
 */
namespace RalneLin.AndroidAgent;

internal static class Constants
{
    public const string PackageName = "com.ralnelin.agent2";
    public const string FileProviderAuthority = PackageName + ".fileprovider";
    public const string MainProcess = PackageName;
    public const string HttpServiceProcessSuffix = null;
	public const string RestarterServiceProcessSuffix = ":restarter";
	public const string HttpServiceProcess = PackageName + HttpServiceProcessSuffix;
    public const string RestarterServiceProcess = PackageName + RestarterServiceProcessSuffix;
}
