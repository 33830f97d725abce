/*
 * Runs the store panel. Open shows or hides it and chooses between the free-trial and regular
 * weekly buttons from the week_subscribed preference. BuyProduct and Restore pass through to
 * IAPManager, and ClickDown jumps the content between two scroll offsets.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StoreController : MonoBehaviour {
    public static StoreController instance;
    //动画
    public Animator loadingAimator;
    public RectTransform content;//UI图片
    public GameObject down;//箭头
    /// <summary>
    /// Open does not reset this, so a reopened panel keeps the arrow direction and content offset
    /// from last time.
    /// </summary>
    private bool scrolledDown = false;
    //新增加的按钮
    public GameObject WeekFreeButton;
    public GameObject WeekButton;

	// Use this for initialization
    void Awake()
    {
        // Keeps the first instance as the shared one; later copies stay active but cannot be
        // reached through instance.
        if (instance == null)
        {
            instance = this;
        }
    }
	public void Open(bool open)
    {
        gameObject.SetActive(open);
        // The arrow image is hidden both when opening and when closing.
        down.GetComponent<Image>().enabled = false;
        if (open)
        {
            // Only the exact string "true" counts as subscribed, which shows WeekButton instead of
            // WeekFreeButton.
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
        }
        else//点击return按键的情况
        {
            // Closing also turns off the global loading animation if it is showing.
            if (GobalController.instance.loadingAnimation.activeInHierarchy)
            {
                GobalController.instance.loadingAnimation.SetActive(false);
            }
        }

    }

    //购买
    public void BuyProduct(int productID)
    {
        IAPManager.instance.BuyProduct(productID);
    }
    //恢复
    public void Restore()
    {
        IAPManager.instance.Restore();
    }

    public void ClickDown()
    {
        // Alternates the content between the top and an offset of 1956.6, flipping the arrow
        // vertically each time; scrolledDown records which position is showing.
        if (!scrolledDown)
            {
                down.transform.localScale = new Vector3(1, -1, 0);
                content.anchoredPosition = new Vector2(0, 1956.6f);
            }
        else
            {
                down.transform.localScale = new Vector3(1, 1, 0);
                content.anchoredPosition = new Vector2(0, 0);
            }
            scrolledDown = !scrolledDown;
    }
}
