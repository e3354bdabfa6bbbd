/*
 * Shows the result of using an item on a unit: a description line, the unit's info, the parameter
 * that changed and an animated "+N" label. Initialize stores the inputs and works out the gain by
 * item type: the passed value, the unit's change field for doping, or the sum of all change fields
 * for random doping. It then writes the text, starts two tween chains and fills the unit and
 * parameter areas. Closing plays the close animation and loads the UseItemList scene; Dispose
 * destroys both chains before destroying the window object.
 */
using System.Collections.Generic;
using Jalriren.Core;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;

namespace Jalriren.SceneController
{
  public class UseItemToUnitResultWindow : WindowBase
  {
    /// <summary>
    /// Item type codes compared with _itemVO.item_type; each one selects a text and layout branch
    /// below.
    /// </summary>
    private const int ITEM_TYPE_DOPING = 90;

    private const int ITEM_TYPE_DOPING_RANDOM = 91;

    private const int ITEM_TYPE_LEVELUP = 100;

    private const int ITEM_TYPE_SKILL_POINT_UP = 101;

    private const int ITEM_TYPE_PROFICIENT_UP = 105;

    private ItemVO _itemVO;

    private UnitVO _unitVO;

    private Texture2D _unitTexture;

    /// <summary>
    /// The amount shown in the description and in both "+N" labels.
    /// </summary>
    private int _gainParameter;

    /// <summary>
    /// Decides whether the level shown in SetParameter blinks.
    /// </summary>
    private bool _leveluped;

    [SerializeField]
    private GameObject _unitInfoGO;

    [SerializeField]
    private Text _descriptionText;

    [SerializeField]
    private Text _parameterTitle;

    [SerializeField]
    private Text _totalParameterValue;

    [SerializeField]
    private Text _gainParameterValue;

    [SerializeField]
    private Text _maxParameterValue;

    [SerializeField]
    private GameObject _jobLevelGO;

    [SerializeField]
    private GameObject _proficientLevelGO;

    [SerializeField]
    private GameObject _parameterValuesGO;

    [SerializeField]
    private GameObject _animateGainParameterGO;

    private GoTweenChain _alphaTweenChain;

    private GoTweenChain _anchoredPosYTweenChain;

    private Text _animateGainParameterText;

    private RectTransform animationGainParemeterRT { get { return _animateGainParameterGO.transform as RectTransform; } }

    /// <summary>
    /// Looked up once from _animateGainParameterGO and cached for the fade tween.
    /// </summary>
    private Text animateGainParameterText
    {
      get
      {
        if(_animateGainParameterText == null)
        {
          _animateGainParameterText = _animateGainParameterGO.GetComponent<Text>();
        }
        return _animateGainParameterText;
      }
    }

