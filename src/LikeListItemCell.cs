/*
 * A cell in the liked-items list. SetItemInfo shows a placeholder, then loads the thumbnail either
 * from a local path through WWW or from the web through SimpleImageDownloader, into one reusable
 * texture. Clicking the cell fetches the model and opens the Main scene. The delete button removes
 * the item from the like list and deletes its saved files, then calls onRefreshList, which the
 * home screen sets so the lists are rebuilt.
 */
using AddComponent;
using frame8.ScrollRectItemsAdapter.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LikeListItemCell : ListItemBase
{
    public RawImage rawImage;
    /// <summary>
    /// This texture is created lazily as 4x4 in SetItemInfo, is resized when an image is loaded
    /// into it, is reused when the cell shows other items, and is destroyed in OnDestroy.
    /// </summary>
    Texture2D _RecycledTexture;

    public delegate void OnRefreshListHandler();
    public OnRefreshListHandler onRefreshList;

    public Texture2D placeHolderTexture;

    ItemInfo _info;

    /// <summary>
    /// Set at request time. Each loader compares its URL against it on completion, so a late result
    /// for an item the cell no longer shows is not displayed.
    /// </summary>
    string _CurrentRequestedURL;
    bool _DestroyPending;

    public void SetItemInfo(ItemInfo info)
    {
        if (_RecycledTexture == null)
        {
            _RecycledTexture = new Texture2D(4, 4);
        }
        _info = info;

        // The placeholder is set first so a recycled cell does not keep showing the previous
        // item's picture while the new one loads.
        rawImage.texture =  placeHolderTexture;

        bool _isLocal = false;
        string cur_thumbnailUrl = ResourceUtil.instance.GetThumbnailURL(info, ref _isLocal);
        _CurrentRequestedURL = cur_thumbnailUrl;

        if (_isLocal)
        {
            StartCoroutine(LoadLocalImg(cur_thumbnailUrl));
            return;
        }

        // Passing false is required here: _CurrentRequestedURL was just set to this URL, so the
        // cache shortcut in Load would match and skip the download.
        Load(cur_thumbnailUrl, false);
    }

    IEnumerator LoadLocalImg(string imagePath)
    {
        WWW www = new WWW(imagePath);

        yield return www;
        // A failed read or a path that is no longer current leaves the placeholder in place.
        if (string.IsNullOrEmpty(www.error) && _CurrentRequestedURL == imagePath)
        {
            www.LoadImageIntoTexture(_RecycledTexture);
            rawImage.texture = _RecycledTexture;
        }

        www.Dispose();
    }

    private static System.Action<bool> loadCallback;

    /// <summary>
    /// Acts only if the name is still in likeList, so a double click does nothing. It saves the
    /// list, deletes the saved .dat progress and persistent thumbnail, then asks the owner to rebuild
    /// the list.
    /// </summary>
    public void OnClickDeleteBtn()
    {
        if (ResourceUtil.instance.likeList.Contains(_info.RawName))
        {
            ResourceUtil.instance.likeList.Remove(_info.RawName);
            ResourceUtil.instance.SaveLike(string.Empty);

            // The progress file is <persistent .pad folder>/<RawName>.dat. The thumbnail below is
            // <persistent Thumbnail folder>/<RawName>, with no extension.
            string paintedDataPath = System.IO.Path.Combine(PrineLia.GPGameHelper.GetFolderInPersist(".pad"), _info.RawName);
            paintedDataPath += ".dat";
            if (System.IO.File.Exists(paintedDataPath))
            {
                System.IO.File.Delete(paintedDataPath);
            }
            string thumPath = System.IO.Path.Combine(PrineLia.GPGameHelper.GetFolderInPersist("Thumbnail"), _info.RawName);

            if (System.IO.File.Exists(thumPath))
            {
                System.IO.File.Delete(thumPath);
            }

            if (onRefreshList != null)
            {
                onRefreshList();
            }
        }
    }

    public void OnClickBtn()
    {
        // Loading(true) also sets BanClick, which blocks other home-screen clicks until the scene
        // loads or the failure branch turns it off again.
        HomeController.instance.Loading(true);
        StartCoroutine(GobalController.instance.GetModelFromUrl(_info, (bool succeed) => {
            if (succeed)
            {
                GobalController.instance.ShowAds();
                UnityEngine.Analytics.Analytics.CustomEvent("EnterGameScreen", new Dictionary<string, object>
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

    /// <summary>
    /// Make a request for a web image, and which will then show itself in us when loaded (in the default raw image that we have)
    /// </summary>
    public void Load(string imageURL, bool loadCachedIfAvailable = true, Action<bool, bool> onCompleted = null, Action onCanceled = null)
    {
        // This shortcut runs only when the same URL is already current and a texture exists. It
        // reports (true, true); a download reports (false, true) and an error (false, false).
        if (loadCachedIfAvailable && _CurrentRequestedURL == imageURL && _RecycledTexture)
        {
            if (_RecycledTexture != rawImage.texture)
            {
                rawImage.texture = _RecycledTexture;
            }
            if (onCompleted != null)
                onCompleted(true, true);
            return;
        }

        var req = new SimpleImageDownloader.Request
        {
            url = imageURL,
            onDone = (result) =>
            {
                // A response whose URL is no longer current is not shown. It is saved to the temp
                // Thumbnail folder under the URL's file name, without extension.
                if (_CurrentRequestedURL != imageURL)
                {
                    var fName = System.IO.Path.GetFileNameWithoutExtension(imageURL);
                    var loacal_temp_path = System.IO.Path.Combine(PrineLia.GPGameHelper.GetFolderInTemp("Thumbnail"), fName);
                    result.WriteAllBytes(loacal_temp_path);
                    return;
                }

                if (!_DestroyPending && _CurrentRequestedURL == imageURL)
                {
                    Texture2D tex;
                    if (_RecycledTexture)
                    {
                        result.LoadTextureInto(_RecycledTexture);
                        tex = _RecycledTexture;
                    }
                    else
                    {
                        tex = result.CreateTextureFromReceivedData();
                    }
                    rawImage.texture = tex;

                    // Downloaded thumbnails that do not come from streaming assets are cached as
                    // JPG in the temp Thumbnail folder under RawName, only once.
                    if (!_info.isInStreamingAsset)
                    {
                        string thumbPath = System.IO.Path.Combine(PrineLia.GPGameHelper.GetFolderInTemp("Thumbnail"), _info.RawName);
                        if (!System.IO.File.Exists(thumbPath))
                        {
                            System.IO.File.WriteAllBytes(thumbPath, tex.EncodeToJPG());
                        }
                    }
                    if (onCompleted != null)
                        onCompleted(false, true);
                }
                else
                {
                    if (onCanceled != null)
                        onCanceled();
                }
            }
            ,
            onError = () =>
            {
                // An error counts as canceled when the cell is being destroyed or has moved on to
                // another URL.
                if (!_DestroyPending && imageURL == _CurrentRequestedURL)
                {
                    if (onCompleted != null)
                        onCompleted(false, false);
                }
                else
                {
                    if (onCanceled != null)
                        onCanceled();
                }
            }
        };
        SimpleImageDownloader.Instance.Enqueue(req);
    }

    private void OnDestroy()
    {
        // This flag sends any download that finishes later to onCanceled, so it does not touch the
        // destroyed texture.
        _DestroyPending = true;
        Destroy(_RecycledTexture);
    }
}
