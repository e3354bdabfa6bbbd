/*
 * Shows one party unit in an area slot. Initialize tints the slot background by the unit's job,
 * rebuilds the animated chip on the movie clip object, and wires a long tap that opens the unit
 * detail scene. SetCharChipMotion then switches the chip between its idle motion and a short pose
 * followed by walking. It needs Initialize to have run first, because it reads _unitVO and the
 * clip component that Initialize added. After ClearCharChip the slot is hidden and
 * SetCharChipMotion returns at once.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.SwfMovieClip;
using Jalriren.UI;
using System.Collections.Generic;

namespace Jalriren.SceneController {
  public class CharChipOnArea : MonoBehaviour {
    private UnitVO _unitVO;
    public UnitVO unitVO {
      get { return _unitVO; }
    }

    [SerializeField] private GameObject _movieClipGO;
    [SerializeField] private Image _areaImage;

    private IEnumerator _iEnumerator;

    public void Initialize (UnitVO unitVO, MovieClipAsset chipAsset,
      List<UnitVO> inPartyUnitVOs, bool selected) {
      _unitVO = unitVO;

      // On a long tap, the self party units are loaded first, and only in that callback is the
      // detail scene opened with the captured party list; leaving the detail scene loads the main
      // menu with null.
      System.Action sendOnLongTap = delegate {
        App.proxy.unitProxy.LoadSelfPartyUnits(delegate {
          UnitDetailSceneController.Load(_unitVO, inPartyUnitVOs,
            delegate { MainMenuSceneController.Load(null); }, true);
        });
      };
      GetComponent<LongTap>().onLongTap = sendOnLongTap;

      _areaImage.color = UIConstValues.COLOR_JOB[unitVO.job_kind];

      _movieClipGO.SetActive(true);
      // Removing the earlier clip components keeps one clip per object, so the GetComponent
      // lookups in SetCharChipMotion find the one added below. The clip type is picked by
      // player_unit_flg, the same test that SetCharChipMotion uses.
      DestroyAllMovieClip();

      // 選択していたら歩きモードにする
      if (selected) {
        UnitMovieClip _movieClip = null;
        if (unitVO.player_unit_flg) {
          _movieClip = _movieClipGO.AddComponent<HeroineMovieClip>();
        } else {
          _movieClip = _movieClipGO.AddComponent<ShikihimeMovieClip>();
        }

        _movieClip.Initialize(chipAsset);

        _movieClip.GotoAndPlay("walk_f", true, null);
      } else {
        UnitMovieClip _movieClip = null;
        if (unitVO.player_unit_flg) {
          _movieClip = _movieClipGO.AddComponent<HeroineMovieClip>();
        } else {
          _movieClip = _movieClipGO.AddComponent<ShikihimeMovieClip>();
        }

        _movieClip.Initialize(chipAsset);

        _movieClip.GotoAndPlay("stay_f", true, null);
      }
    }


    public void ClearCharChip () {
      _unitVO = null;
      _areaImage.color = UIConstValues.COLOR_JOB[0];
      _movieClipGO.SetActive(false);
    }

    public void SetCharChipMotion (bool selected) {
      if (_unitVO == null) {
         return;
      }
      // 選択していたらにっこりする
      if (selected) {

        if (_unitVO.player_unit_flg) {
          HeroineMovieClip _movieClip = _movieClipGO.GetComponent<HeroineMovieClip>();
          // The enumerator is kept in a field so a later deselect can stop this exact coroutine.
          // It starts only when the one-shot pose, played with false, calls back on finishing.
          _iEnumerator = WaitAndStay(_movieClip);
          _movieClip.GotoAndPlay("win_f_" + _unitVO.job_code, false, delegate {
            StartCoroutine(_iEnumerator);
          });
        } else {
          ShikihimeMovieClip _movieClip = _movieClipGO.GetComponent<ShikihimeMovieClip>();
          _iEnumerator = WaitAndStay(_movieClip);
          _movieClip.GotoAndPlay("attack_f", false, delegate {
            StartCoroutine(_iEnumerator);
          });
        }
      } else {
        // Stopping the pending wait keeps its switch to walk_f from overriding the stay_f set
        // below.
        if (_iEnumerator != null) {
          StopCoroutine(_iEnumerator);
        }

        if (_unitVO.player_unit_flg) {
          _movieClipGO.GetComponent<HeroineMovieClip>().GotoAndPlay ("stay_f", true, null);
        } else {
          _movieClipGO.GetComponent<ShikihimeMovieClip>().GotoAndPlay ("stay_f", true, null);
        }
      }
    }

    private IEnumerator WaitAndStay(UnitMovieClip movieClip) {
      yield return new WaitForSeconds (0.2f);
      movieClip.GotoAndPlay ("walk_f", true, null);
    }

    private void DestroyAllMovieClip () {
      Destroy(_movieClipGO.GetComponent<ShikihimeMovieClip>());
      Destroy(_movieClipGO.GetComponent<HeroineMovieClip>());
      Destroy(_movieClipGO.GetComponent<CanvasSwfMovieClip>());
    }
  }
}
