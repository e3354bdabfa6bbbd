/*
 * Wraps the paid-shop endpoints: the mobile store item list, the prepare and after-payment calls
 * that carry store purchase data, and buying items or AP. PreparePayment and AfterPayment both add
 * the fixed os_type. Buy and BuyAP reload the player before calling back, and Buy also reloads the
 * inventory, so new balances are in place. Of these calls, only AfterPayment, Buy and BuyAP pass
 * an error callback to the loader.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;
using Jalriren.Core;
using Jalriren.VO;

namespace Jalriren.Proxy {
	public class PaymentShopProxy : BaseProxy {
		//androidとiosで固定値
		private const int os_type = 2;

		public PaymentShopProxy() : base() {

		}

		public void MobileItemList(int kind, Action<List<PowerItemVO>> callback) {
			var json = new JsonData();
			json["kind"] = kind;

			// The reply itself must be an array, because BuildPowerShopItem indexes it directly.
			loader.PostJSON("/api/payment_shops/mobile_item_list.json", json, json2 => {
				callback(BuildPowerShopItem(json2));
			}, null, false);
		}

		private List<PowerItemVO> BuildPowerShopItem(JsonData json) {
			var list = new List<PowerItemVO>();
			for (var i = 0; i < json.Count; i++) {
				var vo = new PowerItemVO();
				json2vo(vo, json[i]);
				list.Add(vo);
			}
			return list;
		}

        /// <summary>
        /// The raw reply is returned unparsed, so the caller reads whatever keys it needs.
        /// </summary>
        public void PreparePayment(int shop_code, int age_type, Action<JsonData> callback) {
			var json = new JsonData();
			json["shop_code"] = shop_code;
			json["age_type"] = age_type;
			json["os_type"] = os_type;

			loader.PostJSON("/api/payment_shops/prepare_payment.json", json, json2 => {
				callback(json2);
			}, null, false);
        }

		public void AfterPayment(string productID, string receipt, string transactionID, string clientVersion, Action<JsonData> callback, AppLoader.ErrorCallback error_callback) {
			var json = new JsonData();
			// The transaction id is sent under the key purchase_token, and the receipt under
			// receipt_data.
			json["purchase_token"] = transactionID;
			json["receipt_data"] = receipt;
			json["product_id"] = productID;
			json["os_type"] = os_type;
			json["client_version"] = clientVersion;

			loader.PostJSON("/api/payment_shops/after_payment.json", json, json2 => {
				callback(json2);
			}, error_callback, false);
		}

        public void Load(Action<List<PaymentShopVO>> callback) {
            loader.GetJSON("/api/payment_shops.json", null, json => {
				var paymentShopVOs = BuildPaymentShopVOs(json);
				callback(paymentShopVOs);
            });
        }

		public void Buy(int payment_master_code, int payment_method, int buy_count, Action<PaymentShopVO> callback, AppLoader.ErrorCallback error_callback = null) {
			var json = new JsonData();
			json["code"] = payment_master_code;
			json["payment_method"] = payment_method;
			json["count"] = buy_count;

			loader.PostJSON("/api/payment_shops/buy_payment_items.json", json, json2 => {
				// The player and then the inventory are reloaded before the VO is built from
				// json2, so the callback sees updated currency and items.
				App.proxy.playerProxy.LoadSelf(() => {
					App.proxy.inventoryProxy.LoadInventory(() => {
						callback(BuildPaymentShopVO(json2));
					});
				});
			}, error_callback);
		}

		public void BuyAP(Action callback, AppLoader.ErrorCallback error_callback = null) {
			var params1 = new Dictionary<string, string> ();

			// The query dictionary is empty, so the GET carries no parameters.
			loader.GetJSON("/api/payment_shops/buy_payment_ap.json", params1, json => {
				App.proxy.playerProxy.LoadSelf(() => {
					callback();
				});
			}, error_callback);
		}

		public void Item(int item_code, Action<PaymentShopVO> callback) {
			var queryParams = new Dictionary<string, string>
			{
				{"code", item_code.ToString()}
			};

			// The item code goes out as a query string, for example item_code 15 becomes code=15.
			loader.GetJSON("/api/payment_shops/item.json", queryParams, json => {
				callback(BuildPaymentShopVO(json));
			});
		}

		public void BuyInformation(Action<BuyInformationVO> callback) {
			loader.GetJSON("/api/payment_shops/buy_information.json", null, json => {
				var vo = new BuyInformationVO();
				json2vo(vo, json);
				callback(vo);
			});
		}

		/// <summary>
		/// Used by Load on the top-level reply array. An empty array gives an empty list.
		/// </summary>
		private List<PaymentShopVO> BuildPaymentShopVOs(JsonData json) {
			var paymentShopVOs = new List<PaymentShopVO>();
			for (var i = 0; i < json.Count; i++) {
				var paymentShopVO = BuildPaymentShopVO(json[i]);
				paymentShopVOs.Add(paymentShopVO);
			}

			return paymentShopVOs;
		}

		/// <summary>
		/// This is a plain json2vo copy, shared by Load, Buy and Item.
		/// </summary>
		private PaymentShopVO BuildPaymentShopVO(JsonData json) {
			var vo = new PaymentShopVO();
			json2vo(vo, json);
			return vo;
		}
	}
}
