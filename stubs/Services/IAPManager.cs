// Stand-in for the billing service: nothing is bought or restored; only a test may make a subscriber.
using System;
using UnityEngine;

public class IAPManager : MonoBehaviour
{
    public static IAPManager instance;
    public Action onRefreshList;
    public bool subscriber;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    public bool IsSubscribeUser()
    {
        return subscriber;
    }

    public void MakeSubscriber()
    {
        subscriber = true;
        if (onRefreshList != null)
        {
            onRefreshList();
        }
    }

    public void BuyProduct(int productID)
    {
        Debug.Log("IAP: product " + productID + " not bought (no billing)");
    }

    public void Restore()
    {
        Debug.Log("IAP: nothing restored (no billing)");
    }
}
