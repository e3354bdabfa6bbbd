/*
 * Drives one unit face icon in a list. Initialize stores a UnitVO and turns badges, texts, stars
 * and frame colours on, off or filled from it; most children are null-checked, so a prefab may
 * omit them. Taps arrive through OnPointerClick, which runs onClick and a select sound. A LongTap
 * component on the same object shares a flag with it so that a long press does not also count as a
 * click. The over-text label also sets whether the icon accepts taps, and further methods switch
 * footer content, status text and alpha states after Initialize.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
    [RequireComponent(typeof(Jalriren.UI.LongTap))]
    public class UnitFaceIcon : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField]
        private Material _solidColorMaterial;

        private RawImage _unitIconRawImage;
        private Jalriren.UI.LongTap _longTap;
        private GameObject _levelGO;
        private GameObject _statusGO;
        private GameObject _rarityStarsGO;
        private GameObject _jobKindIconGO;
        private GameObject _newIconGO;
        private GameObject _frameGO;
        private GameObject _footerGO;
        private GameObject _inPartyIconGO;
        private GameObject _inMikoshiIconGO;
        private GameObject _travelingIconGO;
        private GameObject _lockIconGO;
        private GameObject _bonusIconGO;
        private GameObject _selectIconGO;
        private GameObject _inChangeGO;
        private GameObject _jobNameGO;
        private GameObject _charNameGO;
        private GameObject _footerInfoGroupGO;
        private VO.UnitVO _unitVO;
        private Jalriren.Sound.SEContainer _seSelect;
        private GameObject _overTextGO;

        public VO.UnitVO unitVO {
            get { return _unitVO; }
        }

        private Jalriren.UI.LongTap longTap {
            get {
                if (_longTap == null) {
                    _longTap = this.GetComponent<Jalriren.UI.LongTap> ();
                }

                return _longTap;
            }
        }

        public System.Action onLongTap {
            get { return longTap.onLongTap; }
            // Assigning replaces the whole LongTap delegate, including the flag handler added in
            // Awake, so that handler is appended again here. Without it, a long tap would be
            // followed by onClick.
            set { longTap.onLongTap = value; longTap.onLongTap += () => longTapInvoked = true; }
        }

        public System.Action onClick;

        private void Awake ()
        {
            // Caches each child once; later code null-checks most of these before use.
            _unitIconRawImage = transform.FindDeep ("IconImage", true).GetComponent<RawImage> ();
            _overTextGO = transform.FindDeep ("OverText", true);

            _levelGO = transform.FindDeep ("LevelText", true);
            _statusGO = transform.FindDeep ("StatusText", true);
            _rarityStarsGO = transform.FindDeep ("RarityStars", true);
            _charNameGO = transform.FindDeep ("CharName", true);
            _jobNameGO = transform.FindDeep ("JobName", true);
            _jobKindIconGO = transform.FindDeep ("JobKindIcon", true);
            _frameGO = transform.FindDeep ("Frame", true);
            _footerGO = transform.FindDeep ("Footer", true);
            _inPartyIconGO = transform.FindDeep ("InPartyIcon", true);
            _inMikoshiIconGO = transform.FindDeep ("InMikoshiIcon", true);
            _travelingIconGO = transform.FindDeep ("TravelingIcon", true);
            _lockIconGO = transform.FindDeep ("LockIcon", true);
            _newIconGO = transform.FindDeep ("NewIcon", true);
            _bonusIconGO = transform.FindDeep ("BonusIcon", true);
            _selectIconGO = transform.FindDeep ("SelectIcon", true);
            _inChangeGO = transform.FindDeep ("InChange", true);
            _footerInfoGroupGO = transform.FindDeep ("FooterInfoGroup", true);

            // Takes the first child SEContainer named select, or null if there is none, in which
            // case clicks stay silent.
            this._seSelect = GetComponentsInChildren<Sound.SEContainer> ().FirstOrDefault (x => x.name == "select");

            // コンポーネントに LongTap もあるので、 LongTap だけのい  UnitFaceIcon 使用箇所 では、 onClick が呼ばれてしまう不具合があったのを回避
            longTap.onLongTap += () => longTapInvoked = true;
        }

        /// <summary>
        /// Set by the LongTap callback and read and reset by the next OnPointerClick, so a press
        /// that fired a long tap swallows exactly one following click.
        /// </summary>
        bool longTapInvoked = false;

        public void Initialize (Jalriren.VO.UnitVO unitVO, Texture2D texture = null)
        {
            this._unitVO = unitVO;

            // アイコン設定
            SetUnitIcon (texture);

            // guide_status 1 and 2 show the over-text label with their caption; any other value
            // hides it. All three branches leave the icon selectable.
            if (unitVO.guide_status == 1) {
                SetOverTextActive("仮押さえ",true,true);
            }else if(unitVO.guide_status == 2){
                SetOverTextActive("確定済み",true,true);
            }else{
                SetOverTextActive(string.Empty,false,true);
            }

            // レベル表示
            if (_levelGO != null) {
                // Shows job_level with a prefix, e.g. 12 becomes "Lv.12".
                _levelGO.GetComponent<Text> ().text = "Lv." + unitVO.job_level.ToString();
            }

            // レアリティ
            if(_rarityStarsGO != null){
                _rarityStarsGO.GetComponent<Jalriren.UI.RarityStars>().InstantiateRarityStars(this._unitVO.rarity);
            }

            // 設定中
            if(_inChangeGO != null){
                // The InChange badge is shown exactly for units where IsAvatar returns true.
                _inChangeGO.SetActive(unitVO.IsAvatar());
            }

            // 職種(Back/Melee/Range)
            if(_jobKindIconGO != null){
                _jobKindIconGO.GetComponent<Jalriren.UI.JobKindIcon>().SetJobKindIcon(this._unitVO);
            }

            // 出発中のアイコン
            if (_inPartyIconGO != null) {
                // The party icon is hidden while in_mikoshi is set, so at most one of it and the
                // mikoshi icon is shown.
                _inPartyIconGO.SetActive(_unitVO.in_party && !_unitVO.in_mikoshi);
            }

            // 料理中のアイコン
            if (_inMikoshiIconGO != null) {
                _inMikoshiIconGO.SetActive(_unitVO.in_mikoshi);
            }

            // 遠征中のアイコン
            if (_travelingIconGO != null) {
                // Shown for a traveling unit and also for one that is returnable.
                if (_unitVO.traveling || _unitVO.returnable) {
                    _travelingIconGO.SetActive (true);
                } else {
                    _travelingIconGO.SetActive (false);
                }
            }

            // 交換不可のアイコン
            if (_lockIconGO != null) {
                _lockIconGO.SetActive (_unitVO.deletion_lock);
            }

            // 新規入手のアイコン
            if (_newIconGO != null) {
                _newIconGO.SetActive(_unitVO.is_summon_new);
            }

            // 相方ボーナスアイコン
            if (_bonusIconGO != null)
            {
                // Units with player_unit_flg never show the bonus icon; all others show it and let
                // BonusIcon fill it from the UnitVO.
                if(_unitVO.player_unit_flg){
                    _bonusIconGO.SetActive(false);
                }else{
                    _bonusIconGO.SetActive(true);
                    _bonusIconGO.GetComponent<Jalriren.UI.BonusIcon>().SetBonusIcon(this._unitVO);
                }
            }

            // ジョブ名表示
            if (_jobNameGO != null) {
                _jobNameGO.GetComponent<Text> ().text = unitVO.job_name;
            }

            // キャラクター名表示
            if (_charNameGO != null) {
                _charNameGO.GetComponent<Text> ().text = unitVO.name;
            }

            // 職種による色変更
            SetJobKindColor (unitVO.job_kind);

        }

        public void SetUnitIcon (Texture2D texture)
        {
            if (_unitIconRawImage != null) {
                _unitIconRawImage.texture = texture;
            }
        }

        public void SetJobKindColor (int job_kind)
        {
            // フレームの色変更
            SetFrame (job_kind);

            // フッターの色変更
            SetFooter (job_kind);
        }

        private void SetFrame (int jobKindType)
        {
            if (_frameGO == null) {
                return;
            }

            // jobKindType indexes UIConstValues.COLOR_JOB directly, so it must be a valid index
            // into that array; the frame and footer receive the same colour.
            _frameGO.GetComponent<Image> ().color = UI.UIConstValues.COLOR_JOB[jobKindType];
        }

        private void SetFooter (int jobKindType)
        {
            if (_footerGO == null) {
                return;
            }

            _footerGO.GetComponent<Image> ().color =  UI.UIConstValues.COLOR_JOB[jobKindType];
        }

        /// <summary>
        /// The selectable flag is stored only when an OverText child exists; without one,
        /// _selectable keeps its previous value, which starts as true.
        /// </summary>
        public void SetOverTextActive(string str,bool active,bool selectable)
        {
            if(_overTextGO != null){
                _overTextGO.FindDeep("Text",true).GetComponent<Text> ().text = str;
                _overTextGO.SetActive(active);

                _selectable = selectable;
            }
        }

        private bool _selectable = true;

        /// <summary>
        /// Taps are ignored when the icon is not selectable. Otherwise onClick and the select sound
        /// run only if no long tap preceded this click, and the long-tap flag is cleared either
        /// way.
        /// </summary>
        public void OnPointerClick (PointerEventData eventData)
        {
            if (!_selectable)
                return;

            if (!longTapInvoked && this.onClick != null) {
                if (this._seSelect != null) this._seSelect.PlaySE ();
                this.onClick ();
            }
            longTapInvoked = false;
        }
            
        // 時間が経過したらボタンを明滅させる。
        public void InitializeBlink(){
            // Sets the starting alpha state: level text opaque and status text hidden. Avatars
            // show the InChange badge with the footer info hidden, and other units get the
            // reverse.
            BlinkLevelAndSatusText(1f,0f);// 下部テキスト
            if(unitVO.IsAvatar()){ BlinkInChangeAndFooterInfo(1f,0f); }
            else{ BlinkInChangeAndFooterInfo(0f,1f); } // 上部バッジ
        }

        public void BlinkLevelAndSatusText(float levelAlpha,float statusAlpha){
            if(_levelGO != null){
                var text = _levelGO.GetComponent<Text>();
                text.color = new Color(text.color.r,text.color.g,text.color.b,levelAlpha);
            }
            if(_statusGO != null){
                var text = _statusGO.GetComponent<Text>();
                text.color = new Color(text.color.r,text.color.g,text.color.b,statusAlpha);
            }
        }

        public void BlinkInChangeAndFooterInfo(float inChangeAlpha,float footerShowAlpha){
            if(_inChangeGO != null){
                var image = _inChangeGO.GetComponent<Image>();
                image.color = new Color(image.color.r,image.color.g,image.color.b,inChangeAlpha);
            }
            if(_footerInfoGroupGO != null){
                var canvasGroup = _footerInfoGroupGO.GetComponent<CanvasGroup>();
                canvasGroup.alpha = footerShowAlpha;
            }
        }

        // ソートに合わせた情報表示-パーティ一覧画面用
        public void SetSortTypeStatusText(int sortType){
            if(_statusGO == null) return;

            var text = _statusGO.GetComponent<Text>();
            // Without a UnitVO the status text is cleared. Sort types 0 and 1 show the name, and 2
            // shows "HP." plus max_hp, so max_hp 120 gives "HP.120". Any other value leaves the
            // text unchanged.
            if(_unitVO == null){
                text.text = string.Empty;
            }else{
                switch(sortType){
                    case 0:
                    case 1: text.text = _unitVO.name; break;
                    case 2: text.text = "HP."+_unitVO.max_hp; break;
                }
            }
        }

        // 表示情報切り替え
        public void SetFooterShowType(int showType){
            // Each of the three footer children is active only when showType equals its
            // UnitListSceneController constant, so at most one is shown if those constants differ.
            if(_rarityStarsGO != null){
                _rarityStarsGO.SetActive(showType == UnitListSceneController.SHOW_TYPE_RARITY);
            }
            if(_jobNameGO != null){
                _jobNameGO.SetActive(showType == UnitListSceneController.SHOW_JOB_NAME);
            }
            if(_charNameGO != null){
                _charNameGO.SetActive(showType == UnitListSceneController.SHOW_CHAR_NAME);
            }
        }

        public void SetUnitIconSelect(bool flg){
            _selectIconGO.SetActive(flg);
        }

        public bool GetSelectable(){ return _selectable; }
    }
}
