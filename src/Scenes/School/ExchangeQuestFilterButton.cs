/*
 * Button that opens the filter dialog for the exchange quest rows and reports the rows the chosen
 * filter leaves. Init filters the given rows with the current filter type, sets the label from
 * filterTypeLabel, rewires the button and returns the filtered rows for the caller to show. A pick
 * in the dialog updates the label and currentType and hands the newly filtered rows to the
 * callback.
 */
using Jalriren.VO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.School
{
    [RequireComponent(typeof(Button))]
    public class ExchangeQuestFilterButton : MonoBehaviour
    {
        [SerializeField]
        private Text label;

        [SerializeField]
        private GameObject dialogPrefab;

        /// <summary>
        /// Starts as the enum's first value, DEFAULT, since it is never assigned before a pick. It
        /// is kept across Init calls, so a rebuilt list uses the last pick.
        /// </summary>
        private ExchangeQuestFilterWindow.FilterType currentType;

        public List<QuestsListItemVO> Init(List<QuestsListItemVO> a_vos, System.Action<List<QuestsListItemVO>> onChangeFilter)
        {
            var filtered_vos = ExchangeQuestFilterWindow.FilterBy(currentType, a_vos);
            label.text = ExchangeQuestFilterWindow.filterTypeLabel[(int)currentType];
            var button = GetComponent<Button>();
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                // The dialog works on filtered_vos as captured in this Init call. Each later pick
                // filters that same list, not the result of an earlier pick.
                ShowDialog(dialogPrefab, filtered_vos, onChangeFilter);
            });
            return filtered_vos;
        }

        private void ShowDialog(GameObject prefab, List<QuestsListItemVO> a_vos, System.Action<List<QuestsListItemVO>> onChangeSort)
        {
            var window = ExchangeQuestFilterWindow.Build(prefab, (sortType, labelStr) =>
            {
                label.text = labelStr;
                var filtered_vos = ExchangeQuestFilterWindow.FilterBy(sortType, a_vos);

                // Stored so that the next Init call applies this same type and label index.
                currentType = sortType;
                if (onChangeSort != null)
                {
                    onChangeSort(filtered_vos);
                }
            });
            Jalriren.SceneController.WindowManager.OpenWithModal(window, true);
        }
    }
}
