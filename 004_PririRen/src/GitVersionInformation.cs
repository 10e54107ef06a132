/// <summary>
/// Holds build version details as public static string fields; none is readonly, so any code in the
/// assembly can reassign them at run time, and several values are assembled from others, as traced
/// below.
/// </summary>
internal static class GitVersionInformation 
{
    public static string Major = "0";
    public static string Minor = "12";
    public static string Patch = "18";
    public static string PreReleaseTag = "";
    public static string PreReleaseTagWithDash = "";
    public static string PreReleaseLabel = "";
    public static string PreReleaseNumber = "";
    public static string WeightedPreReleaseNumber = "26";
    public static string BuildMetaData = "";
    public static string BuildMetaDataPadded = "";
    /// <summary>
    /// Joins the branch name and the full commit hash with dots, each after its label.
    /// </summary>
    public static string FullBuildMetaData = "Branch.Master.Sha.ea089ad13d4f44d454ec5e2117ace2c6daca6852";
    public static string MajorMinorPatch = "2020.7.13";
    public static string SemVer = "2020.7.13";
    public static string LegacySemVer = "2020.7.13";
    public static string LegacySemVerPadded = "2020.7.13";
    public static string AssemblySemVer = "2020.7.13.0";
    public static string AssemblySemFileVer = "2020.7.13.0";
    public static string FullSemVer = "2020.7.13";
    /// <summary>
    /// SemVer, then a plus sign, then FullBuildMetaData.
    /// </summary>
    public static string InformationalVersion = "2020.7.13+Branch.Master.Sha.ea089ad13d4f44d454ec5e2117ace2c6daca6852";
    public static string BranchName = "Master";
    public static string EscapedBranchName = "Master";
    public static string Sha = "ea089ad13d4f44d454ec5e2117ace2c6daca6852";
    /// <summary>
    /// The first seven characters of Sha.
    /// </summary>
    public static string ShortSha = "ea089ad";
    public static string NuGetVersionV2 = "2020.7.13";
    public static string NuGetVersion = "2020.7.13";
    public static string NuGetPreReleaseTagV2 = "";
    public static string NuGetPreReleaseTag = "";
    public static string VersionSourceSha = "ea089ad13d4f44d454ec5e2117ace2c6daca6852";
    public static string CommitsSinceVersionSource = "0";
    /// <summary>
    /// CommitsSinceVersionSource left-padded with zeros to four digits, so 0 becomes 0000.
    /// </summary>
    public static string CommitsSinceVersionSourcePadded = "0000";
    public static string CommitDate = "2020-07-13";
}
