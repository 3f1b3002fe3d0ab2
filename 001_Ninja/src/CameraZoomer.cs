using UnityEngine;
using System;
using System.Collections.Generic;

public abstract partial class CameraZoomer : CameraSizeSaver
{
    [Serializable]
    public partial class OrientationSetting
    {
        public OrientationSetting()
        {
            ContentArea = new Vector2(1024f, 768f);
            PositionOfContentArea = Vector2.zero;
        }

        public bool Mobile;
        public WindowsManager.DeviceScreenOrientation Orientation;

        public ZoomProfile Profile;
        public bool IsFullScreen;
        public Vector2 ContentArea, PositionOfContentArea;
    }

    public CameraZoomer()
    {
        // These defaults apply until an orientation setting is loaded in Init.
        curContentArea = new Vector2(1024f, 768f);
        curPositionOfContentArea = Vector2.zero;
    }

    private const float zoomDistanceTreshold = 10;
    public OrientationSetting[] contentAreasOrientations;
    public string ID = string.Empty;
    public bool saveState;
    public bool destroyAfterInitialization = false;
    public bool disableZoom = false;
    public bool disableMove = false;
    public bool scrollByWheel = false;

    public List<Camera> copyToCameras = new List<Camera>();
    [NonSerialized]
    public ZoomProfile profile = ZoomProfile.FitWidth;
    [NonSerialized]
    public Rect SensitiveAreaRect = new Rect();      //  Область захвата пальцев и имевшая экранные координаты.
    [NonSerialized]
    public Rect ContentAreaRect = new Rect();        //  Область экрана, занимаемая контентом. Уменьшается относительно SensitiveAreaRect для планшетов.
    [NonSerialized]
    public Vector3 LeftTopPoint = Vector3.zero;         //  Левая верхняя точка контента. Для FitWidth = 0; FitHeight <= 0
    [NonSerialized]
    public Vector3 RightTopPoint = Vector3.zero;
    [NonSerialized]
    public Vector3 LeftBottomPoint = Vector3.zero;
    [NonSerialized]
    public Vector3 RightBottomPoint = Vector3.zero;

    public bool IsEnabled { get { return isEnabled; } set { isEnabled = value; } }
    /// <summary>
    /// Any value other than exactly 100 counts as zoomed.
    /// </summary>
    public bool IsZoom { get { return CurrentZoom != 100f; } }
    public bool IsZooming { get { return isZooming; } }
    public bool IsZoomingInPoint { get { return isZoomingInPoint; } }
    public bool IsMoving { get { return isMoving; } }
    public bool IsZoomingOut { get { return isZoomingOut; } }
    protected bool isZooming = false;
    protected bool isZoomingInPoint = false;
    protected bool isMoving = false;
    protected bool isZoomingOut = false;
    protected bool isEnabled = true;

    public float CurrentZoom
    {
        get
        {
            return currentZoom;
        }
        set
        {
            if (currentZoom != value)
            {
                // Nothing happens when the value is unchanged. Otherwise the zoom is applied at
                // once around the screen origin, and ResetZoom then ends any zoom gesture in
                // progress.
                InstancesManager.BatteryManager.AcquireResources();

                Zoom(value, Vector2.zero);
                ResetZoom();
            }
        }
    }    //  0 - 100
    public float TargetZoom
    {
        get { return targetZoom; }
        set
        {
            targetZoom = value;
        }
    }

    public bool CanMove { get { return canMove; } set { canMove = value; } }

    public bool Initialized { get { return initialized; } }


    public static CameraZoomer Instance { get { return instance; } }

    protected static int FollowID = -1;

    protected static CameraZoomer instance = null;

    protected float zoomStartDistance;       //  Предыдущая длинна. Наачулная 0 т.к. изменение масштаба может быть сделанно с UI.
    protected float zoomStartValue = 100;
    [SerializeField]
    protected float currentZoom = 100;
    [SerializeField]
    protected float targetZoom = 100;

    public static event Action<bool> OnZoomInitializationComplete;
    public event System.Action OnZoomOutFinished;
    public event Action<Vector2> OnStartMove;
    public event Action<Vector2> OnStopMove;
    public event Action<Vector2> OnMove;
    public event OnZoomDelegate OnZoom;
    public event OnZoomDelegate OnStopZoom;

    protected bool canMove = true;

    protected bool initialized = false;

