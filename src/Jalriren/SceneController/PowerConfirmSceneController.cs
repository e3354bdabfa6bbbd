/*
 * Gates the paid-item shop behind an age choice and prepares Google Play billing. Load asks the
 * server for the item list of the given kind, then loads this scene and passes the kind and the
 * list to Init. Init opens the age dialog and starts the billing setup coroutine. Each age button
 * stores _age_type. The two restricted choices open a second dialog: its yes button forwards the
 * stored type and the list to the PowerShop scene, and its no button returns to the shop menu. The
 * unrestricted choice goes straight to PowerShop.
 */
using UnityEngine;
using System.Collections;
using Jalriren.Core;
using UnityEngine.UI;
using System.Collections.Generic;
using Jalriren.VO;
using Jalriren.Util;
using LitJson;
using UniLinq;


namespace Jalriren.SceneController{

	public class PowerConfirmSceneController : SceneControllerBase {

		//一番最初の出る年齢選択用のボタン
		public Button button1;
		public Button button2;
		public Button button3;

		//その後発生するダイアロがのボタン
		public Button yesButton;
		public Button noButton;

		//表示されるダイアログ
		public GameObject firstDialog;
		public GameObject secondDialog;

		private List<PowerItemVO> _vos;
		private int _kind; //購入する種類 課金か式姫購入か

		//年齢による制限の選択
		private const int AGE_TYPE_NO_RESTRICTED = 0;		//制限無し
		private const int AGE_TYPE_UNDER16 = 1;				//16歳未満の制限
		private const int AGE_TYPE_UNDER20 = 2;				//20歳未満の制限
		/// <summary>
		/// Holds the AGE_TYPE constant set by the last age button pressed; OnClickYesButton
		/// forwards whatever value is stored here, so the second dialog must only open after an age
		/// button has set it.
		/// </summary>
		private int _age_type;	//choice age type

		//シーン名取得
		public override string sceneName {
			get {
				return "PowerConfirm";
			}
		}

		//シーンロード　kindの値を元に課金ポイントを購入するか式姫を購入するかを決める
		public static void Load(int kind) {
			// The scene load waits for the item list response, so Init always receives the fetched
			// list together with the kind that requested it.
			App.proxy.paymentShopProxy.MobileItemList (kind, 
			(List<PowerItemVO> vos) => {
				SceneLoader.Instance.LoadSceneAsync("PowerConfirm", (c) => {
					((PowerConfirmSceneController)c).Init(kind, vos);
				}); 				
			});						
		}

		//Awakeでボタンのリスナー登録
		protected override void Awake(){
			base.Awake();
			// The return button goes back to the shop menu.
			this.onReturnButtonClickDefault = ShopMenuSceneController.Load;
			button1.onClick.AddListener(OnClickConfirmUnder15);//15歳未満ボタンクリック
			button2.onClick.AddListener(OnClickConfirmUnder20);//20歳未満ボタンクリック
			button3.onClick.AddListener(OnClickConfirmNoRestricted);//利用制限無しボタンのクリック

			yesButton.onClick.AddListener(OnClickYesButton);
			noButton.onClick.AddListener(OnClickNoButton);
		}

		//シーンにに渡された値を取得
		public void Init(int kind, List<PowerItemVO> vos) {
			_kind = kind;
			_vos = vos;

			//year confirm dialog
			firstDialog.SetActive(true);  //call pre choice window

			//AndroidのInAppBillingの初期化
			StartCoroutine(InitForAndroid(vos));
		}
			
		//Androidのインアプリ課金設定
		private IEnumerator InitForAndroid(List<PowerItemVO> vos) {
			//ライセンス暗号キー
			string key = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

			// The list is passed to the billing listener before anything else, so the listener
			// holds the current items whether or not billing is already running.
			GameObject InAppBillingGO = App.Instance.FindDeep("InAppBilling", true);
			InAppBillingGO.GetComponent<Prime31.AppIABEventListener>().SetPowerItemVOList(vos);

			// The first visit activates and initialises billing. Later visits find the object
			// already active and only refresh inventory for the current products.
			if (InAppBillingGO.activeSelf == false) {
	
				// Keeps the Prime31 manager object alive across scene loads, because this scene is
				// replaced by PowerShop before any purchase is made.
				DontDestroyOnLoad (Prime31.AbstractManager.getPrime31ManagerGameObject ());
				InAppBillingGO.SetActive (true);
				// must wait 1 frame for managers to init properly
				yield return null;	
	
				Prime31.GoogleIAB.init(key);
				
				yield return null;
				
			} else {
				// Queries inventory using every item's Android product id; for example, three
				// items give a three-element id array.
				Prime31.GoogleIAB.queryInventory (vos.Select (vo => vo.android_product_id).ToArray());
			}
		}

		//年齢制限に対する各ボタンクリック処理
		private void OnClickConfirmUnder15()
		{
			_age_type = AGE_TYPE_UNDER16;
			secondDialog.SetActive(true); //次のダイアログを表示
		}

		private void OnClickConfirmUnder20()
		{
			_age_type = AGE_TYPE_UNDER20;
			secondDialog.SetActive(true); //次のダイアログを表示
		}
		private void OnClickConfirmNoRestricted()
		{
			_age_type = AGE_TYPE_NO_RESTRICTED;
			//神力ポイント購入画面へ遷移
			PowerShopSceneController.Load(_vos, _age_type);
		}

		//yesボタンクリック処理
		private void OnClickYesButton()
		{
			//神力ポイント購入画面へ遷移
			PowerShopSceneController.Load(_vos, _age_type);

			// first dialog
			secondDialog.SetActive(false);
		}
		//notボタンクリック処理
		private void OnClickNoButton()
		{
			//ショップのトップ画面へ移動
			ShopMenuSceneController.Load();

			// first dialog
			secondDialog.SetActive(false);
		}
	}
}
