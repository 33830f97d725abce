using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System;
using UnityEngine.UI;
using MiniJSON;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Runtime.InteropServices;
using System.Text;

public class GobalController : MonoBehaviour
{
    public static List<ItemInfo> NetList = new List<ItemInfo>();
    public static Dictionary<string, ItemInfo> dic = new Dictionary<string, ItemInfo>();
    public int FirstStart
    {
        set
        {
            PlayerPrefs.SetInt("FristStart", value);
            PlayerPrefs.Save();
        }
        get
        {
            return PlayerPrefs.GetInt("FristStart", 0);
        }
    }

    public int NeedRefreshNet
    {
        set
        {
            PlayerPrefs.SetInt("NeedRefreshNet", value);
            PlayerPrefs.Save();
        }
        get
        {
            return PlayerPrefs.GetInt("NeedRefreshNet", 0);
        }
    }

    public static GobalController instance;
    private string currentCursor;

    private string thumbnailFolderName = "Thumbnail";
    private string modelFolderName = "Model";

    private static string thumbnailTempFolder;
    private static string presistentModelFolder;
    public float timeOutFrame;
    public static int clickItemTimes;
    public float lastPosition;
    public float lastLikeListPosition;
    public float lastTagListPosition;

    public GameObject loadingAnimation;
    public static string iosCommentUrl;
    public bool allFree;
    public bool BanClick = true;
    public ItemInfo selectedInfo;
    public float lastTab = 1;
    #region 获取IOS授权
#if UNITY_IOS
    [DllImport("__Internal", EntryPoint = "RegisterLocalNotification")]
    private static extern void RegisterLocalNotification();

    [DllImport("__Internal", EntryPoint = "IsIOS11")]
    private static extern int IsIOS11();

#endif
    #endregion

