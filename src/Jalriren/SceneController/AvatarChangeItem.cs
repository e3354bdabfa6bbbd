/*
 * Fills one row of the avatar-change list with the job name, face icon and a looping character
 * animation, then picks one of three states from the AvatarVO. Avatars that are not yet available,
 * or already active, get the same tint and a visible label, and no click handler is added. Only
 * the remaining rows get the other tint and pass their AvatarVO to the supplied callback when the
 * row's Button is clicked. The motion button plays the attack clip and then returns to the
 * standing clip.
 */
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.SwfMovieClip;
using Jalriren.Util;
using Jalriren.VO;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
    public class AvatarChangeItem : MonoBehaviour
    {
        [SerializeField] Text _jobName = null;
        [SerializeField] UnitFaceIcon _unitFaceIcon = null;
        [SerializeField] GameObject _movieClipGO = null;
        [SerializeField] GameObject _notGetText = null;

        public void Initialize(UnitVO unitVO, Texture2D texture, GameObject char_chip, AvatarVO avatarVO, Action<AvatarVO> onClick)
        {
            _jobName.text = unitVO.job_name;
            // Reuses a ShikihimeMovieClip already on the clip object, so the component is only
            // added when it is missing.
            var shikihime = _movieClipGO.GetComponent<ShikihimeMovieClip>();
            if(shikihime == null) {
                shikihime = _movieClipGO.AddComponent<ShikihimeMovieClip>();
            }
            shikihime.Initialize(char_chip.GetComponent<MovieClipAsset>());
            shikihime.GotoAndPlay("stay_f");
            _unitFaceIcon.Initialize(unitVO, texture);

            // available is checked before active, so an unavailable avatar shows the not-obtained
            // label even if its active flag is set.
            if (!avatarVO.available)
            {
                GetComponent<Image>().color = Utils.ConvertHexToColor(0x8D8D8DFF);
                _notGetText.SetActive(true);
                _notGetText.GetComponent<Text>().text = "未入手のため変化不可";
            }
            else if (avatarVO.active)
            {
                GetComponent<Image>().color = Utils.ConvertHexToColor(0x8D8D8DFF);
                _notGetText.SetActive(true);
                _notGetText.GetComponent<Text>().text = "変化中";
            }
            else
            {
                GetComponent<Image>().color = Utils.ConvertHexToColor(0xFFAC2BFF);
                GetComponent<Button>().onClick.AddListener(() => onClick(avatarVO));
                _notGetText.SetActive(false);
            }
        }

        public void OnClickMotionButton()
        {
            var movieClip = _movieClipGO.GetComponent<ShikihimeMovieClip>();
            // Once attack_f completes, the callback switches back to stay_f, the same clip
            // Initialize starts.
            movieClip.GotoAndPlay("attack_f", false, () => movieClip.GotoAndPlay("stay_f"));
        }
    }
}
