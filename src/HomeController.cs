using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using AddComponent;
using System.Collections.Generic;
using PrineLia;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;

public class HomeController : MonoBehaviour
{

    public static HomeController instance;
    public List _list;
    public List _likeList;

    [SerializeField]
    private ListItemBase _listItemPrefab;
    [SerializeField]
    private ListItemBase _likeListItemPrefab;

    public List _tagList;

    public Button commentButton;

    string iosCommentURL;
    string androidCommentURL = "https://play.google.com/store/apps/details?id=com.dalbemex.voxelcoloring";
    string hadCommmetKey = "commetKey";


    public GameObject loading;
    public Image timeOut;
    public Image warmming;
    public StoreController _IOSStore0;
    public StoreController _IOSStore1;


    public StoreController _AndroidStore;


    public Toggle tagToggle;
    public Toggle allToggle;
    public Toggle likeToggle;

    public GameObject tag1NewLogo;

    public GameObject WeekFreeButton;
    public GameObject WeekButton;

    public Canvas weekCanvas;
    public Canvas rewardVideoCanvas;
    public RawImage thumbNaill;
    public Button watchButton;

    ItemInfo _info;
    GameObject _obj;
    Texture2D _tex;

    #region generated methods

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    void InitStore()
    {
    }

    // Use this for initialization
    void Start()
    {
        GPAdsManager.HideBanner();
        HeaderBanner.OnUnLockSucceed += DirectEntryMainScene;


        if (PlayerPrefs.GetInt("Tag1Clicked", 0) == 0)
            tag1NewLogo.SetActive(true);
        else
            tag1NewLogo.SetActive(false);

        int had = PlayerPrefs.GetInt(hadCommmetKey, 0);
        if (GobalController.instance.FirstStart > 0 && RemoteConfig._IsShowComment_config && had == 0)
        {
            commentButton.gameObject.SetActive(true);
        }
        else
        {
            commentButton.gameObject.SetActive(false);
        }


        InitTab();
        StartCoroutine(LoadRemoteListRoutine());
        GobalController.instance.BanClick = false;

        GobalController.instance.FirstStart = 10;
    }

    IEnumerator LoadRemoteListRoutine()
    {
        yield return new WaitUntil(() => { return _list.listCreated || _likeList.listCreated || _tagList.listCreated; });

        IAPManager.instance.onRefreshList += RefreshListCallback;
        if (!ResourceUtil.instance.netInfoLoaded)
        {
            ResourceUtil.instance.onRemoteListLoaded = OnRemoteListLoaded;
            ResourceUtil.instance.LoadRemoteFileList(null);
        }
    }

    void OnRemoteListLoaded()
    {
        if (_list.listCreated && _list.gameObject.activeSelf)
        {
            _list.RefreshList(ResourceUtil.instance.itemList.Count);
        }
        if (_likeList.listCreated && _likeList.gameObject.activeSelf)
        {
            _likeList.RefreshList(ResourceUtil.instance.likeList.Count);
        }
        if (_tagList.listCreated && _tagList.gameObject.activeSelf)
        {
            _tagList.RefreshList(ResourceUtil.instance.tagItemList.Count);
        }
    }

    void RefreshListCallback()
    {
        if (_list.listCreated && _list.gameObject.activeSelf)
        {
            _list.RefreshList();
        }
        if (_likeList.listCreated && _likeList.gameObject.activeSelf)
        {
            _likeList.RefreshList(ResourceUtil.instance.likeList.Count);
        }
        if (_tagList.listCreated && _tagList.gameObject.activeSelf)
        {
            _tagList.RefreshList();
        }
    }

    public void InitListView()
    {
        _list.onItemLoaded = HandleOnItemLoadedHandler;
        _list.Create(ResourceUtil.instance.itemList.Count, _listItemPrefab);
    }

    public void InitTagListView()
    {
        _tagList.onItemLoaded = HandleOnTagItemLoadedHandler;
        _tagList.Create(ResourceUtil.instance.tagItemList.Count, _listItemPrefab);
    }

    public void InitLikeListView()
    {
        _likeList.onItemLoaded = HandleOnLikeItemLoadedHandler;
        _likeList.Create(ResourceUtil.instance.likeList.Count, _likeListItemPrefab);
    }

    private void HandleOnTagItemLoadedHandler(ListItemBase item)
    {
        ListItemCell cell = (ListItemCell)item;
        if (item.Index < 0 || item.Index > ResourceUtil.instance.tagItemList.Count - 1)
        {
            item.gameObject.SetActive(false);
            return;
        }
        item.gameObject.SetActive(true);
        string name = ResourceUtil.instance.tagItemList[item.Index];
        ItemInfo info = ResourceUtil.instance.itemList.Find((ItemInfo _info) => { return _info.RawName == name; });

        if (info == null)
        {
            return;
        }
        cell.SetItemInfo(info);
    }

