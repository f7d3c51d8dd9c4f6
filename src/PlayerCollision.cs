/*
 * Switches individual colliders of the player on and off by name, using a list of name and
 * collider pairs set in the inspector. Each call changes only the first entry with a matching name
 * and logs it. An unknown name does nothing.
 */
using UnityEngine;
using Utils;
using System.Collections.Generic;
using System;

public class PlayerCollision : MonoBehaviour
{
    [Serializable]
    public class PlayerColliderInfo
    {
        public string name;
        public Collider collider;
    }

    /// <summary>
    /// Names are matched exactly and case-sensitively; with repeated names only the first listed
    /// entry is ever changed.
    /// </summary>
    public List<PlayerColliderInfo> colliderList;

    public void EnableCollider(string colliderName)
    {
        foreach (PlayerColliderInfo colliderInfo in colliderList)
        {
            if (colliderInfo.name == colliderName)
            {
                DebugLog.Info("[PlayerCollision] Enabling Collider {0}", colliderInfo.name);
                colliderInfo.collider.enabled = true;
                // Stopping at the first match means later entries with the same name are never
                // reached.
                break;
            }
        }
    }

    public void DisableCollider(string colliderName)
    {
        foreach (PlayerColliderInfo colliderInfo in colliderList)
        {
            if (colliderInfo.name == colliderName)
            {
                DebugLog.Info("[PlayerCollision] Disabling Collider {0}", colliderInfo.name);
                colliderInfo.collider.enabled = false;
                break;
            }
        }
    }
}
