using Core;
using Scenes;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SceneFlowTests
    {
        [Fact]
        public void StartFromGameLoadsTitleBesideItAndHidesTheLoadingScreen()
        {
            World.Start("Game");
            Assert.Equal("Title", GameManager.CurrentState.Name);
            Assert.True(UnityEngine.SceneManagement.SceneManager.GetSceneByName("Title").isLoaded);
            Assert.False(GameScene.Instance.Loading.gameObject.activeSelf);
            World.NoErrors();
        }
    }
}