    protected Transform cameraTransform;

    protected WindowsManager.DeviceScreenOrientation currentOrientation;

    protected bool curIsFullScreen = true;

    protected Vector3 posOrg = Vector3.zero;

    protected float screenRatio = 1f;
    protected int screenWidth;
    protected int screenHeight;
    protected int screenWidthShift;
    protected int screenHeightShift;

    public static List<GameObject> ZoomHolders = new List<GameObject>();

    public static float ZoomDistanceTreshold
    {
        get
        {
            // For example, a retina scale of 2 gives a threshold of 20 screen pixels.
            return zoomDistanceTreshold * Platformer.CurRetinaScale;
        }
    }

    protected bool isMoveStarted = false;

    protected override void Awake()
    {
        base.Awake();

        initialized = false;

        cameraTransform = transform;

        // This handler is removed again in OnDestroy.
        WindowsManager.OnDeviceOrientationChanged += ReInit;
    }

    void OnEnable()
    {
        // Only the first zoomer enabled becomes the instance. A zoomer that is already the
        // instance keeps posOrg when it is re-enabled.
        if (instance != null)
            return;

        // Init moves the camera back to posOrg, so this must be captured first.
        posOrg = cameraTransform.position;
        Init();
    }

    //  Найти настройки, если нет - вернуть null.
    public OrientationSetting GetCurrentOrientationSettings()
    {
        return GetOrientation(currentOrientation);
    }

    public OrientationSetting GetOrientation(WindowsManager.DeviceScreenOrientation orientation)
    {
        // The first entry matching both the device type and the orientation wins. It returns null
        // when the array is empty or nothing matches.
        if (contentAreasOrientations != null)
            for (int i = 0; i < contentAreasOrientations.Length; i++)
                if (contentAreasOrientations[i].Mobile == Platformer.IsTablet && contentAreasOrientations[i].Orientation == orientation)
                    return contentAreasOrientations[i];

        return null;
    }

    void Start()
    {
        // Start restores the saved state, and reinit does not.
        var restored = PostInit(true, false);
        if (OnZoomInitializationComplete != null)
            OnZoomInitializationComplete(restored);
    }

    public virtual void Init()
    {
        instance = this;
        
  
        // Fit reads orthographicSize, so it is reset to the original size before every profile is
        // applied.
        cachedCamera.orthographicSize = cameraSizeOrg;

        // The camera rect is a fraction of the screen. A width of 1920 with rect width 0.5 gives
        // 960, and the shift is then 480 plus the rect x offset in pixels.
        screenWidth = (int)(Screen.width * cachedCamera.rect.width);
        screenHeight = (int)(Screen.height * cachedCamera.rect.height);

        //  Запомнить координаты в экранных единицах камеры.
        screenWidthShift = (int)(screenWidth / 2 + cachedCamera.rect.x * Screen.width);
        screenHeightShift = (int)(screenHeight / 2 + cachedCamera.rect.y * Screen.height);

        SensitiveAreaRect.width = screenWidth;
        SensitiveAreaRect.height = screenHeight;
        SensitiveAreaRect.center = new Vector2(screenWidthShift, screenHeightShift);

        if (currentOrientation != InstancesManager.WindowsManager.CurrentOrientation)
        {
            currentOrientation = InstancesManager.WindowsManager.CurrentOrientation;

            var setting = GetOrientation(currentOrientation);
            if (setting != null)
            {
                profile = setting.Profile;

                curContentArea = setting.ContentArea;

                curPositionOfContentArea = setting.PositionOfContentArea;

                curIsFullScreen = setting.IsFullScreen;
            }
            else
            {
                //  Если не заданы настройки - сбросить вычисленное направление экрана.
                currentOrientation = WindowsManager.DeviceScreenOrientation.Unknown;
                // With no matching setting the position, rects and zoom are left untouched.
                // PostInit then sees Unknown and runs only InitialSetup.
                return;
            }
        }

        cameraTransform.position = posOrg;

        screenRatio = (float)screenHeight / InstancesManager.Settings.gameReferenceResolution.height;

        //  Отмасштабировать, чтобы контент с реф. величинами давал соответствие оригиналу как position = 1 и nativeSize = 1
        screenRatio *= InstancesManager.Settings.gameReferenceResolution.height / 2f / cameraSizeOrg;

        ApplyProfile();

        ContentAreaRect.width = curContentArea.x;
        ContentAreaRect.height = curContentArea.y;

        // The content rect is centred on the viewport centre and shifted by the configured offset.
        ContentAreaRect.center = new Vector2(screenWidthShift, screenHeightShift) + curPositionOfContentArea;

        // The zoom resets to 100 directly, without calling Zoom or raising events.
        currentZoom = 100f;

        InstancesManager.InputManager.ZoomObjectRegistration(this);
        
        // Holders registered by StopZoom before this Init are dropped.
        ZoomHolders.Clear();
    }

