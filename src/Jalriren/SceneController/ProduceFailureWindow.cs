/*
 * Reports a failed upgrade, naming the target equipment and stating that the materials used were
 * lost. Closing it returns to the selection scene, and Dispose destroys the window's own
 * GameObject.
 */
using System;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Jalriren.SceneController
{
    public class ProduceFailureWindow : WindowBase
    {
        public void Initialize(EquipmentVO afterEquipmentVO)
        {
            var descriptionText = transform.FindDeep("DescriptionText").GetComponent<Text>();
            descriptionText.text = afterEquipmentVO.name + "へ\n\n強化に失敗しました。\n\n使用した素材は失われました";
        }

        public void OnClickCloseButton()
        {
            AnimationClose();
            // Goes back to the selection scene through its Load entry point.
            ProduceEquipmentSelectSceneController.Load();
        }

        protected override void Dispose()
        {
            base.Dispose();
            Object.Destroy(gameObject);
        }
    }
}
