/*
 * Drives the app from its loading scene through the Game harness. It checks that the app stays on
 * the loading scene, then shows the login panel once the socket is open. It also checks that
 * without a server the connect error appears and its OK button reloads into the same error.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void LoadingSceneOpensTheLoginScreenOnceConnected()
        {
            using (Game game = new Game())
            {
                SceneManager.LoadScene(Host.Scenes.LoadingSceneName);
                // After 2.5 seconds the loading scene is still active; the switch to the main
                // scene comes only later.
                game.Tick(2.5f);
                Assert.Equal(Host.Scenes.LoadingSceneName, SceneManager.GetActiveScene().name);
                game.TickUntil(() => SceneManager.GetActiveScene().name == Host.Scenes.MainSceneName);
                game.TickUntil(() => !game.UI.IsLoadingSomething);
                Assert.True(game.UI.loginPanel.gameObject.activeInHierarchy);
                Assert.True(game.UI.socketManager.State == BestHTTP.SocketIO.SocketManager.States.Open);
                Assert.Null(game.Message);
            }
        }

        [Fact]
        public void WithoutServerTheConnectErrorShowsAndOkReloads()
        {
            using (Game game = new Game(withServer: false))
            {
                game.TickUntil(() => game.Message != null);
                Assert.Equal("Server could not connect, try checking after sometime.", game.Message);
                UIManager before = game.UI;
                game.Run("tap UIManager.OnMessageOkButtonTap");
                game.Tick(0.2f);
                // Unity's overloaded equality makes a destroyed UIManager compare equal to null,
                // which shows that OK reloaded the scene.
                Assert.True(before == null);
                game.TickUntil(() => game.Message != null);
                Assert.Equal("Server could not connect, try checking after sometime.", game.Message);
            }
        }
    }
}
