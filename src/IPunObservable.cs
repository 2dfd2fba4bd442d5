/// <summary>
/// Implemented to read or write state through a PhotonStream during Photon view serialization.
/// </summary>
public interface IPunObservable
{
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}