    public void Initialize(ItemVO itemVO, UnitVO unitVO, int gainParameter, Texture2D unitTexture, bool leveluped)
    {
      _itemVO = itemVO;
      _unitVO = unitVO;
      _unitTexture = unitTexture;
      _leveluped = leveluped;

      // For doping, the passed gainParameter is ignored and the unit's change field for
      // doping_type is used; for random doping nothing is set here, because the switch below sums
      // the change fields.
      if(_itemVO.item_type != ITEM_TYPE_DOPING && _itemVO.item_type != ITEM_TYPE_DOPING_RANDOM)
      {
        _gainParameter = gainParameter;
      }
      else if(_itemVO.item_type == ITEM_TYPE_DOPING)
      {
        _gainParameter = GetDopingTargetChangeStatus();
      }

      switch(_itemVO.item_type)
      {
      case ITEM_TYPE_LEVELUP:
        _descriptionText.text = "経験値が" + _gainParameter + "増加しました。";
        break;
      case ITEM_TYPE_SKILL_POINT_UP:
        _descriptionText.text = "心技体ポイントが" + _gainParameter + "増加しました。";
        break;
      case ITEM_TYPE_DOPING:
        _descriptionText.text = _itemVO.GetItemTargetParameterTitle() + "が" + _gainParameter + "増加しました。";
        break;
      case ITEM_TYPE_DOPING_RANDOM:
        // Example: HP 5, 筋力 3 and every other field 0 give two lines joined by a newline and
        // _gainParameter 8. Only positive entries get a line, but every entry, negative ones
        // included, goes into the total.
        var dic = GatRandomDopingResultsDic();
        _gainParameter = 0;
        var index = 0;
        var gainStingList = string.Empty;
        foreach(var keyValuePair in dic)
        {
          if(keyValuePair.Value > 0)
          {
            // A newline goes before every line except the first.
            if(index != 0)
            {
              gainStingList += "\n";
            }
            gainStingList += keyValuePair.Key + "が" + keyValuePair.Value +"増加しました。";
            index ++;
          }
          _gainParameter += keyValuePair.Value;
        }
        _descriptionText.text = gainStingList;
        break;
      case ITEM_TYPE_PROFICIENT_UP:
        _descriptionText.text = _itemVO.GetItemTargetParameterTitle() + "の属性経験値が" + _gainParameter + "増加しました。";
        break;
      }

      _animateGainParameterGO.GetComponent<Text>().text = "＋" + _gainParameter;

      // Resets the job level blink and color; SetParameter turns the blink on again only for a
      // level-up item that levelled up.
      _jobLevelGO.GetComponent<Jalriren.UI.BlinkGraphic>().enabled = false;
      _jobLevelGO.GetComponent<Text>().color = Color.white;

      RegisterAndStartGOTweenChain();
      SetUnitData();
      SetParameter();
    }

    /// <summary>
    /// Each chain runs about three seconds. The label fades to full alpha over 1s, holds for 1s and
    /// fades out over 1s, while it moves to y -130, holds, and then moves to y -60, keeping its
    /// current x.
    /// </summary>
    private void RegisterAndStartGOTweenChain()
    {
      _alphaTweenChain = new GoTweenChain();
      _alphaTweenChain.append(CreateAlphaFadeTween(1, new Color(1, 1, 1, 1)));
      _alphaTweenChain.appendDelay(1);
      _alphaTweenChain.append(CreateAlphaFadeTween(1, new Color(1, 1, 1, 0)));
      _alphaTweenChain.play();

      _anchoredPosYTweenChain = new GoTweenChain();
      _anchoredPosYTweenChain.append(CreateAnchoredPosTween(1,new Vector2(animationGainParemeterRT.anchoredPosition.x, -130)));
      _anchoredPosYTweenChain.appendDelay(1);
      _anchoredPosYTweenChain.append(CreateAnchoredPosTween(1,new Vector2(animationGainParemeterRT.anchoredPosition.x, -60)));
      _anchoredPosYTweenChain.play();
    }

    private void SetUnitData()
    {
      _unitInfoGO.GetComponent<Jalriren.UI.UnitInfoGameObject>().SetData(_unitVO, _unitTexture);
      // The label text is chosen by player_unit_flg.
      if(_unitVO.player_unit_flg)
      {
        _unitInfoGO.FindDeep("Label").FindDeep("Text").GetComponent<Text>().text = "主人公";
      }
      else
      {
        _unitInfoGO.FindDeep("Label").FindDeep("Text").GetComponent<Text>().text = "式姫";
      }
    }

