// The host's scenes: the objects, fields and button wiring that Unity's scene files would hold.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.PostProcessing;
using UnityEngine.UI;

public static class Scenes
{
    // An object a line, two spaces of indent a level: "Name Type... @field[=value] >Method[:arg] #tag - ~ 'text".
    // @field: that field of the nearest game component at or above it (else of the scene's controller, the first
    // line's first behaviour) gets the object, its component of the field's type, or the value. >Method wires its
    // Toggle (when on), else a Button (with Image) it gets. - inactive, ~ Canvas off, 'text a Text. Prefabs sit under
    // an inactive Prefabs: active themselves (so clones are), never awake.
    const string Loading = @"
GobalController GobalController ResourceUtil IAPManager AppsFlyerMgr GpFacebookManager @timeOutFrame=10
  LoadingAnimation Image CRotate @loadingAnimation @speed=180 -
LoadingController Canvas LoadingController
  Spinner Image CRotate @speed=180
LoadingCamera Camera CameraLookAt #MainCamera";

    const string Home = @"
HomeController HomeController
Prefabs -
  ListItemCell ListItemCell @_listItemPrefab @_rectTransform >OnClickBtn
    Thumb RawImage @rawImage
    Sale @labelSale 'S
    New Image @labelNew
    DebugText Text @debugText
    VideoUnlock Image @labelVideoUnLock
  LikeListItemCell LikeListItemCell @_likeListItemPrefab @_rectTransform >OnClickBtn
    Thumb RawImage @rawImage
    Delete >OnClickDeleteBtn
WeekCanvas Canvas @weekCanvas ~
  WeekDialog Animator
    WeekClose >CloseWeekDialog
    WeekDetails >OnClickDetails
    WeekBuy >PurchaserWeek
RewardCanvas Canvas @rewardVideoCanvas ~
  RewardDialog Animator
    RewardThumb RawImage @thumbNaill
    RewardWatch @watchButton >WatchRewardVideo
    RewardClose >CloseRewardVideoDialog
    RewardWeekFree @WeekFreeButton >OnClickBuyWeek
    RewardWeek @WeekButton >PurchaserWeek
HomeCanvas Canvas
  TagList List @_tagList
  AllList List @_list
  LikeList List @_likeList
  Tabs ToggleGroup
    TagTab Toggle @tagToggle >OnClickTopToggle
      Tag1New Image @tag1NewLogo
    AllTab Toggle @allToggle >OnClickTopToggle
    LikeTab Toggle @likeToggle >OnClickTopToggle
  HeaderBanner HeaderBanner
    BannerThumb RawImage @thunbnail
    BannerWatch @watchButton >OnClickWatchRewardVideo
  RateButton @commentButton >ClickCommentButton
    RateClose >ClickCommentClose
  StoreButton >OnCilckStore
  Privacy >ClickPrivacy
  Terms >ClickTemrs
  Loading @loading -
  TimeOutWarning Image @timeOut -
  NetWarning Image @warmming -";

    const string PaletteButton = @"
    Background Image
      Checkmark Image
        Frame Image -
      OKmark Image -
    Label Text";

