/*
 * Walks a column of PointMove children along one shared path, each starting 0.3 seconds after the
 * one ahead, and reports when the first and last arrive. Initialize must run first to collect and
 * order the members. Walk starts the staggered coroutine, Stop halts every member, and Dispose
 * stops the coroutine and destroys all children.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using Jalriren.VO;

namespace Scenes.ExpeditionMenu.Solo
{
	public class VerticalLinedParty : MonoBehaviour
	{
		private const float NEXT_INTERVAL = 0.3f;
		public event Action<Vector2> OnArrivedLeader;
		public event Action<Vector2> OnArrivedLastUnit; // 最後尾

		//　座標を移動させるコンポーネント
		private List<PointMove> _pointMoveList = new List<PointMove>();
		private Coroutine _walkCoroutine;

		public bool isLeaderMoving
		{
			get 
			{ 
				PointMove leader = _pointMoveList.First();
				if (leader == null) return false;
				return leader.isMoving;
			}
		}

		public void Initialize()
		{
			_pointMoveList = GetComponentsInChildren<PointMove>().ToList();
			// Reversed so the last child in the hierarchy becomes the leader at index 0.
			_pointMoveList.Reverse ();
			
			PointMove leader = _pointMoveList.First();
			// The leader's handler is replaced while the last member's is added to. With a single
			// member both are the same PointMove, so one arrival raises both events.
			leader.OnArrived = OnArrived;

			PointMove last = _pointMoveList.Last();
			last.OnArrived += OnArrivedLast;
		}

		public void Walk(List<Vector2> pointList)
		{
			_walkCoroutine = StartCoroutine(WalkCoroutine(pointList));
		}

		public void Stop()
		{
			foreach (PointMove pointMove in _pointMoveList)
			{
				pointMove.Stop ();
			}
		}

		private IEnumerator WalkCoroutine(List<Vector2> pointList)
		{
			// A new walk is ignored while the leader is still moving. Otherwise member i starts
			// after i × 0.3 s, so the third member starts at 0.6 s.
			if (_pointMoveList.First().isMoving) yield break; // リーダーが動いてるなら無視

			foreach (PointMove pointMove in _pointMoveList) 
			{
				pointMove.Move(pointList);
				yield return new WaitForSeconds (NEXT_INTERVAL); // 一拍置いて次を動かす
			}
		}

		private void OnArrived(Vector2 point)
		{
			Debug.logger.Log("OnArrived in VerticalLinedParty\tx:\t" + point.x + "\ty:\t" + point.y);
			OnArrivedLeader(point); // 先頭の路上被り検知
		}

		private void OnArrivedLast(Vector2 point)
		{
			OnArrivedLastUnit(point); // 最後尾の路上被り検知
		}

		public void Dispose()
		{
			if (_walkCoroutine != null) StopCoroutine(_walkCoroutine);
			foreach(Transform child in this.transform)
			{				
				Destroy(child.gameObject);
			}
		}
	}
}