    public void ApplyProfile()
    {
        switch (profile)
        {
            case ZoomProfile.FitWidth:

                Fit(ZoomProfile.FitWidth);
                break;

            case ZoomProfile.FitHeight:

                Fit(ZoomProfile.FitHeight);
                break;

            case ZoomProfile.SimpleZoom:
                break;

            //  This profile stretchs content relative reference resolution width.
            case ZoomProfile.SimpleZoomWidth:

                // For example, content 1024 wide with screenRatio 2 becomes 2048 wide and as tall
                // as the screen.
                curContentArea = new Vector2(curContentArea.x * screenRatio, screenHeight);

                break;

            //  This profile stretchs content relative reference resolution height.
            case ZoomProfile.SimpleZoomHeight:

                curContentArea = new Vector2(screenWidth, curContentArea.y * screenRatio);

                break;

            //  Content stretchs to screen rect.
            case ZoomProfile.None:

                curContentArea = new Vector2(screenWidth, screenHeight);

                // Content is drawn at screen size, so no extra scaling is applied to the corner
                // points.
                screenRatio = 1;
                break;

            case ZoomProfile.Fit:
            case ZoomProfile.FitMax:

                Fit(profile);
                break;
        }
    }

    //  Всегда заполняет весь экран. По возможности делает пиксель-перфект.
    protected void Fit(ZoomProfile mode)
    {
        float zoom = 1;                                         //  Коэффициент подгонки в зависимости от Width контента (для определения сохранения пиксель перфект)
        float screenCenter = screenHeight * 0.5f;               //  Центел экrана

        //  Zoom for Content Area and camera original size.
        zoom = screenWidth / curContentArea.x * (cachedCamera.orthographicSize / screenCenter);

        //  Compare content aspect with screen aspect.

        var ratio = curContentArea.x / curContentArea.y;                                  //  Соотношение сторон
        // For example, a screen 2048 wide and content 1024x768 (ratio 1.333) give a height of
        // 1536.
        var scaledHeight = screenWidth / ratio;                                   //  Высота отмасштабированная по ширине экрана

        //  Fix orthographic size for FitWidth profile. For content compress this is pixel perfect.
        var sizeFitWidth = (cachedCamera.orthographicSize / zoom);

        //  Compute the unscaled orthographic size required to fit everything to the width.
        var verticalSize = curContentArea.y / 2f;
        // sizeFitWidth works out to contentWidth * screenHeight / 2 / screenWidth. For 1024x768
        // content on 2048x1536 that is 384, which is also the FitHeight size of 768 / 2.
        zoom = cachedCamera.orthographicSize / verticalSize;

        //  Compute pixel perfect width for FitHeight profile.
        var newContentWidth = curContentArea.x * zoom * screenRatio;

        //  Fit - refit to best solution

        if (mode == ZoomProfile.Fit)
        {
            // On a 1080x1920 portrait screen with 1024x768 content, scaledHeight is 810. Fit picks
            // FitHeight there and FitMax picks FitWidth.
            mode = ZoomProfile.FitWidth;
            //  Fit content to FitWidth, and the vertical part of the content will be non pixel perfect (this is part of content will be stretched).
            if (screenHeight > scaledHeight)
                mode = ZoomProfile.FitHeight;
        }

        if (mode == ZoomProfile.FitMax)
        {
            mode = ZoomProfile.FitWidth;
            //  Fit content to FitWidth, and the vertical part of the content will be non pixel perfect (this is part of content will be stretched).
            if (screenHeight < scaledHeight)
                mode = ZoomProfile.FitHeight;
        }

        switch (mode)
        {
            case ZoomProfile.FitWidth:
                //  Fit content to FitWidth, and the vertical part of the content will be non pixel perfect (this is part of content will be stretched).

                cachedCamera.orthographicSize = sizeFitWidth;

                // The content height is at least the screen height, so the area always covers the
                // viewport.
                curContentArea = new Vector2(screenWidth, screenHeight > scaledHeight ? screenHeight : scaledHeight);

                break;

            case ZoomProfile.FitHeight:
                //  Fit content to FitHeight, and the horizontal part of the content will be non pixel perfect (this is part of content will be stretched).
                cachedCamera.orthographicSize = verticalSize;

                curContentArea = new Vector2(screenWidth > newContentWidth ? screenWidth : newContentWidth, screenHeight);
          
                break;
        }

        // Fit profiles leave screenRatio at 1, so InitCorners does not rescale their corner
        // points.
        screenRatio = 1f;
    }
    
