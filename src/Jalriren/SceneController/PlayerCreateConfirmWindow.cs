/*
 * Fills a confirmation window with a new player's name, job icon, job name and description,
 * portrait and character chip, and keeps a callback for the decide button. Initialize has to run
 * before OnClickDecideButton, because the callback is set only there. DisableButtons turns off the
 * yes and no buttons together. Dispose runs the base cleanup, drops the callback and destroys the
 * window's GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.UI;

namespace Jalriren.SceneController
{
    /// <summary>
    /// プレイヤー作成確認ウィンドウ
    /// </summary>
    public class PlayerCreateConfirmWindow : WindowBase
    {
        #region Fields

        /// <summary>
        /// プレイヤー名テキスト
        /// </summary>
        [SerializeField]
        private Text _playerNameText;        

        /// <summary>
        /// プレイヤーのチップ画像
        /// </summary>
        [SerializeField]
        private RawImage _charChipImage;        

        /// <summary>
        /// プレイヤーの立ち絵画像
        /// </summary>
        [SerializeField]
        private Image _faceSceneImage;        

        /// <summary>
        /// 職業アイコン画像
        /// </summary>
        [SerializeField]
        private JobKindIcon _jobKindIcon;        

        /// <summary>
        /// チップ背景画像
        /// </summary>
        [SerializeField]
        private Image _chipAreaImage;

        /// <summary>
        /// 職業説明テキスト
        /// </summary>
        [SerializeField]
        private Text _jobDescritionText;

        /// <summary>
        /// 職業名テキスト
        /// </summary>
        [SerializeField]
        private Text _jobNameText;

        /// <summary>
        /// はいボタン
        /// </summary>
        [SerializeField]
        private ColorOutlinedTextButton _yesButton;

        /// <summary>
        /// いいえボタン
        /// </summary>
        [SerializeField]
        private ColorOutlinedTextButton _noButton;


        /// <summary>
        /// 決定押下時のコールバック
        /// </summary>
        private System.Action _onDecide;

        #endregion

        #region Methods

        /// <summary>
        /// 初期化メソッド
        /// </summary>
        public void Initialize(int jobKind, string jobName, string jobDescription, string playerName, Sprite faceSceneSprite, Texture2D chipTexture, Rect uvRect, Vector2 sizeDelta, System.Action onDecide)
        { 
            // プレイヤー名
            this._playerNameText.text = playerName;

            // 職業
            this._jobKindIcon.SetJobKindIconFromJobKind(jobKind);

            // 職業名
            this._jobNameText.text = jobName;

            // 職業説明
            this._jobDescritionText.text = jobDescription;

            // プレイヤーの立ち絵画像
            this._faceSceneImage.sprite = faceSceneSprite;

            // チップ背景
            this._chipAreaImage.color = UIConstValues.COLOR_JOB[jobKind];

            // プレイヤーのチップ画像
            this._charChipImage.texture = chipTexture;
            // uvRect chooses the sub-rectangle of chipTexture that the RawImage draws, and
            // sizeDelta sets its on-screen size; both come from the caller unchanged.
            this._charChipImage.uvRect = uvRect;
            this._charChipImage.GetComponent<RectTransform>().sizeDelta = sizeDelta;

            // 決定押下時のコールバック
            this._onDecide = onDecide;
        }

        /// <summary>
        /// ボタンを無効にする
        /// </summary>
        public void DisableButtons()
        {
            // Both buttons are switched off together, and nothing in this class switches them back
            // on.
            this._yesButton.interactable = false;
            this._noButton.interactable = false;
        }

        #endregion

        #region Handlers

        /// <summary>
        /// [Event] 決定ボタンが押されたときの処理
        /// </summary>
        public void OnClickDecideButton()
        {
            // Invokes the delegate stored by Initialize, so Initialize must have run first and
            // Dispose must not have cleared it yet.
            this._onDecide();
        }

        #endregion

        #region WindowBase

        /// <summary>
        /// このクラスを破棄する
        /// </summary>
        protected override void Dispose()
        {
            // The base cleanup runs before this class clears its own state.
            base.Dispose();

            // Releasing the delegate drops the reference to the caller's callback before the
            // window goes away.
            this._onDecide = null;

            // Unity defers Destroy to the end of the frame, so the GameObject still exists until
            // this frame's code has finished.
            Destroy(this.gameObject);
        }

        #endregion
    }
}
