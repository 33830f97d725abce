/*
 * Tests of locked pictures and the purchase screens. Sale cells open the week dialog or the store,
 * and video cells and the home banner unlock only after a fully watched ad. The unlock key and
 * subscription clear labels, liked pictures can be listed and deleted, store buttons buy nothing,
 * and the rate button follows its start rules. Open comes from HomeTest and presses a cell with no
 * frame after.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UnlockAndStoreTests : HomeTest
{
    [Fact]
    public void SaleCellOpensWeekDialogOrTheStoreOnceWeekSubscribed()
    {
        Home();
        Open("Castle");
        Assert.True(CanvasOn("WeekCanvas"));
        Do("press WeekClose");
        Assert.False(CanvasOn("WeekCanvas"));
        // With week_subscribed set, a sale cell opens the store instead of the week dialog. The
        // store and reward dialogs then show their paid week buttons rather than the free ones.
        PlayerPrefs.SetString("week_subscribed", "true");
        Open("House");
        Assert.False(CanvasOn("WeekCanvas"));
        Assert.True(Shown("StoreWeek") && !Shown("StoreWeekFree"));
        Do("press StoreClose");
        Open("Duck");
        Assert.True(Shown("RewardWeek") && !Shown("RewardWeekFree"));
        Do("press RewardWeek");
        Assert.False(CanvasOn("RewardCanvas"));
        Assert.True(Shown("Store"));
        Assert.False(InMain() || File.Exists(Data("Model/House")));
    }

    [Fact]
    public void VideoCellUnlocksOnlyWhenAnAdIsWatchedToTheEnd()
    {
        Home();
        Open("Duck");
        Assert.True(CanvasOn("RewardCanvas"));
        Assert.True(Shown("RewardWeekFree") && !Shown("RewardWeek"));
        Do("press RewardWatch");
        // With no rewarded ad ready, watching shows NetWarning and closes the dialog.
        Assert.True(Shown("NetWarning"));
        Assert.False(CanvasOn("RewardCanvas"));
        GPAdsManager.MakeRewardedAdAvailable(false);
        Open("Duck");
        Do("press RewardWatch");
        // An ad not watched to the end unlocks nothing, leaves the watch button usable and keeps
        // the labels at SNV.
        Assert.False(CanvasOn("RewardCanvas") || PlayerPrefs.HasKey("DuckUnLocked"));
        Assert.True(HomeController.instance.watchButton.interactable);
        Assert.Equal("SNV", Labels("Duck"));
        GPAdsManager.MakeRewardedAdAvailable(true);
        Open("Duck");
        // Host.Press runs no frame, as in HomeTest.Open. The unlock key and the loss of the S and
        // V labels therefore come from the press itself, before the picture loads.
        Host.Press("RewardWatch");
        Assert.True(PlayerPrefs.HasKey("DuckUnLocked"));
        Assert.Equal("N", Labels("Duck"));
        RunUntil(InMain);
        Assert.Equal(Bytes(Path.Combine(System.AppContext.BaseDirectory, "items/Duck.vox")), Bytes(Data("Model/Duck")));
    }

    [Fact]
    public void UnlockKeyAndSubscriptionHideLabels()
    {
        PlayerPrefs.SetInt("DuckUnLocked", 0);
        Home();
        // Only the presence of DuckUnLocked counts: the value 0 set here still unlocks Duck.
        Assert.Equal("N", Labels("Duck"));
        Assert.Null(ResourceUtil.instance._bannerItemInfo);
        Assert.Equal("S", Labels("Castle"));
        IAPManager.instance.MakeSubscriber();
        // A subscriber sees no sale label, and Castle then opens straight into the main screen.
        Assert.Equal("", Labels("Castle"));
        Assert.Equal("N", Labels("House"));
        Open("Castle");
        RunUntil(InMain);
    }

    [Fact]
    public void BannerOnALaterHomeUnlocksTheFeaturedPicture()
    {
        Home();
        Open("Cube");
        RunUntil(InMain);
        Do("press BackButton");
        // After a return from a picture, home features Duck in the banner with its thumbnail
        // loaded.
        Assert.Equal("Duck", ResourceUtil.instance._bannerItemInfo.RawName);
        Assert.NotNull(GameObject.Find("BannerThumb").GetComponent<RawImage>().texture);
        Do("press BannerWatch");
        Assert.True(Shown("NetWarning"));
        GPAdsManager.MakeRewardedAdAvailable(false);
        Do("press BannerWatch");
        Assert.False(GobalController.instance.BanClick || PlayerPrefs.HasKey("DuckUnLocked"));
        GPAdsManager.MakeRewardedAdAvailable(true);
        Host.Press("BannerWatch");
        // The banner follows the same watch rules as the reward dialog, and an unlock through it
        // also clears the featured picture.
        Assert.True(PlayerPrefs.HasKey("DuckUnLocked"));
        Assert.Null(ResourceUtil.instance._bannerItemInfo);
        // Backgrounded again while the picture loads: the reward is not handled twice.
        int errors = Errors;
        Engine.Pause(true);
        Engine.Pause(false);
        // Errors is compared with its count before the pause, so an error from handling the reward
        // again would show here.
        Assert.Equal(errors, Errors);
        Assert.True(GobalController.instance.BanClick && Shown("Loading"));
        RunUntil(InMain);
        Assert.NotNull(GameObject.Find("Duck"));
        // Home again with no featured picture left: a watched ad unlocks nothing and frees the clicks.
        Do("press BackButton");
        GPAdsManager.MakeRewardedAdAvailable(true);
        Do("press BannerWatch");
        Assert.False(GobalController.instance.BanClick);
    }

    [Fact]
    public void LikedPictureShowsInLikeListOpensAndIsDeleted()
    {
        File.WriteAllText(Path.Combine(Application.persistentDataPath, ".like"), "Cube\nRocket\n");
        StartGame(false);
        Do("press LikeTab");
        // Offline on a first start, only Cube is listed; Rocket is a remote picture and is left
        // out.
        Assert.Equal("Cube", Names("LikeList"));
        Do("press LikeList/0");
        RunUntil(InMain);
        Do("press BackButton");
        Assert.Equal("Cube", Names("LikeList"));
        Assert.True(File.Exists(Data(".pad/Cube.dat")) && File.Exists(Data("Thumbnail/Cube")));
        Do("press LikeList/0/Delete");
        Assert.Equal("", Names("LikeList"));
        Assert.Equal(new[] { "Rocket" }, File.ReadAllLines(Data(".like")));
        // Deleting a liked picture removes its line from .like and deletes its saved progress and
        // its thumbnail in the data folder.
        Assert.False(File.Exists(Data(".pad/Cube.dat")) || File.Exists(Data("Thumbnail/Cube")));
        // Online, the liked remote picture is listed and, its cached copy gone, downloaded.
        Restart();
        File.Delete(Cache("Thumbnail/Rocket"));
        Do("press LikeTab");
        Assert.Equal("Rocket", Names("LikeList"));
        RunUntil(() => ((LikeListItemCell)Cells("LikeList")[0]).rawImage.texture.width == 64);
    }

    [Fact]
    public void StoreAndWeekDialogsSellNothing()
    {
        Home();
        Do("press StoreButton");
        Assert.True(Shown("StoreWeekFree") && !Shown("StoreWeek"));
        Do("press StoreWeekFree");
        Do("press StoreRestore");
        Do("press StoreDown");
        Assert.Equal(1956.6f, ((RectTransform)GameObject.Find("StoreContent").transform).anchoredPosition.y);
        Do("press StoreClose");
        Assert.False(Shown("Store"));
        Open("Castle");
        Do("press WeekBuy");
        Assert.False(CanvasOn("WeekCanvas"));
        Open("Castle");
        Do("press WeekDetails");
        Assert.False(CanvasOn("WeekCanvas"));
        Assert.True(Shown("Store"));
        Open("Duck");
        Do("press RewardWeekFree");
        // Three purchase presses (StoreWeekFree, WeekBuy and RewardWeekFree) each log a failed buy
        // of product 0. Restore finds nothing, so no subscription is recorded.
        Assert.Equal(3, Engine.Log.Count(l => l == "IAP: product 0 not bought (no billing)"));
        Assert.True(Logged("IAP: nothing restored"));
        Assert.False(IAPManager.instance.IsSubscribeUser() || PlayerPrefs.HasKey("week_subscribed"));
        Assert.Equal("S", Labels("Castle"));
    }

    [Fact]
    public void RateButtonFromTheSecondStartUntilRatedOrClosed()
    {
        Home();
        Assert.False(Shown("RateButton"));
        // The second start, with Android_IsShowComment set false before it, still shows no rate
        // button. The third start offers rating and is closed with RateClose.
        Restart(true, () => RemoteSettings.values["Android_IsShowComment"] = false);
        Assert.False(Shown("RateButton"));
        Restart();
        Do("press RateClose");
        // Closing or rating stores commetKey as 1, which hides the button on later starts until
        // the key is deleted.
        Assert.Equal(1, PlayerPrefs.GetInt("commetKey"));
        Assert.False(Shown("RateButton"));
        Restart();
        Assert.False(Shown("RateButton"));
        PlayerPrefs.DeleteKey("commetKey");
        Restart();
        Do("press RateButton");
        // Pressing the rate button opens the app's store page, while Privacy and Terms open their
        // own documents.
        Assert.True(Logged("OpenURL https://play.google.com/store/apps/details?id=com.dalbemex.voxelcoloring"));
        Assert.Equal(1, PlayerPrefs.GetInt("commetKey"));
        Assert.False(Shown("RateButton"));
        Do("press Privacy");
        Do("press Terms");
        Assert.True(Logged("OpenURL https://s3.amazonaws.com/common.files/voxel/Privacy+Policy.md"));
        Assert.True(Logged("OpenURL https://s3.amazonaws.com/common.files/voxel/Terms+of+Use.md"));
    }
}