    const string Main = @"
GameController GameController AudioSource FaderControl FingerGestures TapRecognizer LongPressRecognizer DragRecognizer @fade @fingerGesture
Prefabs -
  ColorButton Toggle @colorBtnPrefab" + PaletteButton + @"
  Erase Toggle @eraseBtnPrefab" + PaletteButton + @"
MainCamera Camera TBOrbit TBPinchZoom DragRecognizer PinchRecognizer PostProcessingBehaviour #MainCamera @mainCamera @cameraEffect1
CaptureCamera Camera CaptureController PostProcessingBehaviour @captureCamController @selfCamera @cameraEffect2
LightingEffect Animator @lightingEffect
EffectPool SimpleObjectPooler @pooler @pooledAmount=5
  ClickEffect @pooledObject -
SnowEffect @snowEffect
CaptureFrame Canvas Animator @captureFrameCanvas
  BackgroundImg Image
    FrameImage Image
      CaptureImage RawImage @captureRawImg
      WaterMark >OnClickWatermarkClose
    SaveImage >OnClickSave:0
    ShareImage >OnClickShare:0
    InstagramImage >OnClickInstagram:0
    CloseCapture >OnCloseCaptureFrame
WeekFreeCanvas Canvas @weekFreeCanvas ~
  WeekFreeDialog Animator
    WeekClose >CloseWeekDialog
    WeekDetails >OnClickDetails
    WeekBuy >PurchaserWeek
GameCanvas Canvas
  InGame CanvasGroup @inGameGroup
    BackButton @backBtn >OnBackHome
    ResetCameraButton @resetCameraBtn >ResetCamera
    OKButton UIShaker @OKBtnImage >OnOK
    Palette @sv
      PaletteContent ToggleGroup @bottomContent
  Tutorial TutorialManager @tutorialPanel
    TutorialPage1 @p1 >OnClickP1
    TutorialPage2 @p2 >OnClickP2
    TutorialPage3 @p3 >OnClickP3
    TutorialClose >OnClickCloseTutorial
  RenderingPanel @renderingPanel 'Rendering...
  RenderingFinished @renderingFinishedPanel 'Rendering finished
  SaveFinished @saveFinishedPanel 'Saved
  ClipFinished @clipFinishedPanel 'Copied
  Share CanvasGroup @shareGroup -
    BackToGame >OnBackToGame
    BackHome >OnBackHomeDirectly
    Snapshot >CaptureHDScreenShot
    SaveVideo >OnClickSave:1
    ShareVideo >OnClickShare:1
    InstagramVideo >OnClickInstagram:1
    Facebook >OnClickFacebook
    CopyTags >ShareBuyClipboarManager
    ShareText @shareText - '#voxel #voxelapp #voxelart
    CommentDialog @commentDialog -
      RefuseComment >RefuseComment
      GoComment >GoCommment";

    /// <summary>
    /// The two-space indent puts Store at depth 1 under the last top-level object before it:
    /// HomeCanvas in Home, GameCanvas in Main. Arguments such as ":0" and ":False" are converted to
    /// the wired method's parameter type.
    /// </summary>
    static string Store(string field) => @"
  Store StoreController @" + field + @" -
    StoreContent @content
    StoreDown @down >ClickDown
    StoreWeekFree @WeekFreeButton >BuyProduct:0
    StoreWeek @WeekButton >BuyProduct:0
    StoreLoading Animator @loadingAimator
    StoreRestore >Restore
    StoreClose >Open:False";

    /// <summary>
    /// The controller of the scene being built, reset by each Build; it stays set afterwards, and
    /// Owner falls back to whatever it holds when called.
    /// </summary>
    static Component controller;
    /// <summary>
    /// Component types by simple name, gathered once from the engine's and the game's assemblies;
    /// on a clash the later one, from the game's assembly when the two differ, wins.
    /// </summary>
    static Dictionary<string, Type> types;

    public static void Register()
    {
        Engine.AddScene("Loading", () => Build(Loading));
        Engine.AddScene("Home", BuildHome);
        Engine.AddScene("Main", BuildMain);
    }

    static void BuildHome()
    {
        HomeController hc = (HomeController)Build(Home + Store("_AndroidStore"));
        // One gray placeholder goes on both cell prefabs, so every cell cloned from them carries
        // it.
        Texture2D placeHolder = Tex(4, 4, Color.gray, Color.gray);
        ((ListItemCell)Field(hc.GetType(), "_listItemPrefab").GetValue(hc)).placeHolderTexture = placeHolder;
        ((LikeListItemCell)Field(hc.GetType(), "_likeListItemPrefab").GetValue(hc)).placeHolderTexture = placeHolder;
    }