    private string lastCursor = string.Empty;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        CreateFolder();
    }

    private void Start()
    {
    }

    private IEnumerator CheckUrl(List<ItemInfo> netList)
    {
        if (netList.Count == 0)
        {
            yield break;
        }
        WWW www = new WWW(netList[0].thumbnaiUrl);

        float timer = 0f;
        bool failed = false;

        while (!www.isDone)
        {
            if (timer > timeOutFrame)
            {
                // We have failed miserably.
                failed = true;
                break;
            }
            timer += Time.deltaTime;
            yield return null;
        }

        if (failed || !string.IsNullOrEmpty(www.error))
        {
            Debug.LogError("加载网络失败");
            NeedRefreshNet = 1;
            www.Dispose();
            yield break;
        }
        else
        {
            NeedRefreshNet = 0;
            Debug.LogError("当前加载网络成功");
            for (int i = 0; i < netList.Count; i++)
            {
                dic[netList[i].RawName] = netList[i];
            }
        }
    }

    public IEnumerator LoadNativeData()
    {
        yield return StartCoroutine(ReadFileList());
        LoadingController.instance.Skip();
    }

    public void LoadResources()
    {
        TextAsset resource = Resources.Load("gp") as TextAsset;
        string[] lines = resource.text.Split('|');
        for (int i = 0; i < lines.Length; i++)
        {
            ItemInfo info = new ItemInfo();
            info.RawName = lines[i].Split('=')[0];
            info.forSale = lines[i].Split('=')[1].Equals("true");
            info.thumbnaiUrl = "null";
            info.modelUrl = "null";
            info.isInStreamingAsset = lines[i].Split('=')[2].Equals("true");
            if (File.Exists(Path.Combine(Application.persistentDataPath, thumbnailFolderName + "/") + info.RawName))
            {
                info.thumbnailLocalUrl = Path.Combine(Application.persistentDataPath, thumbnailFolderName + "/") + info.RawName;
                info.isInStreamingAsset = false;
            }
            else
            {
                info.thumbnailLocalUrl = "null";
            }
            if (File.Exists(Path.Combine(Application.persistentDataPath, modelFolderName + "/") + info.RawName))
            {
                info.persistentModelLocalUrl = Path.Combine(Application.persistentDataPath, modelFolderName + "/") + info.RawName;
            }
            else
            {
                info.persistentModelLocalUrl = "null";
            }
            if (!dic.ContainsKey(info.RawName))
            {
                dic.Add(info.RawName, info);
            }
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.D))
        {
            Debug.LogError("删除缓存");
            PlayerPrefs.DeleteAll();
        }
        if (Input.GetKeyDown(KeyCode.F))
        {
            Debug.LogError("删除缓存");
            PlayerPrefs.DeleteKey("week_subscribed");
        }
    }

    public void ShowAds()
    {
        if (IAPManager.instance.IsSubscribeUser())
        {
            return;
        }
        int interstitialConfig = RemoteConfig._interstitialTimes_config;
        if (interstitialConfig > 0)
        {
            if (clickItemTimes % interstitialConfig == 0 && clickItemTimes > 0)
            {
                GPAdsManager.ShowInterstitial("interstitial");
            }
            clickItemTimes++;
        }
    }
    /// <summary>
    /// 从网络中取得Json数据
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    public IEnumerator GetJsonToListInfo(string url, Action OnComplete = null)
    {
        WWW www = new WWW(url);
        yield return www;
        var dict = Json.Deserialize(www.text) as Dictionary<string, object>;
        www.Dispose();
        if (dict == null)
        {
            // A failed or unreadable page ends the walk as the last page would.
            dict = new Dictionary<string, object> { { Jsonkey.page, new List<object>() }, { Jsonkey.endCursor, lastCursor } };
        }
        JsonInfo jsonInfo = new JsonInfo();
        List<object> listInfo = dict[Jsonkey.page] as List<object>;
        currentCursor = dict[Jsonkey.endCursor] as string;
        jsonInfo.page = new List<ItemInfo>();

        foreach (var item in listInfo)
        {
            Dictionary<string, object> item_dict = item as Dictionary<string, object>;
            ItemInfo _info = new ItemInfo();
            _info.id = int.Parse(item_dict[Jsonkey.id].ToString());
            _info.RawName = item_dict[Jsonkey.picName] as string;
            if (!IsPlainFileName(_info.RawName))
            {
                continue;
            }
            _info.thumbnaiUrl = item_dict[Jsonkey.thumbnailUrl] as string;
            _info.thumbnailLocalUrl = Path.Combine(thumbnailTempFolder, _info.RawName);
            _info.modelUrl = item_dict[Jsonkey.contentUrl] as string;
            _info.persistentModelLocalUrl = Path.Combine(presistentModelFolder, _info.RawName);
            _info.forSale = (bool)item_dict[Jsonkey.forSale];
            _info.isNew = (bool)item_dict[Jsonkey.isNew];
            _info.isInStreamingAsset = false;
            if (!NetList.Contains(_info))
            {
                NetList.Add(_info);
            }
        }
        if (currentCursor.Equals(lastCursor))
        {
            if (OnComplete != null)
            {

                yield return StartCoroutine(CheckUrl(NetList));
                if (File.Exists(Path.Combine(Application.persistentDataPath, "gp.txt")))
                {
                    yield return StartCoroutine(ReadFileList());
                }
                else
                {
                    LoadResources();
                }
                SaveDataInLocal();
                OnComplete();
            }
        }
        else
        {
            lastCursor = currentCursor;
            StartCoroutine(GetJsonToListInfo(Jsonkey.headUrl + dict[Jsonkey.endCursor] + Jsonkey.endUrl, OnComplete));
        }
    }

    /// <summary>
    /// 储存jsonInfo 到本地
    /// </summary>
    public void SaveDataInLocal()
    {
        StringBuilder s = new StringBuilder();

        foreach (var item in dic)
        {
            s.AppendLine(item.Value.RawName + "|" + item.Value.thumbnaiUrl + "|" + item.Value.thumbnailLocalUrl + "|" + item.Value.modelUrl + "|" + item.Value.persistentModelLocalUrl + "|" + item.Value.forSale.ToString() + "|" + item.Value.isNew.ToString() + "|" + item.Value.isLike.ToString() + "|" + item.Value.isInStreamingAsset.ToString());
        }
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "gp.txt"), s.ToString());
        SaveTodayTime();
        instance.FirstStart = 10;
    }

    private IEnumerator ReadFileList()
    {
        WWW www = new WWW("file:///" + Path.Combine(Application.persistentDataPath, "gp.txt"));
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            string[] lines = www.text.Replace("\r", string.Empty).Split('\n');
            for (int i = 0; i < lines.Length - 1; i++)
            {
                ItemInfo info = new ItemInfo();
                info.RawName = lines[i].Split('|')[0];
                info.thumbnaiUrl = lines[i].Split('|')[1];
                info.modelUrl = lines[i].Split('|')[3];
                info.forSale = lines[i].Split('|')[5].Equals("True");
                info.isNew = lines[i].Split('|')[6].Equals("True");
                info.isLike = lines[i].Split('|')[7].Equals("True");
                info.isInStreamingAsset = lines[i].Split('|')[8].Equals("True");
                if (File.Exists(Path.Combine(Application.persistentDataPath, "Thumbnail/" + info.RawName)))
                {
                    info.thumbnailLocalUrl = Path.Combine(Application.persistentDataPath, "Thumbnail/") + info.RawName;
                    info.isInStreamingAsset = false;
                    info.isLike = true;
                }
                else if (File.Exists(Path.Combine(Application.temporaryCachePath, "Thumbnail/" + info.RawName)))
                {
                    info.thumbnailLocalUrl = Path.Combine(Application.temporaryCachePath, "Thumbnail/") + info.RawName;
                    info.isInStreamingAsset = false;
                }
                else
                {
                    info.thumbnailLocalUrl = lines[i].Split('|')[2];
                }
                if (File.Exists(Path.Combine(Application.persistentDataPath, "Model/" + info.RawName)))
                {
                    info.persistentModelLocalUrl = Path.Combine(Application.persistentDataPath, "Model/") + info.RawName;
                    info.isInStreamingAsset = false;
                    info.isLike = true;
                }
                else if (File.Exists(Path.Combine(Application.temporaryCachePath, "Model/" + info.RawName)))
                {
                    info.persistentModelLocalUrl = Path.Combine(Application.temporaryCachePath, "Model/") + info.RawName;
                    info.isInStreamingAsset = false;
                }
                else
                {
                    info.persistentModelLocalUrl = lines[i].Split('|')[4];
                }
                if (!dic.ContainsKey(info.RawName))
                {
                    dic.Add(info.RawName, info);
                }
                else
                {
                    dic[info.RawName].thumbnaiUrl = info.thumbnaiUrl;
                    dic[info.RawName].modelUrl = info.modelUrl;
                    dic[info.RawName].thumbnailLocalUrl = info.thumbnailLocalUrl;
                    dic[info.RawName].persistentModelLocalUrl = info.persistentModelLocalUrl;
                    dic[info.RawName].isInStreamingAsset = info.isInStreamingAsset;
                    dic[info.RawName].isLike = info.isLike;
                }
            }
        }
        www.Dispose();
    }

    private static bool IsPlainFileName(string name)
    {
        return !string.IsNullOrEmpty(name)
            && name != "." && name != ".."
            && name == Path.GetFileName(name)
            && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
    }

    private void SaveTodayTime()
    {
        string todayString = DateTime.Today.ToShortDateString();
        PlayerPrefs.SetString("lastShowedDate", todayString);
    }

    public void CopyFile(ItemInfo info, Action<bool> completed)
    {
        string srcName = info.thumbnailLocalUrl;
        string thumbnailFolder = Path.Combine(Application.persistentDataPath, thumbnailFolderName);
        string desName = Path.Combine(thumbnailFolder, info.RawName);
        if (!Directory.Exists(thumbnailFolder))
        {
            Directory.CreateDirectory(thumbnailFolder);
        }
        if (info.isInStreamingAsset)
        {
            File.WriteAllBytes(desName, Resources.Load<Texture2D>("Thumbnail/" + info.RawName).EncodeToJPG());
        }
        else
        {
            if (!File.Exists(desName))
            {
                File.WriteAllBytes(desName, File.ReadAllBytes(srcName));
            }
        }
        StartCoroutine(GetModelFromUrl(info, (bool succeed) =>
        {
            if (succeed)
            {
                if (completed != null)
                {
                    info.isInStreamingAsset = false;
                    info.thumbnailLocalUrl = desName;
                    selectedInfo = info;
                    SaveDataInLocal();
                    completed(true);
                }
            }
            else if (completed != null)
            {
                completed(false);
            }
        }));
    }

    public IEnumerator GetThumbnailFromUrl(ItemInfo info, bool save, Action<Texture2D> onLoadComplete = null)
    {
        if (info.isInStreamingAsset)
        {
            ResourceRequest resource = Resources.LoadAsync("Thumbnail/" + info.RawName);
            onLoadComplete((resource.asset as Texture2D));
        }
        // Has been cached and is not external 
        else if (File.Exists(info.thumbnailLocalUrl))
        {
            WWW localData = new WWW("file:///" + info.thumbnailLocalUrl);
            yield return localData;
            if (string.IsNullOrEmpty(localData.error))
            {
                onLoadComplete(localData.texture);
            }
            else
            {
                Debug.LogError("check local data==" + info.thumbnailLocalUrl);
            }

        }
        else
        {
            WWW www = new WWW(info.thumbnaiUrl);

            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                File.WriteAllBytes(info.thumbnailLocalUrl, www.bytes);
                if (onLoadComplete != null)
                    onLoadComplete(www.texture);
            }
            else
            {
                onLoadComplete(null);
            }
        }
    }

    public IEnumerator GetModelFromUrl(ItemInfo info, Action<bool> onLoadComplete = null)
    {
        string SaveFolder = Path.Combine(Application.persistentDataPath, modelFolderName);
        string SavePath = Path.Combine(SaveFolder, info.RawName);
        if (File.Exists(SavePath))
        {
            info.persistentModelLocalUrl = SavePath;
            selectedInfo = info;
            if (onLoadComplete != null)
                onLoadComplete(true);
            yield break;
        }
        if (info.isInStreamingAsset)
        {
            info.persistentModelLocalUrl = Path.Combine(Application.streamingAssetsPath, modelFolderName) + "/" +
                            info.RawName + ".vox";

            WWW www = new WWW(info.persistentModelLocalUrl);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                File.WriteAllBytes(SavePath, www.bytes);
                info.persistentModelLocalUrl = SavePath;
                selectedInfo = info;
                if (onLoadComplete != null)
                    onLoadComplete(true);
            }
            else
            {
                if (onLoadComplete != null)
                    onLoadComplete(false);
                Debug.LogError(www.error);
            }
        }
        else
        {
            WWW www = new WWW(info.modelUrl);

            float timer = 0f;
            float timeOut = 10;
            bool failed = false;

            //To wait for either downloaded or time out handeled in the if statement
            while (!www.isDone)
            {
                if (timer > timeOut)
                {
                    // We have failed miserably.
                    failed = true;
                    break;
                }
                timer += Time.deltaTime;
                yield return null;
            }

            if (failed || !string.IsNullOrEmpty(www.error))
            {
                if (onLoadComplete != null)
                    onLoadComplete(false);
                www.Dispose();
                yield break;
            }
            File.WriteAllBytes(SavePath, www.bytes);
            info.persistentModelLocalUrl = SavePath;
            selectedInfo = info;
            if (onLoadComplete != null)
                onLoadComplete(true);
        }
    }

    private void CreateFolder()
    {
        string thumbnailFolder = Path.Combine(Application.temporaryCachePath, thumbnailFolderName);
        if (!Directory.Exists(thumbnailFolder))
        {
            Directory.CreateDirectory(thumbnailFolder);
        }
        string modelFolder = Path.Combine(Application.persistentDataPath, modelFolderName);

        if (!Directory.Exists(modelFolder))
        {
            Directory.CreateDirectory(modelFolder);
        }

        thumbnailTempFolder = thumbnailFolder;
        presistentModelFolder = modelFolder;
    }

    public void LoadScene(int index)
    {
        SceneManager.LoadScene(index);
    }

    void OnApplicationFocus(bool focus)
    {
        if (focus)
        {

        }
    }
}
