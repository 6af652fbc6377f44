using Unity.Netcode.Components;
/// <summary>
/// Owner-authoritative animator: returning false makes the owning client, not the server, the
/// source of animation state.
/// </summary>
public class ClientNetworkAnimator : NetworkAnimator
{
    //Do not need server authority
    protected override bool OnIsServerAuthoritative()
        {
            return false;
        }
}
