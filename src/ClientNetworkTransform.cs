using Unity.Netcode.Components;
/// <summary>
/// Owner-authoritative transform: returning false lets the owning client write its own position and
/// rotation.
/// </summary>
public class ClientNetworkTransform : NetworkTransform
{
    //Do not need server authority
    protected override bool OnIsServerAuthoritative()
        {
            return false;
        }
}
