/*
 * Helpers for main-screen tests. Open seeds saved progress, presses a catalogue cell and waits for
 * the palette. Tap, Painted and Palette then work on the open GameController through Gc, and Home
 * waits for the return to the catalogue. Gc is looked up again on each call, so it is null
 * whenever the main screen is closed.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public abstract class MainTest : GameTest
{
    protected static GameController Gc
    {
        get { return Object.FindObjectsOfType<GameController>().FirstOrDefault(); }
    }

    protected static MVVoxel[] Voxels(string name, System.Func<MVVoxel, bool> which)
    {
        return MVImporter.LoadVOX(Path.Combine(Application.streamingAssetsPath, "Model", name + ".vox")).voxels.Where(which).ToArray();
    }

    /// <summary>
    /// Before the cell is pressed, the painted voxels are written to the .pad file of that picture,
    /// one per line in their ToString form, so the main screen loads them as progress. The final
    /// wait ends once the palette holds more than one child.
    /// </summary>
    protected void Open(string name, params MVVoxel[] painted)
    {
        if (painted.Length > 0)
        {
            File.WriteAllLines(Path.Combine(PrineLia.GPGameHelper.GetFolderInPersist(".pad"), name + ".dat"), painted.Select(v => v.ToString()));
        }
        RunUntil(() => ResourceUtil.instance.netInfoLoaded);
        string cell = "AllList/" + ResourceUtil.instance.itemList.FindIndex(i => i.RawName == name);
        RunUntil(() => Host.Find(cell) != null);
        Do("press " + cell);
        RunUntil(() => Gc != null && Gc.bottomContent.transform.childCount > 1);
    }

    protected void Replay()
    {
        Do("press OKButton");
        RunUntil(() => Logged(" frames written") && Gc.shareGroup.alpha == 1 && !Gc.renderingFinishedPanel.activeSelf, 30);
    }

    protected static void Home()
    {
        RunUntil(() => Gc == null && Host.Find("AllList") != null);
    }

    protected static void Tap(int x, int y, int z)
    {
        Assert.StartsWith("tapped", Do("tapvoxel " + x + " " + y + " " + z));
    }

    protected static bool Painted(int x, int y, int z)
    {
        return GameObject.Find("Voxel (" + x + ", " + y + ", " + z + ")").GetComponent<Renderer>().material == Gc.correctMat;
    }

    protected static GameObject Palette(string path)
    {
        return Gc.bottomContent.transform.Find(path).gameObject;
    }

    protected static int Ads()
    {
        return Engine.Log.Count(l => l == "Ads: interstitial interstitial");
    }
}
