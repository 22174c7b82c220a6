/*
 * Loads the Lobby scene and checks its inventory slots, the weapon detail panel, first-start setup
 * and the room list through on-screen text, sprites and saved PlayerPrefs. Slot fetches a named
 * object's MenuItemG so the tests can read its labels and images, and clicks go through Play.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LobbyTests : GameTest
{
    static MenuItemG Slot(string name) => Named(name).GetComponent<MenuItemG>();

    [Fact]
    public void SlotsShowInventoryOrEmptyAndOpenTheirDetails()
    {
        Load("Lobby");
        Assert.Equal("Pistol", Slot("Slot0").ButtonText.text);
        var empty = Slot("Slot2");
        Assert.Equal("Empty", empty.ButtonText.text);
        // An empty slot shows the Empty background sprite and hides its item sprite.
        Assert.Equal("Empty", empty.itembg.sprite.name);
        Assert.False(empty.itemsprite.gameObject.activeSelf);
        Play("click:Slot1");
        var details = Slot("SelectedItem");
        Assert.Equal(new[] { "Sniper Rifle", "Ultra", "Damage: 90" }, new[] { details.ButtonText.text, details.ButtonText2.text, details.ButtonText3.text });
        Assert.Equal("Epic", details.itembg.sprite.name);
    }

    [Fact]
    public void RarityLabelsUnknownRarityAndGreyedMissingItems()
    {
        Load("Lobby");
        // Shows each weapon id 0 to 4 in turn and reads the rarity label, expecting one label per
        // rarity.
        var labels = Enumerable.Range(0, 5).Select(id =>
        {
            WeaponDetails.Show(id, true);
            return Slot("SelectedItem").ButtonText2.text;
        }).ToList();
        Assert.Equal(new[] { "Low", "Medium", "High", "Ultra", "Gold" }, labels);
        ((WeaponItems)Resources.Load("WeaponItems")).Items[0].rarity = "Mythic";
        WeaponDetails.Show(0, false);
        Assert.Equal("Mythic", Slot("SelectedItem").ButtonText2.text);
        Assert.Equal(new Color(0.5f, 0.5f, 0.5f), Slot("SelectedItem").ItemImage.color);
    }

    [Fact]
    public void FirstStartFillsTheInventoryDropsTheBannerAndBackGoesToMenu()
    {
        // Reset so the later assert proves that loading the lobby destroyed the banner.
        AdScript.BannerDestroyed = false;
        Load("Lobby");
        Assert.Equal(MenuScript.FirstStartWeapons, new[] { PlayerPrefs.GetInt("inventory0"), PlayerPrefs.GetInt("inventory1") });
        Assert.True(AdScript.BannerDestroyed);
        Play("click:Back");
        Assert.Equal("Menu", Scene);
    }

    [Fact]
    public void KeptInventoryIsNotRefilled()
    {
        // A saved inventory0 of 4 stops the first-start fill, so slot 1 stays empty.
        PlayerPrefs.SetInt("inventory0", 4);
        Load("Lobby");
        Assert.Equal("Golden Rifle", Slot("Slot0").ButtonText.text);
        Assert.Equal("Empty", Slot("Slot1").ButtonText.text);
    }

    [Fact]
    public void RoomEntryShowsItsNameAndJoiningStartsTheOnlineGame()
    {
        Load("Lobby");
        Assert.Equal("Arena", Text("RoomName"));
        // Joining Arena stores mode 5, loads Game and puts the local player into the room.
        Play("click:Arena");
        Assert.Equal(5, PlayerPrefs.GetInt("Mode"));
        Assert.Equal("Game", Scene);
        Assert.Contains(PhotonNetwork.player, PhotonNetwork.room.players);
    }
}
