using Unity.Cinemachine;
using Unity.Netcode;
using UnityEngine;

[RequireComponent(typeof(PlayerInventory))]
[RequireComponent(typeof(PlayerMovement))]
[RequireComponent(typeof(PlayerInteract))]
public class PlayerController : NetworkBehaviour
{
    [Header("Base stat")]
    public EntityCore baseStats;
    [HideInInspector]
    public EntityCore runtimeStats;

    [Header("Top part animator")]
    public Animator topPart;
    [Header("Bottom part animator")]
    public Animator bottomPart;
    [Header("Tool part animator")]
    public Animator toolPart;

    [Header("Camera")]
    public GameObject playerCameraPrefab;
    private GameObject playerCameraInstance;

    private void Awake()
    {
        // Instantiate copies the base stats asset, so runtime changes never write back to the
        // shared asset.
        runtimeStats = Object.Instantiate(baseStats);
    }

    public override void OnNetworkSpawn()
    {
        // Only the owner gets a camera; otherwise every client would create one per remote player.
        if (!IsOwner) return;

        // Spawn a camera for this player only
        SetupCamera();
    }

    private void SetupCamera()
    {
        playerCameraInstance = Object.Instantiate(playerCameraPrefab);

        // Assign virtual camera follow/look at
        var vcam = playerCameraInstance.GetComponentInChildren<CinemachineCamera>();
        if (vcam != null)
        {
            vcam.Follow = transform;
            vcam.LookAt = transform;
        }

        // Optionally parent to player so it moves with you
        playerCameraInstance.transform.SetParent(transform);
    }

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        // Remote copies keep their transform but switch off input, movement and interaction, so
        // only the owner drives this player.
        if (!IsOwner)
        {
            GetComponent<PlayerInventory>().enabled = false;
            GetComponent<PlayerMovement>().enabled = false;
            GetComponent<PlayerInteract>().enabled = false;
        }
    }
}
