// Stand-in for 2D Toolkit's sprites and camera (no rendering): they hold the values the scripts set and read.
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
}

public class tk2dBaseSprite : MonoBehaviour
{
    public Color color = Color.white;
    public Vector3 scale = Vector3.one;
    /// <summary>Stand-in for the sprite definition's size in local units (no sprite collections are read here).</summary>
    public Vector3 size;
    public string spriteName;

    public int SortingOrder { get; set; }

    public void SetSprite(string name) { spriteName = name; }

    /// <summary>The sprite's local bounds: its size times its scale, centred on the object.</summary>
    public Bounds GetBounds()
    {
        return new Bounds(Vector3.zero, new Vector3(size.x * scale.x, size.y * scale.y, size.z * scale.z));
    }
}

public class tk2dSprite : tk2dBaseSprite
{
    public Camera viewCamera;
}

public class tk2dClippedSprite : tk2dBaseSprite
{
    public Vector2 clipBottomLeft = Vector2.zero;
    public Vector2 clipTopRight = Vector2.one;

    public Rect ClipRect
    {
        get { return new Rect(clipBottomLeft.x, clipBottomLeft.y, clipTopRight.x - clipBottomLeft.x, clipTopRight.y - clipBottomLeft.y); }
        set { clipBottomLeft = new Vector2(value.x, value.y); clipTopRight = new Vector2(value.x + value.width, value.y + value.height); }
    }
}

[System.Serializable]
public class tk2dCameraSettings
{
    public Rect rect = new Rect(0, 0, 1, 1);
}

public class tk2dCamera : MonoBehaviour
{
    public tk2dCameraSettings cameraSettings = new tk2dCameraSettings();

    public tk2dCameraSettings CameraSettings { get { return cameraSettings; } }

    /// <summary>The Unity camera this tk2d camera drives: the one on its own object.</summary>
    public Camera ScreenCamera { get { return GetComponent<Camera>(); } }
}
