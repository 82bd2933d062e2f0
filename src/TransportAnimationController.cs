using UnityEngine;

/// <summary>
/// Travel animation beside the player's marker on the map. It has one child per transport,
/// named after its TransportType (Bus, Train, Plane, Car, Autostop); only the current one is
/// shown. PlayerScript shows and hides the whole object.
/// </summary>
public class TransportAnimationController : MonoBehaviour
{
    public void SetTransport(TransportType transportType)
    {
        string transportName = transportType.ToString();
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject child = transform.GetChild(i).gameObject;
            child.SetActive(child.name == transportName);
        }
    }
}