    private void SetParameter()
    {
      // Random doping can raise several stats, so the single-parameter block is hidden and the
      // method returns early.
      if(_itemVO.item_type == ITEM_TYPE_DOPING_RANDOM)
      {
        _parameterValuesGO.SetActive(false);
        _parameterTitle.text = "";
        _proficientLevelGO.GetComponent<Text>().text = "";
        return;
      }


      if(_itemVO.item_type == ITEM_TYPE_PROFICIENT_UP)
      {
        _parameterTitle.text = _itemVO.GetItemTargetParameterTitle() + " Lv.";
        // Shows the current attribute level for the item's target_kind and exp_attr. It blinks
        // when leveluped; otherwise it is drawn black without blinking.
        var proficientLevel = _unitVO.attr_level(_itemVO.target_kind, _itemVO.exp_attr);
        _proficientLevelGO.GetComponent<Text>().text = proficientLevel.ToString();
        _proficientLevelGO.SetActive(true);
        if(_leveluped)
        {
          _proficientLevelGO.GetComponent<Jalriren.UI.BlinkGraphic>().enabled = true;
        }
        else
        {
          _proficientLevelGO.GetComponent<Jalriren.UI.BlinkGraphic>().enabled = false;
          _proficientLevelGO.GetComponent<Text>().color = Color.black;
        }
      }
      else
      {
        // For every type except proficiency, the attribute level is hidden.
        _proficientLevelGO.SetActive(false);
        _parameterTitle.text = _itemVO.GetItemTargetParameterTitle();
        if(_itemVO.item_type == ITEM_TYPE_LEVELUP)
        {
          if(_leveluped)
          {
            _jobLevelGO.GetComponent<Jalriren.UI.BlinkGraphic>().enabled = true;
          }
          else
          {
            _jobLevelGO.GetComponent<Jalriren.UI.BlinkGraphic>().enabled = false;
            _jobLevelGO.GetComponent<Text>().color = Color.white;
          }
        }
      }

      _gainParameterValue.text = "+" + _gainParameter;

      // Doping shows only the unit's current value for the target, with no maximum. The other
      // types show current and required, e.g. exp 40 and next_exp 100 read "40" and "/100".
      if(_itemVO.item_type == ITEM_TYPE_DOPING)
      {
        _totalParameterValue.text = _itemVO.GetDopingItemUnitValue(_unitVO).ToString();
        _maxParameterValue.enabled = false;
      }
      else
      {
        _maxParameterValue.enabled = true;
        if(_itemVO.item_type == ITEM_TYPE_LEVELUP)
        {
          _totalParameterValue.text = _unitVO.exp.ToString();
          _maxParameterValue.text = "/" + _unitVO.next_exp;
        }
        else if(_itemVO.item_type == ITEM_TYPE_SKILL_POINT_UP)
        {
          _totalParameterValue.text = _unitVO.merit_exp.ToString();
          _maxParameterValue.text = "/" + _unitVO.merit_exp_max;
        }
        else if(_itemVO.item_type == ITEM_TYPE_PROFICIENT_UP)
        {
          _totalParameterValue.text = _unitVO.attr_exp(_itemVO.target_kind, _itemVO.exp_attr).ToString();
          _maxParameterValue.text = "/" + _unitVO.attr_req_exp(_itemVO.target_kind, _itemVO.exp_attr);
        }
      }
    }

    private GoTween CreateAnchoredPosTween(float sec, Vector2 anchoredPos)
    {
      var goTweenConfig = new GoTweenConfig();
      // The property is named as a string, so the tween drives the RectTransform's
      // anchoredPosition.
      goTweenConfig.vector2Prop("anchoredPosition", anchoredPos);
      return Go.to(animationGainParemeterRT, sec, goTweenConfig);
    }

    private GoTween CreateAlphaFadeTween(float sec, Color color)
    {
      var goTweenConfig = new GoTweenConfig();
      goTweenConfig.colorProp("color", color);
      return Go.to(animateGainParameterText, sec, goTweenConfig);
    }

