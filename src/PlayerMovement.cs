/*
 * Moves the player's 2D rigidbody from the configured movement keys and mirrors that input on two
 * animators, one for the top part and one for the bottom part. FixedUpdate samples the keys and
 * moves the body. Update writes the input stored by the latest FixedUpdate, along with the last
 * facing direction, to both animators.
 */
using Unity.Netcode;
using UnityEngine;

[RequireComponent(typeof(PlayerController))]
public class PlayerMovement : NetworkBehaviour
{
    private PlayerController playerController;
    private Vector2 moveInput;
    /// <summary>
    /// Keeps the last non-zero direction so the idle animation still faces where the player last
    /// moved.
    /// </summary>
    private Vector2 lastMoveDirection;

    private PlayerSetting playerSetting;
    private Rigidbody2D rigidbody2D;
    private void Awake()
    {
        playerController = GetComponent<PlayerController>();
        rigidbody2D = GetComponent<Rigidbody2D>();
        playerSetting = GetComponent<PlayerSetting>();
        playerSetting.Load();
    }

    private void Update()
    {
        UpdateAnimation();
    }

    private void FixedUpdate()
    {
        UpdateMovement();
    }

    private void UpdateMovement()
    {
        moveInput = Vector2.zero;

        if (Input.GetKey(playerSetting.MoveUp))
            moveInput.y += 1;
        if (Input.GetKey(playerSetting.MoveDown))
            moveInput.y -= 1;
        if (Input.GetKey(playerSetting.MoveLeft))
            moveInput.x -= 1;
        if (Input.GetKey(playerSetting.MoveRight))
            moveInput.x += 1;

        // Normalizing keeps diagonals from being faster: up plus right gives (1,1), which becomes
        // about (0.707,0.707), and opposite keys cancel to zero.
        moveInput = moveInput.normalized;

        if (moveInput.sqrMagnitude > 0.01f)
            lastMoveDirection = moveInput;

        // The distance moved per step is speed times the fixed timestep, so moveSpeed 5 at 0.02 s
        // moves 0.1 units.
        rigidbody2D.MovePosition(rigidbody2D.position + moveInput * playerController.runtimeStats.moveSpeed * Time.fixedDeltaTime);
    }
    public void StopAnimation()
    {
        Animator topAnimator = playerController.topPart;
        Animator bottomAnimator = playerController.bottomPart;
        
        topAnimator.SetFloat("Magnitude", 0f);
        bottomAnimator.SetFloat("Magnitude", 0f);
    }

    private void UpdateAnimation()
    {
        Animator topAnimator = playerController.topPart;
        Animator bottomAnimator = playerController.bottomPart;

        topAnimator.SetFloat("Vertical", moveInput.y);
        bottomAnimator.SetFloat("Vertical", moveInput.y);

        topAnimator.SetFloat("Horizontal", moveInput.x);
        bottomAnimator.SetFloat("Horizontal", moveInput.x);

        topAnimator.SetFloat("Magnitude", moveInput.magnitude);
        bottomAnimator.SetFloat("Magnitude", moveInput.magnitude);

        topAnimator.SetFloat("LastVertical", lastMoveDirection.y);
        bottomAnimator.SetFloat("LastVertical", lastMoveDirection.y);

        topAnimator.SetFloat("LastHorizontal", lastMoveDirection.x);
        bottomAnimator.SetFloat("LastHorizontal", lastMoveDirection.x);
    }
}
