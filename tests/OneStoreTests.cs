/*
 * Runs the game as a ONE store build. The constructor sets the static
 * globalGameData.madIapStoreType before the base constructor loads the scenes, and Dispose puts
 * GOOGLE back so that the setting does not carry into later tests. One test buys cash through the
 * shop button, and the other loads a product list through MadIAP.initProducts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>A ONE store build (globalGameData.madIapStoreType): billing goes through the game's own MadOneStoreIAP.</summary>
public class OneStoreTests : InTheGame
{
	/// <summary>
	/// OneStoreBuild is evaluated as the base constructor's argument, so the store type is set
	/// before the title loads; it returns true so that the game is entered.
	/// </summary>
	public OneStoreTests() : base(OneStoreBuild()) { }

	static bool OneStoreBuild()
	{
		globalGameData.madIapStoreType = MadIAP.StoreType.ONESTORE;
		return true;
	}

	public override void Dispose()
	{
		globalGameData.madIapStoreType = MadIAP.StoreType.GOOGLE;
		base.Dispose();
	}

	[Fact]
	public void AOneStorePurchaseIsUnpaidUntilTheStoreIsPaidAndItsReceiptVerifies() {
		// ONE store's price, as MadOneStoreIAP reads it from the product info (Google Play's would be "₩5,000")
		Assert.Equal("5000", Label("/root/UI Root/uiCamera/main/ui/shopPanel/shopScroll/shop8/btn/value"));
		int cash = User["cash"].AsInt;
		Commands.Run("click gameMgr cashIAPBtn1");
		Engine.Run(0.2f);
		Assert.Equal(cash, User["cash"].AsInt);
		// An unpaid purchase leaves the cash as it was and shows the iapFail string.
		Assert.Equal(stringMgr.instance.getJsonToStringData("iapFail"), SystemMessage);

		// This is the ONE store id that the next test gives cash1. Once it is paid, the same
		// button adds 60 cash.
		Stubs.Store.SetPaid("0910064518");
		Commands.Run("click gameMgr cashIAPBtn1");
		Engine.Run(0.2f);
		Assert.Equal(cash + 60, User["cash"].AsInt);
	}

	[Fact]
	public void StoreProductsTheShopTableLacksAreLeftOutAndTheRestLoad() {
		MadIAP.PurchaseProductInfo info = new MadIAP.PurchaseProductInfo(ProductType.Consumable);
		info.addProductInfo("cash1", "0910064518", MadIAP.StoreType.ONESTORE);
		bool? loaded = null;
		MadIAP.instance.initProducts(MadIAP.StoreType.ONESTORE, new Dictionary<ProductType, MadIAP.PurchaseProductInfo> { { ProductType.Consumable, info } }, ok => loaded = ok, null);
		Engine.Run(0.2f);
		Assert.True(loaded);
		// Only cash1 was described, so it is the one id listed.
		Assert.Equal(new[] { "cash1" }, MadIAP.instance.getProductIdList());
	}
}
