/*
 * Creates an entity either locally from a prefab or from network Hashtable data, each at a given
 * position and rotation, and reports EntityInitValues for an entity.
 */
using Assets._Controllable.BasicEntity;
using ExitGames.Client.Photon;
using UnityEngine;

namespace Assets._Manager
{
    public interface IInitializesEntity
    {
        Entity NewLocalEntity(Entity prefab, Vector3 position, Quaternion rotation);
        Entity NewNetworkEntity(Hashtable data, Vector3 position, Quaternion rotation);
        EntityInitValues GetInitValues(Entity newEntity);
    }
}