    //  restoreState - восстанавливать или нет положение камеры. В случае Deafult сцены используем false.
    public virtual bool PostInit(bool restoreState, bool afterReinit = false)
    {
        //  Don't run if orientation is not ready.

        bool restored = false;

        if (currentOrientation == WindowsManager.DeviceScreenOrientation.Unknown)
        {
            if (!initialized)
            {
                InitialSetup();
                // A reinit keeps the current initialized flag rather than setting it.
                initialized = afterReinit ? initialized : true;
            }
            return restored;
        }

        if (disableZoom)
            targetZoom = currentZoom;   //    Блокирую по масштабу.

        if (disableMove)
            canMove = false;            //    Блокирую по движению.
        
        InitialSetup();

        // In Unity, Destroy takes effect at the end of the frame, so the corner, restore and clamp
        // steps below still run on this component.
        if (destroyAfterInitialization)
        {
            InstancesManager.InputManager.ZoomObjectRemove(this);
            Destroy(this);
        }

        // The corners must exist before Restore and UpdateMoveArea, which run after them.
        InitCorners();

        //  Восстанавливать или нет положение камеры. В случае Deafult сцены используем false.
        if (restoreState && saveState)
            restored = Restore();

        //  Обновить доступную область.
        UpdateMoveArea();

        //  Copy all parameters for other cameras for which stop moving.
        CopyCameraParameters();

        //  Restore Camera Position
        ClampCameraPosition();

        initialized = afterReinit ? initialized : true;

        return restored;
    }

    public void ReInit()
    {
        //  Сохранить положение камеры т.к. Init всегда сбрасывает её в (0,0).
        Vector3 camPos = cameraTransform.position;

        //  Reinit entire camera.
        currentOrientation = WindowsManager.DeviceScreenOrientation.Unknown;
        Init();

        PostInit(false, true);

        //  Вернуть сохранённое положение.
        cameraTransform.position = camPos;
        //  Ограничить положение камеры (не для сцены Default).
        ClampCameraPosition();
    }

    //  Автоматическое дублирование позиции для множества камер.

    public void AddCameraToReplicationList(Camera cam)
    {
        // A duplicate camera is ignored. A new camera gets the current size at once.
        if (!copyToCameras.Contains(cam))
        {
            copyToCameras.Add(cam);

            //  Измерения обязательны.
            CopyCameraParameters(cam);
        }
    }

    protected void CopyCameraParameters()
    {
        for (int j = 0; j < copyToCameras.Count; j++)
            CopyCameraParameters(copyToCameras[j]);
    }

    protected void CopyCameraParameters(Camera dst)
    {
        //  Because Awake maybe not loaded then.
        if (cachedCamera == null)
            base.Awake();

        CopyCameraParameters(cachedCamera, dst);
    }

    public static void CopyCameraParameters(Camera src, Camera dst)
    {
        // Only the orthographic size is copied. Position is not copied.
        if (src != null && dst != null)
            dst.orthographicSize = src.orthographicSize;
    }

