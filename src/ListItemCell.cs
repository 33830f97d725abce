/*
 * Drives one cell of a scrolling catalogue. SetItemInfo picks which badges to show from the item's
 * data, the subscription status and saved unlock flags, then loads a thumbnail either from a local
 * path through WWW or from a URL through SimpleImageDownloader. Both loaders write into one
 * reusable Texture2D. Each compares the URL it was started for with _CurrentRequestedURL, so a
 * cell given another item while a load is in flight ignores the late result. OnClickBtn reads the
 * same badge states to choose between a reward-video dialog, the store or week dialog, or
 * downloading the model and opening the Main scene. OnDestroy raises _DestroyPending and frees the
 * texture so that outstanding download callbacks leave the cell alone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using frame8.ScrollRectItemsAdapter.Util;
using PrineLia;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ListItemCell : ListItemBase
    {
        public RawImage rawImage;

        public GameObject labelSale;
        public GameObject labelNew;
        public GameObject labelVideoUnLock;
        // 请求的图像url，此URL可能在加载结束时过时（此类本身并不会真的发生，但是在GridRS.cs示例中却有意发生）
        string _CurrentRequestedURL;
        bool _DestroyPending; // 一旦设置，OnDestroy被调用后就不会调用byImageDownloader


        // 再次加载此项目时将重用前一次加载的纹理
        Texture2D _RecycledTexture;
        public Texture2D placeHolderTexture;
        /// <summary>
        /// The item last passed to SetItemInfo. OnClickBtn, the reward-video dialog and the
        /// download callback all read it, so those paths expect SetItemInfo to have run first.
        /// </summary>
        ItemInfo _info;
        public Text debugText;
        
        public void SetItemInfo(ItemInfo info)
        {
            
            labelVideoUnLock.SetActive(false);
            if (_RecycledTexture == null)
            {
                _RecycledTexture = new Texture2D(4, 4, TextureFormat.RGB24, false);
            }
        
            _info = info;
            // Subscribers see no sale badge at all. For others the sale badge follows forSale, and
            // a gift item (giftId 1) shows the video-unlock badge until a PlayerPrefs key RawName
            // + "UnLocked" exists, after which its sale badge is hidden. For example, forSale
            // true, giftId 1 and no key show both badges, which OnClickBtn treats as the
            // reward-video case.
            if (!IAPManager.instance.IsSubscribeUser())
            {
                labelSale.SetActive(info.forSale);//目录页的促销标签
                if ((info.giftId == 1) && (!PlayerPrefs.HasKey(info.RawName + "UnLocked")))//第一种情况：上一页不包含看视频解锁，下一页包含视频解锁的场景，且没有解锁
                {
                    labelVideoUnLock.SetActive(true);//视频解锁标签
                }
                else if ((info.giftId == 1) && PlayerPrefs.HasKey(info.RawName + "UnLocked"))
                {
                    labelSale.SetActive(false);//上一页是看视频解锁按键
                }
            }else
            {
                labelSale.SetActive(false);
            }
            
            labelNew.gameObject.SetActive(info.isNew);
            // The placeholder is shown first so a recycled cell does not keep the previous item's
            // picture while the new one loads.
            rawImage.texture = placeHolderTexture;

            bool isLocal = false;
            string url = ResourceUtil.instance.GetThumbnailURL(info, ref isLocal);
            // Recorded before either load starts. Both loaders compare against it when they
            // finish, to drop results for an item this cell no longer shows.
            _CurrentRequestedURL = url;

            if (isLocal)
            {
                StartCoroutine(LoadLocalImg(url));
            }else{
                // Called with defaults, so loadCachedIfAvailable is false and a download is always
                // queued.
                Load(url);
            }
        }

        private IEnumerator LoadLocalImg(string imagePath)
        {
         WWW www = new WWW(imagePath);
		yield return www;
		// A finished load is applied only if it had no error and the cell still wants this path;
		// otherwise the placeholder stays.
		if (string.IsNullOrEmpty(www.error) && _CurrentRequestedURL == imagePath)
		{
			//加载到RawImage
            www.LoadImageIntoTexture (_RecycledTexture);
            rawImage.texture = _RecycledTexture;
			
		}
		www.Dispose();//有引用代码取消资源的引用，所以GC会自动回收

        }

        public void OnClickBtn()
        {

            // While the global BanClick flag is set, taps are ignored entirely.
            if (GobalController.instance.BanClick)
            {
                return;
            }
            else
            {
                // The branch is chosen from the badges SetItemInfo activated, so the labels on
                // screen and the click behaviour stay in step.
                if (labelSale.activeInHierarchy && labelVideoUnLock.activeInHierarchy)//修改：同时出现S+看广告
                {
                    HomeController.instance.OpenRewardVedioDilog(_info, _RecycledTexture, this.gameObject);
                }
                else if(labelSale.gameObject.activeInHierarchy && !labelVideoUnLock.activeInHierarchy)//只有S出现
                {
                    // Only the exact string "true" opens the store; the default "False" and any
                    // other value open the week subscription dialog.
                    if(PlayerPrefs.GetString("week_subscribed", "False") == "true")
                    {
                        HomeController.instance.OnCilckStore();
                    }
                    else
                    {
                        HomeController.instance.OpenWeekDialog();
                    }

                }else
                {
                    // The loading indicator stays up on success because the scene changes. On
                    // failure the callback takes it down before showing the timeout warning.
                    HomeController.instance.Loading(true);
                    StartCoroutine(GobalController.instance.GetModelFromUrl(_info, (bool succeed) =>
                    {
                        if (succeed)
                        {
                            Analytics.CustomEvent("EnterGameScreen", new Dictionary<string, object>
							{
								{ "Tag", "EnterGameScreen" }
							});
                            SceneManager.LoadSceneAsync("Main");
                        }
                        else
                        {
                            HomeController.instance.Loading(false);
                            HomeController.instance.ShowTimeOutWarmming();
                        }
                    }));
                }
            }
           
        }
        /// <summary>
        /// 开始从指定的URL下载位图并将其分配给此实例。波纹管实施明智地重用以前可以重建的Texture2D资源
        /// </summary>
        /// <param name="imageURL">要下载的图像的URL</param>
        /// <param name="loadCachedIfAvailable">如果此实例最近下载了相同的imageURL，并且有一个有效的Texture2D，则不再发出请求，直到新的所需URL不同。 当回收实例（新建或来自视图持有者）时非常有用，在UI中，用户滚动的很快，你刚刚执行了加载URL1请求，当它完成时回收的实例需要URL2，你需要做一个新的请求，然后滚动做，所有向后, 但没有错误。 在这种情况下，请将此参数设置为true。 注意：如果 加载图像是静态的（例如存储在StreamingAssets中的图像，那么您可以调用image=Image.LoadFromStreamingAssets("blabla.png")，或loadCachedIfAvailable=false</param>
        /// <param name="onCompleted">当此调用完成时的回调。 参数：(bool isFromCache, bool isSuccess)。 调用此回调后，仍然可以通过请求下载的Image(URL)获得响应。 默认值：null</param>
        /// <param name="onCanceled">当上一个请求被后续请求取消时回调。 如果loadCachedIfAvailable == true ，在这种情况下，您可以通过为此参数传递一个动作来跟踪取消并防止几个检查的空引用异常，它将在被取消时被调用。 默认值：null</param>
        public void Load(string imageURL, bool loadCachedIfAvailable = false, Action<bool, bool> onCompleted = null, Action onCanceled = null)
        {
            // 如果已经加载了url，只需将缓存的URL分配给这个实例
            if (loadCachedIfAvailable && _CurrentRequestedURL == imageURL && _RecycledTexture)
            {
                // The cached texture is reassigned only if something else, such as the
                // placeholder, replaced it. onCompleted then reports (fromCache true, success
                // true).
                if (_RecycledTexture != rawImage.texture)
                    rawImage.texture = _RecycledTexture;
                if (onCompleted != null)
                    onCompleted(true, true);
            }
            else
            {

                // The request's callbacks capture imageURL, so each one can tell whether it is
                // still the URL this cell wants when the downloader answers.
                var request = new SimpleImageDownloader.Request
                {
                    url = imageURL,
                    onDone = (result) =>
                    {
                        //下载
                        if (_CurrentRequestedURL != imageURL)//下载的时候断网了，用户重新连网，后面的再重新下载
                        {
                            
                            // A result that arrives after the cell moved on is still kept. Its raw
                            // bytes are saved in the temp Thumbnail folder under the URL's file
                            // name without extension, and nothing on screen changes.
                            string rawName = Path.GetFileNameWithoutExtension(imageURL);
							string theChachedFilePath = System.IO.Path.Combine(GPGameHelper.GetFolderInTemp("Thumbnail"), rawName);
							result.WriteAllBytes(theChachedFilePath);

                        }
                        else
                        {
                            // 如果实例已被摧毁且尚未从游泳池回收，则不必担心
                            if (!_DestroyPending && _CurrentRequestedURL == imageURL)
                            {
                                // 为避免一直分配新的Texture2D资源，只有当回收的纹理不准确（没有或分辨率不正确）时，才重用之前创建地纹理，或创建新纹理 

                                Texture2D downloadedTexture;
                                // Loading into the recycled texture avoids allocating a new
                                // Texture2D per item. A new one is created only if the recycled
                                // one is missing.
                                if (_RecycledTexture)
                                {
                                    result.LoadTextureInto(_RecycledTexture);
                                    downloadedTexture = _RecycledTexture;
                                }
                                else
                                    downloadedTexture = result.CreateTextureFromReceivedData();

                                rawImage.texture = downloadedTexture;
                                // Items not in StreamingAssets get their thumbnail re-encoded as
                                // JPG into the temp Thumbnail folder under RawName, written only
                                // if no such file exists yet. StreamingAssets items skip this.
                                if (!_info.isInStreamingAsset)
                                {
                                    string theChachedFilePath = System.IO.Path.Combine(GPGameHelper.GetFolderInTemp("Thumbnail"), _info.RawName);
                                    if (!File.Exists(theChachedFilePath))
                                    {
                                        File.WriteAllBytes(theChachedFilePath, downloadedTexture.EncodeToJPG());
                                    }
                                }


                                if (onCompleted != null)
                                    onCompleted(false, true);
                            }
                            else
                            {
                                // When the cell is destroyed or the URL is stale, the caller
                                // learns of it through onCanceled instead of onCompleted.
                                if (onCanceled != null)
                                    onCanceled();
                            }
                        }

                    },
                    onError = () =>
                    {
                        // Errors follow the same split: destroyed or stale requests report
                        // onCanceled, and a live one reports (false, false).
                        if (_DestroyPending || _CurrentRequestedURL != imageURL)
                        {
                            if (onCanceled != null)
                                onCanceled();
                        }
                        else
                        {
                            if (onCompleted != null)
                                onCompleted(false, false);
                        }
                    }
                };

                //当实例正在被摧毁时，此类的使用者仍然可以获得此类的错误/完成回调，因此他们可以回收它或在对象池中存储一个引用（只要他们不在错误/完成回调中使用它）。取决于他们想让形象持续多久
                SimpleImageDownloader.Instance.Enqueue(request);
            }
        }
        /// <summary>
        /// Can run before queued downloads finish. With the flag raised, their current-URL branches
        /// leave rawImage and the freed texture untouched.
        /// </summary>
        void OnDestroy()
        {

            _DestroyPending = true; // 抑制了错误/完成回调的执行，因为对象已被回收/销毁
            // The texture was made with new Texture2D, which the garbage collector does not free,
            // so it is destroyed along with the cell.
            Destroy(_RecycledTexture);

        }
        public void OnClickWatchRewardVideo()
        {
            // Opens the same dialog as the sale-plus-video case of OnClickBtn, but without the
            // BanClick check.
            HomeController.instance.OpenRewardVedioDilog(_info, _RecycledTexture, this.gameObject);
            
        }
    }
