/*
 * Per-character AI for the 3D layer, run as a state machine by Execute, which ends every call by
 * updating the paired 2D chip. The idle states wait a random delay while watching a nearby chip;
 * they step away when it comes too close and switch to Banzai after lingering near it. The walk
 * states head either for a spot reserved through the manager or for a random point, using the
 * NavMeshAgent. A click on the 2D chip sets Surprise, which turns, hops and then walks again.
 * Agent movement is switched on and off through EnableUpdatePosition, while rotation is always set
 * by this code.
 */
using UnityEngine;
using Jalriren.VO;
using Jalriren.SceneController;

// チャーチップ
// 3Dレイヤの物
public class NVCharChip3d : NVObject3d {
	// 階層制
	private NVObjectManager _manager;
	private NVCharChip2d _cc2d;

	// NavMeshエージェント
	private NavMeshAgent _agent;

	// 内部変数
	private AIState _aiState;
	/// <summary>
	/// Seconds left in the current Stay, Banzai or SurpriseDone wait; StayEvade does not reset it,
	/// so evading uses up the remaining Stay time.
	/// </summary>
	private float _delay;
	/// <summary>
	/// Last agent velocity used for facing, so the rotation is recomputed only when the velocity
	/// changes.
	/// </summary>
	private Vector3 _walkingVelocity;
	/// <summary>
	/// Added to the local position once per Execute call during Surprising, without scaling by
	/// frame time; only the gravity is scaled.
	/// </summary>
	private Vector3 _jumpingVelocity;

	/// <summary>
	/// -1 means no spot is reserved.
	/// </summary>
	private int _spotId;
	private Vector3 _spotPosition;
	private Quaternion _spotRotation;

	private NVCharChip3d _lookCC3d;
	/// <summary>
	/// Counts down only while the target is farther than 3 units; once it falls below 0, a new
	/// target is searched for.
	/// </summary>
	private float _interestTime;
	/// <summary>
	/// Seconds spent within 2 units of the target; more than 2 seconds triggers Banzai.
	/// </summary>
	private float _stayLookTime;

	public enum AIState {
		Stay,
		Staying,
		StayEvade,
		StayEvading,
		Walk,
		Walking,
		Walkend,
		Banzai,
		Banzaing,
		Surprise,
		Surprising,
		SurpriseDone
	};

	// 開始関数
	private void Start() {
		_agent = GetComponent<NavMeshAgent>();
		// 回転は自分で制御する
		_agent.updateRotation = false;
	}

	// 初期化関数
	public void Initialize(NVObjectManager manager, NVCharChip2d charChip2d, UnitVO unitVO, Vector3 position, Quaternion rotation) {
		// The starting state is a coin flip, because the integer Random.Range(0, 2) yields 0 or 1.
		Initialize(unitVO.name, position, rotation);
		_manager = manager;
		_cc2d = charChip2d;
		// AI部
		_aiState = (Random.Range(0, 2) == 0) ? AIState.Stay : AIState.Walk;
		_spotId = -1;

	}

