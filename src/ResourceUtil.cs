using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using MiniJSON;
using UnityEngine;
using PrineLia;
public class ResourceUtil : MonoBehaviour {
	public static ResourceUtil instance;
	public bool hasNextPage = false;
	public delegate void OnRemoteListLoadedHandler();
	public OnRemoteListLoadedHandler onRemoteListLoaded;
	public OnRemoteListLoadedHandler onRemoteTagListLoaded;
	public Dictionary<string, Texture2D> thumbnailCache = new Dictionary<string, Texture2D> ();
	public List<ItemInfo> itemList = new List<ItemInfo>();
	public List<string> tagItemList = new List<string>();
	public List<string> likeList = new List<string>();
	private string lastCursor = string.Empty;
	public bool netInfoLoaded = false; //表示已经下载了网络list列表

	public ItemInfo _bannerItemInfo;

	private string FILEPREFIX = string.Empty;
	private string STREAMASSET_PREFIX = string.Empty;

	void Awake(){
		#if UNITY_ANDROID
		FILEPREFIX = "file://";
		STREAMASSET_PREFIX = string.Empty;
		#elif UNITY_IPHONE
		FILEPREFIX = "file://";
		STREAMASSET_PREFIX = string.Empty;
		#endif

		if(instance == null){
			instance = this;
			DontDestroyOnLoad(gameObject);
		}else if(instance != this){
			Destroy(gameObject);
		}
	}

	public void SaveLike(string likeName=""){
		if(!string.IsNullOrEmpty(likeName)&&likeList.IndexOf(likeName)==-1){
			likeList.Insert(0,likeName);
		}
		string _likeFilePath = Path.Combine(Application.persistentDataPath,".like");
		// Liked names of items not listed yet (the remote list not loaded) are kept.
		List<string> _lines = new List<string>(likeList);
		if(File.Exists(_likeFilePath)){
			foreach (string _name in File.ReadAllLines(_likeFilePath)) {
				if(_lines.IndexOf(_name)==-1 && itemList.Find(_item=>_item.RawName==_name)==null){
					_lines.Add(_name);
				}
			}
		}
		File.WriteAllLines(_likeFilePath, _lines.ToArray());
	}

	/// <summary>
	/// 加载喜欢的list
	/// </summary>
	public void LoadLikeList(){
		likeList.Clear();
		string _likeFilePath = Path.Combine(Application.persistentDataPath,".like");
		if(File.Exists(_likeFilePath)){
			string[] likeArray = File.ReadAllLines(_likeFilePath);
			for (int i = 0; i < likeArray.Length; i++) {
				ItemInfo _info = instance.itemList.Find(_item=>_item.RawName==likeArray[i]);
				if(_info!=null){
					likeList.Add (likeArray[i]);
				}
			}
		}
	}

	/// <summary>
	/// init local file infomation, must call before everything else
	/// </summary>
	public void LoadLocalFileList(){
		TextAsset _textAsset = Resources.Load ("LocalFileList") as TextAsset;
		if (!_textAsset) {
			return;
		}
		string[] retArray = _textAsset.text.Replace ("\r", string.Empty).Split ('\n');
        for (int i = 0; i < retArray.Length; ++i) {
			if (string.IsNullOrEmpty (retArray [i])) {
				continue;
			}
			string[] _info = retArray [i].Split ('|');
        	ItemInfo _itemInfo = new ItemInfo ();
			_itemInfo.RawName = _info [0];
			_itemInfo.thumbnaiUrl = _info [1];
			_itemInfo.modelUrl = _info [3];
			_itemInfo.forSale = _info [5].Equals ("True");
			_itemInfo.isNew = _info[6].Equals ("True");
			_itemInfo.isLike = _info [7].Equals ("True");
			_itemInfo.isInStreamingAsset = true;

			_itemInfo.giftId = -1;
            itemList.Add (_itemInfo);

        }
		
		LoadLocalTaglist ();
		LoadLikeList ();
    }

	private void LoadLocalTaglist(){
		tagItemList.Clear ();
		TextAsset _textAsset = Resources.Load ("TagList") as TextAsset;
		if (!_textAsset) {
			return;
		}
		string[] retArray = _textAsset.text.Replace ("\r", string.Empty).Split ('\n');
		for (int i = 0; i < retArray.Length; ++i) {
			if (string.IsNullOrEmpty (retArray [i])) {
				continue;
			}
			if (retArray [i].StartsWith ("[tag]")) {
				continue;
			}
			ItemInfo _info = instance.itemList.Find(_item=>_item.RawName==retArray[i]);
			if(_info!=null){
				tagItemList.Add (retArray[i]);
			}
		}
	}

