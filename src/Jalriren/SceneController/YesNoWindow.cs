/*
 * A modal window with a title, a body and yes/no buttons. Build instantiates the prefab from
 * WindowManager, sets the texts and labels, and adds the given callbacks to no-op delegates. Awake
 * wires both buttons to run their callback and then close, animated or not. Button and label
 * references are found by child name on first use and cached.
 */
namespace Jalriren.SceneController {
  using UnityEngine;
  using UnityEngine.UI;
  using System;

  public class YesNoWindow : WindowBase {
    public YesNoWindow() {}

    // 参照を取得
    private Text _titleLabel;
    private Button _yesButton;
    private Button _noButton;
    private Text _yesButtonLabel;
    private Text _noButtonLabel;

    private bool _animation     = true;

    /// <summary>
    /// Because these start as no-op delegates, Build can add a null callback and still leave a
    /// callable delegate.
    /// </summary>
    protected Action onClickYes     = () => {};
    protected Action onNoClick      = () => {};

    public override WindowType windowType {
      get {
        return WindowBase.WindowType.YesNo;
      }
    }

    protected Text titleLabel {
      get {
        if (_titleLabel == null)    {
          _titleLabel = this.FindDeep("TitleText").GetComponent<Text>();
        }
        return _titleLabel;
      }
    }

    protected Button yesButton {
      get {
        if (_yesButton == null) {
          _yesButton = this.FindDeep("YesButton").GetComponent<Button>();
        }
        return _yesButton;
      }
    }

    protected Button noButton {
      get {
        if (_noButton == null) {
          _noButton = this.FindDeep("NoButton").GetComponent<Button>();
        }
        return _noButton;
      }
    }

    public string yesButtonLabel {
      set {
        if(_yesButtonLabel == null) {
          _yesButtonLabel = yesButton.FindDeep("Text").GetComponent<Text>();
        }
        _yesButtonLabel.text = value;
      }
    }

    public string noButtonLabel {
      set {
        if(_noButtonLabel == null) {
          _noButtonLabel = noButton.FindDeep("Text").GetComponent<Text>();
        }
        _noButtonLabel.text = value;
      }
    }

    protected override void Awake() {
      base.Awake();
      yesButton.onClick.AddListener(() => {
        // Clicks are ignored unless mode is Opened, so a click while the window is opening or
        // closing runs no callback and starts no second close.
        if(mode != Mode.Opened) { return; }
        // The callback runs before the window begins closing.
        if(onClickYes != null)      { onClickYes();      }
        if(_animation) {
          AnimationClose();
        } else {
          Close();
        }
      });
      noButton.onClick.AddListener(() => {
        if(mode != Mode.Opened) { return; }
        if(onNoClick != null)       { onNoClick();       }
        if(_animation) {
          AnimationClose();
        } else {
          Close();
        }
      });
    }

    public static YesNoWindow
    Build(string titleStr, string mainStr,
          Action onYesClick        , Action onNoClick = null  ,
          string yesButtonLabel = "はい", string noButtonLabel = "いいえ",
          bool animation = true) {
      var _this = Instantiate(WindowManager.yesNoWindowPrefab).GetComponent<YesNoWindow>();
      _this.titleText = titleStr;
      _this.mainText  = mainStr;
      _this.yesButtonLabel = yesButtonLabel;
      _this.noButtonLabel  = noButtonLabel;
      // += combines with the existing no-op delegate; a null onNoClick leaves it unchanged.
      _this.onClickYes    += onYesClick;
      _this.onNoClick     += onNoClick;
      _this._animation     = animation;
      return _this;
    }

    public void EnableWarningFrame() {
      // Tints the window background pink and the title red.
      GetComponent<Image>().color = new Color(1, 0.5f, 0.5f);
      titleLabel.color = new Color(1, 0, 0);
    }

    protected override void Dispose() {
      // Resetting to no-ops drops the references held through the callers' closures before the
      // GameObject is destroyed.
      onClickYes     = () => {};
      onNoClick      = () => {};
      base.Dispose();
      Destroy(gameObject);
    }
  }
}
