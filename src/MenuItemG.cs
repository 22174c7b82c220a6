/*
 * Shows one weapon slot, using an item table loaded from Resources into a static field that all
 * slots share. OnEnable loads the table once and, for inventory slots, reads the saved item id for
 * this slot's index. Set fills the images and labels, and Select opens the details for the shown
 * id.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuItemG : MonoBehaviour
{
    public int index = 0;
    public bool SelectItem = false;
    private int sid = 0;
    private static WeaponItems weaponItems;
    public Image ItemImage;
    public Color notExistColor;
    public Image itembg;
    public Image itemsprite;

    public bool Exist = true;

    public Text ButtonText;
    public Text ButtonText2;
    public Text ButtonText3;

    /// <summary>
    /// -1 means an empty slot; any other id indexes weaponItems.Items, so an OnEnable must already
    /// have loaded weaponItems.
    /// </summary>
    public void Set(int id)
    {
        sid = id;
        if (id == -1)
        {
            itembg.GetComponent<Image>().sprite = weaponItems.ItemBgs[0];
            itemsprite.gameObject.SetActive(false);
            ButtonText.text = "Empty";
        }
        else
        {
            // The dim color is applied only when the item is missing and is never reset here.
            if (!Exist)
            {
                ItemImage.color = notExistColor;
            }
            var item = weaponItems.Items[id];
            itembg.sprite = weaponItems.GetItemBG(id);
            itemsprite.gameObject.SetActive(true);
            itemsprite.sprite = weaponItems.GetItemSprite(id);
            ButtonText.text = item.replacedName;
            if (SelectItem)
            {
                var s = item.rarity;
                // Known rarities get a display label; any other string is shown unchanged.
                switch (s)
                {
                    case "Common": s = "Low"; break;
                    case "Uncommon": s = "Medium"; break;
                    case "Rare": s = "High"; break;
                    case "Epic": s = "Ultra"; break;
                    case "Legendary": s = "Gold"; break;
                    default:
                        break;
                }
                ButtonText2.text = s;
                ButtonText3.text = "Damage: " + item.damage;
            }
        }
    }

    void OnEnable()
    {
        if (!weaponItems)
        {
            weaponItems = Resources.Load("WeaponItems") as WeaponItems;
        }
        if (!SelectItem)
        {
            int i = PlayerPrefs.GetInt("inventory" + index, -1);
            Set(i);
        }
    }

    public void Select()
    {
        WeaponDetails.Show(sid, Exist);
    }
}