    //  Инициализация координат углов на экране. Всегда в контексте текущей позиции и маштаба камеры. Сохраняет и восстанавливает состояние перед работой.
    protected virtual void InitCorners()
    {
        //  Save camera position.
        Vector3 curPos = cameraTransform.position;
        //  Reposition camera for evaluate points. No effect for real camera.
        cameraTransform.position = new Vector3(0f, 0f, curPos.z);

        //  New world screen points for content area. 
        LeftTopPoint = cachedCamera.ScreenToWorldPoint(new Vector3(ContentAreaRect.xMin, ContentAreaRect.yMax, cameraTransform.position.z + cachedCamera.farClipPlane / 2)) * screenRatio;
        RightTopPoint = cachedCamera.ScreenToWorldPoint(new Vector3(ContentAreaRect.xMax, ContentAreaRect.yMax, cameraTransform.position.z + cachedCamera.farClipPlane / 2)) * screenRatio;
        LeftBottomPoint = cachedCamera.ScreenToWorldPoint(new Vector3(ContentAreaRect.xMin, ContentAreaRect.yMin, cameraTransform.position.z + cachedCamera.farClipPlane / 2)) * screenRatio;
        RightBottomPoint = cachedCamera.ScreenToWorldPoint(new Vector3(ContentAreaRect.xMax, ContentAreaRect.yMin, cameraTransform.position.z + cachedCamera.farClipPlane / 2)) * screenRatio;

        //  Restore camera position.
        cameraTransform.position = curPos;
    }

    protected virtual void InitialSetup()
    {
    }

    #region Zoom

    public virtual void Zoom(float zoomValue, Vector2 focusPoint)
    {
        if (!IsEnabled)
            return;

        ZoomImpl(zoomValue / 100f, focusPoint);
        ApplyZoom();

        //  Copy all parameters for other cameras for which stop moving.
        CopyCameraParameters();
    }

    public virtual void Zoom(Vector2 pos1, Vector2 pos2)
    {
        if (!IsEnabled)
            return;

        ZoomImpl(pos1, pos2);
        ApplyZoom();

        //  Copy all parameters for other cameras for which stop moving.
        CopyCameraParameters();
    }

    public virtual void ZoomInPoint(float zoomValue, Vector2 movePoint)
    {
        if (!IsEnabled)
            return;

        //  Start battery if not started
        if (!IsZooming && !IsZoomingOut && !IsZoomingInPoint)
            InstancesManager.BatteryManager.AcquireResources();

        ZoomInPointImpl(zoomValue / 100f, movePoint);
        ApplyZoom();

        //  Copy all parameters for other cameras for which stop moving.
        CopyCameraParameters();
    }

    #endregion Zoom

    #region Move

    public virtual void Move(Vector2 position, bool UseSensitiveAreaRect = true)
    {
        if (!IsEnabled || !CanMove)
            return;

        // The sensitive area limits movement only when the content is not full screen.
        if (MoveImpl(position, !curIsFullScreen && UseSensitiveAreaRect))
            InstancesManager.BatteryManager.AcquireResources();

        ApplyMove();
    }

    public virtual void MoveRelative(Vector2 direction)
    {
        if (!IsEnabled || !CanMove)
            return;

        MoveRelativeImpl(direction);
        ApplyMove();
    }

    #endregion Move

    #region Reset

    public virtual void ResetZoom()
    {
        if (!IsZooming && !IsZoomingInPoint)
            return;

        zoomStartDistance = 0;
        zoomStartValue = cachedCamera.orthographicSize;

        isZooming = false;
        isZoomingInPoint = false;
        InstancesManager.BatteryManager.ReleaseResources();

        // At full zoom-out the local position is snapped to whole units.
        if (CurrentZoom == 100f)
            MakePixelPerfect();
    }

    public virtual void ResetMove(Vector2 pos)
    {
        // The last positions are cleared even when no move was running.
        lastMovePosition = Vector2.zero;
        lastTouchMetrics = Vector2.zero;

        if (!isMoveStarted && !IsMoving)
            return;

        RaiseStopMoveEvent(pos);

        isMoveStarted = false;
        isMoving = false;
        InstancesManager.BatteryManager.ReleaseResources();

        if (CurrentZoom == 100f)
            MakePixelPerfect();
    }

    #endregion Reset

    protected void MakePixelPerfect()
    {
        transform.localPosition = new Vector3(Mathf.Round(transform.localPosition.x), Mathf.Round(transform.localPosition.y), Mathf.Round(transform.localPosition.z));
    }

