public interface IInteractable
{
    void Interact(PlayerInteract player, string toolCode);
}
