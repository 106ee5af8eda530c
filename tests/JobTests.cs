using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    [Fact]
    public void LaunchOpensFirstRunTutorial()
    {
        Host host = new Host(System.IO.Path.GetTempFileName());
        Assert.Contains("tutorial 9", host.Show());
    }
}