    private void HandleOnLikeItemLoadedHandler(ListItemBase item)
    {
        if (item.Index < 0 || item.Index > ResourceUtil.instance.likeList.Count - 1)
        {
            item.gameObject.SetActive(false);
            return;
        }
        item.gameObject.SetActive(true);
        LikeListItemCell cell = (LikeListItemCell)item;
        cell.onRefreshList = RefreshListCallback;

        string name = ResourceUtil.instance.likeList[item.Index];
        ItemInfo info = ResourceUtil.instance.itemList.Find((ItemInfo _info) => { return _info.RawName == name; });

        if (info == null)
        {
            return;
        }
        cell.SetItemInfo(info);
    }
    private void HandleOnItemLoadedHandler(ListItemBase item)
    {
        ListItemCell cell = (ListItemCell)item;
        if (item.Index < 0 || item.Index > ResourceUtil.instance.itemList.Count - 1)
        {
            item.gameObject.SetActive(false);
            return;
        }
        item.gameObject.SetActive(true);
        ItemInfo info = ResourceUtil.instance.itemList[item.Index];
        cell.SetItemInfo(info);
    }

    #endregion

    void InitTab()
    {
        if (GobalController.instance.lastTab == 0)
        {
            tagToggle.isOn = true;
        }
        else if (GobalController.instance.lastTab == 1)
        {
            allToggle.isOn = true;
        }
        else if (GobalController.instance.lastTab == 2)
        {
            likeToggle.isOn = true;
        }
        ToggleListView();
    }

    void ToggleListView()
    {
        if (tagToggle.isOn)
        {
            _tagList.gameObject.SetActive(true);
            _list.gameObject.SetActive(false);
            _likeList.gameObject.SetActive(false);

            if (!_tagList.listCreated)
            {
                InitTagListView();
            }
            else
            {
                _tagList.RefreshList();
            }
        }
        else if (allToggle.isOn)
        {
            _list.gameObject.SetActive(true);
            _likeList.gameObject.SetActive(false);
            _tagList.gameObject.SetActive(false);
            if (!_list.listCreated)
            {
                InitListView();
            }
            else
            {
                _list.RefreshList();
            }
        }
        else if (likeToggle.isOn)
        {
            _likeList.gameObject.SetActive(true);
            _list.gameObject.SetActive(false);
            _tagList.gameObject.SetActive(false);
            if (!_likeList.listCreated)
            {
                InitLikeListView();
            }
            else
            {
                _likeList.RefreshList();
            }
        }

    }

    public void OnClickTopToggle()
    {
        if (GobalController.instance.BanClick)
            return;

        if (allToggle.isOn)
        {
            if (GobalController.instance.lastTab == 1)
                return;
            GobalController.instance.lastTab = 1;
        }
        else if (likeToggle.isOn)
        {
            if (GobalController.instance.lastTab == 2)
                return;
            GobalController.instance.lastTab = 2;
        }
        else if (tagToggle.isOn)
        {
            if (GobalController.instance.lastTab == 0)
                return;
            GobalController.instance.lastTab = 0;

            //设置new标签消失
            if (PlayerPrefs.GetInt("Tag1Clicked", 0) == 0)
            {
                PlayerPrefs.SetInt("Tag1Clicked", 1);
                PlayerPrefs.Save();

                tag1NewLogo.SetActive(false);
            }
        }
        ToggleListView();
    }

    public void ClickCommentButton()
    {
        if (GobalController.instance.BanClick)
            return;

        int had = PlayerPrefs.GetInt(hadCommmetKey, 0);
        if (had == 0)
        {
            Application.OpenURL(androidCommentURL);

            PlayerPrefs.SetInt(hadCommmetKey, 1);
            PlayerPrefs.Save();
            commentButton.gameObject.SetActive(false);
        }
        else
        {
            commentButton.gameObject.SetActive(false);
        }
    }

    public void ClickCommentClose()
    {
        PlayerPrefs.SetInt(hadCommmetKey, 1);
        PlayerPrefs.Save();
        commentButton.gameObject.SetActive(false);
    }

    int _storeID;

    public void OnCilckStore()
    {
#if UNITY_IOS
        if(_storeID == 0)
        {
            _IOSStore0.Open();
        }
        else if(_storeID == 1)
        {
            _IOSStore1.Open();
        }
        else
        {
            _IOSStore1.Open();
        }
#else
        _AndroidStore.Open(true);
#endif
    }

    public void OnCilckStore(int storeID,ItemInfo info,Texture2D tex,GameObject obj)
    {
    }

    public void CloseIosStore()
    {

        if (_storeID == 0)
        {
            _IOSStore0.Open(false);
        }
        else if (_storeID == 1)
        {
            _IOSStore1.Open(false);
        }


        if(_info != null && _info.giftId == 1)
        {
            OpenRewardVedioDilog(_info, _tex, _obj);
        }
    }

    public void OnClickDetails()
    {
        OnCilckStore();
        CloseWeekDialog();
    }

    public void ClickPrivacy()
    {
        Application.OpenURL("https://s3.amazonaws.com/common.files/voxel/Privacy+Policy.md");
    }

