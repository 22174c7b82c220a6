/*
 * Loads the Menu scene and checks the game-mode selector, the record text, the ad buttons, the
 * support label and the in-app purchase flow. The purchase tests read product ids from IAPManager,
 * the calls recorded on AndroidJavaClass and IAPHelper's Committed list. They feed success,
 * restore and processing callbacks straight into the manager to see which products stay purchased.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void FirstLaunchShowsModeOneAndItsName()
    {
        Load("Menu");
        // With nothing saved, the menu picks mode 1 and shows the Mode1 object, and Named finds no
        // Mode0.
        Assert.Equal(1, PlayerPrefs.GetInt("Mode"));
        Assert.Equal("模式: 大乱战", Text("GameModeText"));
        Assert.True(Named("Mode1").activeSelf);
        Assert.Null(Named("Mode0"));
    }

    [Fact]
    public void RecordShownOnlyForModesThatKeepOne()
    {
        SaveSystem.SetInt("infinityrecord", 7);
        // Started with 3 and a saved record of 7, the menu shows the record line, and it still
        // shows after one click moves to the next mode.
        Load("Menu", 3);
        Assert.Equal("记录: 7 击败", Text("RecordText"));
        Play("click:Mode");
        Assert.Equal("模式: 建筑", Text("GameModeText"));
        Assert.Equal("记录: 7 击败", Text("RecordText"));
    }

    [Fact]
    public void NextModeCyclesSkippingTwoAndFiveAndIsKept()
    {
        Load("Menu", 0);
        var modes = new List<int>();
        for (int i = 0; i < 4; i++)
        {
            Play("click:Mode");
            modes.Add(PlayerPrefs.GetInt("Mode"));
        }
        // From mode 0 the cycle runs 1, 3, 4 and back to 0, never landing on 2 or 5, and each step
        // is saved to the PlayerPrefs key Mode.
        Assert.Equal(new[] { 1, 3, 4, 0 }, modes);
        Assert.True(Named("Mode0").activeSelf);
    }

    [Fact]
    public void AdButtonsFoundByNameShowTheirSlots()
    {
        Load("Menu");
        // Buttons are clicked by object name: Get More and Daily reward each show ad slot 2, and
        // Start shows slot 5 before Game loads.
        Play("click:Get More", "click:Daily reward", "click:Start");
        Assert.Equal(new[] { 2, 2, 5 }, GGManager.Shown);
        Assert.Equal("Game", Scene);
    }

    [Fact]
    public void SupportLabelSitsLeftOfStart()
    {
        Load("Menu");
        // Named finds the object called Text, which the menu places under Canvas to the left of
        // Start.
        var label = Named("Text");
        Assert.Equal("Canvas", label.transform.parent.name);
        Assert.Equal(new Vector3(-200, -300, 0), label.transform.localPosition);
        Assert.Equal(new Vector2(300, 200), label.GetComponent<RectTransform>().sizeDelta);
        Assert.Equal("客服QQ:100000001", label.GetComponent<Text>().text);
    }

    [Fact]
    public void PurchasesSetUpWithIdsPrefixedFromTheBundleAndRestoreAsked()
    {
        Load("Menu");
        // Each hidenId is the bundle prefix plus the product id, and loading the menu also asks
        // the billing plug-in to restore purchases.
        Assert.Equal(new[] { "example.battleroyale.noads", "example.battleroyale.coins" }, Find<IAPManager>().myProducts.Select(p => p.hidenId));
        Assert.Contains("restorePurchase()", AndroidJavaClass.Calls);
    }

    [Fact]
    public void CustomPrefixReplacesTheBundlePrefix()
    {
        IAPManager iap = null;
        Level(() =>
        {
            iap = new GameObject("IAP").AddComponent<IAPManager>();
            // A customPrefix replaces the bundle prefix, giving shop.gems.
            iap.myProducts = new[] { new IAPManager.MyProduct { id = "gems", customPrefix = "shop." } };
        });
        Assert.Equal("shop.gems", iap.myProducts[0].hidenId);
    }

    [Fact]
    public void BuyAsksTheBillingPlugInWhichAnswersUnpaid()
    {
        Load("Menu");
        // The purchase call is recorded with the full id, and noads stays unbought because no
        // success is reported back.
        Play("click:Buy noads");
        Assert.Contains("purchaseProduct(example.battleroyale.noads)", AndroidJavaClass.Calls);
        Assert.False(IAPManager.GetProduct("noads").isPurchased);
    }

    [Fact]
    public void BuyIsRefusedWhenTheFlowIsOffAndWhenAlreadyBought()
    {
        Load("Menu");
        // With AllowIAP off the coins buy is refused, and with it back on a saved noads of 1
        // refuses that buy, so neither click produces a purchaseProduct call.
        IAPHelper.inst.AllowIAP = false;
        Play("click:Buy coins");
        IAPHelper.inst.AllowIAP = true;
        SaveSystem.SetInt("noads", 1);
        Play("click:Buy noads");
        Assert.DoesNotContain(AndroidJavaClass.Calls, c => c.StartsWith("purchaseProduct"));
    }

    [Fact]
    public void ReportedPurchaseKeepsNonConsumablesAndTellsTheServer()
    {
        Load("Menu");
        var iap = Find<IAPManager>();
        var values = new List<int>();
        // Each product's OnPurchase listener records the value it passes: 1 for noads and 500 for
        // coins.
        foreach (var p in iap.myProducts) p.OnPurchase.AddListener(values.Add);
        iap.OnPurchaseSuccess("example.battleroyale.noads");
        iap.OnPurchaseSuccess("example.battleroyale.coins");
        // noads stays purchased but coins does not; both ids are committed to IAPHelper and the
        // plug-in is told the purchase was handled.
        Assert.True(IAPManager.GetProduct("noads").isPurchased);
        Assert.False(IAPManager.GetProduct("coins").isPurchased);
        Assert.Equal(new[] { 1, 500 }, values);
        Assert.Equal(new[] { "example.battleroyale.noads", "example.battleroyale.coins" }, IAPHelper.inst.Committed);
        Assert.Contains("purchaseNotifiedCallback()", AndroidJavaClass.Calls);
    }

    [Fact]
    public void RestoredAndProcessedPurchasesAreKept()
    {
        Load("Menu");
        var iap = Find<IAPManager>();
        iap.OnRestorePurchase("example.battleroyale.noads");
        Assert.True(IAPManager.GetProduct("noads").isPurchased);
        var coins = new Product { definition = new ProductDefinition { id = "example.battleroyale.coins" } };
        // ProcessPurchase with the coins id returns Complete and records that product as
        // lastPurchase without marking it purchased.
        Assert.Equal(PurchaseProcessingResult.Complete, iap.ProcessPurchase(new PurchaseEventArgs(coins)));
        Assert.Same(IAPManager.GetProduct("coins"), IAPManager.lastPurchase);
        Assert.False(IAPManager.GetProduct("coins").isPurchased);
    }

    [Fact]
    public void RestoreButtonReachesTheManagerAndFindsNothingOwned()
    {
        Load("Menu");
        // Clicking Restore leaves the scene's manager as the static INSTANCE, and with nothing
        // owned noads stays unbought.
        Find<Restore>().Click();
        Assert.Same(Find<IAPManager>(), IAPManager.INSTANCE);
        Assert.False(IAPManager.GetProduct("noads").isPurchased);
    }
}
