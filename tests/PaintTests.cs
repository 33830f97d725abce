/*
 * Paint-screen tests on the Tree and Cube models cover the palette and restored progress, tapping
 * with the right colour, a wrong colour and the eraser, the done mark, the OK button's states and
 * threshold, long-press and drag painting, and the camera. Each test starts the game and opens one
 * picture through MainTest.Open, some with voxels seeded as already painted.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PaintTests : MainTest
{
    /// <summary>
    /// Alpha of the first vertex colour of a voxel's mesh; it drops to 0.7 on voxels of the chosen
    /// colour.
    /// </summary>
    static float Alpha(int x, int y, int z)
    {
        return GameObject.Find("Voxel (" + x + ", " + y + ", " + z + ")").GetComponent<MeshFilter>().mesh.colors[0].a;
    }

    [Fact]
    public void Load_BuildsPaletteRestoresProgressAndShowsTutorialOnce()
    {
        StartGame();
        // Seeds every colour-5 voxel and the voxel at 2,0,4 as painted, so colour 5 is already
        // finished, as its OK mark shows below.
        Open("Tree", Voxels("Tree", v => v.colorIndex == 5 || v.ToString() == "2,0,4,2"));
        Color[] palette = Object.FindObjectsOfType<MVVoxModel>()[0].vox.palatte;
        // The erase button comes first, then one entry for each colour the model uses, named by
        // its palette index and in index order.
        Assert.Equal(new[] { "Erase(Clone)", "2", "4", "5" }, Gc.bottomContent.transform.Cast<Transform>().Select(t => t.name));
        int[] used = { 2, 4, 5 };
        for (int i = 0; i < 3; i++)
        {
            Assert.Equal("" + (i + 1), Palette(used[i] + "/Label").GetComponent<Text>().text);
            Assert.Equal(palette[used[i]], Palette(used[i] + "/Background").GetComponent<Image>().color);
            // Labels count from 1 by position and backgrounds take the model's palette colour.
            // Only the finished colour 5 (i == 2) shows its OK mark, and its label is hidden.
            Assert.Equal(i == 2, Palette(used[i] + "/Background/OKmark").activeSelf);
        }
        Assert.False(Palette("5/Label").activeSelf);
        Assert.True(Painted(2, 0, 4) && Painted(2, 2, 1));
        Assert.False(Painted(2, 0, 5));
        Assert.Equal(26, MVImporter.colorCountArray[2]);
        Assert.Equal(984, Gc.bottomContent.GetComponent<RectTransform>().sizeDelta.x);
        RunUntil(() => Gc.tutorialPanel.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("tutalShowed"));
        Do("press TutorialPage1");
        // Page 2 is not there right after page 1 is pressed; it appears only after the one-second
        // wait.
        Assert.Null(Host.Find("TutorialPage2"));
        Do("wait 1");
        Do("press TutorialPage2");
        Do("wait 1");
        Do("press TutorialPage3");
        Assert.False(Gc.tutorialPanel.activeSelf);
        Do("press BackButton");
        Home();
        // On a second opening the tutalShowed pref set above keeps the tutorial panel hidden.
        Open("Tree");
        Do("wait 1");
        Assert.False(Gc.tutorialPanel.activeSelf);
    }

    [Fact]
    public void Tap_PaintsMatchingColourRejectsWrongOneAndErases()
    {
        StartGame();
        Open("Cube");
        Do("press PaletteContent/1");
        Assert.Equal(0.7f, Alpha(0, 0, 0), 3);
        Assert.Equal(1f, Alpha(0, 0, 1));
        Tap(0, 0, 0);
        Assert.True(Painted(0, 0, 0));
        // colorCountArray tracks what is left of a colour. One right tap takes colour 1 from 41 to
        // 40, erasing puts it back to 41, and the wrong tap leaves colour 2 at 41.
        Assert.Equal(40, MVImporter.colorCountArray[1]);
        Assert.Contains(Gc.pooler.transform.Cast<Transform>(), t => t.gameObject.activeSelf);
        Tap(0, 0, 1);
        Assert.False(Painted(0, 0, 1));
        Assert.Equal(41, MVImporter.colorCountArray[2]);
        Assert.True(Logged("AudioSource.Play Wrong"));
        Do("press PaletteContent/Erase(Clone)");
        Tap(0, 0, 0);
        Assert.False(Painted(0, 0, 0));
        Assert.Equal(41, MVImporter.colorCountArray[1]);
    }

    [Fact]
    public void DoneMark_ShowsWhenColourFinishedAndGoesOnErase()
    {
        StartGame();
        Open("Tree");
        Do("press PaletteContent/5");
        Tap(2, 2, 0);
        Tap(2, 2, 1);
        // The done mark waits for the last of the three colour-5 voxels tapped here. Erasing any
        // one of them takes the mark away and brings the label back.
        Assert.False(Palette("5/Background/OKmark").activeSelf);
        Tap(2, 2, 2);
        Assert.True(Palette("5/Background/OKmark").activeSelf);
        Assert.False(Palette("5/Label").activeSelf);
        Do("press PaletteContent/Erase(Clone)");
        Tap(2, 2, 1);
        Assert.False(Palette("5/Background/OKmark").activeSelf);
        Assert.True(Palette("5/Label").activeSelf);
    }

    [Fact]
    public void OkButton_ShowsPaintedThenShakesWhenAllPainted()
    {
        StartGame();
        Open("Tree", Voxels("Tree", v => v.colorIndex != 5));
        Image ok = Gc.OKBtnImage;
        Assert.True(ok.gameObject.activeSelf);
        // With everything but colour 5 restored, the OK button already shows the painted sprite.
        // Finishing colour 5 swaps in the all-painted sprite and, within 0.3 seconds, a z
        // rotation; erasing a voxel resets both.
        Assert.Same(Gc.paintedSprite, ok.sprite);
        Do("press PaletteContent/5");
        Tap(2, 2, 0);
        Tap(2, 2, 1);
        Tap(2, 2, 2);
        Assert.Same(Gc.allPaintSprite, ok.sprite);
        Do("wait 0.3");
        Assert.NotEqual(0, ok.transform.localEulerAngles.z);
        Do("press PaletteContent/Erase(Clone)");
        Tap(2, 2, 2);
        Assert.Same(Gc.paintedSprite, ok.sprite);
        Assert.Equal(0, ok.transform.localEulerAngles.z);
    }

    [Fact]
    public void OkButton_ShowsOnlyAboveTwentyPercentPainted()
    {
        StartGame();
        // Eighteen upper voxels are seeded. The 19th painted voxel still leaves the OK button
        // hidden, and the 20th brings it.
        Open("Cube", Voxels("Cube", v => v.y > 0).Take(18).ToArray());
        Do("press PaletteContent/1");
        Tap(0, 0, 0);
        Assert.Null(Host.Find("OKButton"));
        Tap(1, 0, 0);
        Assert.NotNull(Host.Find("OKButton"));
    }

    [Fact]
    public void LongPress_PaintsThenDragPaintsWithoutTurningTheCamera()
    {
        StartGame();
        Open("Cube");
        Do("press PaletteContent/1");
        Camera cam = Camera.main;
        Vector3 a = cam.WorldToScreenPoint(GameObject.Find("Voxel (0, 0, 0)").transform.position);
        Vector3 b = cam.WorldToScreenPoint(GameObject.Find("Voxel (0, 0, 3)").transform.position);
        Quaternion view = cam.transform.rotation;
        DragRecognizer orbit = cam.GetComponent<DragRecognizer>();
        Do("longpress " + (int)a.x + " " + (int)a.y);
        Assert.True(Painted(0, 0, 0));
        // A long press paints the voxel under it and turns off the orbit recogniser, so the drag
        // that follows paints instead of turning the view.
        Assert.False(orbit.enabled);
        Do("drag " + (int)a.x + " " + (int)a.y + " " + (int)b.x + " " + (int)b.y);
        Assert.True(Painted(0, 0, 3));
        // The drag paints the voxel at its end point but not 0,0,1, which lies between. Afterwards
        // orbit is back on and the view is unchanged.
        Assert.False(Painted(0, 0, 1));
        Assert.True(orbit.enabled);
        Assert.Equal(view, cam.transform.rotation);
    }

    [Fact]
    public void Camera_OrbitsZoomsAndResets()
    {
        StartGame();
        Open("Cube");
        Transform cam = Camera.main.transform;
        Vector3 start = cam.position;
        Do("drag 300 900 600 900");
        Assert.True(Vector3.Distance(start, cam.position) > 1);
        // The drag moves the camera more than one unit yet keeps its distance from the origin, so
        // it orbits.
        Assert.Equal(start.magnitude, cam.position.magnitude, 2);
        Do("scroll 2");
        Do("wait 1");
        // Scrolling zooms to a field of view of 50, sets the global _TexValue to 0.25 and replaces
        // the back button with the reset button. Pressing reset restores a field of view of 60,
        // the start position and the back button.
        Assert.Equal(50, Camera.main.fieldOfView, 1);
        Assert.Equal(0.25f, Shader.GetGlobalFloat("_TexValue"), 2);
        Assert.Null(Host.Find("BackButton"));
        Do("press ResetCameraButton");
        Do("wait 1");
        Assert.Equal(60, Camera.main.fieldOfView, 1);
        Assert.Equal(start, cam.position);
        Assert.NotNull(Host.Find("BackButton"));
        Assert.Null(Host.Find("ResetCameraButton"));
    }
}
