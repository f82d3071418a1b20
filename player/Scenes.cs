// The scenes Splash, GPS and ARDrawing, built as the Unity editor's scene files would hold them: every
// object, component and inspector field that src/ reads. Missing art is a blank placeholder sprite named
// after what it shows.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Each builder creates one scene's objects directly; Program reads debug and pose, and ApplyPose
/// keeps the AR camera on the given pose.
/// </summary>
static class Scenes
{
    /// <summary>
    /// This is read only while objects are built, so it must be set before a scene loads; it adds
    /// DebugTransform to main cameras and is copied into the debug fields of the GPS, localization,
    /// indicator and tutorial components.
    /// </summary>
    public static bool debug;
    /// <summary>
    /// It is null until the first "pose" command; after that the last pose is kept and reapplied.
    /// </summary>
    public static (Vector3 position, Quaternion rotation)? pose;

    /// <summary>
    /// Localized pairs index l with (LanguageType)l and with languages[l] in art names, so this
    /// order must follow the enum's order.
    /// </summary>
    static readonly string[] languages = { "en", "fr", "es", "de" };

    public static void Register()
    {
        Engine.RegisterScene("Splash", Splash);
        Engine.RegisterScene("GPS", GPS);
        Engine.RegisterScene("ARDrawing", ARDrawing);
    }

    // ARCore moves the AR camera to the phone's tracked pose.
    public static void ApplyPose()
    {
        // The GPS scene's camera is left alone, and nothing moves until a pose has been given.
        if (pose == null || UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "ARDrawing") return;
        var cam = Camera.main;
        // A missing or destroyed main camera tests false, and the pose is then skipped.
        if (!cam) return;
        cam.transform.position = pose.Value.position;
        cam.transform.rotation = pose.Value.rotation;
    }