	// 実行関数
	public override void Execute() {
		switch (_aiState) {
		case AIState.Stay:
			// 停止通知
			_cc2d.SetAnimCommand("stay");
			// ディレイ算出
			_delay = Random.Range(5f, 10f);
			// 設定無し
			_lookCC3d = null;
			// 停止時累積秒数無し
			_stayLookTime = 0f;
			// 移動権限取得
			EnableUpdatePosition(false);
			// 基盤移行
			_aiState = AIState.Staying;
			break;
		// Each Staying call refreshes the target and turns toward it. Under 0.5 units it evades,
		// under 2 units time accumulates toward Banzai, and otherwise the delay runs down to Walk.
		case AIState.Staying:
			// 対象設定
			if(SearchLookAtTarget()) {
				// 停止時累積秒数無し
				_stayLookTime = 0f;
				
			}
			if (_lookCC3d) {
				// 停止時追跡
				LookAtCC3d();
				// Distances are squared and horizontal, so 0.25 means closer than 0.5 units.
				if (DistanceSqr() < 0.5f*0.5f) {
					// 停止時回避
					_aiState = AIState.StayEvade;
					break;
				} else if (DistanceSqr() < 2f*2f) {
					// 「万歳」累積秒数加算
					_stayLookTime += Time.deltaTime;
					// 閾値超過の為遷移
					if(_stayLookTime > 2f) {
						_aiState = AIState.Banzai;
						break;
					}
				}
			}

			// ディレイ減算
			_delay -= Time.deltaTime;
			// 完了判定
			if (_delay <= 0f) {
				// 基盤移行
				_aiState = AIState.Walk;
			}
			break;
		case AIState.Walk:
			// 歩行通知
			_cc2d.SetAnimCommand("walk");
			// 解除
			_manager.ReleasePlaceSpot(_spotId);
			// 移動権限取得
			EnableUpdatePosition(true);
			// 予約サーチ
			if (Random.Range(0, 3) == 0) {
				// 予約
				_spotId = _manager.ReservePlaceSpot(_spotId, out _spotPosition, out _spotRotation);
			} else {
				// 予約無し
				_spotId = -1;
			}
			// About one walk in three tries to reserve a spot, since the integer Random.Range(0,
			// 3) yields 0, 1 or 2. Without a reservation the target is a random point within 8
			// units of (10,0,10) in the parent's space.
			if (_spotId == -1) {
				// 予約無し時は範囲内の乱数
				Vector2 point = Random.insideUnitCircle * 8f;
				// For example, point (3,-4) gives local (13,0,6), which is then rotated and offset
				// by the parent into world space.
				Vector3 position = new Vector3(10f + point.x, 0f, 10f + point.y);
				// 目標位置指定
				_agent.SetDestination(transform.parent.rotation * position + transform.parent.position);
			} else {
				// 目標位置指定
				_agent.SetDestination(_spotPosition);
			}
			// 基盤移行
			_aiState = AIState.Walking;
			break;
		// Arriving within 0.5 units moves to Walkend, which waits for the agent to come to rest
		// before returning to Stay.
		case AIState.Walking:
			// 回転
			updateRotation();
			// 到達確認
			if (checkArrivedPoint(0.5f)) {
				// 基盤移行
				_aiState = AIState.Walkend;
			}
			break;
		case AIState.Walkend:
			// 回転
			updateRotation();
			// 予約時回転
			if (_spotId != -1) {
				// A reserved spot also sets the final facing, overriding the velocity-based
				// rotation on each call.
				transform.rotation = _spotRotation;
			}
			// 滞留判定
			if (_agent.velocity.sqrMagnitude < 0.0001f) {
				// 基盤移行
				_aiState = AIState.Stay;
			}
			break;
		case AIState.StayEvade:
			// 歩行通知
			_cc2d.SetAnimCommand("walk");
			// 移動権限取得
			EnableUpdatePosition(true);
			// 目標位置指定
			Vector3 destination = transform.position - _lookCC3d.transform.position + transform.position;
			// The destination is the character's own position mirrored away from the target: at
			// (0,0,0) with the target at (1,0,0) it is (-1,0,0). This state is reached only with a
			// target, because DistanceSqr returns 10000 without one.
			_agent.SetDestination(destination);
			// 基盤移行
			_aiState = AIState.StayEvading;
			break;
		case AIState.StayEvading:
			// 対象設定
			SearchLookAtTarget();
			// 停止時追跡
			LookAtCC3d();
			// 到達確認
			if (checkArrivedPoint(0.01f)) {
				// 停止通知
				_cc2d.SetAnimCommand("stay");
			}

			// ディレイ減算
			_delay -= Time.deltaTime;
			// 完了判定
			if (_delay <= 0f) {
				// 基盤移行
				_aiState = AIState.Walk;
			} else {
				// 回避状態からの再判定
				if (DistanceSqr() < 0.5f * 0.5f) {
					// 停止時回避
					_aiState = AIState.StayEvade;
				}
				// This is not an else branch: when closer than 0.5 both checks run, and a Banzai
				// reached here overrides the StayEvade set just above.
				if (DistanceSqr() < 2f * 2f) {
					// 「万歳」累積秒数加算
					_stayLookTime += Time.deltaTime;
					// 閾値超過の為遷移
					if (_stayLookTime > 2f) {
						_aiState = AIState.Banzai;
					}
				}
			}
			break;
		// A dot product below 0.5 means the two facings differ by more than 60°, and only then is
		// the item clip requested.
		case AIState.Banzai:
			// Z軸同士のドットが0.5未満なら
			if (Vector3.Dot(transform.forward, _lookCC3d.transform.forward) < 0.5f) {
				// アイテム要求通知
				_cc2d.SetAnimCommand("item");
			}

			// ディレイ算出
			_delay = Random.Range(5f, 10f);
			// 移動権限取得
			EnableUpdatePosition(false);
			// 基盤移行
			_aiState = AIState.Banzaing;
			break;
		// Being more than 3 units away ends Banzai early; with no target, DistanceSqr returns
		// 10000, which also ends it.
		case AIState.Banzaing:
			// 停止時追跡
			LookAtCC3d();

			// 視認距離より遠くなったか
			if (DistanceSqr() > 3f*3f) {
				// 移動権限取得
				EnableUpdatePosition(true);
				// 基盤移行
				_aiState = AIState.Walk;
			} else {
				// ディレイ減算
				_delay -= Time.deltaTime;
				// 完了判定
				if (_delay <= 0f) {
					// 基盤移行
					_aiState = AIState.Walk;
				}
			}
			break;
		case AIState.Surprise:
			// 見回し
			Vector3 rotY = transform.localRotation.eulerAngles;
			// Turns 90° about Y each time Surprise is entered.
			rotY.y += 90f;
			transform.localRotation = Quaternion.Euler(rotY);

			// 停止通知
			_cc2d.SetAnimCommand("stay");
			// ジャンプスピード取得
			_jumpingVelocity = new Vector3(0f, 0.5f, 0f);
			// 移動権限取得
			EnableUpdatePosition(false);
			// 基盤移行
			_aiState = AIState.Surprising;
			break;
		// The hop ends on the first call whose new local Y is at or below 0, which is then clamped
		// to 0. Starting at Y 0 at 60 fps, Y after n calls is about 0.5n − 0.042n(n−1), so it
		// lands on the 13th call.
		case AIState.Surprising:
			// ジャンプスピード適用
			Vector3 yPosition = transform.localPosition + _jumpingVelocity;
			// 地面との重力処理
			if (yPosition.y <= 0f) {
				// オーバー時補正
				yPosition.y = 0f;
				// ディレイ出力
				_delay = 2.75f;
				// アイテム要求通知
				_cc2d.SetAnimCommand("item");
				// 基盤移行
				_aiState = AIState.SurpriseDone;
			}
			transform.localPosition = yPosition;
			// 重力加算
			_jumpingVelocity.y -= Time.deltaTime * 5f;
			break;
		// Waits 2.75 seconds with the item clip before walking again.
		case AIState.SurpriseDone:
			// ディレイ減算
			_delay -= Time.deltaTime;
			// 完了判定
			if (_delay <= 0f) {
				// 基盤移行
				_aiState = AIState.Walk;
			}
			break;
		}

		// 2Dレイヤ姿勢更新
		_cc2d.UpdatePosture(gameObject.transform);
	}

