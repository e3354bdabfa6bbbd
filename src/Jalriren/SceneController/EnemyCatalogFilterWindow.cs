/*
 * Builds the region filter buttons: one to show all regions, then one per open area name. A button
 * is marked with an exclamation when a rewardable catalog entry appears in its region. Clicking
 * passes the button's label to the caller's callback and closes the window, and Dispose destroys
 * the window object.
 */
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.Sound;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Jalriren.VO;
using System;
using System.Collections.Generic;
using UniLinq;

namespace Jalriren.SceneController
{
    public class EnemyCatalogFilterWindow : WindowBase
    {
        public const string ALL_REGION_DISPLAY_LABEL = "全て表示";

        [SerializeField] GameObject _regionButtonPrefab;
        [SerializeField] Transform _buttonParent;


        public void Initialize(List<string> openAreaNames, List<EnemyCatalogVO> vos, Action<string> onClick)
        {
            // Collects the distinct region names of rewardable entries. The all-regions button is
            // marked if any exist, and each area button if its name is among them.
            var rewardableRegionNames = new List<string>();
            if (vos.Exists(vo => vo.rewardable))
            {
                var rewardableVOs = vos.Where(VO => VO.rewardable).ToList();
                foreach (var v in rewardableVOs)
                {
                    foreach (var r in v.region_names)
                    {
                        if (!rewardableRegionNames.Contains(r)) { rewardableRegionNames.Add(r); }
                    }
                }
            }

            InstantiateRegionButton(ALL_REGION_DISPLAY_LABEL, rewardableRegionNames.Count > 0, onClick);
            openAreaNames.ForEach(name =>
            {
                InstantiateRegionButton(name, rewardableRegionNames.Contains(name), onClick);
            });
        }

        public void InstantiateRegionButton(string regionName, bool showExclamation, Action<string> onClick)
        {
            var buttonGO = Instantiate(_regionButtonPrefab);
            var button = buttonGO.GetComponent<Button>();
            buttonGO.FindDeep("Text").GetComponent<Text>().text = regionName;
            buttonGO.FindDeep("Exclamation").SetActive(showExclamation);
            
            buttonGO.transform.SetParent(_buttonParent, false);
            // The callback runs before the window closes and receives the label itself, so the
            // all-regions button passes ALL_REGION_DISPLAY_LABEL.
            button.onClick.AddListener(() =>
            {
                onClick(regionName);
                AnimationClose();
            });
        }

        protected override void Dispose()
        {
            base.Dispose();
            Destroy(gameObject);
        }
    }
}
