/*
 * Start screen for Netcode for GameObjects. The host button starts a host on every local
 * interface, and the client button connects to the typed IP, both on the same port. While an
 * attempt runs both buttons are disabled; they are re-enabled on failure and stay disabled after
 * success. The client path waits up to three seconds for a connect callback before giving up.
 */
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class NetworkLauncher : MonoBehaviour
{
    [Header("UI Elements")]
    public TMP_InputField ipInputField;
    public Button hostButton;
    public Button clientButton;
    public TMP_Text statusText;

    /// <summary>
    /// Shared by host and client, so both ends must use the same value.
    /// </summary>
    public ushort port = 7777;
    private UnityTransport transport;

    private void Awake()
    {
        // If either lookup fails, Awake returns before wiring the buttons, so pressing them does
        // nothing.
        if (NetworkManager.Singleton == null)
        {
            Debug.LogError("No NetworkManager found in the scene!");
            return;
        }

        transport = NetworkManager.Singleton.GetComponent<UnityTransport>();
        if (transport == null)
        {
            Debug.LogError("No UnityTransport found on NetworkManager!");
            return;
        }

        hostButton.onClick.AddListener(OnHostPressed);
        clientButton.onClick.AddListener(OnClientPressed);
    }

    private void OnHostPressed()
    {
        hostButton.interactable = false;
        clientButton.interactable = false;

        try
        {
            transport.ConnectionData.Address = "0.0.0.0";
            transport.ConnectionData.Port = port;

            // If the NetworkManager is already listening, nothing starts and the buttons stay
            // disabled.
            if (!NetworkManager.Singleton.IsListening)
            {
                if (!NetworkManager.Singleton.StartHost())
                    throw new Exception("the transport could not listen on port " + port);
                SetStatus("Started as Host on port " + port);
            }
        }
        catch (Exception e)
        {
            SetStatus("Failed to start host: " + e.Message);
            Debug.LogError(e);
            hostButton.interactable = true;
            clientButton.interactable = true;
        }
    }

    /// <summary>
    /// async void lets the button handler wait across frames without blocking Unity's main thread.
    /// </summary>
    private async void OnClientPressed()
    {
        hostButton.interactable = false;
        clientButton.interactable = false;

        string ip = ipInputField.text.Trim();
        if (string.IsNullOrEmpty(ip))
        {
            SetStatus("Please enter host IP!");
            hostButton.interactable = true;
            clientButton.interactable = true;
            return;
        }

        transport.ConnectionData.Address = ip;
        transport.ConnectionData.Port = port;
        SetStatus("Trying to connect to Host: " + ip);

        // Captured by the local callbacks below and read by the polling loop.
        bool connected = false;

        void OnConnected(ulong clientId)
        {
            connected = true;
            SetStatus("Connected! ClientID: " + clientId);
        }

        void OnDisconnected(ulong clientId)
        {
            connected = false;
            SetStatus("Cannot connect or disconnected.");
        }

        NetworkManager.Singleton.OnClientConnectedCallback += OnConnected;
        NetworkManager.Singleton.OnClientDisconnectCallback += OnDisconnected;

        NetworkManager.Singleton.StartClient();

        float timeout = 3f;
        float timer = 0f;
        // Task.Yield resumes on Unity's main thread, typically the next frame, so timer adds up
        // frame time until 3 seconds pass or a connect callback arrives.
        while (timer < timeout && !connected)
        {
            timer += Time.deltaTime;
            await Task.Yield();
        }

        // On timeout the client is shut down if it started, and the buttons are re-enabled for
        // another try.
        if (!connected)
        {
            SetStatus("Failed to connect to host.");
            if (NetworkManager.Singleton.IsClient)
                NetworkManager.Singleton.Shutdown();

            hostButton.interactable = true;
            clientButton.interactable = true;
        }

        // Cleanup
        NetworkManager.Singleton.OnClientConnectedCallback -= OnConnected;
        NetworkManager.Singleton.OnClientDisconnectCallback -= OnDisconnected;
    }

    private void SetStatus(string message)
    {
        Debug.Log(message);
        if (statusText != null)
            statusText.text = message;
    }
}
