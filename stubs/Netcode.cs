// Stand-in for Netcode for GameObjects (Unity.Netcode, its Components and the UTP transport) and the
// Unity.Collections string it sends, written from this project's calls. The host plays in this
// process and clients connect over TCP; nothing is replicated and RPCs are plain calls.
// Not Unity's code: see README.md.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Unity.Netcode.Transports.UTP;
using UnityEngine;

namespace Unity.Collections
{
    public struct FixedString128Bytes
    {
        /// <summary>
        /// Keeps the whole string, however long; Unity.Collections' FixedString128Bytes holds at
        /// most 125 UTF-8 bytes.
        /// </summary>
        readonly string value;

        public FixedString128Bytes(string value) { this.value = value; }

        public static implicit operator FixedString128Bytes(string value) => new FixedString128Bytes(value);
        public override string ToString() => value ?? "";
    }
}

namespace Unity.Netcode
{
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager Singleton { get; private set; }

        /// <summary>Spawned for each client, owned by it.</summary>
        public GameObject PlayerPrefab;

        public bool IsServer { get; private set; }
        public bool IsClient { get; private set; }
        public bool IsHost { get; private set; }
        public bool IsListening { get; private set; }
        public ulong LocalClientId { get; private set; }

        public event Action<ulong> OnClientConnectedCallback;
        public event Action<ulong> OnClientDisconnectCallback;

        TcpListener listener;
        readonly List<TcpClient> clients = new List<TcpClient>();
        ulong nextClientId = 1;
        TcpClient connection;
        Task connecting;

        void Awake() => Singleton = this;

        void OnDestroy()
        {
            Shutdown();
            if (Singleton == this) Singleton = null;
        }

