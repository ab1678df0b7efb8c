using Dragon;
using Xunit;
public class ProbeTests
{
    [Fact]
    public void Probe()
    {
        var l = new ListAllProcess();
        Assert.Equal(ModeType.GAME_TYPE, l.CheckModeType("csgo.exe", false));
    }
}