    //  Split zoomer between screens. For debug
    public void SplitZoomer()
    {
        copyToCameras.Clear();

        //  Warning! Copy any zoomer's cameras before split they!

        Camera cam = CreateSplittedCamera("CameraLeft");
        // With a rect width of 1, the left camera covers 0 to 0.5, the right camera 0.5 to 1, and
        // the main camera 0.25 to 0.75.
        cam.rect = new Rect(0f, 0f, 0.5f * cachedCamera.rect.width, 1f);
        copyToCameras.Add(cam);

        cam = CreateSplittedCamera("CameraRight");
        cam.rect = new Rect(0.5f * cachedCamera.rect.width, 0f, 0.5f * cachedCamera.rect.width, 1f);
        copyToCameras.Add(cam);

        // The main camera draws nothing but keeps a rect for its own measurements.
        cachedCamera.clearFlags = CameraClearFlags.Nothing;
        cachedCamera.cullingMask = 0;
        cachedCamera.rect = new Rect(cachedCamera.rect.width / 4f, 0f, cachedCamera.rect.width / 2, 1f);

        InstancesManager.SceneLayersManager.RefreshSceneCameras();   //    ReInit scene cameras.
        UpdateMoveArea();
    }

    protected Camera CreateSplittedCamera(string camName)
    {
        GameObject go = new GameObject(camName);

        go.transform.parent = transform;
        // The camera sits one unit behind its parent on z.
        go.transform.localPosition = Vector3.back;
        go.layer = gameObject.layer;

        Camera cam = go.AddComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = cachedCamera.orthographicSize;
        cam.cullingMask = cachedCamera.cullingMask;
        cam.clearFlags = CameraClearFlags.Nothing;
        cam.depth = cachedCamera.depth;

        SceneLayer.AddNewGameObject(gameObject, go);

        return cam;
    }

    protected virtual void ZoomImpl(float zoomValue, Vector2 focusPoint)
    {
    }

    protected virtual void ZoomImpl(Vector2 pos1, Vector2 pos2)
    {
    }

    protected virtual bool MoveImpl(Vector2 position, bool UseSensitiveAreaRect = true, bool ignoreTreshold = false)
    {
        return false;
    }

    protected virtual void ZoomInPointImpl(float zoomValue, Vector2 movePoint)
    {
    }

    protected virtual void MoveRelativeImpl(Vector2 direction)
    {
    }

    public virtual void MoveFromHint(Vector2 position)
    {
    }

    protected virtual void ApplyZoom()
    {
    }

    protected virtual void ApplyMove()
    {
    }

    public virtual void ClampCameraPosition()
    {
        ClampCameraPosition(transform.position);
    }

    public virtual void ClampCameraPosition(Vector3 newPosition)
    {
    }

    public virtual void MoveToPoint(Vector3 point)
    {
    }

    public virtual void MoveToPoint(Vector3 point, float time)
    {
    }

    public virtual void FollowTransform(Transform trans, float time)
    {
    }

    public virtual void CancelFollowOrMove()
    {
    }

    public virtual void UpdateMoveArea()
    {
    }

    public float ZoomOut(float zoomTime = 0.5f)
    {
        LTDescr tween = null;
        return ZoomOut(ref tween, zoomTime);
    }

    public virtual float ZoomOut(ref LTDescr tween, float zoomTime = 0.5f)
    {
        //  Zoom to center of contents.

        return ZoomOut(ref tween, new Vector2(SensitiveAreaRect.width / 2f, SensitiveAreaRect.height / 2f), zoomTime);
    }

    public virtual float ZoomOut(Vector2 focusPoint, float zoomTime = 0.5f)
    {
        LTDescr tween = null;
        return ZoomOut(ref tween, focusPoint, zoomTime);
    }

    public virtual float ZoomOut(ref LTDescr tween, Vector2 focusPoint, float zoomTime = 0.5f)
    {
        isZooming = true;
        return ZoomOutImpl(focusPoint, zoomTime, ref tween);
    }

