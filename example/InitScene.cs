using UnityEngine;
using static SceneKit;

/// <summary>
/// The "Init" scene: Init, DelegateTest, and the managers object (AdManager, ChartBoostManager,
/// IAPManager) that AdManager's DontDestroyOnLoad keeps for the whole run.
/// </summary>
public static class InitScene
{
	public static void Build()
	{
		Add<Init>(Go("Init"));
		Add<DelegateTest>(Go("DelegateTest"));
		GameObject managers = Go("Managers");
		Add<AdManager>(managers, "_noAdsPurchase", Asset<Purchase>("Purchases/NoAds"));
		Add<ChartBoostManager>(managers);
		Add<IAPManager>(managers,
			"_purchases", MenuScene.Purchases("Credits1000", "Credits5000", "Credits20000", "NoAds", "Continue"),
			"_upgradePurchases", MenuScene.Upgrades());
	}
}
