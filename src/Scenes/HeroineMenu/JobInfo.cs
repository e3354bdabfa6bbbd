/*
 * Fills one page of the job-change carousel. It shows the unit's current job as "from" and a
 * target job as "to", whether the job's proof item is owned, the job's passives and actives, and a
 * movie clip. Init must run before InitMovieClip and OnClickMoveClip, because both read
 * _jobVO.kind. The change button opens ChangeJobDialog with the stored unit, job, portrait texture
 * and callback.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.SwfMovieClip;
using Jalriren.SceneController;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;
using Jalriren.UI;
using Jalriren.VO;

namespace Scenes.HeroineMenu
{
    public class JobInfo : MonoBehaviour
    {
        public Text jobName;

        public JobKindIcon jobKindIcon;

        public Text description;

        public PassiveList passiveList;

        public GameObject itemPrefab;

        public Text passiveDescription;

        public Text fromJobName;

        public Text fromLevel;

        public JobKindIcon fromJobKindIcon;

        public Text toJobName;

        public Text toJobLevel;

        public JobKindIcon toJobKindIcon;

        public HeroineMovieClip movieClip;

        public RawImage stand;

        public Text itemName;

        public Text itemNum;

        public ColorOutlinedTextButton changeButton;

        public GameObject dialogPrefab;

        private JobMasterVO _jobVO;

        private UnitVO _unitVO;

        /// <summary>
        /// Set by SetFaceScene and used only as an argument to the change dialog.
        /// </summary>
        private Texture2D _faceScene;

        private Action _returnDetailSceneCallBack;

        public void Init(UnitVO unitVO, JobMasterVO jobVO, Action returnDetailSceneCallBack = null)
        {
            this._jobVO = jobVO;
            this._unitVO = unitVO;
            this._returnDetailSceneCallBack = returnDetailSceneCallBack;
            jobName.text = jobVO.name;
            jobKindIcon.SetJobKindIconFromJobKind(jobVO.kind);
            description.text = jobVO.description;
            fromJobName.text = unitVO.job_name;
            fromLevel.text = "Lv." + unitVO.job_level;
            fromJobKindIcon.SetJobKindIcon(unitVO);
            toJobName.text = jobVO.name;
            toJobKindIcon.SetJobKindIconFromJobKind(jobVO.kind);
            toJobLevel.text = "Lv." + jobVO.lv;
            // The required item is named after the job with "の証" appended.
            itemName.text = jobVO.name + "の証";
            // The item counts as owned if any important item's code equals the job's
            // open_item_code.
            var matchedImportantItems = App.core.importantItemVOs.Where(vo => vo.code == jobVO.open_item_code);
            if (matchedImportantItems.Any())
            {
                itemNum.text = "1/1";
                // Even with the item owned, the button stays disabled for the job the unit already
                // has.
                if (jobVO.is_current_job)
                {
                    changeButton.interactable = false;
                }
                else
                {
                    changeButton.interactable = true;
                }
            }
            else
            {
                // Without the item, the count shows a red 0 through rich-text color tags, and the
                // button is disabled.
                itemNum.text = "<color=#f00000>0</color>/1";
                changeButton.interactable = false;
            }
            passiveDescription.text = string.Empty;
            // Passing null for abilities means this list shows only the job's passive_master and
            // active_master entries.
            passiveList.Init(null, jobVO.passive_master, jobVO.active_master);
            // COLOR_JOB is indexed by job kind, so each kind needs an entry.
            stand.color = UIConstValues.COLOR_JOB[jobVO.kind];
        }

        public void InitMovieClip(MovieClipAsset asset)
        {
            // The clip is reset to the anchor origin before it is initialised.
            this.movieClip.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            this.movieClip.Initialize(asset);
            // The label is "win_f_" plus the job kind, e.g. kind 3 plays "win_f_3".
            this.movieClip.GotoAndPlay(string.Concat("win_f_", _jobVO.kind));
        }

        public void SetFaceScene(Texture2D face_scene)
        {
            this._faceScene = face_scene;
        }

        public void DisposeMovieClip()
        {
            this.movieClip.Stop();
            // After stopping, the CanvasSwfMovieClip component is destroyed if there is one.
            var canvasSwfMC = this.movieClip.GetComponent<CanvasSwfMovieClip>();
            if (canvasSwfMC != null)
            {
                Destroy(canvasSwfMC);
            }
        }

        public void OnClickChangeButton()
        {
            Debug.logger.Log("JobInfo.OnClickChangeButton called jobKind:" + this._jobVO.kind);
            WindowManager.OpenWithModal(ChangeJobDialog.Build(this.dialogPrefab, this._unitVO, this._jobVO, this._faceScene, this._returnDetailSceneCallBack));
        }

        public void OnClickMoveClip()
        {
            movieClip.GotoAndPlay("win_f_" + _jobVO.kind);
        }
    }
}
