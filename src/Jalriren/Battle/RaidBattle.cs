/*
 * Runs a multi-player raid battle on top of BaseBattle, using the Faye proxy as its realtime
 * channel. A scene load, started directly or through TryLoadScene once the join-room scene reports
 * loaded, reaches OnLoadScene, which opens the battle channel and loads asset bundles. The battle
 * owner or a restarted battle then creates units at once, while other players enter
 * WAIT_BATTLE_START and join through StartBattleJoin. StartSyncAll and UpdateNoResTime share the
 * no-response timer that NoResponse checks, and ExitPross releases assets and closes the channel.
 */
using Jalriren.SceneController;
using Jalriren.Core;
using Jalriren.Util;
using Jalriren.VO;
using UniRx;

namespace Jalriren.Battle
{
/// <summary>
/// レイドバトル用クラス
/// </summary>
public class RaidBattle : BaseBattle
{
	
	// 無応答時間定義
	public const int NO_RESPONSE_TIME = 200000;
	
	// 無応答時間
	private int _nores_time;
	
	/// <summary>
	/// Stays -1 when there was no current matching at construction.
	/// </summary>
	private int _matchingId = -1; // エンカウントタイプバトル時のみに使用
	public int matchingId
	{
		get { return _matchingId; }
	}
	
	/// <summary>
	/// バトル参加情報
	/// true：バトル参加完了
	/// </summary>
	public bool isBattleJoined
	{
		get; private set;
	}
	
	/// <summary>
	/// バトル開始のコールをWAITしている時間
	/// なにかしらのErrorで、バトル開始命令が来ない場合があるので、WAITが長すぎる場合は、そのまま抜けるために利用している
	/// </summary>	
	private int _waitingBattleStartCmdTime;

    public bool isBattleStarted;
    public bool isBattleRestarted;

	/// <summary>
	/// バトル開始のコールバックをWAITしている時間
	/// たまに、長く止まってしまう場合に、強制的にイベントを起こすために利用しています
	/// </summary>
	public int waitingBattleStartCmdTime { get { return this._waitingBattleStartCmdTime;} }
		
	private System.IDisposable _raidBattleSceneLoadSubscription;
	
	
	
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public RaidBattle() : base(){
		this._realtimeBattleProxy = App.proxy.fayeProxy;
		if(App.core.currentMatchingVO != null)
			this._matchingId = App.core.currentMatchingVO.id;
	}
	
	/// <summary>
	/// 終了処理
	/// </summary>
	public override void ExitPross()
	{
		base.ExitPross();
		
		BattleAssets.Instance.Clear();
		
		// Nulling the proxy afterwards makes a second ExitPross skip the channel close.
		if (this._realtimeBattleProxy != null)
		{
			((Jalriren.Proxy.FayeProxy)this._realtimeBattleProxy).CloseBattleCh();
		}
		this._realtimeBattleProxy = null;
	}
		
	// ========================================
	// ロードに関して
	// ========================================
	
	 public override void LoadScene()
     {
        Utils.Log("RaidBattle.LoadScene()", Utils.LogLevel.INFO);

        // バトル用共有シーンをロードする
        SceneLoader.Instance.LoadBattleSceneAsync("RaidBattle", OnLoadScene);
	
		// Runs right after the load request is issued; OnLoadScene is reached only through the
		// loader's callback.
		base.LoadScene();
     }
	
	/// <summary>
	/// シーンロードのためのトレックル
	/// こうしておけば、バトルシーンが、コンポーネントにアクセスし位置が落ち着くまで
	/// 表示を遅らせることができる
	/// </summary>
	public void TryLoadScene()
	{
		Utils.Log("RaidBattle.TryLoadScene1", Utils.LogLevel.INFO);
		
		// Every true value from isJoinRoomSceneLoaded starts another scene load and
		// base.LoadScene; false values are filtered out.
		this._raidBattleSceneLoadSubscription = 
		App.core.currentMatchingVO.isJoinRoomSceneLoaded.Where(b=>b==true).Subscribe(_ => {
			
			Utils.Log("RaidBattle.TryLoadScene2", Utils.LogLevel.INFO);
				
			SceneLoader.Instance.LoadBattleSceneAsync("RaidBattle", OnLoadScene);
			base.LoadScene();
		});
	}
	
	protected override void OnLoadScene(SceneControllerBase battleScene)
    {
		SceneLoader.Instance.ClearCachedScenes();
		
        Utils.Log("RaidBattle.OnLoadScene(SceneControllerBase battleScene)", Utils.LogLevel.INFO);
        base.OnLoadScene(battleScene);

		// バトル用のアセットバンドルをロード
		// Due to asynchronous loading behaviour of AssetBundle, all of assets load method must be called by calback that is given to 'LoadAssetBundle()'.
        BattleAssets.Instance.LoadAssetBundle(this.effects, () =>
        {
			// レイドボスを作る前にAssetは準備できているはずです。

			if (App.core.currentBattleVO.owner_id == App.core.playerVO.id || App.core.currentRaidBattle.isBattleRestarted)
			{
                StartToPlayBGM();
				CreateUnits();
				this.isBattleJoined = true;
			}
			else
			{
				this.OnLoadSceneFinish();
			}
		});

		// This check runs after the bundle load has been requested, so a wrong scene type throws
		// with that callback already registered.
		RaidBattleSceneController raidScene = battleScene as RaidBattleSceneController;
		if (raidScene == null)
		{
			throw new System.Exception("[RaidBattle.OnLoadScene] raidScene == null");
		}

		this._buffIconAsset				= raidScene.GetBuffIconAsset();

        App.Instance.DisableMenuCamera();
		App.proxy.fayeProxy.OpenBattleCh(App.core.currentBattleVO.id, null);
    }
	
