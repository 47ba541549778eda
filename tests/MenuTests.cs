/*
 * Walks the menu scenes: the intro splashes, the main menu's background and leaves, the escape
 * menu, and the host and join buttons that start networking. Test parallelization is disabled for
 * the assembly. Tests that share the active scene, the input state and the NetworkManager
 * singleton therefore run one at a time.
 */
using System.IO;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MenuTests
{
    static string Scene => SceneManager.GetActiveScene().name;

    [Fact]
    public void IntroFadesEachSplashAndSkipsToTheMainMenu()
    {
        Play.Start("Intro");
        // Splash 0 is fully shown at frame 899 and has faded out 905 frames later, by which time
        // splash 1 has begun to appear.
        Host.Frames(899);
        Assert.Equal(1f, Play.Find<Image>("splash 0").color.a, 3);
        Host.Frames(905);
        Assert.Equal(0f, Play.Find<Image>("splash 0").color.a, 3);
        Assert.True(Play.Find<Image>("splash 1").color.a > 0f);
        // Space does not leave the intro; a mouse click loads MainMenu.
        Play.Tap(KeyCode.Space);
        Assert.Equal("Intro", Scene);
        Play.Click(Vector3.zero);
        Assert.Equal("MainMenu", Scene);
    }

    [Fact]
    public void MainMenuBackgroundRisesScrollsAndLeavesFall()
    {
        Play.Start("MainMenu");
        Transform background = GameObject.Find("background").transform;
        // Holding the button for 41 frames raises the background to y 1140, where it stays for 100
        // more frames. A click then removes the MainMenuBackground component, and 30 frames later
        // y is between 4360 and 4373.
        Input.SetMouseButton(0, true);
        Host.Frames(41);
        Input.SetMouseButton(0, false);
        Assert.Equal(1140f, background.localPosition.y, 0);
        Host.Frames(100);
        Assert.Equal(1140f, background.localPosition.y, 0);
        Play.Click(Vector3.zero);
        Host.Frames(30);
        Assert.Null(background.GetComponent<MainMenuBackground>());
        Assert.InRange(background.localPosition.y, 4360f, 4373f);

        Transform spawner = GameObject.Find("leaf spawner").transform;
        GameObject firstLeaf = spawner.GetChild(0).gameObject;
        // Ten frames later the spawner has a second leaf and the first is fading; 2100 frames
        // after that the first leaf is destroyed.
        Host.Frames(10);
        Assert.Equal(2, spawner.childCount);
        Assert.True(firstLeaf.GetComponent<Image>().color.a < 1f);
        Host.Frames(2100);
        Assert.False(firstLeaf);

        TMPro.TextMeshProUGUI text = Play.Find<TMPro.TextMeshProUGUI>("press to start");
        float alpha = text.alpha;
        Host.Frame();
        // The start prompt's alpha changes from one frame to the next.
        Assert.NotEqual(alpha, text.alpha);
    }

    [Fact]
    public void EscapeTogglesTheWayBackOutsideTheMainMenuAndOneEscMenuLives()
    {
        Play.Start("MainMenu");
        // In MainMenu, Escape does not show the way back to the main menu.
        Play.Tap(KeyCode.Escape);
        Assert.False(GameObject.FindWithTag("Esc").GetComponent<EscMenu>().backToMain.activeSelf);

        Play.Find<MainMenu>("Menu").Host();
        Host.Frame();
        Assert.Equal("Lobby", Scene);
        EscMenu esc = GameObject.FindWithTag("Esc").GetComponent<EscMenu>();
        // In the Lobby each Escape toggles the back button, and the third tap leaves it shown
        // before BackToMain.
        Play.Tap(KeyCode.Escape);
        Assert.True(esc.backToMain.activeSelf);
        Play.Tap(KeyCode.Escape);
        Assert.False(esc.backToMain.activeSelf);
        Play.Tap(KeyCode.Escape);

        // BackToMain loads MainMenu, hides the button and stops the NetworkManager. The same
        // EscMenu survives as the only object tagged Esc.
        esc.BackToMain();
        Host.Frames(2);
        Assert.Equal("MainMenu", Scene);
        Assert.False(esc.backToMain.activeSelf);
        Assert.False(NetworkManager.Singleton.IsListening);
        Assert.Single(GameObject.FindGameObjectsWithTag("Esc"));
        Assert.True(esc);
    }

    [Fact]
    public void HostLoadsTheLobbyWhichSpinsAndStartsTheGameWithASecondClient()
    {
        Play.Start("MainMenu");
        Play.Find<MainMenu>("Menu").Host();
        Host.Frames(60);
        Assert.Equal("Lobby", Scene);
        Assert.True(NetworkManager.Singleton.IsServer);
        // After 60 frames the two lobby pieces are at -5.9 and 11.8 degrees, the second twice as
        // far and in the opposite direction.
        Assert.Equal(-5.9f, Play.Find<Rigidbody2D>("lobby").rotation, 1);
        Assert.Equal(11.8f, Play.Find<Rigidbody2D>("lobby 2").rotation, 1);

        // The Lobby loads Game as soon as a second client connects.
        NetworkManager.Singleton.ConnectRemoteClient();
        Host.Frame();
        Assert.Equal("Game", Scene);
    }

    [Fact]
    public void JoinStartsAClientThatWaitsForTheServersScene()
    {
        Play.Start("MainMenu");
        // Join starts only a client: no server runs, and the scene stays MainMenu.
        Play.Find<MainMenu>("Menu").Join();
        Host.Frames(2);
        Assert.True(NetworkManager.Singleton.IsClient);
        Assert.False(NetworkManager.Singleton.IsServer);
        Assert.Equal("MainMenu", Scene);
    }
}
