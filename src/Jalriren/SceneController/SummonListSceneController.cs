/*
 * Shows the summon list scene. It builds one list item per gacha entry in a fixed sort order and
 * switches the single-summon button between a ticket variant and a gold-cost variant. Initialize
 * must be called after the scene loads. It fills the list and stores the ticket count, which is
 * later used by the confirm window and by the reload after viewing a unit's catalog detail.
 * Dispose removes the spawned list items.
 */
namespace Jalriren.SceneController {
  using System;
  using System.Linq;
  using UnityEngine;
  using UnityEngine.SceneManagement;
  using UnityEngine.UI;
  using Jalriren.Core;
  using Jalriren.VO;
  using Scenes.SummonMenu.Gold;

  public class SummonListSceneController : SceneControllerBase {
    [SerializeField] private GameObject _summonList;
    [SerializeField] private GameObject _summonListItemPrefab;

    // プレミアム召喚券一枚召喚ボタン化のため追加
    [SerializeField] private GameObject _confirmSummonWindowPrefab;
    [SerializeField] protected GameObject _execButtonGO;
    private GameObject _singleSummonButtonGO;
    private GameObject _singleTicketSummonButtonGO;
    private int _goldTicketNum;

    public override string sceneName {
      get { return "SummonList"; }
    }

    protected override void Awake() {
      base.Awake();

      // プレミアム召喚券一枚召喚ボタン化のため追加
      _singleSummonButtonGO = _execButtonGO.FindDeep("Single", true);
      _singleTicketSummonButtonGO = _execButtonGO.FindDeep("SingleTicket", true);

      onReturnButtonClickDefault = () => { ReturnSummonIntoroduction(); };
    }

    public void ReturnSummonIntoroduction() {
      SummonIntroductionSceneController.Load();
    }

    // プレミアム召喚券一枚召喚ボタン化のため引数追加
    public void Initialize(int goldTicketNum) {
      SetListItems();

      // プレミアム召喚券一枚召喚ボタン化のため追加
      _goldTicketNum = goldTicketNum;
      // Any count above zero shows the ticket button, so 3 gives the text "3 / 1 枚". A count of
      // zero or below falls back to the gold button, labelled with the required gold charge points
      // from the game info.
      if (_goldTicketNum > 0) {
          // プレミアム召喚券がある場合
          _singleTicketSummonButtonGO.FindDeep("Text", true).GetComponent<Text>().text = _goldTicketNum.ToString() + " / 1 枚";
          _singleTicketSummonButtonGO.SetActive(true);
          _singleSummonButtonGO.SetActive(false);
      }else{
          // プレミアム召喚券がない場合
          _singleSummonButtonGO.FindDeep("Text", true).GetComponent<Text>().text = Jalriren.Core.App.core.gameInfoVO.require_gold_gacha_charge_point.ToString();
          _singleTicketSummonButtonGO.SetActive(false);
          _singleSummonButtonGO.SetActive(true);
      }
    }

    public void SetListItems() {
      // The order is highest rarity first, then descending is_new, is_special and is_rate_up in
      // turn, and finally job_kind ascending.
      var gachaVOs = App.core.gachaVOs.OrderByDescending(a => a.unitVO.rarity)
                                      .ThenByDescending(a => a.is_new)
                                      .ThenByDescending(a => a.is_special)
                                      .ThenByDescending(a => a.is_rate_up)
                                      .ThenBy(a => a.unitVO.job_kind);

      foreach (GachaVO gachaVO in gachaVOs) {
        var instance = ((GameObject) Instantiate(_summonListItemPrefab)).transform;
        instance.GetComponent<SummonListItem>().SetData(gachaVO, OnClickSummonListItem);
        // Passing false keeps the prefab's local layout instead of its world position under the
        // list container.
        instance.SetParent(_summonList.transform, false);
      }
    }

    // プレミアム召喚券一枚召喚ボタン化のため追加
    public void OnClickGoldSummonButton() {
        var window = ((GameObject) Instantiate(_confirmSummonWindowPrefab)).GetComponent<ConfirmSummonWindow>();
        // The first argument is the summon count, passed together with the ticket count stored by
        // Initialize.
        window.Initialize(1, _goldTicketNum); // 1回召喚
        WindowManager.OpenWithModal(window, true);
    }

    public void OnClickSummonListItem(int job_code) {
      App.proxy.shikihimeCatalogProxy.Info(job_code, shikihimeCatalogVO => {
        ShikihimeCatalogDetailSceneController.Load(shikihimeCatalogVO, 0f, () => {
          // Returning from the detail scene reloads SummonList, and the new controller is
          // initialized with this instance's ticket count so it shows the same button state.
          SceneLoader.Instance.LoadSceneAsync("SummonList", c => {
            var summonListSceneController = (c as SummonListSceneController);
            summonListSceneController.Initialize(_goldTicketNum);
          });
        }, true);
      });
    }

    protected override void OnQuitCompleteLocal() {
      Dispose();
    }

    public override void Dispose() {
      foreach (Transform instance in _summonList.transform) {
        Destroy(instance.gameObject);
      }
      base.Dispose();
    }
  }
}