    public virtual float ZoomOutInPoint(Vector2 movePoint, float zoomOutTime = 0.5f, float scrollTime = 2f)
    {
        //  Cancel other zooms.
        LeanTween.cancel(gameObject);

        isZoomingOut = true;

        // When the zoom is already 100 and the point is the centre, the finish runs at once and
        // the time is 0.
        if (CurrentZoom == 100 && movePoint == SensitiveAreaRect.center)
        {
            ZoomOutFinished();
            return 0f;
        }

        //  Position
        Vector3 toPos = cachedCamera.ScreenToWorldPoint(movePoint);       //  Перемещаемся до точки экране (zoom wheel)
        // The wait is the world distance to the target divided by the screen diagonal in pixels,
        // times scrollTime, and it is never shorter than zoomOutTime. For example, 500 units on a
        // 1920x1080 screen (diagonal about 2203) with scrollTime 2 gives about 0.45, so 0.5 is
        // used.
        float timePos = Mathf.Max(zoomOutTime, (scrollTime * (toPos - cachedCamera.transform.position).magnitude / new Vector2(screenWidth, screenHeight).magnitude));

        //  Zoom

        Vector2 startPoint = cachedCamera.transform.position;
        Vector2 endPoint = toPos;
        float startZoom = CurrentZoom;

        //  Zoom in/out to point in case CurrentZoom != 100f
        if (CurrentZoom != 100f)
        {
            // timePos is zero only when zoomOutTime is zero or less and the target is the current
            // position. In that case the zoom jumps to 100 and the code falls through to the
            // scroll.
            if (timePos != 0)
            {
                InstancesManager.BatteryManager.AcquireResources();

                LeanTween.value(gameObject, delegate (float val)
                {
                    // The position moves in step with the zoom by the fraction (val - startZoom) /
                    // (100 - startZoom). With startZoom 50 and val 75 the camera is halfway to
                    // endPoint. The divisor is never zero because this branch runs only when the
                    // zoom is not 100.
                    ZoomInPoint(val, startPoint + (endPoint - startPoint) * (val - startZoom) / (100f - startZoom));
                }, CurrentZoom, 100f, timePos).setOnComplete(ZoomOutFinished);

                isZoomingInPoint = true;

                return timePos;
            }
            else
            {
                // Zoom jumps to 100 at once, and the code then continues to the scroll.
                CurrentZoom = 100f;
            }
        }

        //  No zoom required
        timePos = (scrollTime * (movePoint - SensitiveAreaRect.center).magnitude / new Vector2(screenWidth, screenHeight).magnitude);

        isZoomingInPoint = true;

        if (timePos != 0)
        {
            InstancesManager.BatteryManager.AcquireResources();

            LeanTween.value(gameObject, delegate (Vector2 val)
            {
                ZoomInPoint(100f, val);
            }, startPoint, endPoint, timePos).setOnComplete(ZoomOutFinished);
        }
        else
        {
            ZoomInPoint(100f, endPoint);
            isZoomingInPoint = false;
        }

        return timePos;
    }

    public virtual void BreakZoomOut()
    {
        LeanTween.cancel(gameObject);
        ZoomOutFinished();
    }

    protected virtual float ZoomOutImpl(Vector2 focusPoint, float zoomTime, ref LTDescr tween)
    {
        if (CurrentZoom != 100f)
        {
            //  If ZoomOut is occur we start Battery regardless of the rest.

            if (targetZoom < 100f)
            {
                // The zoom heads to focusPoint only when targetZoom is below 100. Otherwise it
                // heads to half the sensitive area width and height.
                tween = LeanTween.value(gameObject, delegate (float val)
                {
                    Zoom(val, focusPoint);
                }, CurrentZoom, 100f, zoomTime).setOnComplete(ZoomOutFinished);
            }
            else
            {
                tween = LeanTween.value(gameObject, delegate (float val)
                {
                    Zoom(val, new Vector2(SensitiveAreaRect.width / 2f, SensitiveAreaRect.height / 2f));
                }, CurrentZoom, 100f, zoomTime).setOnComplete(ZoomOutFinished);
            }
            isZoomingOut = true;
            InstancesManager.BatteryManager.AcquireResources();

            return zoomTime;
        }

        return 0f;
    }

    protected virtual void ZoomOutFinished()
    {
        // OnZoomOutFinished is raised last, after the zoom and move state are cleared.
        ApplyZoom();
        ResetZoom();
        ResetMove(Vector2.zero);
        isZoomingInPoint = false;
        isZoomingOut = false;

        if (OnZoomOutFinished != null)
            OnZoomOutFinished();
    }

    public virtual void DisableWork()
    {
        IsEnabled = false;
    }

    public virtual void EnableWork()
    {
        IsEnabled = true;
    }

    public virtual void DisableWork(float time)
    {
        // Cancelling the pending EnableWork makes the later scheduled call win.
        CancelInvoke("EnableWork");
        Invoke("DisableWork", time);
    }

    public virtual void EnableWork(float time)
    {
        CancelInvoke("DisableWork");
        Invoke("EnableWork", time);
    }

    public bool Restore()
    {
        return BaseGameController.RestoreCameraState(this);
    }

