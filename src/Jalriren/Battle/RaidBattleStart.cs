/*
 * Drives raid matching and battle joins from public entry methods, and keeps currentRaidBattle
 * ticking. The Start-suffixed methods wrap private calls to the matching, battle, debug and Faye
 * proxies, and those wrappers discard the returned promises. MatchingList must run before
 * JoinMatching or MatchBattleJoin, because it is the only place matchingVO is set. A successful
 * enemy pop or match join loads the raid scene and sets inRaidBattle; after that, Update calls
 * OnEnterFrame each frame until the battle returns HOME or FIELD.
 */
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.VO;
using Jalriren.Util;
using UnityEngine;
using Jalriren.UI.Com;
using RSG.Utils;
using LitJson;
using System;

/// <summary>
/// レイドバトル用クラス
/// </summary>
/// 

namespace Jalriren.Battle{
public class RaidBattleStart : MonoBehaviour { 

	private	GameObject skillDialog;
	private GameObject itemDialog;
	private bool activeJoinButton;

	/// <summary>
	/// Boss code passed to force creation and enemy pop; as a public field it can be set per
	/// instance.
	/// </summary>
	public int target_boss_id = 2007;

	void Awake()
	{
		// The component's GameObject survives scene loads, so inRaidBattle and the per-frame
		// ticking carry on across the battle scene load.
		GameObject.DontDestroyOnLoad(this);
	}
	
	void Start()
	{
		this.activeJoinButton = false;
	}

    private bool inRaidBattle;
    private int matching_id;
    private MatchingVO matchingVO;
	void Update()
	{	
		if (matching_id > 0)
		{
			// Set once the list has given a positive matching id; nothing else in this class reads
			// or clears it.
			if (!this.activeJoinButton)
		    {
                this.activeJoinButton = true;

			}
		}
		
		// バトル用シーンのチェック
		if (App.core.currentRaidBattle != null && this.inRaidBattle)
		{
			// HOME and FIELD both stop the ticking by clearing inRaidBattle; STAY and any other
			// status keep it running.
			switch(App.core.currentRaidBattle.OnEnterFrame())
			{
			case BaseBattle.ReturnStatus.HOME:
				this.inRaidBattle = false;
				break;
			case BaseBattle.ReturnStatus.FIELD:
				this.inRaidBattle = false;
				break;
			case BaseBattle.ReturnStatus.STAY:
			default:
				break;
			}
		}
	}
	
	public void DebugSwitchHomeStatus()
	{
	    DebugSwitchHome();
	}

    public void DebugFieldMigrateStart()
    {
        DebugFieldMigrate();
    }


	public void MatchingCreateStart()
	{
        MatchingForceCreate(this.target_boss_id);
	}
	
	public void DebugRaidEnemyPopStart()
	{
	    DebugRaidEnemyPop(this.target_boss_id);
	}
	
	public void MatchingListStart()
	{
	    MatchingList();
	}
	
	public void JoinMatchingStart()
	{
	    JoinMatching();

	}

	public void MatchBattleJoinStart()
	{
	    MatchBattleJoin();
	}

	public void PublishSyncAllStart()
	{
	    PublishSyncAll();

	}
	
	/// <summary>
	/// Sends the sortie command straight to the Faye proxy, with no promise and no state change.
	/// </summary>
	public void SallyStart(){
        App.proxy.fayeProxy.BattleSortieCmd();
    }

     public void WaitStart(){
        App.proxy.fayeProxy.BattleWaitCmd();
    }

    private void DebugSwitchHome()
    {
        Action<JsonData> sCallback =
            (JsonData json) =>
            {
                // The reply's at_home value must be a JSON bool, as the cast requires.
                var str = (bool)json["at_home"] ? "自宅です" : "屋外です";
                UiComModal.Show(true, "結果", str);
            };
        App.proxy.debugProxy.SwitchHomeStatus(sCallback);
    }

    private void DebugFieldMigrate()
    {
        App.proxy.debugProxy.Migrate(null);
    }

    private RSG.Utils.Promise<int> MatchingForceCreate(int code)
    {
        var m_promise = new RSG.Utils.Promise<int>();

        var epvo = new EnemyPopVO();
        epvo.code = code;

        App.proxy.matchingProxy.force_create(
                                                epvo,
            (vo) =>
            {
                log("success: matching creation\n");
                this.traceMatchingVO(vo);

                // Resolves with 1 after logging the created matching; the value carries no other
                // meaning here.
                m_promise.Resolve(1);
            }
                                            );

        return m_promise;
    }

