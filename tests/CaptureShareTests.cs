/*
 * Drives the game from opening a model with some voxels already painted through replay, then
 * checks the end-of-painting results. These include the progress file, the like list, the
 * thumbnail, the rendered video, the comment and share panels, the watermarked snapshot, ad counts
 * after sharing and leaving, Escape handling and the round trip of saved voxels. Each test uses
 * the MainTest helpers (StartGame, Open, Replay, Do, Tap, Home, Ads) against a fresh game, and the
 * last test calls AddWatermark directly on small textures.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class CaptureShareTests : MainTest
{
    /// <summary>
    /// The first ten Tree voxels with colour index 2, handed to Open as already painted; the ten
    /// lines later expected in Tree.dat come from these.
    /// </summary>
    static MVVoxel[] Green
    {
        get { return Voxels("Tree", v => v.colorIndex == 2).Take(10).ToArray(); }
    }

    static Color Pixel(string png, int x, int y)
    {
        // The 2x2 size is only a placeholder, because LoadImage takes the real size from the PNG
        // data.
        Texture2D t = new Texture2D(2, 2);
        t.LoadImage(File.ReadAllBytes(png));
        return t.GetPixel(x, y);
    }

    static void Near(Color a, Color b)
    {
        // Sums the absolute red, green and blue differences and ignores alpha; for example, a
        // difference of 0.01 in each channel sums to 0.03, which fails because the bound is
        // strict.
        Assert.True(Mathf.Abs(a.r - b.r) + Mathf.Abs(a.g - b.g) + Mathf.Abs(a.b - b.b) < 0.03f, a + " vs " + b);
    }

    [Fact]
    public void Ok_SavesLikeThumbnailVideoAndOpensSharePanel()
    {
        StartGame();
        Open("Tree", Green);
        Replay();
        // One line per painted voxel, so the ten Green voxels give ten lines.
        Assert.Equal(10, File.ReadAllLines(Data(".pad/Tree.dat")).Length);
        Assert.Contains("Tree", File.ReadAllLines(Data(".like")));
        Near(Color.white, Pixel(Data("Thumbnail/Tree"), 5, 5));
        Assert.True(new FileInfo(Cache(".video/Tree.mp4")).Length > 0);
        Assert.True(Logged("Video: 43 frames written to " + Cache(".video/Tree.mp4")));
        Assert.True(Gc.snowEffect.activeSelf);
        Assert.True(Gc.commentDialog.activeSelf);
        Do("press RefuseComment");
        Assert.Equal(1, PlayerPrefs.GetInt("commetKey"));
        Assert.False(Gc.commentDialog.activeSelf);
        Assert.True(Gc.shareText.activeSelf);
    }

    [Fact]
    public void Snapshot_IsWatermarkedThenUnmarkedForSubscriberAndShared()
    {
        StartGame();
        Open("Tree", Green);
        Replay();
        Do("press Snapshot");
        RunUntil(() => Gc.captureFrameCanvas.enabled);
        Assert.Equal("CaptureAppear", Gc.captureFrameCanvas.GetComponent<Animator>().playedState);
        string png = Directory.GetFiles(Cache("captured"), "VoxelImage*.png").Single();
        // Pixel 824,20 is expected to be blended with the watermark's first pixel, while 832,20 is
        // expected to stay as captured.
        Color plain = ((Texture2D)Gc.captureRawImg.texture).GetPixel(824, 20);
        Color mark = Gc.waterMarkTexture.GetPixel(0, 0);
        Assert.NotNull(Host.Find("WaterMark"));
        Near(Color.Lerp(plain, mark, mark.a), Pixel(png, 824, 20));
        Near(plain, Pixel(png, 832, 20));
        Do("press SaveImage");
        // SaveImage must copy the PNG byte for byte into root/VoxelImage under the same file name.
        Assert.Equal(File.ReadAllBytes(png), File.ReadAllBytes(Path.Combine(root, "VoxelImage", Path.GetFileName(png))));
        Do("press InstagramImage");
        Assert.True(Logged("Share: instagram " + png));
        // Becoming a subscriber must remove the watermark object and rewrite the same PNG path
        // without the blend, so the pixel at 824,20 matches the plain capture.
        IAPManager.instance.MakeSubscriber();
        Assert.Null(Host.Find("WaterMark"));
        Near(plain, Pixel(png, 824, 20));
        Do("press CloseCapture");
        Assert.False(Gc.captureFrameCanvas.enabled);
    }

    [Fact]
    public void SaveShareAndCopy_LogAndShowAdsByShareCount()
    {
        StartGame();
        Open("Tree", Green);
        Replay();
        string video = Cache(".video/Tree.mp4");
        Do("press GoComment");
        Assert.True(Logged("OpenURL https://play.google.com/store/apps/details?id=com.dalbemex.voxelcoloring"));
        Assert.Equal(1, PlayerPrefs.GetInt("commetKey"));
        Do("press SaveVideo");
        Assert.True(Gc.saveFinishedPanel.activeSelf);
        Assert.Equal(File.ReadAllBytes(video), File.ReadAllBytes(Path.Combine(root, "VoxelVideo", "Tree.mp4")));
        Do("wait 1");
        Assert.False(Gc.saveFinishedPanel.activeSelf);
        // Trace of the ad count: SaveVideo gives 1, ShareVideo leaves it at 1, InstagramVideo
        // raises it to 2, and the later Facebook, ShareVideo and SaveVideo presses leave it at 2.
        Assert.Equal(1, Ads());
        Do("press ShareVideo");
        Assert.True(Logged("Share: more " + video));
        Assert.Equal(1, Ads());
        Do("press InstagramVideo");
        Assert.True(Logged("Share: instagram " + video));
        Assert.Equal(2, Ads());
        Do("press Facebook");
        Assert.True(Logged("Share: facebook " + video));
        Do("press ShareVideo");
        Do("press SaveVideo");
        Do("wait 1");
        Assert.Equal(2, Ads());
        Do("press CopyTags");
        Assert.Equal("#voxel #voxelapp #voxelart #voxelworld #starcoloring @sample_studio", android.content.ClipboardManager.text);
        Assert.True(Gc.clipFinishedPanel.activeSelf);
    }

    [Fact]
    public void Back_FromPaintingSavesProgressAndLoadsHome()
    {
        StartGame();
        Open("Tree");
        Do("press BackButton");
        Home();
        Assert.False(File.Exists(Data(".pad/Tree.dat")));
        Open("Cube");
        Do("press PaletteContent/1");
        Tap(0, 0, 0);
        Do("press BackButton");
        Home();
        Assert.Equal(new[] { "0,0,0,1" }, File.ReadAllLines(Data(".pad/Cube.dat")));
        Assert.Equal(new[] { "Cube" }, File.ReadAllLines(Data(".like")));
        Assert.True(File.Exists(Data("Thumbnail/Cube")));
    }

    [Fact]
    public void Escape_IsIgnoredWhileRenderingThenFollowsTheState()
    {
        StartGame();
        Open("Tree", Green);
        Do("press OKButton");
        // Escape pressed while the video renders must not leave the painting scene, so the
        // controller still exists a second later.
        Do("key Escape");
        Do("wait 1");
        Assert.NotNull(Gc);
        // The render can take up to 30 s of game time, and the test waits for both the frame log
        // and the finished panel closing.
        RunUntil(() => Logged(" frames written") && !Gc.renderingFinishedPanel.activeSelf, 30);
        Do("key Escape");
        RunUntil(() => Gc.inGameGroup.alpha == 1);
        Assert.False(Gc.shareGroup.gameObject.activeSelf);
        Assert.False(Gc.snowEffect.activeSelf);
        Do("press PaletteContent/4");
        Tap(1, 1, 6);
        Assert.True(Painted(1, 1, 6));
        Do("key Escape");
        Home();
        // Eleven lines: the ten Green voxels plus the one tapped after Escape returned to
        // painting.
        Assert.Equal(11, File.ReadAllLines(Data(".pad/Tree.dat")).Length);
    }

    [Fact]
    public void BackHome_ShowsAdByProgressElseEveryNthTime()
    {
        // With the interstitial setting at 1, the first return from Cube with seven painted voxels
        // shows one ad; of the three later returns from an unpainted Tree, only the second adds
        // one (1, 2, 2).
        RemoteSettings.values["Android_InterstitialTimes"] = 1;
        StartGame();
        Open("Cube", Voxels("Cube", v => v.y > 0).Take(7).ToArray());
        Do("press BackButton");
        Home();
        Assert.Equal(1, Ads());
        for (int i = 0; i < 3; i++)
        {
            Open("Tree");
            Do("press BackButton");
            Home();
            Assert.Equal(i == 0 ? 1 : 2, Ads());
        }
    }

    [Fact]
    public void SavedFile_RoundTripsThroughOkBackToGameAndReopen()
    {
        StartGame();
        MVVoxel[] saved = Voxels("Cube", v => v.y > 0).Take(25).ToArray();
        Open("Cube", saved);
        Do("press PaletteContent/1");
        Tap(0, 0, 0);
        Replay();
        Assert.False(Gc.snowEffect.activeSelf);
        Do("press BackToGame");
        RunUntil(() => Gc.inGameGroup.alpha == 1);
        Do("press BackButton");
        Home();
        Open("Cube");
        // Collects the children of the reopened model that use the correct material, as voxel
        // strings, so they can be compared with the saved voxels plus the tapped 0,0,0,1, order
        // ignored.
        Transform model = Object.FindObjectsOfType<MVVoxModel>()[0].transform;
        string[] painted = model.Cast<Transform>().Where(t => t.GetComponent<Renderer>().material == Gc.correctMat)
            .Select(t => t.GetComponent<MVVoxModelVoxel>().voxel.ToString()).ToArray();
        Assert.Equal(saved.Select(v => v.ToString()).Append("0,0,0,1").OrderBy(s => s), painted.OrderBy(s => s));
    }

    [Fact]
    public void Replay_BatchesMoreThan120VoxelsIntoAtMost120Frames()
    {
        StartGame();
        IAPManager.instance.MakeSubscriber();
        Open("House", Voxels("House", v => true));
        Replay();
        // Painting every House voxel must yield 113 frames, which is within the limit of 120 named
        // in the test, and every voxel child ends active.
        Assert.True(Logged("Video: 113 frames written"));
        Assert.All(Object.FindObjectsOfType<MVVoxModel>()[0].transform.Cast<Transform>(), t => Assert.True(t.gameObject.activeSelf));
    }

    [Fact]
    public void AddWatermark_BlendsEachPixelByWatermarkAlpha()
    {
        Color blue = new Color(0, 0, 1, 1);
        Texture2D image = new Texture2D(4, 2);
        image.SetPixels(Enumerable.Repeat(blue, 8).ToArray());
        Texture2D mark = new Texture2D(3, 1);
        mark.SetPixel(0, 0, new Color(1, 0, 0, 0));
        mark.SetPixel(1, 0, new Color(1, 0, 0, 1));
        mark.SetPixel(2, 0, new Color(1, 0, 0, 0.5f));
        // The mark's origin is placed at 1,1 in the image: alpha 0 keeps blue, alpha 1 gives
        // opaque red, and alpha 0.5 gives lerp(blue, red, 0.5) = (0.5, 0, 0.5) with alpha lerp(1,
        // 0.5, 0.5) = 0.75; pixels outside the mark stay blue.
        new GameObject().AddComponent<GameController>().AddWatermark(image, mark, 1, 1);
        Assert.Equal(blue, image.GetPixel(1, 1));
        Assert.Equal(new Color(1, 0, 0, 1), image.GetPixel(2, 1));
        Assert.Equal(new Color(0.5f, 0, 0.5f, 0.75f), image.GetPixel(3, 1));
        Assert.Equal(blue, image.GetPixel(0, 1));
        Assert.Equal(blue, image.GetPixel(2, 0));
    }
}
