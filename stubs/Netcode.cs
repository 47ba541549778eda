// Stand-in for Unity's Netcode for GameObjects, not Netcode: one process plays the host (client 0).
// An RPC called here runs its body here, as a host does for its own calls. The transport's part for
// the other player's client is ConnectRemoteClient and Deliver.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Unity.Netcode
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ServerRpcAttribute : Attribute
    {
        public bool RequireOwnership = true;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute
    {
    }

    public class NetworkManager : MonoBehaviour
    {
        readonly List<ulong> clients = new List<ulong>();

        public static NetworkManager Singleton { get; private set; }
        public bool IsServer { get; private set; }
        public bool IsClient { get; private set; }
        public bool IsListening { get; private set; }
        public ulong LocalClientId { get; private set; }
        public IReadOnlyList<ulong> ConnectedClientsIds => clients;
        public NetworkSceneManager SceneManager { get; }

        NetworkManager()
        {
            SceneManager = new NetworkSceneManager(this);
        }

        void Awake()
        {
            if (Singleton != null && Singleton != this)
            {
                Destroy(gameObject);
                return;
            }
            Singleton = this;
            DontDestroyOnLoad(gameObject);
        }

        public bool StartHost()
        {
            IsServer = IsClient = IsListening = true;
            LocalClientId = 0;
            clients.Add(0);
            return true;
        }

        /// <summary>This process joins as the second client, the one the host accepts next.</summary>
        public bool StartClient()
        {
            IsClient = IsListening = true;
            LocalClientId = 1;
            return true;
        }

        public void Shutdown()
        {
            IsServer = IsClient = IsListening = false;
            LocalClientId = 0;
            clients.Clear();
        }

        /// <summary>Transport: the other player's client connects to this host.</summary>
        public void ConnectRemoteClient()
        {
            if (IsServer) clients.Add(clients.Max() + 1);
        }

        /// <summary>Transport: a call of the other player's client reaches an RPC method of this process.</summary>
        public void Deliver(NetworkBehaviour target, string rpcName, params object[] args)
        {
            MethodInfo method = target.GetType().GetMethod(rpcName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null || !(method.IsDefined(typeof(ServerRpcAttribute)) || method.IsDefined(typeof(ClientRpcAttribute))))
                throw new InvalidOperationException(rpcName + " is not an RPC");
            Host.Invoke(method, target, args);
        }
    }

    public class NetworkSceneManager
    {
        readonly NetworkManager manager;

        internal NetworkSceneManager(NetworkManager manager)
        {
            this.manager = manager;
        }

        /// <summary>Only the server loads; its clients follow.</summary>
        public void LoadScene(string sceneName, LoadSceneMode loadSceneMode)
        {
            if (manager.IsServer) UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName, loadSceneMode);
        }
    }

    public class NetworkObject : Behaviour
    {
        bool spawned;

        public ulong OwnerClientId { get; private set; }

        public void Spawn()
        {
            spawned = true;
            foreach (NetworkBehaviour b in GetComponentsInChildren<NetworkBehaviour>()) b.OnNetworkSpawn();
        }

        public void Despawn()
        {
            spawned = false;
            Destroy(gameObject);
        }

        public void ChangeOwnership(ulong newOwnerClientId) => OwnerClientId = newOwnerClientId;

        /// <summary>Scene objects spawn once the network listens, before their Start.</summary>
        internal static void SpawnSceneObjects()
        {
            NetworkManager manager = NetworkManager.Singleton;
            if (manager == null || !manager.IsListening) return;
            foreach (NetworkObject n in Host.objects.Where(g => g.activeInHierarchy && !g.cloned).Select(g => g.GetComponent<NetworkObject>()).Where(n => n != null && !n.spawned).ToList()) n.Spawn();
        }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public NetworkManager NetworkManager => NetworkManager.Singleton;
        public NetworkObject NetworkObject => GetComponent<NetworkObject>();
        public bool IsServer => NetworkManager != null && NetworkManager.IsServer;
        public bool IsOwner => NetworkManager != null && NetworkObject != null && NetworkObject.OwnerClientId == NetworkManager.LocalClientId;

        public virtual void OnNetworkSpawn()
        {
        }
    }
}

namespace Unity.Netcode.Components
{
    public class NetworkTransform : NetworkBehaviour
    {
    }
}
