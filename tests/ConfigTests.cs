using Xunit;

// The game keeps static state (singletons, config caches, the engine's settings).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ConfigTests
{
    [Fact]
    public void LaunchConfigReadsQuotedFields()
    {
        var config = new LaunchConfig();
        config.Load("参数,数值,说明\r\n推广墙,开启,\"shows, the \"\"wall\"\"\nof apps\"\r\n跳转B包,关闭,plain\n");

        Assert.Equal(2, config.NumRows());
        Assert.Equal("shows, the \"wall\"\nof apps", config.Find_参数("推广墙").说明);
        Assert.Equal("关闭", config.GetAt(1).数值);
    }
}
