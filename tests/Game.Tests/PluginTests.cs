using System.IO;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // BOOT-1, SDK start: each start of the first scene runs Terms.Start through the studio's plugin set.
    public class PluginTests : GameTest
    {
        [Fact]
        public void EachStartCountsALaunchAndTurnsTheAdSessionOnPastTheConsecutiveLaunches()
        {
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "rg_game_variables.txt"), "{\"AdsOnConsecutiveLaunch\": \"2\"}");
            var sessions = new bool[3];
            for (int start = 0; start < 3; start++)
            {
                Restart();
                FirstScene.Build("http://127.0.0.1:" + FreePort());
                EngineDriver.Frame();

                Assert.NotNull(Object.FindObjectOfType<ZalreLia.ZalreLiaManager>());
                Assert.True(ZalreLia.AdMediation.RGAdMediationManager.IsVideoAdAvailable("Free_Cash"));
                Assert.Equal(start + 1, PlayerPrefs.GetInt("LaunchCount"));
                sessions[start] = AdsManager.isAdShowLaunchSession;
            }
            Assert.Equal(new[] { false, false, true }, sessions);
        }
    }
}
