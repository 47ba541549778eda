// The host's part, not the game: the player's input as the engine hands it to the scripts, and the
// other player's client as the stand-in's transport delivers it.
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Play
{
    public static void Start(string scene)
    {
        Scenes.Install();
        Host.Reset();
        SceneManager.LoadScene(scene);
        Host.Frame();
    }

    /// <summary>Intro, main menu, Host, the second client connects, lobby, game: the host plays "dm" or "hero".</summary>
    public static void ToGame(string seat)
    {
        Start("Intro");
        while (SceneManager.GetActiveScene().name == "Intro")
        {
            Tap(KeyCode.Space);
        }
        Find<MainMenu>("Menu").Host();
        Host.Frame();
        NetworkManager.Singleton.ConnectRemoteClient();
        SeedNextDraw(2, seat == "dm" ? 0 : 1);
        Host.Frames(3);
    }

    /// <summary>Seeds the engine's random numbers so that the next Random.Range(0, range) gives draw.</summary>
    public static void SeedNextDraw(int range, int draw)
    {
        int seed = 0;
        do
        {
            Random.InitState(++seed);
        }
        while (Random.Range(0, range) != draw);
        Random.InitState(seed);
    }

    public static void Tap(KeyCode key)
    {
        Input.SetKey(key, true);
        Host.Frame();
        Input.SetKey(key, false);
        Host.Frame();
    }

    public static void Click(Vector3 screenPoint)
    {
        Input.mousePosition = screenPoint;
        Input.SetMouseButton(0, true);
        Host.Frame();
        Input.SetMouseButton(0, false);
        Host.Frame();
    }

    public static Vector3 ScreenOf(Vector3 world) => Camera.main.WorldToScreenPoint(world);

    public static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

    public static string Text(string name) => Find<TMPro.TextMeshProUGUI>(name).text;

    /// <summary>A call of the other player's client, delivered to an RPC of this host.</summary>
    public static void Remote(string objectName, string rpc, params object[] args)
    {
        NetworkManager.Singleton.Deliver(Find<NetworkBehaviour>(objectName), rpc, args);
    }
}