        /// <summary>Listens on the transport's address and port (port 0 picks a free one); false when it cannot.</summary>
        public bool StartHost()
        {
            var data = GetComponent<UnityTransport>().ConnectionData;
            listener = new TcpListener(IPAddress.Parse(data.Address), data.Port);
            try { listener.Start(); }
            catch (SocketException) { listener = null; return false; }
            IsServer = IsClient = IsHost = IsListening = true;
            LocalClientId = 0;
            foreach (var inScene in Engine.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<NetworkObject>()).ToList())
                if (inScene != null && !inScene.IsSpawned) inScene.Spawn();
            SpawnPlayer(0);
            return true;
        }

        public bool StartClient()
        {
            var data = GetComponent<UnityTransport>().ConnectionData;
            connection = new TcpClient();
            connecting = connection.ConnectAsync(data.Address, data.Port);
            IsClient = IsListening = true;
            return true;
        }

        public void Shutdown()
        {
            listener?.Stop();
            listener = null;
            foreach (var client in clients)
                client.Close();
            clients.Clear();
            connection?.Close();
            connection = null;
            connecting = null;
            IsServer = IsClient = IsHost = IsListening = false;
        }

        void SpawnPlayer(ulong clientId)
        {
            // Instantiates PlayerPrefab with no null check, so a manager without a prefab throws
            // here; Netcode for GameObjects spawns no player object in that case.
            Instantiate(PlayerPrefab).GetComponent<NetworkObject>().SpawnAsPlayerObject(clientId);
            OnClientConnectedCallback?.Invoke(clientId);
        }

        // Each accepted connection is sent its client id and gets a player; a client reads its id,
        // or reports the connection refused or lost.
        void Update()
        {
            while (listener != null && listener.Pending())
            {
                var client = listener.AcceptTcpClient();
                clients.Add(client);
                ulong id = nextClientId++;
                client.GetStream().Write(BitConverter.GetBytes(id));
                SpawnPlayer(id);
            }
            if (connection == null) return;
            if (connecting != null)
            {
                if (connecting.IsFaulted) Disconnected();
                else if (connecting.IsCompleted && connection.Available >= sizeof(ulong))
                {
                    var buffer = new byte[sizeof(ulong)];
                    connection.GetStream().ReadExactly(buffer);
                    connecting = null;
                    LocalClientId = BitConverter.ToUInt64(buffer);
                    OnClientConnectedCallback?.Invoke(LocalClientId);
                }
            }
            else if (connection.Client.Poll(0, SelectMode.SelectRead) && connection.Available == 0)
            {
                Disconnected();
            }
        }

        void Disconnected()
        {
            Shutdown();
            OnClientDisconnectCallback?.Invoke(LocalClientId);
        }
    }

    public class NetworkObject : MonoBehaviour
    {
        public ulong OwnerClientId { get; private set; }
        public bool IsSpawned { get; private set; }

        public void Spawn() => SpawnAsPlayerObject(0);

        /// <summary>Calls OnNetworkSpawn on every NetworkBehaviour of the object and its children.</summary>
        public void SpawnAsPlayerObject(ulong clientId)
        {
            OwnerClientId = clientId;
            IsSpawned = true;
            foreach (var behaviour in gameObject.GetComponentsInChildren<NetworkBehaviour>())
                behaviour.OnNetworkSpawn();
        }

        public void Despawn()
        {
            IsSpawned = false;
            Destroy(gameObject);
        }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public NetworkManager NetworkManager => NetworkManager.Singleton;
        public NetworkObject NetworkObject => GetComponentInParent<NetworkObject>();
        public bool IsServer => NetworkManager != null && NetworkManager.IsServer;
        public bool IsOwner => NetworkManager != null && NetworkObject != null && NetworkObject.IsSpawned && OwnerClientId == NetworkManager.LocalClientId;
        public ulong OwnerClientId => NetworkObject.OwnerClientId;

        public virtual void OnNetworkSpawn() { }
    }

    [Serializable]
    public class NetworkVariable<T>
    {
        public delegate void OnValueChangedDelegate(T previousValue, T newValue);
        public OnValueChangedDelegate OnValueChanged;
        /// <summary>
        /// Any code on host or client can set Value here, and OnValueChanged fires at once;
        /// Netcode's NetworkVariable lets only the server write by default and sends each change to
        /// the other peers.
        /// </summary>
        [SerializeField] T value;

        public NetworkVariable(T value = default) { this.value = value; }

        /// <summary>Setting a different value raises OnValueChanged.</summary>
        public T Value
        {
            get => value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
                var previous = this.value;
                this.value = value;
                OnValueChanged?.Invoke(previous, value);
            }
        }
    }

    public struct NetworkObjectReference
    {
        readonly NetworkObject target;

        public NetworkObjectReference(NetworkObject target) { this.target = target; }

        public static implicit operator NetworkObjectReference(NetworkObject target) => new NetworkObjectReference(target);

        public bool TryGet(out NetworkObject networkObject)
        {
            networkObject = target;
            return target != null && target.IsSpawned;
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ServerRpcAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ClientRpcAttribute : Attribute { }

    public struct ServerRpcReceiveParams { public ulong SenderClientId; }
    public struct ServerRpcParams { public ServerRpcReceiveParams Receive; }
    public struct ClientRpcSendParams { public IReadOnlyList<ulong> TargetClientIds; }
    public struct ClientRpcParams { public ClientRpcSendParams Send; }
}

namespace Unity.Netcode.Components
{
    public class NetworkTransform : NetworkBehaviour
    {
        protected virtual bool OnIsServerAuthoritative() => true;
        public bool IsServerAuthoritative() => OnIsServerAuthoritative();
    }

    public class NetworkAnimator : NetworkBehaviour
    {
        protected virtual bool OnIsServerAuthoritative() => true;
        public bool IsServerAuthoritative() => OnIsServerAuthoritative();

        /// <summary>Sets the trigger on the Animator beside it.</summary>
        public void SetTrigger(string name) => GetComponent<Animator>().SetTrigger(name);
    }
}

namespace Unity.Netcode.Transports.UTP
{
    public class UnityTransport : MonoBehaviour
    {
        [Serializable]
        public struct ConnectionAddressData
        {
            /// <summary>
            /// Address starts null and Port at 0 here, while Unity Transport's connection data
            /// defaults to a loopback address and port 7777.
            /// </summary>
            public string Address;
            public ushort Port;
        }

        public ConnectionAddressData ConnectionData;
    }
}
