/*
 * Holds key bindings and persists them via PlayerPrefs, one integer per binding keyed by its field
 * name; Load falls back to the fields' initial defaults.
 */
using UnityEngine;
using Unity.Netcode;
using Unity.Netcode.Components;
using UnityEngine.UI;

public class PlayerSetting : MonoBehaviour
{
    [Header("Movement Keys")]
    public KeyCode MoveUp = KeyCode.W;
    public KeyCode MoveDown = KeyCode.S;
    public KeyCode MoveLeft = KeyCode.A;
    public KeyCode MoveRight = KeyCode.D;
    
    [Header("Interact Keys")]
    public KeyCode Interact = KeyCode.E;
    public KeyCode MouseInteract = KeyCode.Mouse0;

    [Header("Inventory Keys")]
    public KeyCode ToggleInventory = KeyCode.E;

    public void Save()
    {
        // KeyCode is stored as its integer enum value, which Load casts back.
        PlayerPrefs.SetInt("MoveUp", (int)MoveUp);
        PlayerPrefs.SetInt("MoveDown", (int)MoveDown);
        PlayerPrefs.SetInt("MoveLeft", (int)MoveLeft);
        PlayerPrefs.SetInt("MoveRight", (int)MoveRight);
        PlayerPrefs.SetInt("MouseInteract", (int)MouseInteract);
        PlayerPrefs.SetInt("ToggleInventory", (int)ToggleInventory);
        // Writes PlayerPrefs to disk now rather than waiting for application quit.
        PlayerPrefs.Save();
    }

    public void Load()
    {
        // A missing key returns the given default, so calling Load before any Save restores the
        // initial bindings.
        MoveUp = (KeyCode)PlayerPrefs.GetInt("MoveUp", (int)KeyCode.W);
        MoveDown = (KeyCode)PlayerPrefs.GetInt("MoveDown", (int)KeyCode.S);
        MoveLeft = (KeyCode)PlayerPrefs.GetInt("MoveLeft", (int)KeyCode.A);
        MoveRight = (KeyCode)PlayerPrefs.GetInt("MoveRight", (int)KeyCode.D);
        MouseInteract = (KeyCode)PlayerPrefs.GetInt("MouseInteract", (int)KeyCode.Mouse0);
        ToggleInventory = (KeyCode)PlayerPrefs.GetInt("ToggleInventory", (int)KeyCode.E);
    }
}
