/*
 * Keeps this object's box collider disabled until PlayFab reports the player online. If already
 * online at Start, the collider is enabled at once. Otherwise it is enabled on the first login
 * success, and the handler is removed when the object is destroyed.
 */
using UnityEngine;
public class InternetLock : MonoBehaviourEx
{
    // Use this for initialization
    void Start()
    {
        var collider = GetComponent<BoxCollider>();
        collider.enabled = false;
        if (PlayfabController.Instance.IsOnline)
        {
            collider.enabled = true;
        }
        else
        {
            PlayfabController.Instance.OnLoginSuccess += OnLoginSuccess;
        }
    }

    void OnLoginSuccess()
    {
        var collider = GetComponent<BoxCollider>();
        collider.enabled = true;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        PlayfabController.Instance.OnLoginSuccess -= OnLoginSuccess;
    }
}