	private void LoadRemoteTaglist(){

		LoadLocalTaglist ();

	}

	/// <summary>
	/// init remote file infomation, must call after init local file information
	/// </summary>
	public void LoadRemoteFileList(System.Action callback=null){
		string url = Jsonkey.headUrl + lastCursor + Jsonkey.endUrl;
		StartCoroutine (LoadRemoteFileListRoutine (url,callback));
	}

	IEnumerator LoadRemoteFileListRoutine(string remoteURL,System.Action callback){
		WWW www = new WWW (remoteURL);
		yield return www;
		string _jsonData = string.Empty;
		string _lastJson = Path.Combine (Application.temporaryCachePath, ".lastRemoteJson");

		if(!string.IsNullOrEmpty(www.error)){
			www.Dispose();
			// The cache serves only the first page; a further page would add its items again.
			if(string.IsNullOrEmpty(lastCursor) && File.Exists(_lastJson)){
				_jsonData = File.ReadAllText (_lastJson);
			}else{
				yield break;
			}
		}else{ 
			_jsonData = www.text;
			www.Dispose();
			File.WriteAllText (_lastJson, _jsonData);
		}

		List<ItemInfo> tempList = new List<ItemInfo> ();

		Dictionary<string,object> dict = Json.Deserialize (_jsonData) as Dictionary<string,object>;
		List<object> listInfo = dict[Jsonkey.page] as List<object>;
		foreach (object obj in listInfo) {
			Dictionary<string, object> item = obj as Dictionary<string, object>;
			ItemInfo _itemInfo = new ItemInfo ();

			_itemInfo.id = int.Parse (item [Jsonkey.id].ToString ());
			_itemInfo.RawName = item [Jsonkey.picName] as string;
			_itemInfo.thumbnaiUrl = item [Jsonkey.thumbnailUrl] as string;
			_itemInfo.thumbnailLocalUrl = string.Empty;
			_itemInfo.modelUrl = item [Jsonkey.contentUrl] as string;
			_itemInfo.persistentModelLocalUrl = string.Empty;
			_itemInfo.forSale = (bool)item [Jsonkey.forSale];
			_itemInfo.isNew = (bool)item [Jsonkey.isNew];
			_itemInfo.isInStreamingAsset = false;

			_itemInfo.giftId = int.Parse (item [Jsonkey.giftId].ToString());

			tempList.Add (_itemInfo);
		}

		lastCursor = dict [Jsonkey.endCursor] as string;
		hasNextPage = (bool)dict [Jsonkey.hasNext];

		if (null != onRemoteListLoaded && tempList.Count > 0) {
			_bannerItemInfo = tempList.Find (x => x.giftId == 1 && x.isNew);
			if (_bannerItemInfo != null && PlayerPrefs.HasKey(_bannerItemInfo.RawName + "UnLocked")) {
				_bannerItemInfo = null;
			}
			itemList.InsertRange (0, tempList);
			LoadLikeList ();
			LoadRemoteTaglist ();
			onRemoteListLoaded ();
			netInfoLoaded = true;

		}
		if (callback != null) {
			callback ();
		}

	}



	/// <summary>
	/// 得到缩略图URL
	/// </summary> 
	public string GetThumbnailURL(ItemInfo info, ref bool isLocal){
		string _url = string.Empty;
		//如果是喜欢的则取本地的缓存缩略图（ps：无论是远程还是本地资源都需要缓存一次）
		if(likeList.IndexOf(info.RawName) > -1){
			_url = Path.Combine (GPGameHelper.GetFolderInPersist("Thumbnail"), info.RawName);
			if(File.Exists(_url)){
				isLocal = true;
				return FILEPREFIX + _url;
			}
		}
		if (info.isInStreamingAsset) {
			isLocal = true;
			_url = STREAMASSET_PREFIX + Path.Combine (Application.streamingAssetsPath, "Thumbnail/" + info.RawName + ".jpg");
		} else {
			string _tempUrl = Path.Combine (GPGameHelper.GetFolderInTemp("Thumbnail"),info.RawName);
			if (File.Exists (_tempUrl)) {
				isLocal = true;
				_url = FILEPREFIX + _tempUrl;
			} else {
				isLocal = false;
				_url = info.thumbnaiUrl;
			}
		}
		return _url;
	}
}
