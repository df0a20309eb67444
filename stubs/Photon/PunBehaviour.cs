// Stand-in for Photon.MonoBehaviour (Photon Unity Networking): a MonoBehaviour base class in the Photon namespace.
namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
    }
}
