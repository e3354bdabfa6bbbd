/*
 * A scroll list of friend candidate rows. Init replaces the table data and redraws, and every row
 * gets the same height, 118 unless set otherwise in the inspector.
 */
using System.Collections.Generic;
using UnityEngine;
using Jalriren.UI;
using Jalriren.VO;

namespace Scenes.ExpeditionMenu.Result
{
	public class FriendCandidatesScrollView : TableViewController<FriendCandidatesListItemVO>
	{
		[SerializeField]
		private float _cellHeightAtIndex = 118f;

		public void Init( List<FriendCandidatesListItemVO> vos)
		{
			this.tableData = vos;
			
			this.UpdateContents( );
		}
		
		protected override float CellHeightAtIndex(int index)
		{
			return this._cellHeightAtIndex;
		}
	}
}
