/*
 * Drives a step-by-step tutorial overlay. execStep reads the player's stored client_tutorial_step
 * and checks that the loaded scene matches that step or the one before it. stepPlay then
 * instantiates Resources prefabs named Tutorial_{step}_{subStep} under the step panel. For
 * multi-page steps it wires a full-screen button that advances _subStep through
 * onClickSubStepPanel until an end value is reached. The solo-battle path instead toggles existing
 * children named TutorialSoloBattle_{step}_{subStep}, and LoadSceneByStep picks the scene to open
 * after login from tutorial_step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.SceneController;

namespace Jalriren.Core
{
	public class TutorialManager : MonoBehaviour {

		/// <summary>チュートリアル終了ステップ</summary>
        public static int END_STEP = 99;
        /// <summary>
        /// Story codes for PlayTutorialStorySceneController.Load; LoadSceneByStep plays
        /// TUTORIAL_STORY_CODE for step 0.
        /// </summary>
        public static int OPENING_STORY_CODE = 100; 
        public static int TUTORIAL_STORY_CODE = 101;

		/// <summary>「画面タッチをブロック」パネルのゲームオブジェクト</summary>
		[SerializeField]
		GameObject _notTouchModalGO;

		/// <summary>「ステップ進行」パネルのゲームオブジェクト</summary>
		[SerializeField]
		GameObject _tutorialStepPanelGO;

		/// <summary>「サブステップ進行」（敵攻撃などの一定間隔を待つ時）パネルのゲームオブジェクト</summary>
		[SerializeField]
		GameObject _tutorialSubStepPanelGO;

		/// <summary>ダミー画像表示エリアのゲームオブジェクト</summary>
		[SerializeField]
		GameObject _dummyPanelGO;

		/// <summary>
		/// Filled on first access to Instance and then reused, so the hierarchy search in the
		/// getter runs only once.
		/// </summary>
		private static TutorialManager _instance = null;

		/// <summary>
		/// The step actually being shown, which is one less than the stored step when execStep
		/// falls back to the previous scene.
		/// </summary>
		private int _step;

		/// <summary>
		/// Page counter within the current step; it is part of every prefab path and child name
		/// looked up, and each step resets it to 0.
		/// </summary>
		private int _subStep = 1;

		public static TutorialManager Instance {
			get {
				if( _instance == null) {
					_instance = App.Instance.FindDeep("TutorialManager", true).GetComponent<TutorialManager>();
				}
				return _instance;
			}
		}

		/// <summary>step対応シーン名リスト</summary>
		Dictionary<int, string> TUTORIAL_SCENE_NAME = new Dictionary<int, string> {
			{0,"MainMenu"},
			{1,"MainMenu"},
			{2,"SoloBattleRegionList"},
			{3,"SoloBattleAreaList"},
			{4,"PlayerRentalList"},
			{5,"SelectParty"},
			{6,"TutorialSoloBattle"},
			{7,"ExpeditionResultExp"},
			{8,"ExpeditionResultDrop"},
			{9,"FriendApplication"},
			{10,"MainMenu"},
			{11,"SummonIntroduction"},
			{12,"SelectList"},
			{13,"SelectSummon"},
			{14,"SelectList"},
			{15,"SelectList"},
			{16,"PartyList"},
			{17,"PartyUnitSelect"},
			{18,"PartyList"},
			{19,"ActiveAbilityChange"},
			{20,"ActiveAbilityChange"},
			{21,"ActiveAbilityChange"},
			{22,"MainMenu"}
		};

		/// <summary>タッチ可否設定処理</summary>
		/// <param name="isSet"></param>
		public void setNotTouchModal(bool isSet) {
			_notTouchModalGO.SetActive(isSet);
		}

		/// <summary>step 対応シーンチェック</summary>
		/// <returns>該当する場合はtrue 該当しない場合はfalie</returns>
		bool checkSceneName() { 
			bool retBool = false;
			// The map only has keys 0–22, so the Dictionary indexer throws KeyNotFoundException
			// for any other _step, END_STEP included; callers must keep _step in that range.
			if(TUTORIAL_SCENE_NAME[_step] == SceneLoader.Instance.currentSceneName) {
				retBool = true;
			}
			return retBool;
		}

		/// <summary>現在のステップに応じた進行処理制御</summary>
		public void execStep() {
			//ステップ表示パネル表示
			this._tutorialStepPanelGO.SetActive(true);

			//ステップ設定
			this._step = App.core.playerVO.client_tutorial_step;
			// Every step starts at page 0, so the first prefab loaded is Tutorial_{step}_0.
			this._subStep = 0;

			//シーンチェック処理
			if(!checkSceneName()) {
				//対応シーンでない場合はステップダウン（階層ページ・リスト）
				if(App.core.playerVO.client_tutorial_step > 0) {
					// Falls back one step for nested list pages that share the previous step's
					// scene. Example: with stored step 3 while SoloBattleRegionList is loaded,
					// step 3 (SoloBattleAreaList) fails the check, step 2 passes, and step 2 is
					// replayed.
					this._step--;
					if(!checkSceneName()) {
						// Neither step matches, so nothing is loaded and the stored step does not
						// move; the step panel activated above stays on but empty.
						return;
					}
				}else{
					return;
				}
			}
			//ステップ進行処理
			this.stepPlay ();
			// Advances the stored step only when the stored step itself was played, not after a
			// fallback, and only in memory here. Example: stored 3 in SoloBattleAreaList plays
			// step 3 and stores 4.
			if(this._step == App.core.playerVO.client_tutorial_step) {
				//サーバ未通信で進行させる場合
				App.core.playerVO.client_tutorial_step += 1;
			}
		}

		/// <summary>現在のステップによって進行処理を行う</summary>
		public void stepPlay() {
			
			//サブステップ終番が0の場合はサブステップ進行しない
			int END_SUB_STEP = 0;

			//ステップ毎の進行処理
			switch(_step) {
			case 0:
				// END_SUB_STEP is captured by the listener lambda and read only on tap; it is the
				// _subStep value at which the button stops. With 5, page 0_0 shows now, taps load
				// 0_1 to 0_5, and the fifth tap removes the listeners and hides the button panel.
				END_SUB_STEP = 5;
				setDummyPoint();
				setTutorialPanel();
				this._tutorialSubStepPanelGO.SetActive(true);
				// Listeners added here are cleared only in onClickSubStepPanel once the end page
				// is reached.
				this._tutorialSubStepPanelGO.GetComponent<Button>().onClick.AddListener(()=>onClickSubStepPanel(END_SUB_STEP));
				break;
			case 1:
				// Clears the pages left by the previous step before loading this one; steps 15 and
				// 19–21 do the same.
				Dispose();
				setDummyPoint();
				setTutorialPanel();
				break;
			case 2:
			case 3:
				setDummyPoint();
				setTutorialPanel();
				break;
			case 4:
				END_SUB_STEP = 1;
				setDummyPoint();
				setTutorialPanel();
				this._tutorialSubStepPanelGO.SetActive(true);
				this._tutorialSubStepPanelGO.GetComponent<Button>().onClick.AddListener(()=>onClickSubStepPanel(END_SUB_STEP));
				break;
			case 5:
				END_SUB_STEP = 2;
				setDummyPoint();
				setTutorialPanel();
				this._tutorialSubStepPanelGO.SetActive(true);
				this._tutorialSubStepPanelGO.GetComponent<Button>().onClick.AddListener(()=>onClickSubStepPanel(END_SUB_STEP));
				break;
			case 6:
				setDummyPoint();
				// In the TutorialSoloBattle scene, setDummyPoint activates the dummy panel and
				// this hides it again; no step prefab is loaded.
				this._dummyPanelGO.SetActive(false);
				break;
			case 7:
			case 8:
			case 9:			
				setDummyPoint();
				// These scenes show only the dummy pointer, with no step prefab.
				this._dummyPanelGO.SetActive(true);
				break;
			case 10:
				END_SUB_STEP = 3; 	//確認ダイアログ1つ手前で行けるように調整
				setDummyPoint();
				setTutorialPanel();
				this._tutorialSubStepPanelGO.SetActive(true);
				this._tutorialSubStepPanelGO.GetComponent<Button>().onClick.AddListener(()=>onClickSubStepPanel(END_SUB_STEP));
				break;
			case 11:
			case 12:
				setDummyPoint();
				setTutorialPanel();
				break;
			case 13:
				// Only hides the dummy panel; no prefab is loaded and step 12's pages are not
				// cleared here.
				_dummyPanelGO.SetActive(false);
				break;
			case 14:
				setDummyPoint();
				setTutorialPanel();
				// Assigned after the first page is loaded, which still works because the lambda
				// reads the variable only when tapped.
				END_SUB_STEP = 1;
				this._tutorialSubStepPanelGO.SetActive(true);
				this._tutorialSubStepPanelGO.GetComponent<Button>().onClick.AddListener(()=>onClickSubStepPanel(END_SUB_STEP));
				break;
			case 15:
				Dispose();
				setDummyPoint();
				setTutorialPanel();
				break;
			case 16:
				END_SUB_STEP = 1;
				setDummyPoint();
				setTutorialPanel();
				this._tutorialSubStepPanelGO.SetActive(true);
				this._tutorialSubStepPanelGO.GetComponent<Button>().onClick.AddListener(()=>onClickSubStepPanel(END_SUB_STEP));
				break;
			case 17:
				setDummyPoint();
				setTutorialPanel();
				break;
			case 18:
				END_SUB_STEP = 1;
				setDummyPoint();
				setTutorialPanel();
				this._tutorialSubStepPanelGO.SetActive(true);
				this._tutorialSubStepPanelGO.GetComponent<Button>().onClick.AddListener(()=>onClickSubStepPanel(END_SUB_STEP));
				break;
			case 19:
			case 20:
				Dispose();
				setDummyPoint();
				setTutorialPanel();
				break;
			case 21:
				Dispose();
				setDummyPoint();
				setTutorialPanel();
				END_SUB_STEP = 3; 	//確認ダイアログ1つ手前で行けるように調整
				this._tutorialSubStepPanelGO.SetActive(true);
				// Reaching page 3 loads the main menu, which is the scene mapped to step 22, the
				// value now stored.
				this._tutorialSubStepPanelGO.GetComponent<Button>().onClick.AddListener(()=>onClickSubStepPanel(END_SUB_STEP,(() => {
					MainMenuSceneController.Load();
				})));
				break;
			case 22:
				END_SUB_STEP = 4; 	//確認ダイアログ1つ手前で行けるように調整
				setDummyPoint();
				setTutorialPanel();
				this._tutorialSubStepPanelGO.SetActive(true);
				// Last step: after page 4, endStep marks the tutorial finished and the dummy
				// pointer panel is hidden.
				this._tutorialSubStepPanelGO.GetComponent<Button>().onClick.AddListener(()=>{
					onClickSubStepPanel(END_SUB_STEP, () => {
						this.endStep();
						this._dummyPanelGO.SetActive(false);
					});
				});
				break;
			}
		}

		/// <summary>ステップ対応パネル表示</summary>
		void setTutorialPanel() {
			// Resources.Load returns null when no prefab has this path, and Instantiate then
			// fails, so every reachable step/page pair needs a prefab (e.g. Tutorial_4_1 for step
			// 4's second page). SetParent with false keeps the prefab's local layout.
			GameObject GO = Resources.Load<GameObject>("Prefabs/Tutorial/Tutorial_" + _step.ToString() + "_" + _subStep.ToString());
			GameObject TutorialPanelGO = GameObject.Instantiate(GO);
			TutorialPanelGO.transform.SetParent(this._tutorialStepPanelGO.transform, false);
		}

		/// <summary>ソロ戦闘サブステップ進行用タッチイベント対応メソッド（画面再取得時はこちら）</summary>
		/// <param name="endSubStep">結合終了するサブステップの値</param>
		/// <param name="endCallBack">サブステップ結合終了時に呼び出すメソッド</param>
		public void onClickSoloBattleSubStepPanel(int step, int endSubStep, Action endCallBack = null) {
			//前回値をDispose
			DisposeSoloBattle();
			//チュートリアルステップをインクリメントして
			this._subStep += 1;
			//ボタンをタッチしたあと画面を作り直して表示する
			setSoloBattleTutorialPanel(step, endSubStep);
			//サブステップが指定値に達したらsubStepPanelを非表示にして終了コールバックを呼ぶ
			if(this._subStep >= endSubStep) {
				//ボタンのイベントも削除する（サブステップは今のところ再利用はしないのでサブステップ用パネル全体のButtonのaddListenerも解除しておく）
				this._tutorialSubStepPanelGO.GetComponent<Button>().onClick.RemoveAllListeners();
				//サブステップの終番を超えたら非表示
				this._tutorialSubStepPanelGO.SetActive(false);
				// Same end rule as onClickSubStepPanel, but the previous page is only deactivated
				// and the next TutorialSoloBattle_{step}_{subStep} child is reactivated, so the
				// children remain for a later run.
				if(endCallBack != null) {
					endCallBack();
				}
			}
		}

		/// <summary>サブステップ進行用タッチイベント対応メソッド（画面再取得時はこちらでは画面が変更されてしまう）</summary>
		/// <param name="endSubStep">結合終了するサブステップの値</param>
		/// <param name="endCallBack">サブステップ結合終了時に呼び出すメソッド</param>
		public void onClickSubStepPanel(int endSubStep, Action endCallBack = null) {
			//前回値をDispose
			Dispose();
			//チュートリアルステップをインクリメントして
			this._subStep += 1;
			//ボタンをタッチしたあと画面を作り直して表示する
			setTutorialPanel();
			//サブステップが指定値に達したらsubStepPanelを非表示にして終了コールバックを呼ぶ
			if(this._subStep >= endSubStep) {
				//ボタンのイベントも削除する（サブステップは今のところ再利用はしないのでサブステップ用パネル全体のButtonのaddListenerも解除しておく）
				this._tutorialSubStepPanelGO.GetComponent<Button>().onClick.RemoveAllListeners();
				//サブステップの終番を超えたら非表示
				this._tutorialSubStepPanelGO.SetActive(false);
				// endCallBack runs last, after the button panel is hidden and its listeners
				// removed.
				if(endCallBack != null) {
					endCallBack();
				}
			}
		}
		
		/// <summary>いろいろ設定を済ませてステップ終了処理のをコール</summary>
		private void endStep() {
			//現在のステップを終了ステップにする
			App.core.playerVO.client_tutorial_step = END_STEP;
			// Removes the last page objects after the stored step has been set to END_STEP.
			Dispose();
		}

		/// <summary>指マークオブジェクトエリアのポイント場所を指定{depth指定により完成することもある}</summary>
		private void setDummyPoint() {
			this._dummyPanelGO.SetActive(true);
			// Every step that calls this shows the pointer object named PointNone; step 6 hides
			// the whole panel again right afterwards.
			this._dummyPanelGO.FindDeep("PointNone", true).SetActive(true);
		}
		
		/// <summary>ステップに応じてシーンを切り替える</summary>
		public void LoadSceneByStep()
		{
			// The step is read inside the login-load callback. Step 0 plays the tutorial story and
			// then opens the main menu; 14 reopens the select list; 18 reloads the player's units
			// before opening the party list; any other value goes to the main menu.
			MainMenuSceneController.OnLoginLoad(() =>
			{
				var step = App.core.playerVO.tutorial_step;
				switch (step)
				{
					case 0:
						PlayTutorialStorySceneController.Load(TUTORIAL_STORY_CODE,() =>
						{
							MainMenuSceneController.Load(() => 
							{
								SceneLoader.Instance.SetPlayerUnitImageInOverlayAsync();
							});
						});
						break;
					case 14:
						SelectListSceneController.Load();
						break;
					case 18:
						App.proxy.unitProxy.LoadSelfUnits(()=>{PartyListSceneController.Load ();});
						break;
					default:
						MainMenuSceneController.Load(() => 
						{
							SceneLoader.Instance.SetPlayerUnitImageInOverlayAsync();
						});
						break;
				}
			});
		}

		/// <summary>オブジェクトをdispose（「ステップ進行」パネル）</summary>
		public void Dispose() {
			// Destroy takes effect at the end of the frame, so the loop still visits every child
			// and old pages disappear only then.
			foreach (Transform n in this._tutorialStepPanelGO.transform) {
            	GameObject.Destroy(n.gameObject);
        	}
		}

		/// <summary>オブジェクトをdispose（ソロ戦闘用「ステップ進行」パネル）</summary>
		public void DisposeSoloBattle() {
			// Deactivates instead of destroying, because the solo-battle pages are fixed children
			// that setSoloBattleTutorialPanel finds again by name.
			foreach (Transform n in this._tutorialStepPanelGO.transform) {
            	n.gameObject.SetActive(false);
        	}
		}

		/// <summary>ステップ対応パネル表示（ソロ戦闘用）</summary>
		void setSoloBattleTutorialPanel(int step = 0, int endSubStep = 0, Action callBack = null) {
			// The child must already exist under the step panel, e.g. TutorialSoloBattle_0_0 for
			// step 0's first page.
			GameObject SoloBattleTutorialObj = this._tutorialStepPanelGO.FindDeep("TutorialSoloBattle_" + step.ToString() + "_" + this._subStep.ToString(), true);
			SoloBattleTutorialObj.SetActive(true);
		}

		/// <summary>ステップ進行処理（ソロ戦闘用）</summary>
		void stepPlaySoloBattle(int step = 0, Action callBack = null) {
			
			//ソロ戦闘のステップ毎の進行サブステップを行う場合は初期化
			this._subStep = 0;
			
			//ソロ戦闘のサブステップ終了番号
			int endSubStep = 0;
			
			//ステップ毎の進行処理
			switch(step) {
			case 0:
				// Step 0 pages from 0 to 13 and step 3 from 0 to 4; only these two wire the button
				// whose listener eventually runs callBack.
				endSubStep = 13;
				break;
			case 1:
				break;
			case 2:
				break;
			case 3:
				endSubStep = 4;
				break;
			}
			
			if(endSubStep > 0) {
				//ステップ終了番号が有効であるならサブステップ用パネルを表示する
				this._tutorialSubStepPanelGO.SetActive(true);
				//サブステップ用パネルへのタッチイベント設定
				this._tutorialSubStepPanelGO.GetComponent<Button>().onClick.AddListener(()=>onClickSoloBattleSubStepPanel(step, endSubStep, callBack));
			}
			//ステップ対応タッチクリア案内パネルを表示する
			setSoloBattleTutorialPanel(step, endSubStep, callBack);
		}
		
		/// <summary>現在のステップに応じた進行処理制御（ソロ戦闘用）</summary>
		public void execStepSoloBattle(int step = 0, Action callBack = null) {
		
			//解放が済んでいるなら何もしない
			if(App.core.playerVO.soloBattleTutorialComplete == true) {
				// Set by endStepSoloBattle; once true, every call returns before touching any
				// panel.
				return;
			}
			
			//ステップ表示パネルDispose
			DisposeSoloBattle();
			//ステップ表示パネル表示
			this._tutorialStepPanelGO.SetActive(true);
			//ステップ進行処理
			stepPlaySoloBattle(step, callBack);
		}
		
		/// <summary>ステップ終了処理を呼び出す（ソロ戦闘用）</summary>
		public void endStepSoloBattle() {
			App.core.playerVO.soloBattleTutorialComplete = true;
			DisposeSoloBattle();
		}
	}
}