    static void BuildMain()
    {
        GameController gc = (GameController)Build(Main + Store("AndroidStore"));
        // The controller's drags arrive as OnDragPaint, while the camera's own DragRecognizer
        // keeps OnDrag, which TBOrbit handles, so painting and orbiting are told apart.
        gc.GetComponent<DragRecognizer>().EventMessageName = "OnDragPaint";
        gc.captureCamController.mainCamera = gc.mainCamera;
        gc.captureCamController.curShader = Shader.Find("Hidden/CaptureEffect");
        gc.captureCamController.profile = new PostProcessingProfile();
        gc.correctMat = new Material(Shader.Find("Standard")) { name = "Correct" };
        gc.initMat = new Material(Shader.Find("Standard")) { name = "Init" };
        gc.clips = new[] { new AudioClip { name = "Wrong" }, new AudioClip { name = "Shutter" } };
        gc.allPaintSprite = new Sprite { name = "AllPainted" };
        gc.paintedSprite = new Sprite { name = "Painted" };
        gc.sprites = new[] { Tex(16, 16, Color.white, Color.gray) };
        gc.androidLogoSprite = new[] { Tex(64, 64, Color.white, Color.red), Tex(64, 64, Color.red, Color.white) };
        gc.backgroundColors = new[] { new Color(0.8f, 0.9f, 1f), new Color(1f, 0.9f, 0.8f), new Color(0.9f, 1f, 0.85f) };
        gc.waterMarkTexture = Tex(64, 32, new Color(1f, 1f, 1f, 0.8f), Color.clear);
    }

    public static Texture2D Tex(int w, int h, Color a, Color b)
    {
        Texture2D t = new Texture2D(w, h);
        for (int i = 0; i < w * h; i++)
        {
            // Checkerboard of 8 x 8 squares: pixel (x, y) is a when x/8 + y/8 is even, so a 16 x
            // 16 texture has a in its bottom-left and top-right squares and b in the other two.
            t.SetPixel(i % w, i / w, (i % w / 8 + i / w / 8) % 2 == 0 ? a : b);
        }
        t.Apply();
        return t;
    }

