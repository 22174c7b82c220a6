using System;
using UnityEngine;

public enum WeaponType
{
    Pistol,
    Rifle,
    Shotgun,
    Sniper,
    ChainSaw
}

[Serializable]
public class Item
{
    public string name;
    public string replacedName;
    public string rarity;
    public int damage;
    public WeaponType type;
    public GameObject prefab;
    public Sprite sprite;
}

/// <summary>
/// Every weapon of the game; ItemBgs[0] is the empty slot's background, then one per rarity.
/// </summary>
public class WeaponItems : ScriptableObject
{
    private static readonly string[] rarities = { "Common", "Uncommon", "Rare", "Epic", "Legendary" };

    public Item[] Items;
    public Sprite[] ItemBgs;

    public Sprite GetItemBG(int id)
    {
        return ItemBgs[Array.IndexOf(rarities, Items[id].rarity) + 1];
    }

    public Sprite GetItemSprite(int id)
    {
        return Items[id].sprite;
    }
}
