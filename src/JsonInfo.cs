/*
 * Holds the data shapes for the picture catalogue. JsonInfo wraps one page of ItemInfo records;
 * each record describes one picture with its thumbnail and model locations and its flags. Jsonkey
 * collects the JSON key names and request URL pieces as static strings.
 */
using System.Collections.Generic;

public class JsonInfo
{
    public List<ItemInfo> page;
}

public class ItemInfo
{
    public int id;
    public string RawName;
    /// <summary>
    /// The URL fields default to the text "null" rather than a null reference, so a null check does
    /// not detect an unset URL.
    /// </summary>
    public string thumbnaiUrl = "null";
    public string thumbnailLocalUrl = "null";
    public string modelUrl = "null";
    public string persistentModelLocalUrl = "null";
    public bool forSale;
    public bool isNew;
    public bool isLike;
    public bool isInStreamingAsset;
    public bool isSecondClick;
    public int giftId = -1;          //0:免费页 1：需要观看视频解锁 2：需要购买解锁
}

public class Jsonkey
{
    /// <summary>
    /// headUrl ends with the cursor parameter, so a cursor value goes between headUrl and endUrl.
    /// </summary>
    public static string headUrl = "http://sdk.gpowers.net/services/voxelColoring3D/items?endCursor=";
    public static string hasNext = "hasNext";
    public static string endUrl = "&pageSize=10000&platform=Android";
    public static string endCursor = "endCursor";
    public static string page = "page";
    public static string id = "id";
    public static string picName = "name";
    public static string thumbnailUrl = "thumbnailUrl";
    public static string contentUrl = "contentUrl";

    //新增
    public static string activeTime = "activeTime";
    public static string isPreset = "isPreset";
    public static string forSale = "forSale";
    public static string isNew = "isNew";
    public static string sequence = "sequence";
    public static string owner = "owner";

    public static string giftId = "gift";
}
