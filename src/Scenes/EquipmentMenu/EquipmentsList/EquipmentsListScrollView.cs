/*
 * Shows a list of equipment row VOs. Init swaps in the new data and refreshes the rows. Every row
 * has the same height, 110 unless the inspector sets another value.
 */
using System.Collections.Generic;
using UnityEngine;
using Jalriren.VO;

namespace Scenes.EquipmentMenu.EquipmentsList
{
    public class EquipmentsListScrollView : Jalriren.UI.TableViewController<EquipmentsListItemVO>
    {
        [SerializeField] private float _cellHeightAtIndex = 110;

        public void Init(List<EquipmentsListItemVO> vos)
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
