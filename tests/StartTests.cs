using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void NewPlayerSignsInAndGoesStraightIntoLevelOneWithTheRules()
    {
        Play.NewPlayer();

        Assert.True(GameClock.ServerTimeSuccess.Value);
        Assert.Equal(new[] { "RuleView", "GameView" }, Play.Windows);
        Assert.Equal("关卡1", Play.Get("GameView", "txtLevel").text);
        Assert.True(WeChatContral.Instance.mWexinIsLogin.Value);
        Play.NoErrors();
    }
}
