using UnityEngine;

/// <summary>
/// The details panel of a weapon slot.
/// </summary>
public class WeaponDetails : MonoBehaviour
{
    private static WeaponDetails instance;
    public GameObject Panel;
    public MenuItemG Item;

    private void Awake()
    {
        instance = this;
    }

    public static void Show(int id, bool exist)
    {
        instance.Panel.SetActive(true);
        instance.Item.Exist = exist;
        instance.Item.Set(id);
    }
}
