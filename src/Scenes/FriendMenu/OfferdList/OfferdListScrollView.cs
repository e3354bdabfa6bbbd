/*
 * Table view for friend requests: Init replaces the table data with the given list and redraws,
 * and every row is 118 units high.
 */
using System.Collections.Generic;
using UnityEngine;

using Jalriren.UI;
using Jalriren.VO;
using Jalriren.SceneController;

namespace Scenes.FriendMenu.OfferdList
{
		public class OfferdListScrollView : TableViewController<FriendOfferdVO>
		{
				public void Init (List<FriendOfferdVO> vos)
				{
						tableData = vos;
						UpdateContents ();
				}

				protected override float CellHeightAtIndex (int index)
				{
						return 118f;
				}
		}
}