    private RSG.Utils.Promise<int> DebugRaidEnemyPop(int code)
    {
        var m_promise = new RSG.Utils.Promise<int>();

        App.proxy.battleProxy.EnemyPop(code, 1,
                                        (mode_num) =>
        {
            // Uses currentBattleVO as it stands when the callback runs.
            App.proxy.fayeProxy.OpenBattleCh(App.core.currentBattleVO.id, null);
            if (App.core.currentRaidBattle != null)
            {
                App.core.currentRaidBattle.LoadScene();
                // Enables the per-frame OnEnterFrame calls in Update, but only when a current raid
                // battle exists.
                this.inRaidBattle = true;

            }
            m_promise.Resolve(1);
        }, null
            );

        return m_promise;
    }

    private RSG.Utils.Promise<int> MatchingList()
    {
        var m_promise = new RSG.Utils.Promise<int>();

        App.proxy.matchingProxy.load( () =>
        {
            m_promise.Resolve(1);

            this.showMatchingList();
        }	);

        return m_promise;
    }

    private void showMatchingList()
    {
        Utils.Log(App.core.currentMatchingList.Count, Utils.LogLevel.INFO);
        if (App.core.currentMatchingList.Count > 0)
        {
            // Each pass overwrites matching_id and matchingVO, so the last entry wins: ids 4, 7, 9
            // leave 9 selected. An empty list keeps whatever was selected before.
            foreach (var vo in App.core.currentMatchingList)
            {
                string name = "name: " + vo.enemyUnitVO.name + "\n";
                this.matching_id = vo.id;
                this.matchingVO = vo;
                log(name);
            }
        }
        else
        {
            log("no matching list\n");
        }
    }

    private void traceMatchingVO(MatchingVO vo)
    {
        log( "area_code:" + vo.area_code + 
              " enemy_pop_code:" + vo.enemyPopVO.code + 
              " rewardCurrencyVO:" + vo.rewardCurrencyVO.code + " " + vo.rewardCurrencyVO.point +
              " id:" + vo.id +
              " status:" + vo.status + "\n");
        log("enemyUnitVO:" + vo.enemyUnitVO.name + " " + vo.enemyUnitVO.thumb_large_path + " " + vo.enemyUnitVO.thumb_small_path + "\n");
    }

    // ポップして参加
    private RSG.Utils.Promise<int> JoinMatching()
    {
        var m_promise = new RSG.Utils.Promise<int>();

        if (this.matchingVO == null)
        {
            // With no selection yet, the promise is rejected at once and no request is sent.
            m_promise.Reject(new global::System.Exception());
            return m_promise;
        }

        App.proxy.matchingProxy.join( 
                                        this.matchingVO,
                                        (vo) =>
                                        {
                                            // Subscribes to the matching channel of the joined
                                            // matching returned in the callback.
                                            App.proxy.fayeProxy.OpenMatchingCh(vo.id);
                                            m_promise.Resolve(1);
                                        },
                                        null,
                                        null	);

        return m_promise;
    }

    private RSG.Utils.Promise<int> MatchBattleJoin()
    {
        var m_promise = new RSG.Utils.Promise<int>();

        if (this.matchingVO == null)
        {
            m_promise.Reject(new global::System.Exception());
            return m_promise;
        }

        App.proxy.battleProxy.MatchJoin(

            (mode_num) =>
            {
                // Unlike RaidBattle.StartJoin, mode_num is not checked here; any reply opens the
                // channel and loads the scene.
                App.proxy.fayeProxy.OpenBattleCh(App.core.currentBattleVO.id, null);
                if (App.core.currentRaidBattle != null)
                {
                    App.core.currentRaidBattle.LoadScene();
                    this.inRaidBattle = true;
                }
                m_promise.Resolve(1);
            }
            );

        return m_promise;
    }

    private void PublishSyncAll()
    {
        App.proxy.fayeProxy.BattleSyncAllCmd();
    }

    public void SkillStart()
    {
        Utils.Log("SkillStart called", Utils.LogLevel.INFO);

    }

    // キャンセル
    public void CancelSkillDialog()
    {
        Utils.Log("CancelSkillDialog called", Utils.LogLevel.INFO);
        GameObject.Destroy(this.skillDialog);
        this.skillDialog = null;
    }

    // アイテム選択
    public void UseItemStart()
    {
        Utils.Log( "UseItemStart", Utils.LogLevel.INFO );
    }

    // キャンセル
    public void CancelItemDialog()
    {
        Utils.Log("CancelItemDialog called", Utils.LogLevel.INFO);
        GameObject.Destroy(this.itemDialog);
        this.itemDialog = null;
    }

    /// <summary>
    /// Has an empty body, so every log call in this class discards its text.
    /// </summary>
    public void log(string msg)
    {
    }
}

}