    public void Save()
    {
        if (saveState)
            BaseGameController.SaveCameraState(this);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // State is written only when saveState is set.
        Save();

        if (instance == this)
            instance = null;

        CancelInvoke("EnableWork");             //  To prevent execution in Edit mode after scene changing 
        CancelInvoke("DisableWork");            //  To prevent execution in Edit mode after scene changing 

        // This static event is cleared for all subscribers, so they must subscribe again after a
        // new zoomer starts.
        OnZoomInitializationComplete = null;
        OnZoomOutFinished = null;
        OnStartMove = null;
        OnStopMove = null;
        OnMove = null;
        OnZoom = null;
        OnStopZoom = null;
        WindowsManager.OnDeviceOrientationChanged -= ReInit;
    }

    protected void RaiseZoomEvent(float current, float min, float max)
    {
        //  Если в режиме зума точкой, то событие не вызывать.
        if (IsZoomingInPoint)
            return;
        if (OnZoom != null)
            OnZoom(current, min, max);
    }

    protected void RaiseMoveEvent(Vector2 pos)
    {
        if (OnMove != null)
            OnMove(pos);
    }

    protected void RaiseStopZoomEvent(float current, float min, float max)
    {
        //  Если в режиме зума точкой, то событие не вызывать.
        if (IsZoomingInPoint)
            return;
        if (OnStopZoom != null)
            OnStopZoom(current, min, max);
    }

    protected void RaiseStartMoveEvent(Vector2 pos)
    {
        //  Если в режиме зума точкой, то событие не вызывать.
        if (IsZoomingInPoint)
            return;
        if (OnStartMove != null)
            OnStartMove(pos);
    }

    protected void RaiseStopMoveEvent(Vector2 pos)
    {
        //  Если в режиме зума точкой, то событие не вызывать.
        if (IsZoomingInPoint)
            return;
        if (OnStopMove != null)
            OnStopMove(pos);
    }

    //  Остановить идущий зум (например для вызова меню автомата пополнения).
    public static void StopZoom(GameObject go)
    {
        // Does nothing when there is no instance. A duplicate holder is ignored, and the first
        // holder disables the zoomer.
        if (Instance != null && !ZoomHolders.Contains(go))
        {
            ZoomHolders.Add(go);
            Instance.IsEnabled = false;
        }
    }

    //  Снять запрет на зум.
    public static void RunZoom(GameObject go)
    {
        if (Instance != null)
        {
            //  Удалить все объекты, у которых нет более родителя.
            ZoomHolders.RemoveAll((GameObject obj) =>
            {
                return (obj == null);
            });

            if (ZoomHolders.Contains(go))
                ZoomHolders.Remove(go);

            // Zoom is re-enabled only when no holder remains.
            if (ZoomHolders.Count == 0)
                Instance.IsEnabled = true;
        }
    }

    public static bool CanMakeZoomOut()
    {
        bool isUserExists = true;
        // Returns true only when an instance exists and is zoomed.
        if (Instance != null && Instance.IsZoom == isUserExists)
            return true;
        else
            return false;
    }

    //  Для динамческой подстройки под окружение (окно, например) с сохранением соотношения сторон (для win/mac)
    public virtual void UpdateViewport(Rect newRect)
    {
        cachedCamera.rect = new Rect(newRect);
        // The content area is reloaded from the current orientation setting before ReInit refits
        // it.
        var setting = GetOrientation(InstancesManager.WindowsManager.CurrentOrientation);
        if (setting != null)
            curContentArea = setting.ContentArea;

        ReInit();   //  Выполняет полную переинициализацию зумера т.к. меняется размер rect камеры.
    }

    public delegate void OnZoomDelegate(float current, float min, float max);

    public enum ZoomProfile
    {
        /// <summary>
        /// Profile values are serialized in OrientationSetting, so the numbers must stay the same.
        /// </summary>
        None = 0,
        FitWidth = 1,
        SimpleZoom = 2,
        SimpleZoomHeight = 3,
        SimpleZoomWidth = 4,
        Custom = 5,
        FitHeight = 6,
        Fit = 7,    //  Подгоняет под экран согласно самого экрана. Выбирает наибольшее изменение зума.
        FitMax = 8,    //  Подгоняет под экран согласно самого экрана. Выбирает наименьшее изменение зума.
    }
}
