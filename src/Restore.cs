/*
 * Button handler that forwards a click to IAPManager.RestorePurchase.
 */
using UnityEngine;

public class Restore : MonoBehaviour
{
    public void Click()
    {
        IAPManager.INSTANCE.RestorePurchase();
    }
}
