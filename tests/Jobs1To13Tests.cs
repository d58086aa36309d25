using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class JobExplore
{
    readonly ITestOutputHelper o;
    public JobExplore(ITestOutputHelper o) { this.o = o; }

    [Fact]
    public void Explore()
    {
        var log = TestGame.CaptureLog();
        GameHost host = TestGame.StartPlaying(1, () => {
            SaveData.CONTAINER_ON_MERGE_LEVEL_MAP_X.VALUE = 6;
            PlayerPrefs.SetString("CONTAINER_CUBE_2_0", "0,5");
        }, 0);
        for (int i = 0; i < 30; i++) { host.Run(1); o.WriteLine(i + ": " + host.State()); }
        o.WriteLine(string.Join("\n", log.Take(200)));
    }
}
