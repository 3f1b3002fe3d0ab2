/*
 * Renders a camera into its render texture once per activation, copies the pixels into a texture
 * and writes them as a PNG under the persistent data path. A caller activates the object, and
 * OnPostRender does the capture. It then deactivates the object so it captures only once, and
 * raises OnMakeScreenshot.
 */
using System.IO;
using UnityEngine;

public class ScreenshotMaker : MonoBehaviourEx
{
    public event System.Action OnMakeScreenshot;

    public string fileName;

    public Camera screenshotCamera;

    public Vector2 textureSize = new Vector2(512f, 512f);

    public static bool IsEnabled
    {
        get { return Platformer.IsTablet || Platformer.IsPC; }
    }

    public string Path
    {
        get { return Application.persistentDataPath + "/" + fileName; }
    }

    /// <summary>
    /// Pixel size scales the base size by the retina scale and truncates, for example 512 at scale
    /// 2 gives 1024 and at scale 1.5 gives 768.
    /// </summary>
    protected int width
    {
        get { return (int)(textureSize.x * Platformer.CurRetinaScale); }
    }

    protected int height
    {
        get { return (int)(textureSize.y * Platformer.CurRetinaScale); }
    }

    protected override void Awake()
    {
        base.Awake();

        // Sizing happens only on tablet and PC, and elsewhere the render texture keeps its asset
        // size. Without an assigned camera, the one on this object is used.
        if (IsEnabled)
        {
            if (screenshotCamera == null)
                screenshotCamera = GetComponent<Camera>();

            if (screenshotCamera.targetTexture.height != height)
                screenshotCamera.targetTexture.height = height;

            if (screenshotCamera.targetTexture.width != width)
                screenshotCamera.targetTexture.width = width;
        }
    }

    public void ClearOldImage()
    {
        screenshotCamera.targetTexture.DiscardContents(true, true);
        screenshotCamera.targetTexture.isPowerOfTwo = false;
        screenshotCamera.targetTexture.isCubemap = false;
        screenshotCamera.targetTexture.useMipMap = false;
        screenshotCamera.targetTexture.isVolume = false;
    }

    void OnPostRender()
    {
        Texture2D screenShot = new Texture2D(width, height, TextureFormat.ARGB32, false, true);

        // ReadPixels reads from the active render texture. The camera's target is therefore made
        // active for the copy, and the previous one is restored afterwards.
        RenderTexture previousActive = RenderTexture.active;
        RenderTexture.active = screenshotCamera.targetTexture;
        
        screenShot.ReadPixels(new Rect(0, 0, width, height), 0, 0, false);
        RenderTexture.active = previousActive;
        
        screenShot.Apply();

        SavePNG(screenShot);
        
        // Deactivating stops further OnPostRender calls, so the file is written once per
        // activation, before listeners hear of it.
        gameObject.SetActive(false);
        
        if (OnMakeScreenshot != null)
            OnMakeScreenshot();
    }

    void SavePNG(Texture2D tex) 
    {
        byte[] bytes = tex.EncodeToPNG();
        
        Destroy(tex);
        
        // Any existing file at Path is overwritten.
        File.WriteAllBytes(Path, bytes);
    }

    Texture2D LoadPNG()
    {     
        byte[] fileData = File.ReadAllBytes(Path);
        
        Texture2D texture = new Texture2D(width, height, TextureFormat.ARGB32, false, true);
        
        texture.LoadImage(fileData); //..this will auto-resize the texture dimensions.
        
        return texture;
    }
}
