/*
 * Renders a copy of the main camera's view into a small offscreen texture, and in OnRenderImage
 * draws each frame through a shader material. While drawing, it can save one JPEG still or send
 * one JPEG frame to an Android video object. Callers set flags to ask for these: captureStillImage
 * writes a file named by capturedImagedName, and activeCapture pushes a single frame, each flag
 * clearing after one use. BeginCapture must run before FinishCapture or any frame write, because
 * those call the Java object it creates. GetRTPixels reuses one square texture, so each read
 * overwrites the image it returned before.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

[ExecuteInEditMode]
public class CaptureController : MonoBehaviour
{
    /// <summary>
    /// Path handed to File.WriteAllBytes when a still is taken.
    /// </summary>
    public string capturedImagedName = string.Empty;
    [HideInInspector]
    public Texture2D dumpedStillImage;
    [HideInInspector]
    public bool stillImageCaptured;
    [HideInInspector]
    public bool activeCapture;
    [HideInInspector]
    public bool captureStillImage;
    [HideInInspector]
    public bool captureFlippedImage;
    [HideInInspector]
    public bool isFollowMainCamera = true;

    public Camera mainCamera;
    public Camera selfCamera;
    public Shader curShader;

    private Material curMaterial;
    private RenderTexture renderTexture;
    /// <summary>
    /// Single buffer that GetRTPixels fills and returns on every call, so dumpedStillImage ends up
    /// pointing at it too.
    /// </summary>
    private Texture2D frameTex;

    //  Using for super screen shot.
    //  The texture size when capture screen.
    int width = 512;
    //  Image quality data.
    int jpegQuality = 75;

    public PostProcessingProfile profile;
    /// <summary>
    /// Stays null until BeginCapture creates it.
    /// </summary>
    AndroidJavaObject videoUtility;

    //  Effect material got form shader.
    Material material
    {
        //  On material required.
        get
        {
            //  If null, create and set no save new material.
            if (curMaterial == null)
            {
                // Also rebuilds the material after OnDisable destroyed it, because a destroyed
                // Unity object compares equal to null.
                curMaterial = new Material(curShader)
                {
                    hideFlags = HideFlags.HideAndDontSave
                };
            }

            //  Return the new material.
            return curMaterial;
        }
    }

    void Awake()
    {
        // Keeps the screen's aspect ratio, e.g. a 1080×1920 screen gives 512*1920/1080 = 910 after
        // truncation.
        int height = (int)((float)width * Screen.height / Screen.width);

        renderTexture = new RenderTexture(width, height, 24, RenderTextureFormat.ARGB32);

        selfCamera = GetComponent<Camera>();

        // From here on, this camera renders into renderTexture instead of the screen.
        selfCamera.targetTexture = renderTexture;


        //  Check support post process or not.
        if (!SystemInfo.supportsImageEffects)
        {
            enabled = false;
            return;
        }

        //  Create new material.
        if (curShader)
        {
            curMaterial = new Material(curShader);
            curMaterial.hideFlags = HideFlags.HideAndDontSave;
        }

        //  If the shader is null or not support post process.
        if (!curShader || !curShader.isSupported)
        {
            enabled = false;
        }

        // Square textures match the width×width crop that GetRTPixels reads.
        dumpedStillImage = new Texture2D(width, width);

        frameTex = new Texture2D(width, width);
    }

    public void BeginCapture(string filename)
    {
        if (videoUtility != null)
        {
            // Releases the previous Java object so that a repeated BeginCapture starts with a
            // fresh one.
            videoUtility.Dispose();
        }
        videoUtility = new AndroidJavaObject("com.prinelia.imagetovideo.VideoUtils");

        if (videoUtility == null)
        {
            Debug.LogError("videoUtility not exist");
            return;
        }

        // Passes the square frame size as both dimensions.
        videoUtility.Call("onVideoBegin", filename, width, width, 256000);
    }

    public void FinishCapture()
    {
        videoUtility.Call("onVideoFinish");
    }

    public void CaptureBufferNative(RenderTexture sourceTexture, RenderTexture destTexture)
    {
        Texture2D dumpedImage = GetRTPixels(sourceTexture);
        if (dumpedImage)
        {
            //  Compress the picture to jpeg and save it.
            var data = dumpedImage.EncodeToJPG(jpegQuality);

            // Needs BeginCapture to have run first.
            videoUtility.Call("onVideoBufferWrite", data);
        }
    }

    /// <summary>
    /// Both captures read sourceTexture, so they get the pixels from before the effect material is
    /// applied.
    /// </summary>
    void OnRenderImage(RenderTexture sourceTexture, RenderTexture destTexture)
    {
        if (curShader != null)
        {
            if (captureStillImage)
            {
                // The still is read from this render's source, the view on the background just set up.
                this.dumpedStillImage = GetRTPixels(sourceTexture);

                // Uses the EncodeToJPG overload without a quality argument, not jpegQuality.
                System.IO.File.WriteAllBytes(capturedImagedName, dumpedStillImage.EncodeToJPG());

                this.captureStillImage = false;
            }

            //  Every frame is drawn to dest through the effect material.
            Graphics.Blit(sourceTexture, destTexture, material);

            //  If active capture is lighted.
            if (activeCapture)
            {
                CaptureBufferNative(sourceTexture, destTexture);

                // Clearing the flag means one request sends exactly one frame.
                activeCapture = false;
            }


        }
        else
        {
            //  Just blit the source to dest.
            Graphics.Blit(sourceTexture, destTexture);
        }
    }

    void OnDisable()
    {
        //  If material is not null.
        if (curMaterial)
        {
            //  Destroy material.
            DestroyImmediate(curMaterial);
        }
    }

    void LateUpdate()
    {
        if (isFollowMainCamera == true)
        {
            // Copies local values, so the two cameras line up only relative to their own parents.
            gameObject.transform.localPosition = mainCamera.gameObject.transform.localPosition;
            gameObject.transform.localRotation = mainCamera.gameObject.transform.localRotation;
            selfCamera.fieldOfView = mainCamera.fieldOfView;
            selfCamera.backgroundColor = mainCamera.backgroundColor;
        }
    }

    Texture2D GetRTPixels(RenderTexture rt)
    {
        // Saved so the caller's active target can be restored after the read.
        RenderTexture currentActiveRT = RenderTexture.active;

        RenderTexture.active = rt;
        // Centres the square crop vertically, e.g. (910 − 512) / 2 = 199 rows skipped.
        int partY = (rt.height - rt.width) / 2;
        // ReadPixels reads from RenderTexture.active, which is why rt was made active first.
        frameTex.ReadPixels(new Rect(0, partY, width, width), 0, 0);
        frameTex.Apply();

        RenderTexture.active = currentActiveRT;



        return frameTex;
    }

    public void EnablePostImgEffect(bool enabled)
    {
        // Expects a PostProcessingBehaviour on the same object; turning effects off only clears
        // its profile.
        var behaviour = GetComponent<PostProcessingBehaviour>();

        if (enabled)
        {
            behaviour.profile = profile;
        }
        else
        {
            behaviour.profile = null;
        }
    }

    public Texture2D CaptureHDTexture(int size)
    {
        // For example, size 1024 on a 1080×1920 screen gives 1820.
        int height = (int)((float)size * Screen.height / Screen.width);



        RenderTexture currentActiveRT = RenderTexture.active;


        Texture2D captureTex = new Texture2D(size, size);
        RenderTexture renderTex = new RenderTexture(size, height, 32, RenderTextureFormat.ARGB32);

        selfCamera.backgroundColor = mainCamera.backgroundColor;
        selfCamera.targetTexture = renderTex;
        RenderTexture.active = renderTex;
        // A manual render also runs OnRenderImage, so any pending still or frame flag is used up
        // by this render.
        selfCamera.Render();
        int partY = (renderTex.height - renderTex.width) / 2;
        captureTex.ReadPixels(new Rect(0, partY, size, size), 0, 0);
        captureTex.Apply();

        RenderTexture.active = currentActiveRT;
        // Points the camera back at the small texture so normal frames keep going there.
        selfCamera.targetTexture = renderTexture;
        // Only the temporary render texture is destroyed; the returned texture is new on each call
        // and belongs to the caller.
        Destroy(renderTex);

        return captureTex;
    }

    public void WriteTextureToVideo(Texture2D tex)
    {
        // Encodes with jpegQuality; like the native path, it needs BeginCapture first.
        var data = tex.EncodeToJPG(this.jpegQuality);

        videoUtility.Call("onVideoBufferWrite", data);
    }
}
