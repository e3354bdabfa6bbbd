/*
 * Switches a status panel between three views: base, offense and defense. Awake finds the
 * background Image on this object and the three child groups. SetCurrentStatus puts the matching
 * material on the background and shows only the matching group.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Jalriren.UI {
public class StatusTypeChanger : MonoBehaviour {
        [SerializeField] Material _baseStatusMaterial;
        [SerializeField] Material _offenseStatusMaterial;
        [SerializeField] Material _defenseStatusMaterial;
        private Image _statusBack;
        private GameObject _baseStatusesGO;
        private GameObject _offenseStatusesGO;
        private GameObject _defenseStatusesGO;

        void Awake()
        {
            _statusBack = this.transform.GetComponent<Image>();
            _baseStatusesGO = this.transform.FindDeep("BaseStatuses", true);
            _offenseStatusesGO = this.transform.FindDeep("OffenseStatuses", true);
            _defenseStatusesGO = this.transform.FindDeep("DefenseStatuses", true);
        }

        /// <summary>
        /// Accepts 0 for base, 1 for offense and 2 for defense. Any other value leaves the panel
        /// unchanged. Unlike other widgets here, no lookup is null-checked, so the Image and all
        /// three groups must exist or these lines throw.
        /// </summary>
        public void SetCurrentStatus(int type)
        {
            switch(type)
            {
                case 0:
                    _statusBack.material = _baseStatusMaterial;
                    _baseStatusesGO.SetActive(true);
                    _offenseStatusesGO.SetActive(false);
                    _defenseStatusesGO.SetActive(false);
                    break;
                case 1:
                    _statusBack.material = _offenseStatusMaterial;
                    _baseStatusesGO.SetActive(false);
                    _offenseStatusesGO.SetActive(true);
                    _defenseStatusesGO.SetActive(false);
                    break;
                case 2:
                    _statusBack.material = _defenseStatusMaterial;
                    _baseStatusesGO.SetActive(false);
                    _offenseStatusesGO.SetActive(false);
                    _defenseStatusesGO.SetActive(true);
                    break;
            }
        }
    } // StatusTypeChanger
} // UI