    /// <summary>
    /// Maps doping_type to the matching change field of the unit, and any other code gives 0. The
    /// cases are not in numeric order: 4 maps to dexterity and 5 to intellect.
    /// </summary>
    public int GetDopingTargetChangeStatus()
    {
      var _gainUp = 0;
      switch(_itemVO.doping_type)
      {
      case 1:
        _gainUp = _unitVO.change_max_hp;
        break;
      case 2:
        _gainUp = _unitVO.change_max_mp;
        break;
      case 3:
        _gainUp = _unitVO.change_total_strength;
        break;
      case 5:
        _gainUp = _unitVO.change_total_intellect;
        break;
      case 6:
        _gainUp = _unitVO.change_total_agility;
        break;
      case 4:
        _gainUp = _unitVO.change_total_dexterity;
        break;
      case 7:
        _gainUp = _unitVO.change_total_mind;
        break;
      case 11:
        _gainUp = _unitVO.change_total_offense_attr1;
        break;
      case 12:
        _gainUp = _unitVO.change_total_offense_attr2;
        break;
      case 13:
        _gainUp = _unitVO.change_total_offense_attr3;
        break;
      case 14:
        _gainUp = _unitVO.change_total_offense_attr10;
        break;
      case 15:
        _gainUp = _unitVO.change_total_offense_attr11;
        break;
      case 16:
        _gainUp = _unitVO.change_total_offense_attr12;
        break;
      case 17:
        _gainUp = _unitVO.change_total_offense_attr20;
        break;
      case 18:
        _gainUp = _unitVO.change_total_offense_attr21;
        break;
      case 21:
        _gainUp = _unitVO.change_total_defense_attr1;
        break;
      case 22:
        _gainUp = _unitVO.change_total_defense_attr2;
        break;
      case 23:
        _gainUp = _unitVO.change_total_defense_attr3;
        break;
      case 24:
        _gainUp = _unitVO.change_total_defense_attr10;
        break;
      case 25:
        _gainUp = _unitVO.change_total_defense_attr11;
        break;
      case 26:
        _gainUp = _unitVO.change_total_defense_attr12;
        break;
      case 27:
        _gainUp = _unitVO.change_total_defense_attr20;
        break;
      case 28:
        _gainUp = _unitVO.change_total_defense_attr21;
        break;
      default:
        _gainUp = 0;
        break;
      }
      return _gainUp;
    }

    /// <summary>
    /// Each change field gets one entry, keyed by the stat name written into the description.
    /// </summary>
    private Dictionary<string,int> GatRandomDopingResultsDic()
    {
      var dic = new Dictionary<string, int>();
      dic["HP"] = _unitVO.change_max_hp;
      dic["MP"] = _unitVO.change_max_mp;
      dic["筋力"] = _unitVO.change_total_strength;
      dic["知力"] = _unitVO.change_total_intellect;
      dic["素早さ"] = _unitVO.change_total_agility;
      dic["精神力"] = _unitVO.change_total_mind;
      dic["器用さ"] = _unitVO.change_total_dexterity;
      dic["攻撃ー打撃"] = _unitVO.change_total_offense_attr1;
      dic["攻撃ー斬撃"] = _unitVO.change_total_offense_attr2;
      dic["攻撃ー刺突"] = _unitVO.change_total_offense_attr3;
      dic["攻撃ー火"] = _unitVO.change_total_offense_attr10;
      dic["攻撃ー水"] = _unitVO.change_total_offense_attr11;
      dic["攻撃ー風"] = _unitVO.change_total_offense_attr12;
      dic["攻撃ー聖"] = _unitVO.change_total_offense_attr20;
      dic["攻撃ー呪"] = _unitVO.change_total_offense_attr21;
      dic["防御ー打撃"] = _unitVO.change_total_defense_attr1;
      dic["防御ー斬撃"] = _unitVO.change_total_defense_attr2;
      dic["防御ー刺突"] = _unitVO.change_total_defense_attr3;
      dic["防御ー火"] = _unitVO.change_total_defense_attr10;
      dic["防御ー水"] = _unitVO.change_total_defense_attr11;
      dic["防御ー風"] = _unitVO.change_total_defense_attr12;
      dic["防御ー聖"] = _unitVO.change_total_defense_attr20;
      dic["防御ー呪"] = _unitVO.change_total_defense_attr21;
      return dic;
    }

    /// <summary>
    /// Plays the close animation, then loads the UseItemList scene.
    /// </summary>
    public void OnClickCloseButton()
    {
      AnimationClose();

      SceneLoader.Instance.LoadSceneAsync("UseItemList");
    }

    /// <summary>
    /// The null checks let Dispose run even if Initialize never started the chains; each chain is
    /// destroyed and cleared before the GameObject itself is destroyed.
    /// </summary>
    protected override void Dispose()
    {
      base.Dispose();

      if(_alphaTweenChain != null)
      {
        _alphaTweenChain.destroy();
        _alphaTweenChain = null;
      }
      if(_anchoredPosYTweenChain != null)
      {
        _anchoredPosYTweenChain.destroy();
        _anchoredPosYTweenChain = null;
      }

      GameObject.Destroy(this.gameObject);
    }
  }
}
