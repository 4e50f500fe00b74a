using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // BOOT-1: the first scene, as host/ builds it: age gate, connection check, START.
    public class BootTests : GameTest
    {
        FirstScene Boot(string api)
        {
            var scene = FirstScene.Build(api);
            EngineDriver.Frame();
            Assert.True(EngineDriver.RunUntil(() => scene.WaitsForTap), scene.Describe());
            return scene;
        }

        [Theory]
        [InlineData(12, false)]
        [InlineData(13, true)]
        public void AgeGateEnablesFacebookFromThirteenAndLetsMainGoOn(int age, bool facebook)
        {
            var scene = Boot(StartServer().ApiBaseUrl);
            Assert.True(scene.agePanel.activeSelf);
            scene.SetAge(age);
            Assert.Equal(age.ToString(), scene.terms.ageLabel.text);
            scene.confirmButton.Press();

            Assert.True(Terms.AgeIsChecked);
            Assert.Equal(facebook, Terms.FacebookEnabled);
            Assert.False(scene.agePanel.activeSelf);
            Assert.True(EngineDriver.RunUntil(() => scene.WaitsForTap));
            Assert.Contains("START", scene.VisibleButtons());
        }

        [Theory]
        [InlineData("up", true, null)]
        [InlineData("down", true, "Server connection failed, please try again later.")]
        [InlineData("no network", false, "Please check your internet connection and try again.")]
        public void ConnectionCheckShowsStartOrTheErrorDialog(string server, bool network, string dialog)
        {
            Terms.AgeIsChecked = true;
            Application.internetReachability = network ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
            string api = server == "up" ? StartServer().ApiBaseUrl : "http://127.0.0.1:" + FreePort();
            var scene = Boot(api);

            if (dialog == null)
            {
                Assert.Contains("START", scene.VisibleButtons());
                Assert.True(PlayerLocalData.IsPlayerAuthenticated);
            }
            else
            {
                Assert.True(scene.errorDialog.isActive);
                Assert.Equal(dialog, scene.dialogText.text);
                Assert.Empty(scene.VisibleButtons());
            }
        }

        [Fact]
        public void StartLoadsSceneOneAfterLoadingUserData()
        {
            Terms.AgeIsChecked = true;
            var scene = Boot(StartServer().ApiBaseUrl);
            scene.startButton.Press();

            string progress = null;
            Assert.True(EngineDriver.RunUntil(() =>
            {
                if (scene.main && scene.progressBar.gameObject.activeSelf) progress = scene.progressBar.info.text;
                return Application.loadedLevel == 1;
            }));
            Assert.Equal("LOADING USER DATA...", progress);
            Assert.False(scene.main);
        }
    }
}
