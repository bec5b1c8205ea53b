/*
 * Checks that the build's current version string is exact and that the development notes name both
 * the current and an older release.
 */
using build;
using Xunit;

public class ClVersionsTests
{
    [Fact]
    public void VersionStringAndChangeLog()
    {
        Assert.Equal("V 13.000.002", clVersions.strCurrentVersion);
        string notes = new clVersions().GetDevelopmentNotes().ToString();
        Assert.Contains("13.00.002", notes);
        Assert.Contains("11.7.0", notes);
    }
}
