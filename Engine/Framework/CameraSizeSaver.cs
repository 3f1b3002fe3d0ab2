using UnityEngine;

/// <summary>
/// Keeps its camera and the camera's original orthographic size (read when it wakes); the base of
/// CameraZoomer, with the zoomer's working state.
/// </summary>
public class CameraSizeSaver : MonoBehaviourEx
{
    protected Camera cachedCamera;
    protected float cameraSizeOrg;
    protected Vector2 curContentArea, curPositionOfContentArea, lastMovePosition, lastTouchMetrics;

    protected override void Awake()
    {
        base.Awake();
        cachedCamera = GetComponent<Camera>();
        if (cachedCamera != null)
            cameraSizeOrg = cachedCamera.orthographicSize;
    }
}
