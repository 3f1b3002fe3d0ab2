/*
 * Keeps each zoomer camera's position and orthographic size by the zoomer's ID, so SaveCameraState
 * followed later by RestoreCameraState puts the view back.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class BaseGameController
{
    /// <summary>
    /// Holds x, y, z as the position and w as the orthographic size.
    /// </summary>
    static readonly Dictionary<string, Vector4> cameraStates = new Dictionary<string, Vector4>();

    /// <summary>Puts back the zoomer camera's saved position and size; false when none was saved.</summary>
    public static bool RestoreCameraState(CameraZoomer z)
    {
        Vector4 s;
        var cam = z.GetComponent<Camera>();
        // Without a Camera or a saved state, nothing is changed.
        if (cam == null || !cameraStates.TryGetValue(z.ID, out s))
            return false;
        z.transform.position = new Vector3(s.x, s.y, s.z);
        cam.orthographicSize = s.w;
        return true;
    }

    public static void SaveCameraState(CameraZoomer z)
    {
        var cam = z.GetComponent<Camera>();
        if (cam == null)
            return;
        Vector3 p = z.transform.position;
        // A later save under the same ID replaces the earlier one.
        cameraStates[z.ID] = new Vector4(p.x, p.y, p.z, cam.orthographicSize);
    }
}