	// ウォーキング中回転関数
	private void updateRotation() {
		// 滞留判定
		if (_agent.velocity.sqrMagnitude < 0.0001f) {
			// Below 0.01 units per second the facing is kept, because LookRotation needs a
			// non-zero direction.
			return;
		}
		// 変更判定
		if (_walkingVelocity != _agent.velocity) {
			_walkingVelocity = _agent.velocity;
			// 回転
			transform.rotation = Quaternion.LookRotation(_agent.velocity);
		}
	}

	// 到着確認関数
	private bool checkArrivedPoint(float distance) {
		// 経路計算確認
		if (_agent.pathPending) {
			return false;
		}
		// 経路が残っていないか → 以下の対象とする場合は外す
		if (_agent.pathStatus != NavMeshPathStatus.PathComplete) {
			// A partial or invalid path counts as arrival, so Walking does not keep waiting on a
			// point the agent cannot reach; otherwise only the horizontal distance to the last
			// corner is compared.
			return true;
		}

		// 自分のY値
		Vector3 myPosition = transform.position;
		// コーナーの最終値
		Vector3 point = _agent.path.corners[_agent.path.corners.Length - 1];
		// Y値上書き
		myPosition.y = point.y;

		// 距離算出し閾値未満なら到着と見なす
		return (Vector3.SqrMagnitude(myPosition - point) < distance * distance);
	}

	// ルックアット関数
	private void LookAtCC3d() {
		// 存在確認
		if (_lookCC3d) {
			// クォータニオン算出
			Quaternion rot = Quaternion.LookRotation(_lookCC3d.transform.position - transform.position);
			// 球体線形補完
			transform.rotation = Quaternion.Slerp(transform.rotation, rot, Time.deltaTime * 7.5f);
		}
	}
	
	// 距離算出
	private float DistanceSqr() {
		// 存在確認
		if (_lookCC3d) {
			// 自分のY値
			Vector3 myPosition = transform.position;
			// 対象の位置
			Vector3 ccPosition = _lookCC3d.transform.position;
			// Y値上書き
			ccPosition.y = myPosition.y;
			// 距離の平方返却
			return Vector3.SqrMagnitude(ccPosition - myPosition);
		}
		// 無しは大きな値
		return 100f*100f;
	}

	// 移動権限取得
	private void EnableUpdatePosition(bool flag) {
		// 権限適用
		if (_agent.updatePosition != flag) {
			// Only a real change touches the agent. Disabling stops it and clears its path, and
			// Walk and StayEvade set a new destination after enabling it.
			_agent.updatePosition = flag;
			if (flag) {
				_agent.Resume();
			} else {
				_agent.Stop();
				_agent.ResetPath();
			}
		}
	}

	// 対象サーチ関数
	private bool SearchLookAtTarget() {
		// 現在の対象
		NVCharChip3d cc3d = _lookCC3d;
		// インタレスト時間減算
		if (_lookCC3d && Vector3.SqrMagnitude(_lookCC3d.transform.position - transform.position) > 3f*3f) {
			// For example, a target 4 units away for more than a second pushes the timer below 0
			// and triggers a new search.
			_interestTime -= Time.deltaTime;
		}
		if (_lookCC3d == null || _interestTime < 0f) {
			// 近くのキャラチップ3Dを取得
			_lookCC3d = _manager.GetNearCharChip3d(this, 2f);
			if (_lookCC3d) {
				// インタレスト時間リセット
				_interestTime = 1f;
			}
		}

		// 対象が異なるか
		return (cc3d != _lookCC3d);
	}

	// AIステート設定関数
	public void SetAIState(AIState state) {
		// 基盤移行
		_aiState = state;
	}
}