    static Component Build(string scene)
    {
        types = types ?? typeof(Engine).Assembly.GetTypes().Concat(typeof(GameController).Assembly.GetTypes())
            .Where(t => t.IsSubclassOf(typeof(Component))).GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.Last());
        controller = null;
        List<Transform> parents = new List<Transform>();
        foreach (string raw in scene.Split('\n'))
        {
            string line = raw.TrimEnd();
            // Two spaces a level; everything after the first apostrophe is text, so "ShareText
            // @shareText - '#voxel ..." has tokens ShareText, @shareText and -, and its '#' words
            // are text, not a tag.
            int depth = (line.Length - line.TrimStart().Length) / 2, quote = line.IndexOf('\'');
            string[] tokens = (quote < 0 ? line : line.Substring(0, quote)).Trim().Split(' ');
            if (line.Trim().Length == 0)
            {
                continue;
            }
            // parents[d] is the latest object at depth d, so a line may be at most one level
            // deeper than the line before it.
            Transform parent = depth > 0 ? parents[depth - 1] : null;
            List<Type> list = tokens.Skip(1).Where(t => char.IsLetter(t[0])).Select(t => types[t]).ToList();
            if (tokens.Any(t => t[0] == '>') && !list.Contains(typeof(Toggle)))
            {
                // A wired line without a Toggle gets an Image and a Button, added ahead of its
                // other components.
                list.InsertRange(0, new[] { typeof(Image), typeof(Button) });
            }
            if (quote >= 0)
            {
                list.Add(typeof(Text));
            }
            // A RectTransform when the parent has one or a UI component or Canvas is added:
            // "Spinner Image CRotate" gets one, a top-level "Prefabs -" a plain Transform.
            bool ui = parent is RectTransform || list.Exists(t => t.Namespace == "UnityEngine.UI" || t == typeof(Canvas));
            GameObject go = new GameObject(tokens[0], ui ? new[] { typeof(RectTransform) } : new Type[0]);
            go.transform.SetParent(parent);
            list.ForEach(t => go.AddComponent(t));
            // The first object with any MonoBehaviour gives the controller; Image and Button count
            // too, so on such a first line it would be one of those.
            controller = controller ?? go.GetComponent<MonoBehaviour>();
            if (quote >= 0)
            {
                go.GetComponent<Text>().text = line.Substring(quote + 1);
            }
            if (go.GetComponent<Toggle>() != null)
            {
                // Only the direct parent's ToggleGroup is used: TagTab joins Tabs' group, and a
                // toggle whose parent has none gets null.
                go.GetComponent<Toggle>().group = parent?.GetComponent<ToggleGroup>();
            }
            // Modifiers run left to right after every component exists, so an @field can take a
            // component named later on the same line.
            foreach (string t in tokens.Skip(1))
            {
                switch (t[0])
                {
                    case '@': Set(go, t.Substring(1).Split('=')); break;
                    // A Wire on an object active in the hierarchy wakes, and finds its target, at
                    // once; under an inactive ancestor it waits until that ancestor is activated
                    // or the object is cloned active.
                    case '>': go.AddComponent<Wire>().call = t.Substring(1).Split(':'); break;
                    case '#': go.tag = t.Substring(1); break;
                    case '~': go.GetComponent<Canvas>().enabled = false; break;
                    case '-': go.SetActive(false); break;
                }
            }
            // Deeper entries are dropped and this object takes its depth: after "  Tabs", parents
            // is [HomeCanvas, Tabs], and "    TagTab" goes under Tabs.
            parents.RemoveRange(depth, parents.Count - depth);
            parents.Add(go.transform);
        }
        return controller;
    }

    /// <summary>
    /// Walks from t through its base types, because GetField on a type does not return private
    /// fields declared in its bases; null when none has the name.
    /// </summary>
    internal static FieldInfo Field(Type t, string name) =>
        t == null ? null : t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) ?? Field(t.BaseType, name);

    static void Set(GameObject go, string[] field)
    {
        // "@mainCamera" on MainCamera passes Camera and PostProcessingBehaviour by namespace,
        // finds no such field on TBOrbit, TBPinchZoom or the recognisers, has no parent, and lands
        // on the controller.
        Component c = Owner(go.transform, t => Field(t, field[0]) != null);
        FieldInfo f = Field(c.GetType(), field[0]);
        // A "=value" is converted to the field's type with the invariant culture, e.g.
        // "@speed=180" gives 180; otherwise a GameObject field gets the object and any other field
        // the object's component of that type.
        f.SetValue(c, field.Length > 1 ? Convert.ChangeType(field[1], f.FieldType, CultureInfo.InvariantCulture)
            : f.FieldType == typeof(GameObject) ? go : go.GetComponent(f.FieldType));
    }

    // The nearest non-engine component at or above t that passes the test, else the scene's controller.
    internal static Component Owner(Transform t, Func<Type, bool> has)
    {
        for (; t != null; t = t.parent)
        {
            foreach (Component c in t.GetComponents<Component>())
            {
                // Components are tried in the order added; a null namespace counts as non-engine,
                // so global game classes are found, while every namespace starting with
                // UnityEngine, UI and PostProcessing included, is skipped.
                if (!(c.GetType().Namespace ?? "").StartsWith("UnityEngine") && has(c.GetType()))
                {
                    return c;
                }
            }
        }
        return controller;
    }
}

// Wires its Button (or Toggle, when on) to the method that Scenes.Owner finds; in Awake, so a clone calls its own cell.
public class Wire : MonoBehaviour
{
    public string[] call;

    /// <summary>
    /// Only public methods whose parameter count matches the argument count; the first such is
    /// used.
    /// </summary>
    MethodInfo Find(Type t) => t.GetMethods().FirstOrDefault(m => m.Name == call[0] && m.GetParameters().Length == call.Length - 1);

    void Awake()
    {
        Component target = Scenes.Owner(transform, t => Find(t) != null);
        MethodInfo m = Find(target.GetType());
        // The argument is converted once, at wake, to the first parameter's type; with none, args
        // is null for a parameterless call.
        object[] args = call.Length == 1 ? null : new[] { Convert.ChangeType(call[1], m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
        UnityAction invoke = () =>
        {
            try
            {
                m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                // A throw inside the called method is logged, not passed out of the click, so
                // Host.Press still reports the press.
                Debug.LogException(e.InnerException);
            }
        };
        // Build gives every wired object a Button unless it has a Toggle, so one of the two is
        // present.
        if (GetComponent<Button>() != null)
        {
            GetComponent<Button>().onClick.AddListener(invoke);
        }
        else
        {
            GetComponent<Toggle>().onValueChanged.AddListener(on =>
            {
                // Only turning on calls, so a grouped toggle switched off because another was
                // chosen does nothing.
                if (on)
                {
                    invoke();
                }
            });
        }
    }
}