	private void OnLoadSceneFinish()
	{
		this._mode = BattleMode.WAIT_BATTLE_START;
		// This timestamp is read through waitingBattleStartCmdTime, and this method is the only
		// place that sets it.
		this._waitingBattleStartCmdTime = Utils.GetTimer();
		return;
	}
	
	// =================================
	// バトルのスタートに関して
	// =================================
	/// <summary>
	/// バトル開始
	/// </summary>
	public void StartBattleJoin()
	{
		Utils.Log("RaidBattle.StartBattleJoin", Utils.LogLevel.INFO);
		this.StartJoin(() => {
            StartToPlayBGM();
			this.CreateUnits();
		});
	}
	
	/// <summary>
	/// バトル開始
	/// </summary>
	/// <param name="onFinished">StartJoinが完了した際に帰ってくるコールバック関数</param>
	private void StartJoin(System.Action onFinished)
	{
        // The owner needs no server join, so onFinished runs immediately and isBattleJoined is not
        // set here.
        if (App.core.currentBattleVO.owner_id == App.core.playerVO.id)
		{
            if (onFinished != null)
			{
				onFinished();
			}
			return;
		}
		
		// バトル参加の報告とデータの取得を依頼する
		App.proxy.battleProxy.MatchJoin((mode_num) => {
            // onFinished runs before the mode check, so units are created even in the error modes.
            // Only 0, 3 and 10 open an error window; other values show nothing.
            if (onFinished != null)
			{
				onFinished();
			}
			this.isBattleJoined = true;
			switch(mode_num)
			{
			case 0: // MODE_INTERRUPT
				WindowManager.OpenWithModal(ConfirmWindow.Build("エラー", "戦闘の準備ができていません。", null, "閉じる"), true);
				break;
			case 3: // MODE_FINISH
				WindowManager.OpenWithModal(ConfirmWindow.Build("エラー", "戦闘はすでに終了しています。", null, "閉じる"), true);
				break;
			case 10: // MODE_JOIN_FAILD
				WindowManager.OpenWithModal(ConfirmWindow.Build("エラー", "戦闘はすでに終了しています。", null, "閉じる"), true);
				break;
			}
		});
	}
	
	/// <summary>
	/// 全体Syncを要求して、戦闘開始前に相手情報をすべて受け取る
	/// </summary>
	protected override void StartSyncAll()
	{
		base.StartSyncAll();		
		this._realtimeBattleProxy.BattleSyncAllCmd();
		// Starts the no-response window from the moment the sync request is sent.
		this._nores_time = Utils.GetTimer();
		this._battleUnitManager.ShowPartyNames();
	}
	
	/// <summary>
	/// 応答無しの場合
	/// @return 応答無し状態ならtrue
	///         そうでない場合はfalse
	/// </summary>	
	protected override bool NoResponse()
	{
		int timer = Utils.GetTimer();
		// Example: _nores_time 1000 and timer 201000 give an elapsed 200000, which trips the
		// check. The timer is then reset, so the next report needs another full window.
		if (timer - this._nores_time >= RaidBattle.NO_RESPONSE_TIME)
		{
			UnityEngine.Debug.logger.LogError("Error", "[RaidBattle.NoResponse] NoResponse occured");
			this._nores_time = timer;
			this._mode = BattleMode.JOIN_FAILD;
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// 無応答時間の更新
	/// </summary>	
	public void UpdateNoResTime()
	{
		this._nores_time = Utils.GetTimer();
	}
	
	/// <summary>
	/// バトル終了通知
	/// </summary>
	/// <param name="a_info">バトル終了通知情報</param>
	/// <param name="a_fromFaye">通知元がサーバーならtrueに設定すること</param>
	public override void BattleResult(BattleResultVO a_info, bool a_fromFaye)
	{
		// Open windows are closed before the base result handling runs.
		WindowManager.CloseAllWindow();
		base.BattleResult(a_info, a_fromFaye);
	}

    public override void Action(Jalriren.Battle.BattleInfo.ActionInfo a_info, bool a_after_battle_recover)
    {
		base.Action(a_info,a_after_battle_recover);

		bool alive = false;
		// An empty enemy list leaves alive false, so the speak panel is shown in that case too.
		foreach (var p in this._battleUnitManager.enemyBattleUnitList)
		{
            if(p.unitVOBase.alive) {
				alive = true;
				break;
			}
		}
		if(!alive) {
			base._battleUIManager.speakManager.SlideInSpeakPanel(_battleUIManager);	//スピーク表示
		}
    }
}


}
