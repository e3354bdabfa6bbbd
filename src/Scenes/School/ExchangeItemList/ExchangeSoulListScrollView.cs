/*
 * Shows exchange records in a table view: Init hands the list to the base controller and refreshes
 * it, and every row gets the same serialized height, 108 by default.
 */
using Jalriren.UI;
using Jalriren.VO;
using System.Collections.Generic;
using UnityEngine;


namespace Scenes.School.ExchangeItemList
{
    public class ExchangeSoulListScrollView : TableViewController<ExchangeItemVO>
    {
        [SerializeField] private float _cellHeightAtIndex = 108f;

        public void Init(List<ExchangeItemVO> vos)
        {
            tableData = vos;

            UpdateContents();
        }

        protected override float CellHeightAtIndex(int index)
        {
            return _cellHeightAtIndex;
        }
    }
}
