// Stand-in for the Java side behind UnityEngine.AndroidJavaObject that billing uses: the Unity
// player's current activity, and the ONE store IAP plugin's RequestAdapter, which answers on a later
// frame by message to the GameObject it was made with ("MadOneStoreIAP"): the product info of every
// product the app has in the stand-in ONE store (Stubs.Store); a payment is unpaid (PaymentError)
// unless a test called Stubs.Store.SetPaid; the purchase history is empty (nothing waits to be
// consumed); only a receipt this store issued for a paid purchase verifies.
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Stubs
{
	public class JavaObject
	{
		internal static JavaObject Create(string className, object[] args)
		{
			switch (className)
			{
			case "com.unity3d.player.UnityPlayer": return new JavaObject();
			case "com.onestore.iap.unity.RequestAdapter": return new OneStoreRequestAdapter((string)args[0]);
			}
			return null;
		}

		internal virtual void Call(string methodName, object[] args)
		{
		}

		internal virtual object GetStatic(string fieldName)
		{
			return fieldName == "currentActivity" ? new AndroidJavaObject("android.app.Activity") : null;
		}
	}

	internal class OneStoreRequestAdapter : JavaObject
	{
		private string _gameObject;
		private Dictionary<string, string> _receipts = new Dictionary<string, string>();

		internal OneStoreRequestAdapter(string gameObject)
		{
			_gameObject = gameObject;
		}

		internal override void Call(string methodName, object[] args)
		{
			switch (methodName)
			{
			case "requestProductInfo":
				JsonArray products = new JsonArray();
				foreach (string id in Store.ProductIds(2))
				{
					products.Add(new JsonObject { ["id"] = id, ["name"] = Store.Title(id), ["price"] = (double)Store.Price(id) });
				}
				reply("CommandResponse", new JsonObject { ["result"] = new JsonObject { ["product"] = products } });
				break;
			case "requestPurchaseHistory":
			case "requestCheckPurchasability":
			case "requestChangeProductProperties":
				reply("CommandResponse", new JsonObject { ["result"] = new JsonObject { ["product"] = new JsonArray() } });
				break;
			case "requestPayment":
				string storeProductId = (string)args[1];
				if (!Store.TakePayment(storeProductId))
				{
					reply("PaymentError", new JsonObject { ["code"] = "unpaid", ["message"] = "the purchase was not paid" });
					break;
				}
				string txid = "TX" + (_receipts.Count + 1).ToString(CultureInfo.InvariantCulture);
				_receipts[txid] = storeProductId + ":" + txid;
				reply("PaymentResponse", new JsonObject { ["result"] = new JsonObject { ["txid"] = txid, ["receipt"] = _receipts[txid] } });
				break;
			case "verifyReceipt":
				string receipt;
				if (_receipts.TryGetValue((string)args[1], out receipt) && receipt == (string)args[2])
				{
					reply("ReceiptVerificationResponse", new JsonObject { ["result"] = new JsonObject { ["txid"] = (string)args[1], ["receipt"] = receipt } });
				}
				else
				{
					reply("ReceiptVerificationError", new JsonObject { ["code"] = "invalid", ["message"] = "unknown receipt" });
				}
				break;
			}
		}

		private void reply(string method, JsonObject message)
		{
			string json = message.ToJsonString();
			Later.Run(() => {
				GameObject target = GameObject.Find(_gameObject);
				if (target != null) target.SendMessage(method, json);
			});
		}
	}
}