    static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        // With worldPositionStays false, the new object's local transform stays as given, relative
        // to the parent.
        if (parent != null) go.transform.SetParent(parent, false);
        if (!active) go.SetActive(false);
        return go;
    }

    // A UI object on a screen-space canvas: position and size in screen pixels.
    static GameObject UI(string name, Transform parent, float x, float y, float w = 100, float h = 100, bool active = true)
    {
        var go = new GameObject(name, typeof(RectTransform));
        var rt = (RectTransform)go.transform;
        rt.SetParent(parent, false);
        // This sets the world position, not the anchored one, so the pixel numbers hold under any
        // parent: (540, 960) is half of the 1080 by 1920 size every canvas is given.
        rt.position = new Vector3(x, y, 0);
        rt.sizeDelta = new Vector2(w, h);
        if (!active) go.SetActive(false);
        return go;
    }

    static Sprite Art(string name, int w = 100, int h = 100)
    {
        // Sizes default to 100 by 100; only the promotion logo passes its own, 400 by 200.
        return Sprite.Blank(name, w, h);
    }

    static Image Img(string name, Transform parent, float x, float y, string art = null, bool active = true)
    {
        var image = UI(name, parent, x, y, 100, 100, active).AddComponent<Image>();
        // Without art the image has no sprite, and Show prints "image none" for it.
        if (art != null) image.sprite = Art(art);
        return image;
    }

    static Text Label(string name, Transform parent, float x, float y, string text = "", bool active = true)
    {
        // Labels are 400 by 80, wider and lower than the 100 by 100 default of UI.
        var t = UI(name, parent, x, y, 400, 80, active).AddComponent<Text>();
        t.text = text;
        return t;
    }

    // A button whose inspector OnClick calls a method of target; a destroyed target gets no call.
    static Button Btn(string name, Transform parent, float x, float y, UnityEngine.Object target, UnityAction call, bool active = true)
    {
        var go = UI(name, parent, x, y, 120, 120, active);
        // The icon name drops every "Button" and lowercases the rest: "CaptureButton" gives
        // "capture_icon", and "TutorialCloseButton" gives "tutorialclose_icon".
        go.AddComponent<Image>().sprite = Art(name.Replace("Button", "").ToLowerInvariant() + "_icon");
        var button = go.AddComponent<Button>();
        // The destroyed-object test on target runs at click time, so a button whose target has
        // gone does nothing and throws nothing.
        button.onClick.AddListener(() => { if (target) call(); });
        return button;
    }

    static Canvas Canvas(string name, Transform parent = null)
    {
        // Every canvas is 1080 by 1920 at the origin and carries a CanvasGroup, which Show prints
        // as alpha.
        var go = UI(name, parent, 0, 0, 1080, 1920);
        go.AddComponent<CanvasGroup>();
        return go.AddComponent<Canvas>();
    }

    // One entry per LanguageType, in order.
    static LanguageImages[] Localized(string what, int count = 1)
    {
        // For example, Localized("tutorial_title", 6) gives four entries, each with six sprites
        // from "tutorial_title_0_en" to "tutorial_title_5_en"; with count 1 the index is left out,
        // as in "gps_tutorial_fr".
        return Enumerable.Range(0, languages.Length).Select(l => new LanguageImages
        {
            country = (LanguageType)l,
            images = Enumerable.Range(0, count).Select(i => Art(what + (count > 1 ? "_" + i : "") + "_" + languages[l])).ToArray()
        }).ToArray();
    }

    // Sets a private [SerializeField] as the inspector does.
    static void Set(object target, string field, object value)
    {
        // It walks from the runtime type up through its base types, because GetField on the
        // derived type does not find a private field declared in a base class.
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            // DeclaredOnly makes each level look only at its own fields, so the most derived
            // declaration of a name wins.
            var f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (f == null) continue;
            f.SetValue(target, value);
            return;
        }
        // A field that no type in the chain declares fails here, when the scene is built, rather
        // than leaving the value unset.
        throw new MissingFieldException(target.GetType().Name, field);
    }

    static Animator Anim(GameObject go, params (string state, float length)[] states)
    {
        var animator = go.AddComponent<Animator>();
        foreach (var (state, length) in states)
            animator.AddState(state, new AnimationClip { name = state, length = length, frameRate = 30 });
        return animator;
    }

    static Camera MainCamera(string name, Transform parent = null)
    {
        var go = Obj(name, parent);
        // Camera.main looks for this tag, and ApplyPose and Show depend on it.
        go.tag = "MainCamera";
        var cam = go.AddComponent<Camera>();
        if (debug) go.AddComponent<DebugTransform>();
        return cam;
    }

    static PopupManager Popup(Transform canvas, string title)
    {
        // The window sits under the canvas, but the PopupManager that points to it is a separate
        // root object.
        var window = Obj("PopupWindow", canvas).AddComponent<PopupWindow>();
        var panel = UI("PopupPanel", window.transform, 540, 960, 800, 500);
        panel.AddComponent<Image>().sprite = Art("popup_background");
        // mainPanel is not public, so it is set through reflection, as are the other fields passed
        // to Set.
        Set(window, "mainPanel", panel);
        window.windowTitle = Label("PopupTitle", panel.transform, 540, 1060, title);
        // The refresh button has an empty action; confirm and cancel both close the window.
        window.refreshButton = Btn("RefreshButton", panel.transform, 540, 860, window, () => { });
        window.confirmButton = Btn("ConfirmButton", panel.transform, 400, 760, window, () => window.SetPopupWindowEnable(false));
        window.cancleButton = Btn("CancelButton", panel.transform, 680, 760, window, () => window.SetPopupWindowEnable(false));
        var manager = Obj("PopupManager").AddComponent<PopupManager>();
        manager.popupWindow = window;
        return manager;
    }

    static void Splash()
    {
        var stage = Obj("StageManager").AddComponent<StageManager>();
        // Each stage maps to a scene name, and these names must match the ones given in Register.
        stage.stages = new[]
        {
            new StageInfo { stage = Stage.Loader, sceneName = "Splash" },
            new StageInfo { stage = Stage.GPS, sceneName = "GPS" },
            new StageInfo { stage = Stage.ARDrawing, sceneName = "ARDrawing" },
        };
        // The fade canvas is a child of StageManager, black, at alpha 0 and disabled, so none of
        // it shows at start.
        stage.flashCanvas = Canvas("FadeCanvas", stage.transform);
        stage.flashCanvas.gameObject.AddComponent<Image>().color = Color.black;
        stage.flashCanvas.GetComponent<CanvasGroup>().alpha = 0;
        stage.flashCanvas.enabled = false;

        var loader = Obj("Loader").AddComponent<Loader>();
        // permissionNames is not public, so the four Android permission names go in through
        // reflection.
        Set(Obj("PermissionManager").AddComponent<PermissionManager>(), "permissionNames", new[]
        {
            "android.permission.CAMERA", "android.permission.ACCESS_FINE_LOCATION",
            "android.permission.RECORD_AUDIO", "android.permission.WRITE_EXTERNAL_STORAGE",
        });

        var gps = Obj("GPSManager").AddComponent<GPSManager>();
        gps.isShowDebug = debug;
        gps.GPSTargets = new[]
        {
            new ShowcaseGPS { countryType = CountryType.France, targetName = "Eiffel Tower", targetLatitude = 48.8584, targetLongitude = 2.2945 },
            new ShowcaseGPS { countryType = CountryType.France, targetName = "Arc de Triomphe", targetLatitude = 48.8738, targetLongitude = 2.2950 },
            new ShowcaseGPS { countryType = CountryType.Spain, targetName = "Sagrada Familia", targetLatitude = 41.4036, targetLongitude = 2.1744 },
            new ShowcaseGPS { countryType = CountryType.Germany, targetName = "Brandenburg Gate", targetLatitude = 52.5163, targetLongitude = 13.3777 },
            new ShowcaseGPS { countryType = CountryType.Korea, targetName = "Gyeongbokgung", targetLatitude = 37.5796, targetLongitude = 126.9770 },
        };

        Obj("Localization").AddComponent<Localization>().isDebugMode = debug;
        Obj("LocalizingManager").AddComponent<LocalizingManager>();

        var canvas = Canvas("SplashCanvas");
        Img("SplashLogo", canvas.transform, 540, 1100, "splash_logo");
        var requirements = Obj("EssentialRequirementManager").AddComponent<EssentialRequirementManager>();
        // The requirement check shares the GPS manager and gets a popup with an empty title.
        requirements.gpsManager = gps;
        requirements.popupManager = Popup(canvas.transform, "");
        // The start button reaches the loader only while the loader object exists, as every Btn
        // does.
        Btn("StartButton", canvas.transform, 540, 300, loader, loader.GoToGPSScene);
    }

    static void GPS()
    {
        var container = Obj("CameraContainer");
        // The main camera is a child of its container, and GyroRotateCamera is given that
        // container.
        var camera = MainCamera("Main Camera", container.transform);
        camera.gameObject.AddComponent<GyroRotateCamera>().cameraContainer = container;

        var canvas = Canvas("GPSCanvas");
        var webcam = Obj("WebcamCamera").AddComponent<WebcamCamera>();
        // The webcam background has its own camera; the raw image covers the full canvas, and Show
        // prints its AspectRatioFitter as aspect.
        webcam.backgroundCamera = Obj("BackgroundCamera").AddComponent<Camera>();
        webcam.background = UI("WebcamBackground", canvas.transform, 540, 960, 1080, 1920).AddComponent<RawImage>();
        webcam.fit = webcam.background.gameObject.AddComponent<AspectRatioFitter>();

        var north = Obj("NorthHorizon").AddComponent<NorthHorizonAngle>();
        var compass = Obj("Compass").AddComponent<CompassRotate>();
        compass.arrowTransform = Obj("CompassArrow", compass.transform).transform;
        Img("NorthArrow", canvas.transform, 980, 1820, "north_arrow").gameObject.AddComponent<NorthArrow>().targetNorth = north.transform;

        // The arrow, the distance and the popups.
        var indicator = UI("GPSIndicator", canvas.transform, 540, 960, 1080, 1920).AddComponent<GPSIndicatorControl>();
        indicator.gyroCamera = camera;
        // The same camera serves as both the gyro camera and the indicator's drawing camera.
        indicator.indicatorDrawCamera = camera;
        indicator.canvasRect = (RectTransform)canvas.transform;
        indicator.moveRect = (RectTransform)indicator.transform;
        indicator.northHorizonAngle = north;
        indicator.showDebug = debug;
        // The indicator starts inactive; its arrow, distance text and animator all live under it.
        indicator.indicatorParent = UI("Indicator", indicator.transform, 540, 1200, 300, 300, false);
        indicator.indicatorTransformPivot = (RectTransform)UI("IndicatorPivot", indicator.indicatorParent.transform, 540, 1200).transform;
        indicator.indicatorImagePivot = Img("IndicatorArrow", indicator.indicatorTransformPivot, 540, 1200, "indicator_arrow").rectTransform;
        indicator.distanceText = Label("DistanceText", indicator.indicatorParent.transform, 540, 1050);
        indicator.indicatorAnimator = Anim(indicator.indicatorParent, ("IndicatorAppear", 0.5f), ("IndicatorDisappear", 0.5f));
        indicator.indicatorAnimator.AddBehaviour(new IndicatorAnimationChecker { receiver = indicator });
        // These are two hidden labels carrying LocalizeText, built by the five-argument Popup
        // overload, not the popup window.
        indicator.searchPopup = Popup("SearchPopup", indicator.transform, 540, 500, "SearchShowcase");
        indicator.lookingPopup = Popup("LookingPopup", indicator.transform, 540, 500, "LookingAtShowcase");

        // The pen animation that plays when the landmark comes into view.
        var pen = Obj("PenAnimation", null, false).AddComponent<PenAnimationControl>();
        pen.animationCamera = camera;
        pen.topPivot = pen.gameObject;
        pen.targetFrame = 60;
        pen.receiver = indicator;
        pen.flashImage = Img("PenFlash", canvas.transform, 540, 960);
        pen.flashImage.enabled = false;
        pen.endAnimator = Anim(Obj("PenEnding", pen.transform), ("Take 001", 3f));
        pen.animationPivots = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            var pivot = Obj("PenPivot" + (i + 1), pen.transform);
            // The two pivots sit 5 units ahead: i = 0 is at x -0.25 and i = 1 at x 0.25, and their
            // tips are raised 0.1 and 0.2.
            pivot.transform.localPosition = new Vector3(i * 0.5f - 0.25f, 0, 5);
            var penObject = Obj("Pen", pivot.transform);
            var tip = Obj("PenTip", penObject.transform);
            tip.transform.localPosition = new Vector3(0, 0.1f * (i + 1), 0);
            // Each pivot carries a PathDrawing and a LineRenderer, with its pen tip as target and
            // the pen's 2-second clip as animator.
            var drawing = pivot.AddComponent<PathDrawing>();
            pivot.AddComponent<LineRenderer>();
            drawing.targetTransform = tip.transform;
            drawing.targetAnimator = Anim(penObject, ("Take 001", 2f));
            pen.animationPivots[i] = pivot;
        }
        indicator.penAnimationController = pen;
        // The skip and never-show buttons sit on a panel that starts hidden and is shared with
        // GPSUIControl.
        var penPanel = UI("PenAnimationPanel", canvas.transform, 540, 200, 1080, 300, false);
        indicator.penAnimationPanel = penPanel;
        Btn("SkipButton", penPanel.transform, 300, 200, pen, pen.DestroyAnimationObjects);
        Btn("NeverShowButton", penPanel.transform, 780, 200, indicator, indicator.SetAnimationNeverPlay);

        // The GPS scene's UI.
        var ui = Obj("GPSUIControl").AddComponent<GPSUIControl>();
        ui.uiCanvas = canvas;
        ui.gyroCamera = camera;
        ui.gpsIndicatorController = indicator;
        ui.penAnimationPanel = penPanel;
        ui.flashImage = Img("Flash", canvas.transform, 540, 960);
        ui.flashImage.enabled = false;
        ui.flashColor = Color.white;
        // Here the promotion logo is a hidden UI image; in ARDrawing it is a hidden sprite object.
        ui.promotionLogo = Img("Logo", canvas.transform, 860, 100, "promotion_logo", false).gameObject;
        var tutorial = UI("TutorialPanel", canvas.transform, 540, 960, 1080, 1920, false);
        var tutorialImage = Img("TutorialImage", tutorial.transform, 540, 1000);
        var localized = tutorialImage.gameObject.AddComponent<LocalizeImage>();
        localized.target = tutorialImage;
        localized.languageSprites = Localized("gps_tutorial");
        ui.tutorialPanel = tutorial;
        // Opening and closing the tutorial both go through SetTutorialActive.
        Btn("TutorialCloseButton", tutorial.transform, 980, 1820, ui, () => ui.SetTutorialActive(false));
        ui.arPlaneFindPanel = Img("ARPlanePanel", canvas.transform, 540, 960, "ar_plane_find", false).gameObject;
        ui.popupController = Popup(canvas.transform, "Turn on location services");

        // The camera UI is added before the tutorial and members buttons, and it records with this
        // scene's main camera.
        CameraUI(canvas.transform, ui, camera);
        ui.tutorialButton = Btn("TutorialButton", canvas.transform, 100, 1820, ui, () => ui.SetTutorialActive(true)).gameObject;
        ui.membersButton = Btn("MembersButton", canvas.transform, 260, 1820, ui, ui.GoToLink).gameObject;

        var parser = Obj("JsonParser").AddComponent<JsonParser>();
        parser.lat1 = 48.8566;
        parser.long1 = 2.3522;

        var test = Obj("Test").AddComponent<Test>();
        // Three shortcut buttons are stacked on the left edge, 150 pixels apart; the last one
        // targets Test rather than the UI control.
        Btn("Set30mInButton", canvas.transform, 100, 1500, ui, ui.Set30mIn);
        Btn("MoveToARSceneButton", canvas.transform, 100, 1350, ui, ui.MoveToARScene);
        Btn("TestButton", canvas.transform, 100, 1200, test, test.GoToARScene);
    }

    static GameObject Popup(string name, Transform parent, float x, float y, string id)
    {
        // This is a hidden label carrying a LocalizeText, whose id and fontId fields are not
        // public and are set by reflection.
        var text = Label(name, parent, x, y, "", false);
        var localize = text.gameObject.AddComponent<LocalizeText>();
        Set(localize, "id", id);
        Set(localize, "fontId", "PopupFontSize");
        return text.gameObject;
    }

    // Capture, gallery and recording, the same in both scenes.
    static void CameraUI(Transform canvas, UIControl ui, Camera camera)
    {
        // The record panel is 300 pixels tall around y 150, with capture, gallery and record at x
        // 540, 240 and 840.
        var panel = UI("RecordPanel", canvas, 540, 150, 1080, 300);
        ui.recordPanel = panel;
        var capture = Obj("CaptureManager").AddComponent<CaptureManager>();
        var video = Obj("VideoManager").AddComponent<VideoManager>();
        // Recording uses the camera passed in, with microphone audio on.
        video.recordCamera = camera;
        video.recordMicrophoneAudio = true;

        var camUI = panel.AddComponent<CameraUIControl>();
        capture.camUIControl = camUI;
        camUI.captureButton = Btn("CaptureButton", panel.transform, 540, 150, capture, capture.DoScreenCapture).gameObject;
        camUI.galleryButton = Btn("GalleryButton", panel.transform, 240, 150, capture, capture.GoGallery).gameObject;
        // The thumbnail is the gallery button's own image.
        camUI.captureThumbnail = camUI.galleryButton.GetComponent<Image>();
        camUI.recordButtonImage = Btn("RecordButton", panel.transform, 840, 150, video, video.StartRecording).GetComponent<Image>();
        camUI.recordImage = Art("record");
        camUI.stopImage = Art("stop");
        camUI.guiObjects = new[] { camUI.captureButton, camUI.galleryButton, camUI.recordButtonImage.gameObject };

        // The seek bar starts hidden, above the record panel, with its fill and two time labels.
        var seek = UI("RecordSeekBar", canvas, 540, 400, 1080, 60, false).AddComponent<RecordSeekBar>();
        seek.seekbar = (RectTransform)Img("SeekBarFill", seek.transform, 540, 400, "seekbar").transform;
        seek.recordTimeText = Label("RecordTimeText", seek.transform, 200, 450);
        seek.recordMaxTimeText = Label("RecordMaxTimeText", seek.transform, 880, 450);
        camUI.seekBar = seek;
    }

    static void ARDrawing()
    {
        var camera = MainCamera("AR Camera");
        camera.gameObject.AddComponent<ARController>();
        var canvas = Canvas("ARCanvas");

        var drawing = Obj("ARDrawing").AddComponent<ARDrawing>();
        drawing.arcamera = camera;
        // Both strokes are prefabs; the brush prefab is reached only through the brush button.
        drawing.strokeMaterialBase = new Material { name = "StrokeBase" };
        drawing.strokePrefab = Stroke("Stroke");
        var brush = Stroke("BrushStroke");
        drawing.particles = Obj("Particles").AddComponent<ParticleSystem>();
        var drawingPanel = UI("DrawingPanel", canvas.transform, 540, 960, 1080, 1920);
        // At 1620 tall and centred at 1110, the zone spans 300 to 1920, just above the 300-pixel
        // record panel.
        drawing.firstClickZone = (RectTransform)UI("DrawingZone", drawingPanel.transform, 540, 1110, 1080, 1620).transform;

        // The colour menu: a button that opens it, and the colour buttons that slide out of it.
        var menu = UI("ColorMenuButton", drawingPanel.transform, 100, 400, 150, 150);
        menu.AddComponent<Image>().sprite = Art("color_menu");
        var colors = menu.AddComponent<ColorButtonControl>();
        colors.drawer = drawing;
        // The click zone is 200 by 528 centred at y 264, so it reaches from the bottom edge up
        // past the menu button at y 400.
        colors.clickZone = (RectTransform)UI("ColorMenuZone", drawingPanel.transform, 100, 264, 200, 528).transform;
        colors.targetColorImage = Img("ColorMenuColor", menu.transform, 100, 400, "color_dot");
        colors.backImage = Img("ColorMenuBack", menu.transform, 100, 400, "color_back");
        // Each of the four colours is a child of the menu at the button's own position, so they
        // all start stacked on it.
        var palette = new (string name, Color color)[] { ("White", Color.white), ("Red", Color.red), ("Blue", Color.blue), ("Yellow", Color.yellow) };
        foreach (var (name, color) in palette)
        {
            var go = UI("Color" + name, menu.transform, 100, 400, 120, 120);
            go.AddComponent<Image>().color = color;
            go.AddComponent<CanvasGroup>();
            var b = go.AddComponent<ColorChangeButton>();
            b.color = color;
            b.button = go.GetComponent<Button>();
        }
        // The menu's own listener repeats Btn's check, so a destroyed ColorButtonControl gets no
        // call.
        menu.AddComponent<Button>().onClick.AddListener(() => { if (colors) colors.PlayMenuShow(); });
        drawing.colorButtonControl = colors;

        var cursor = Obj("CursorControl").AddComponent<CursorControl>();
        cursor.isGUI = true;
        // A 1 by 1 pivot at the screen origin carries the cursor image.
        cursor.cursorPivot = UI("CursorPivot", canvas.transform, 0, 0, 1, 1);
        cursor.cursorObject = Img("Cursor", cursor.cursorPivot.transform, 0, 0, "cursor").gameObject;
        cursor.cursorOnSprite = Art("cursor_on");
        cursor.cursorOffSprite = Art("cursor_off");
        cursor.targetImage = Btn("CursorButton", drawingPanel.transform, 100, 1000, cursor, cursor.SetCursorEnableActivation).GetComponent<Image>();
        // The cursor button starts with the "on" sprite.
        cursor.targetImage.sprite = cursor.cursorOnSprite;
        drawing.cursorController = cursor;
        Btn("UndoButton", drawingPanel.transform, 980, 600, drawing, drawing.Undo);
        Btn("ClearButton", drawingPanel.transform, 980, 450, drawing, drawing.ClearAll);
        Btn("BrushButton", drawingPanel.transform, 980, 750, drawing, () => drawing.SetStrokeBrush(brush));

        var ui = Obj("ArUIControl").AddComponent<ArUIControl>();
        ui.uiCanvas = canvas;
        ui.drawingPanel = drawingPanel;
        ui.flashImage = Img("Flash", canvas.transform, 540, 960);
        ui.flashImage.enabled = false;
        ui.flashColor = Color.white;
        var logo = Obj("Logo", null, false);
        // Unlike the GPS scene's logo, this one is a sprite object of 400 by 200, created
        // inactive.
        logo.AddComponent<SpriteRenderer>().sprite = Art("promotion_logo", 400, 200);
        ui.promotionLogo = logo;
        // The panel starts with the English art, and searchPanelImages carries all four languages.
        var plane = Img("PlaneFindPanel", canvas.transform, 540, 960, "plane_find_en").gameObject.AddComponent<PlaneFindPanelControl>();
        plane.textImage = plane.GetComponent<Image>();
        ui.searchPlaneNotifier = plane;
        ui.searchPanelImages = Localized("plane_find");

        var manager = Obj("TutorialManager").AddComponent<TutorialManager>();
        var tutorial = UI("TutorialPanel", canvas.transform, 540, 960, 1080, 1920, false).AddComponent<Tutorial>();
        tutorial.isDebug = debug;
        tutorial.title = Img("TutorialTitle", tutorial.transform, 540, 1600);
        tutorial.guideImage = Img("TutorialGuide", tutorial.transform, 540, 960);
        tutorial.skipButton = Btn("TutorialSkipButton", tutorial.transform, 540, 200, manager, () => manager.SetActiveTutorial(false)).GetComponent<Image>();
        manager.guideMainPanel = tutorial;
        // Each language has six titles and six guides, plus one skip image.
        manager.guideTitles = Localized("tutorial_title", 6);
        manager.guideImages = Localized("tutorial_guide", 6);
        manager.skipButtonImages = Localized("tutorial_skip");

        CameraUI(canvas.transform, ui, camera);
        // Here the tutorial button goes to TutorialManager, unlike the GPS scene's, which goes to
        // GPSUIControl.
        ui.tutorialButton = Btn("TutorialButton", canvas.transform, 100, 1820, manager, () => manager.SetActiveTutorial(true)).gameObject;
        ui.membersButton = Btn("MembersButton", canvas.transform, 260, 1820, ui, ui.GoToLink).gameObject;
    }

    static GameObject Stroke(string name)
    {
        // The stroke object is built in the scene and handed to Engine.MakePrefab, and the
        // builders store what that call returns.
        var go = Obj(name);
        go.AddComponent<LineRenderer>();
        return Engine.MakePrefab(go);
    }
}