    public void ClickTemrs()
    {
        Application.OpenURL("https://s3.amazonaws.com/common.files/voxel/Terms+of+Use.md");
    }

    public void Loading(bool show)
    {
        GobalController.instance.BanClick = show;
        loading.SetActive(show);
    }

    public void ShowTimeOutWarmming()
    {
        timeOut.gameObject.SetActive(true);
        TimerSchedule.Schedule(this, 1, () => {
            timeOut.gameObject.SetActive(false);
        });
    }

    public void ShowInternetWarmming()
    {
        warmming.gameObject.SetActive(true);
        TimerSchedule.Schedule(this, 1, () => {
            warmming.gameObject.SetActive(false);
        });
    }

    //周免弹出组件
    public void OpenWeekDialog()
    {
        weekCanvas.enabled = true;
        weekCanvas.transform.GetChild(0).GetComponent<Animator>().Play("Open",-1,0);
        weekCanvas.transform.GetChild(0).GetComponent<Animator>().Play("Open", -1, 0);
    }

    public void OpenWeekDialog(ItemInfo info, Texture2D tex,GameObject obj)
    {
        _info = info;
        _tex = tex;
        _obj = obj;
        thumbNaill.texture = _tex;
        weekCanvas.enabled = true;

    }

    public void CloseWeekDialog()
    {
        weekCanvas.enabled = false;
    }

    public void PurchaserWeek()
    {
        if(PlayerPrefs.GetString("week_subscribed", "False") == "true")
        {
            CloseRewardVideoDialog();
            OnCilckStore();
        }
        else
        {
            IAPManager.instance.BuyProduct(0);
            weekCanvas.enabled = false;
        }
    }

    public void WatchRewardVideo()
    {
        Analytics.CustomEvent("ClickRewardVideo", new Dictionary<string, object>
        {
            { "Tag", "ClickRewardVideo" }
        });


        if (GPAdsManager.IsRewardedAdsAvailable())
        {
            _startWatchVideo = true;
            watchButton.interactable = false;
            GPAdsManager.ShowRewarded();
        }
        else
        {
            watchButton.interactable = true;
            ShowInternetWarmming();
            CloseRewardVideoDialog();
        }
    }

    public void CloseRewardVideoDialog()
    {
        _startWatchVideo = false;
        _info = null;
        thumbNaill.texture = null;
        _obj = null;
        rewardVideoCanvas.enabled = false;
    }

    public void OpenRewardVedioDilog(ItemInfo info, Texture2D tex, GameObject obj)
    {
        _info = info;
        thumbNaill.texture = tex;
        _obj = obj;
        if (PlayerPrefs.GetString("week_subscribed", "False") == "true")
        {
            WeekFreeButton.SetActive(false);
            WeekButton.SetActive(true);
        }
        else
        {
            WeekFreeButton.SetActive(true);
            WeekButton.SetActive(false);
        }
        rewardVideoCanvas.enabled = true;
        rewardVideoCanvas.transform.GetChild(0).GetComponent<Animator>().Play("Open",-1,0);
    }

    private bool _startWatchVideo;

    private void OnApplicationPause(bool pause)
    {
        if (!pause && _startWatchVideo)
        {
            HandleRewardVideoWatchComplete(GPAdsManager.RewardType.NULL);
        }
    }

    private void HandleRewardVideoWatchComplete(GPAdsManager.RewardType type)
    {
        if (GPAdsManager._isCompleteWatchAds)
        {
            PlayerPrefs.SetInt(_info.RawName + "UnLocked", 0);
            PlayerPrefs.Save();
            _obj.transform.GetChild(1).gameObject.SetActive(false);
            _obj.transform.GetChild(4).gameObject.SetActive(false);
            if (ResourceUtil.instance._bannerItemInfo != null && _info.RawName.Equals(ResourceUtil.instance._bannerItemInfo.RawName))
            {
                ResourceUtil.instance._bannerItemInfo = null;
            }

            watchButton.interactable = true;
            GobalController.instance.selectedInfo = _info;
            CloseRewardVideoDialog();
            DirectEntryMainScene();
        }
        else
        {
            _startWatchVideo = false;
            watchButton.interactable = true;
            CloseRewardVideoDialog();
        }
    }

    void DirectEntryMainScene()
    {
        Loading(true);
        StartCoroutine(GobalController.instance.GetModelFromUrl(GobalController.instance.selectedInfo, (bool succeed) =>
        {
            if (succeed)
                SceneManager.LoadSceneAsync("Main");
            else
            {
                Loading(false);
                ShowTimeOutWarmming();
                _list.RefreshList();
            }
        }));
    }

    public void OnClickBuyWeek()
    {
        IAPManager.instance.BuyProduct(0);
    }

    private void OnDisable()
    {
        IAPManager.instance.onRefreshList -= RefreshListCallback;
        HeaderBanner.OnUnLockSucceed -= DirectEntryMainScene;
    }
}
