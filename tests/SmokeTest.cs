using Xunit;

public class SmokeTest
{
    [Fact]
    public void GameStarts()
    {
        GameHost host = TestGame.StartPlaying();
        Assert.NotNull(GameManager.Instance.CubeManager);
        Assert.True(GameManager.Instance.GameIsLoadCompleted);
    }
}
