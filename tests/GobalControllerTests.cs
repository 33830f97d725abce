/*
 * Exercises GobalController's catalogue handling against the test item server. The tests cover the
 * paged JSON fetch that puts server items ahead of bundled ones and writes gp.txt, the fallback
 * when there is no server, merging a saved gp.txt over the loaded resources, and copying a model
 * and thumbnail into the data folder before opening it. Further tests cover thumbnail lookup from
 * bundled, cached or downloaded sources, interstitial counting and the F and D debug keys.
 * Coroutines are started on the controller and driven with RunUntil.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class GobalControllerTests : HomeTest
{
    [Fact]
    public void GetJsonToListInfoWalksThePagesAndSavesTheList()
    {
        StartGame();
        // Clears the prefs so that the date and counters checked below come only from this fetch.
        PlayerPrefs.DeleteAll();
        GobalController g = GobalController.instance;
        int completed = 0;
        g.StartCoroutine(g.GetJsonToListInfo(Jsonkey.headUrl + "&pageSize=1&platform=Android", () => completed++));
        RunUntil(() => completed == 1);
        Assert.Equal("Rocket,Castle,Duck", string.Join(",", GobalController.NetList.Select(i => i.RawName)));
        Assert.Equal(Cache("Thumbnail/Duck"), GobalController.NetList[2].thumbnailLocalUrl);
        Assert.Equal(Data("Model/Duck"), GobalController.NetList[2].persistentModelLocalUrl);
        // The dictionary holds the server items first, in page order, followed by the bundled
        // Cube, House and Tree.
        Assert.Equal("Rocket,Castle,Duck,Cube,House,Tree", string.Join(",", GobalController.dic.Keys));
        string[] lines = File.ReadAllLines(Data("gp.txt"));
        Assert.Equal(6, lines.Length);
        // Each gp.txt line is name, thumbnail URL, local thumbnail, model URL and local model,
        // followed by four booleans separated by bars; missing values are written as the text
        // null, as in the House line.
        Assert.Equal("Duck|" + ServerUrl + "/Duck.jpg|" + Cache("Thumbnail/Duck") + "|" + ServerUrl + "/Duck.vox|" + Data("Model/Duck") + "|True|True|False|False", lines[2]);
        Assert.Equal("House|null|null|null|null|True|False|False|True", lines[4]);
        Assert.Equal(10, g.FirstStart);
        Assert.Equal(0, g.NeedRefreshNet);
        Assert.Equal(DateTime.Today.ToShortDateString(), PlayerPrefs.GetString("lastShowedDate"));
        // Fetched again, the same names replace their entries.
        int errors = Errors;
        g.StartCoroutine(g.GetJsonToListInfo(Jsonkey.headUrl + "&pageSize=1&platform=Android", () => completed++));
        RunUntil(() => completed == 2);
        Assert.Equal(errors, Errors);
    }

    [Fact]
    public void GetJsonToListInfoWithoutTheServerCompletesFromTheBundledList()
    {
        StartGame(false);
        GobalController g = GobalController.instance;
        bool completed = false;
        g.StartCoroutine(g.GetJsonToListInfo(Jsonkey.headUrl + Jsonkey.endUrl, () => completed = true));
        RunUntil(() => completed);
        // Without a server, only the three bundled items reach gp.txt.
        Assert.Equal(3, File.ReadAllLines(Data("gp.txt")).Length);
    }

    [Fact]
    public void LoadNativeDataMergesTheSavedListOverTheResources()
    {
        StartGame();
        GobalController g = GobalController.instance;
        Directory.CreateDirectory(Data("Thumbnail"));
        // A file at the data thumbnail path makes LoadResources point Tree's local thumbnail
        // there.
        File.WriteAllText(Data("Thumbnail/Tree"), "x");
        g.LoadResources();
        ItemInfo cube = GobalController.dic["Cube"], house = GobalController.dic["House"], tree = GobalController.dic["Tree"];
        Assert.True(house.forSale && house.isInStreamingAsset && !cube.forSale);
        Assert.Equal("null", cube.thumbnailLocalUrl);
        Assert.Equal(Data("Thumbnail/Tree"), tree.thumbnailLocalUrl);
        Assert.False(tree.isInStreamingAsset || tree.isLike);
        // The saved Cube line must update the same Cube object in place; the Tree line must set
        // isLike but keep the existing local thumbnail path, and New is added as for sale and new.
        File.WriteAllText(Data("gp.txt"), "Cube|http://h/C.jpg|t|http://h/C.vox|m|False|False|False|False\nTree|u|v|w|x|False|False|False|True\nNew|a|b|c|d|True|True|False|False\n");
        int skips = Engine.Log.Count(l => l.Contains("Home Screen"));
        g.StartCoroutine(g.LoadNativeData());
        Do("wait 0.1");
        Assert.Same(cube, GobalController.dic["Cube"]);
        Assert.Equal("http://h/C.jpg t http://h/C.vox m", string.Join(" ", cube.thumbnaiUrl, cube.thumbnailLocalUrl, cube.modelUrl, cube.persistentModelLocalUrl));
        Assert.False(cube.isInStreamingAsset);
        Assert.True(tree.isLike);
        Assert.Equal(Data("Thumbnail/Tree"), tree.thumbnailLocalUrl);
        Assert.True(GobalController.dic["New"].forSale && GobalController.dic["New"].isNew);
        // Exactly one more log line containing Home Screen is expected from LoadNativeData.
        Assert.Equal(skips + 1, Engine.Log.Count(l => l.Contains("Home Screen")));
    }

    [Fact]
    public void CopyFileKeepsAPictureAndLoadSceneOpensIt()
    {
        Home();
        GobalController g = GobalController.instance;
        g.LoadResources();
        ItemInfo cube = GobalController.dic["Cube"];
        bool? done = null;
        // Copying the bundled Cube writes its thumbnail and model into the data folder, selects
        // it, clears isInStreamingAsset and records a gp.txt line.
        g.CopyFile(cube, ok => done = ok);
        RunUntil(() => done == true);
        Assert.True(new FileInfo(Data("Thumbnail/Cube")).Length > 0);
        Assert.Equal(Bytes(Path.Combine(Application.streamingAssetsPath, "Model/Cube.vox")), Bytes(Data("Model/Cube")));
        Assert.Same(cube, g.selectedInfo);
        Assert.False(cube.isInStreamingAsset);
        Assert.Equal(Data("Thumbnail/Cube"), cube.thumbnailLocalUrl);
        Assert.Contains("Cube|null|" + Data("Thumbnail/Cube") + "|null|" + Data("Model/Cube") + "|False|False|False|False", File.ReadAllText(Data("gp.txt")));
        // CopyFile is only called once Rocket's cached thumbnail exists, because that file is then
        // expected in the data folder with the same bytes.
        RunUntil(() => File.Exists(Cache("Thumbnail/Rocket")));
        ItemInfo rocket = new ItemInfo { RawName = "Rocket", thumbnailLocalUrl = Cache("Thumbnail/Rocket"), modelUrl = ServerUrl + "/Rocket.vox" };
        done = null;
        g.CopyFile(rocket, ok => done = ok);
        RunUntil(() => done == true);
        Assert.Equal(Bytes(Cache("Thumbnail/Rocket")), Bytes(Data("Thumbnail/Rocket")));
        Assert.True(File.Exists(Data("Model/Rocket")));
        g.LoadScene(2);
        RunUntil(InMain);
        Assert.NotNull(GameObject.Find("Rocket"));
    }

    [Fact]
    public void GetThumbnailFromUrlReadsBundledOrCachedElseDownloads()
    {
        StartGame();
        GobalController g = GobalController.instance;
        // Runs the coroutine to completion and returns the texture it reported, which is null when
        // nothing could be loaded.
        Texture2D Get(ItemInfo info)
        {
            Texture2D got = null;
            bool done = false;
            g.StartCoroutine(g.GetThumbnailFromUrl(info, false, t => { got = t; done = true; }));
            RunUntil(() => done);
            return got;
        }
        Assert.Equal(64, Get(new ItemInfo { RawName = "Tree", isInStreamingAsset = true }).width);
        ItemInfo duck = new ItemInfo { RawName = "Duck", thumbnaiUrl = ServerUrl + "/Duck.jpg", thumbnailLocalUrl = Cache("Thumbnail/Duck.jpg") };
        // The first lookup for Duck downloads the image and stores it at the local path; after the
        // URL is pointed at port 9 the stored copy still loads, and once that copy is deleted the
        // lookup gives null.
        Assert.Equal(64, Get(duck).width);
        Assert.Equal(Bytes(Path.Combine(AppContext.BaseDirectory, "items/Duck.jpg")), Bytes(duck.thumbnailLocalUrl));
        duck.thumbnaiUrl = "http://127.0.0.1:9/Duck.jpg";
        Assert.Equal(64, Get(duck).width);
        File.Delete(duck.thumbnailLocalUrl);
        Assert.Null(Get(duck));
    }

    [Fact]
    public void ShowAdsOnEveryNthClickButNeverForASubscriber()
    {
        RemoteSettings.values["Android_InterstitialTimes"] = 3;
        StartGame();
        for (int i = 0; i < 7; i++)
        {
            GobalController.instance.ShowAds();
        }
        // Seven calls with the setting at 3 give two interstitials; after MakeSubscriber, three
        // more calls add none.
        Assert.Equal(2, Engine.Log.Count(l => l == "Ads: interstitial interstitial"));
        IAPManager.instance.MakeSubscriber();
        for (int i = 0; i < 3; i++)
        {
            GobalController.instance.ShowAds();
        }
        Assert.Equal(2, Engine.Log.Count(l => l == "Ads: interstitial interstitial"));
    }

    [Fact]
    public void KeyFDropsTheWeekSubscriptionAndKeyDAllPrefs()
    {
        StartGame();
        PlayerPrefs.SetString("week_subscribed", "true");
        // Key F removes only the week subscription pref and leaves FristStart, while key D leaves
        // the prefs file empty.
        Do("key F");
        Assert.False(PlayerPrefs.HasKey("week_subscribed"));
        Assert.True(PlayerPrefs.HasKey("FristStart"));
        Do("key D");
        Assert.Equal("", File.ReadAllText(Data("PlayerPrefs.txt")));
    }
}
