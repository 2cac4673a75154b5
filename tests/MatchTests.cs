using UnityEngine;
using Xunit;

public class MatchTests
{
    [Fact]
    public void OfflineMatchStartsWithBots()
    {
        Play.Fresh();
        Play.Do("click menuManager offline", "wait 1");
        Assert.Equal(1, PlayerPrefs.GetInt("offline"));
        Assert.NotNull(Play.Shown("Player"));
        Assert.Contains("bot2 at", Play.Do("show bot"));
    }
}
