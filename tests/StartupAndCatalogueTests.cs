/*
 * Start-up and catalogue tests built on HomeTest. They cover first and later starts, the tabs and
 * cell labels, the remote list and its offline cache, and opening bundled and remote pictures.
 * They also cover a failed download and the order in which a thumbnail source is chosen. Later
 * starts go through Restart, which keeps the data and cache folders.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class StartupAndCatalogueTests : HomeTest
{
    [Fact]
    public void StartReachesHomeAndWritesFirstStart()
    {
        StartGame();
        // A first start reaches home directly, with no loading controller or spinner.
        Assert.True(LoadingController.instance == null);
        Assert.False(Shown("Spinner"));
        Assert.True(Shown("GobalController") && Shown("AllList"));
        Assert.Equal(AndroidStatusBar.States.TranslucentOverContent, AndroidStatusBar.statusBarState);
        // The saved prefs file records FristStart with 10, the same value the later-start tests
        // set by hand.
        Assert.Contains("FristStart\ti10", File.ReadAllText(Data("PlayerPrefs.txt")));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void LaterStartOnTheSameDayWaitsASecondOnLoading(bool sameDay)
    {
        // FristStart at 10 marks a later start. Only when lastShowedDate is today does the spinner
        // stay for a second before HomeController exists.
        PlayerPrefs.SetInt("FristStart", 10);
        PlayerPrefs.SetString("lastShowedDate", sameDay ? DateTime.Today.ToShortDateString() : "1/1/2000");
        Host.Start(ServerUrl);
        Assert.Equal(sameDay, Shown("Spinner"));
        Assert.Equal(sameDay, HomeController.instance == null);
        Do("wait 1");
        Assert.True(HomeController.instance != null);
    }

    [Fact]
    public void TabsSwitchListsAndCellsShowTheirLabels()
    {
        Home();
        // Labels read in S, N, V order, from none on Rocket to all three on Duck.
        Assert.Equal("", Labels("Rocket"));
        Assert.Equal("S", Labels("Castle"));
        Assert.Equal("SNV", Labels("Duck"));
        Assert.Equal("SN", Labels("House"));
        Assert.True(Shown("Tag1New"));
        Do("press TagTab");
        Assert.False(Shown("AllList") || Shown("Tag1New"));
        Assert.Equal("Tree,House", Names("TagList"));
        // Opening the tag tab stores Tag1Clicked, which keeps the Tag1New badge hidden after the
        // restart below.
        Assert.Equal(1, PlayerPrefs.GetInt("Tag1Clicked"));
        Do("press LikeTab");
        Assert.False(Shown("TagList"));
        Assert.Equal("", Names("LikeList"));
        Do("press AllTab");
        Assert.False(Shown("LikeList"));
        Assert.Equal(6, Cells("AllList").Length);
        Restart();
        Assert.False(Shown("Tag1New"));
    }

    [Fact]
    public void RemoteListGoesFirstAndItsCacheServesAnOfflineStart()
    {
        Home();
        // Remote pictures Rocket, Castle and Duck come before the bundled Cube, House and Tree.
        Assert.Equal("Rocket,Castle,Duck,Cube,House,Tree", Names("AllList"));
        Assert.Contains("\"Duck\"", File.ReadAllText(Cache(".lastRemoteJson")));
        RunUntil(() => File.Exists(Cache("Thumbnail/Rocket")) && File.Exists(Cache("Thumbnail/Castle")) && File.Exists(Cache("Thumbnail/Duck")));
        Restart(false);
        // Offline, the list is rebuilt from .lastRemoteJson in the same order, and Duck's 64-pixel
        // thumbnail comes from the cached file.
        Assert.Equal("Rocket,Castle,Duck,Cube,House,Tree", Names("AllList"));
        Do("wait 0.2");
        Assert.Equal(64, Cell("Duck").rawImage.texture.width);
        // Offline, a further page does not add the first page's cache again.
        ResourceUtil.instance.LoadRemoteFileList();
        Do("wait 0.2");
        Assert.Equal(6, ResourceUtil.instance.itemList.Count);
        // Online again: a further request starts after the last cursor, so nothing is added twice.
        Restart();
        ResourceUtil.instance.LoadRemoteFileList();
        Do("wait 0.2");
        Assert.Equal(6, ResourceUtil.instance.itemList.Count);
    }

    [Fact]
    public void FreePicturesOpenMainWithTheirModelCopied()
    {
        Home();
        Open("Cube");
        RunUntil(InMain);
        Assert.Equal(Bytes(Path.Combine(Application.streamingAssetsPath, "Model/Cube.vox")), Bytes(Data("Model/Cube")));
        // Cube is bundled, so its model is copied from streaming assets to Model/Cube in the data
        // folder. Rocket is remote, so Loading shows and clicks stay banned while its model is
        // fetched.
        Assert.Equal(Data("Model/Cube"), GobalController.instance.selectedInfo.persistentModelLocalUrl);
        Do("press BackButton");
        Open("Rocket");
        Assert.True(Shown("Loading") && GobalController.instance.BanClick);
        RunUntil(InMain);
        Assert.Equal(Bytes(Path.Combine(AppContext.BaseDirectory, "items/Rocket.vox")), Bytes(Data("Model/Rocket")));
        Assert.NotNull(GameObject.Find("Rocket"));
    }

    [Fact]
    public void FailedDownloadShowsTheTimeOutWarningForASecond()
    {
        // The cached list points Rocket at a local address whose download fails. The offline start
        // below builds its catalogue from this list.
        File.WriteAllText(Path.Combine(Application.temporaryCachePath, ".lastRemoteJson"), "{\"page\":[{\"id\":1,\"name\":\"Rocket\","
            + "\"thumbnailUrl\":\"http://127.0.0.1:9/R.jpg\",\"contentUrl\":\"http://127.0.0.1:9/R.vox\",\"forSale\":false,"
            + "\"isNew\":false,\"gift\":0}],\"endCursor\":\"1\",\"hasNext\":false}");
        Home(false);
        Open("Rocket");
        Do("wait 0.1");
        Assert.True(Shown("TimeOutWarning"));
        Assert.False(Shown("Loading") || GobalController.instance.BanClick);
        Do("wait 1");
        // Once the second has passed, the warning is gone, the main screen never opened and no
        // model file was kept.
        Assert.False(Shown("TimeOutWarning") || InMain());
        Assert.False(File.Exists(Data("Model/Rocket")));
        // A cell rebound before its bundled picture loads keeps the placeholder while the new one fails.
        ListItemCell cell = Cell("Cube");
        cell.SetItemInfo(Item("Cube"));
        cell.SetItemInfo(Item("Rocket"));
        Do("wait 0.2");
        Assert.Same(cell.placeHolderTexture, cell.rawImage.texture);
    }

    [Fact]
    public void ThumbnailUrlPrefersLikedThenBundledThenCachedThenRemote()
    {
        Home();
        RunUntil(() => File.Exists(Cache("Thumbnail/Rocket")) && File.Exists(Cache("Thumbnail/Castle")));
        ResourceUtil r = ResourceUtil.instance;
        Directory.CreateDirectory(Data("Thumbnail"));
        File.WriteAllText(Data("Thumbnail/Cube"), "x");
        r.likeList.AddRange(new[] { "Cube", "Tree" });
        bool local = false;
        // Order of sources: a liked picture with a thumbnail in the data folder uses that file.
        // Liked Tree, which has none, falls back to its bundled jpg. Rocket uses its cache, and
        // Castle, whose cache was deleted, gets the server URL.
        Assert.Equal("file://" + Data("Thumbnail/Cube"), r.GetThumbnailURL(Item("Cube"), ref local));
        Assert.True(local);
        local = false;
        Assert.Equal(Path.Combine(Application.streamingAssetsPath, "Thumbnail/Tree.jpg"), r.GetThumbnailURL(Item("Tree"), ref local));
        Assert.True(local);
        local = false;
        Assert.Equal("file://" + Cache("Thumbnail/Rocket"), r.GetThumbnailURL(Item("Rocket"), ref local));
        Assert.True(local);
        File.Delete(Cache("Thumbnail/Castle"));
        Assert.Equal(ServerUrl + "/Castle.jpg", r.GetThumbnailURL(Item("Castle"), ref local));
        // local is still true from the Rocket call, so the remote case sets it to false itself.
        Assert.False(local);
    }
}
