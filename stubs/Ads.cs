// Stand-in for the ad services (not rebuilt): no ad is ever loaded; each keeps what it was asked.
using System.Collections.Generic;

public static class GGManager
{
    public static readonly List<int> Shown = new List<int>();
    public static int Asked;
    public static void getwudian() => Asked++;
    public static void showAD(int slot) => Shown.Add(slot);
}

public class MyAdsManager
{
    public static readonly MyAdsManager Instance = new MyAdsManager();
    public bool IsAdsAvailable() => false;
}

public static class AdScript
{
    public static bool BannerDestroyed;
    public static void DestroyBanner() => BannerDestroyed = true;
}
