/*
 * Spins two lobby images and, on the server, loads the Game scene for everyone once a second
 * connection exists.
 */
using System.Linq;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

public class Lobby : NetworkBehaviour
{
    private Rigidbody2D rb;
    private Rigidbody2D childRb;
    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        childRb = GameObject.Find("lobby 2").GetComponent<Rigidbody2D>();
    }

    // Update is called once per frame
    void Update()
    {
        rb.rotation -= 0.1f;
        // The two bodies turn in opposite directions, with the one named "lobby 2" at twice the
        // speed.
        childRb.rotation += 0.2f;

        if (NetworkManager.Singleton.IsServer)
        {
            // The server's client id list counts every connection, so the scene changes once it
            // holds two or more ids.
            if(NetworkManager.Singleton.ConnectedClientsIds.Count > 1)
            {
                // The load runs through Netcode's scene manager, so connected clients follow the
                // server into Game.
                NetworkManager.SceneManager.LoadScene("Game", LoadSceneMode.Single);
            }
        }
    }
}
