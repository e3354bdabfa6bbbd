/*
 * Shows one row in the merit status list and decides whether that status can be raised now.
 * SetData stores the level, cap, point cost and unit, then draws the title, a type badge and
 * material, a level text and gauge, and the cost. AbleToGain reads those stored values, and both
 * SetData and the owning controller use it to dim the row or to enable the gain button. Clicks are
 * forwarded to the onClick action set by the owner.
 */
using System;
using Jalriren.UI.ListItem;
using UnityEngine;
using UnityEngine.EventSystems;
using Jalriren.Util;
using Jalriren.VO;

namespace Scenes.UnitMenu.MeritStatusesList
{
    public class MeritStatusesListItem : ListItemBase, IPointerClickHandler
    {
        /// <summary>
        /// Set by the owning controller; a click with nothing assigned is ignored.
        /// </summary>
        public Action onClick;

        public Material _baseStatusColorMaterial;
        public Material _offenseStatusColorMaterial;
        public Material _defenseStatusColorMaterial;
        
        private int _merit;
        public int merit
        {
            get {
                return _merit;
            }
        }
        
        private int _meritCap;
        public int meritCap
        {
            get {
                return _meritCap;
            }
        }
        
        private int _requirePoint;
        public int requirePoint
        {
            get {
                return _requirePoint;
            }
        }

        private UnitVO _unitVO;
        
        /// <summary>
        /// statusTypeTitle 0, 1 or 2 selects base, offense or defense; any other value leaves the
        /// badge and material unchanged. Must run before AbleToGain, which reads the stored unit
        /// and values.
        /// </summary>
        public void SetData(string title, int statusTypeTitle, int merit, int meritCap, int requirePoint, UnitVO unitVO)
        {
            _merit = merit;
            _meritCap = meritCap;
            _requirePoint = requirePoint;
            _unitVO = unitVO;
            
            transform.FindDeep("Title", true).GetComponent<UnityEngine.UI.Text>().text = title;
            if (statusTypeTitle == 0)
            {
                transform.FindDeep("StatusTypeTitle", true).GetComponent<UnityEngine.UI.Text>().text = "基";
                transform.GetComponent<UnityEngine.UI.Image>().material = _baseStatusColorMaterial;
            }
            else if (statusTypeTitle == 1)
            {
                transform.FindDeep("StatusTypeTitle", true).GetComponent<UnityEngine.UI.Text>().text = "攻";
                transform.GetComponent<UnityEngine.UI.Image>().material = _offenseStatusColorMaterial;
            }
            else if (statusTypeTitle == 2)
            {
                transform.FindDeep("StatusTypeTitle", true).GetComponent<UnityEngine.UI.Text>().text = "防";
                transform.GetComponent<UnityEngine.UI.Image>().material = _defenseStatusColorMaterial;
            }

            transform.FindDeep("LevelValue", true).GetComponent<UnityEngine.UI.Text>().text = merit.ToString() + "/" + meritCap.ToString();
            // The gauge fill is the level ratio, for example level 3 of cap 10 fills 0.3.
            transform.FindDeep("Gauge", true).GetComponent<UnityEngine.UI.Image>().fillAmount = (float)merit / (float)meritCap;

            var requirePointValueText = transform.FindDeep("RequirePointValue", true).GetComponent<UnityEngine.UI.Text>();
            var requirePointTitleText = transform.FindDeep("RequirePointTitle", true).GetComponent<UnityEngine.UI.Text>();
            requirePointValueText.text = requirePoint.ToString();

            // A row that can be raised shows its cost in white with the dark overlay hidden;
            // otherwise the cost uses the alternate colour and the overlay is shown.
            if (AbleToGain())
            {
                requirePointTitleText.color = requirePointValueText.color = Color.white;
                transform.FindDeep("BlackFilter", true).GetComponent<UnityEngine.UI.Image>().enabled = false;
            }
            else
            {
                requirePointTitleText.color = requirePointValueText.color = Utils.ConvertHexToColor(0xFF4E4EFF);
                transform.FindDeep("BlackFilter", true).GetComponent<UnityEngine.UI.Image>().enabled = true;
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (onClick != null)
            {
                onClick();
            }
        }

        /// <summary>
        /// Returns false when the cost exceeds the unit's merit exp (cost 50, exp 40) or the level
        /// has reached the cap; exp equal to the cost is enough.
        /// </summary>
        public bool AbleToGain()
        {
            if (_requirePoint > _unitVO.merit_exp)
            {
                return false;
            }

            if (_merit >= _meritCap)
            {
                return false;
            }
            
            return true;
        }
    }
}
