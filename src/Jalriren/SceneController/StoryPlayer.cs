/*
 * Plays a story as a sequence of scenes, each with a speaker, a standing character and an optional
 * line of text. Initialize clears the previous run, stores the story data, asset lookup tables and
 * completion callback, builds the background and starts the first scene's BGM. After that, Update
 * drives a mode state machine one step per frame. On entering a scene, StartSerif places or
 * updates the character in the scene's position slot, grays out older speech panels and starts
 * SpeakCoroutine, which adds a panel at the top of the scroll view and types the line one
 * character at a time. A pointer click either completes the typing or moves to the next scene.
 * After the last scene, the next Update invokes the completion callback once and idles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.Util;
using Jalriren.VO;
using Jalriren.Sound;

namespace Jalriren.SceneController
{
    /// <summary>
    /// ストーリーを再生するコンポーネント
    /// </summary>
    public class StoryPlayer : UnityEngine.MonoBehaviour, UnityEngine.EventSystems.IPointerClickHandler
    {
        #region Constants

        /// <summary>
        /// １文字の表示からつぎの文字を表示するまでの間隔（秒)
        /// </summary>
        private const float TYPING_CHAR_INTERVAL = 0.02f;

        #endregion

        #region Enumerations

        /// <summary>
        /// 再生モードを定義する列挙型
        /// </summary>
        private enum Mode
        {
            /// <summary>
            /// 無し
            /// </summary>
            None,

            /// <summary>
            /// ストーリー開始
            /// </summary>
            StartStory,

            /// <summary>
            /// セリフ開始
            /// </summary>
            StartSerif,

            /// <summary>
            /// 発話中
            /// </summary>
            Speaking,

            /// <summary>
            /// 改行を含む発話中
            /// </summary>
            SpeakingNewLine,

            /// <summary>
            /// セリフ終了
            /// </summary>
            FinishSerif,

            /// <summary>
            /// 入力待ち
            /// </summary>
            WaitInput,

            /// <summary>
            /// ストーリー終了
            /// </summary>
            CompleteStory,
        }

        #endregion

        #region Fields

        /// <summary>
        /// 立ち絵の親オブジェクトのリスト
        /// </summary>
        private List<UnityEngine.GameObject> _standingCharacterParentGOList = new List<UnityEngine.GameObject>();

        /// <summary>
        /// スピーカーグループに入るオブジェクトのリストのキャッシュ
        /// </summary>
        private List<UnityEngine.GameObject> _speakerGroupGOList = new List<UnityEngine.GameObject>();

        /// <summary>
        /// AssetBundle名とTexture2Dの辞書
        /// </summary>
        private Dictionary<string, UnityEngine.Texture2D> _assetBundleNameToTexture2DMap = new Dictionary<string, UnityEngine.Texture2D>();

        /// <summary>
        /// AssetBundle名とGameObjectの辞書
        /// </summary>
        private Dictionary<string, UnityEngine.GameObject> _assetBundleNameToGameObject = new Dictionary<string, UnityEngine.GameObject>();

        /// <summary>
        /// 再生モード
        /// </summary>
        private Mode _mode;

        /// <summary>
        /// 再生中のシーンインデックス
        /// </summary>
        private int _currentSceneIndex;

        /// <summary>
        /// 表示中のセリフのインデックス
        /// </summary>
        private int _currentSerifStrIndex;

        /// <summary>
        /// VO
        /// </summary>
        private StoryVO _storyVO;

        /// <summary>
        /// Text:セリフ
        /// </summary>
        private UnityEngine.UI.Text _serifText;

        /// <summary>
        /// スピーカー
        /// </summary>
        private Speaker _speaker;

        /// <summary>
        /// SE制御クラス
        /// </summary>
        private SEContainer _seContainer;

        /// <summary>
        /// 背景画像
        /// </summary>
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Image _backGroundImage;

        /// <summary>
        /// セリフ表示用スクロールビュー
        /// </summary>
        [UnityEngine.SerializeField]
        private UnityEngine.UI.ScrollRect _scrollRect;

        /// <summary>
        /// 立ち絵のプレハブ
        /// </summary>
        [UnityEngine.SerializeField]
        private UnityEngine.GameObject _standingCharacterPrefab;

        /// <summary>
        /// スピーカーグループのプレハブ
        /// </summary>
        [UnityEngine.SerializeField]
        private UnityEngine.GameObject _speakerGroup;

        /// <summary>
        /// セリフパネル画像
        /// </summary>
        [UnityEngine.SerializeField]
        private SerifPanelImages _serifPanelImages;

        /// <summary>
        /// 実行中のセリフ掃き出しコルーチン
        /// </summary>
        private UnityEngine.Coroutine _currentSpeakCoroutine;

        /// <summary>
        /// 完了時のコールバック
        /// </summary>
        private Action _onComplete;

        #endregion

        #region MonoBehaviours

        /// <summary>
        /// 再生モードを取得/設定する
        /// </summary>
        private Mode mode
        {
            get
            {
                return this._mode;
            }
            set
            {
                this._mode = value;
            }
        }

        /// <summary>
        /// VOを取得/設定する
        /// </summary>
        private StoryVO storyVO
        {
            get
            {
                return this._storyVO;
            }
            set
            {
                this._storyVO = value;
            }
        }

        /// <summary>
        /// Text:セリフを取得/設定する
        /// </summary>
        private UnityEngine.UI.Text serifText
        {
            get
            {
                return this._serifText;
            }
            set
            {
                this._serifText = value;
            }
        }

        /// <summary>
        /// 現在のシーン VO を取得する
        /// </summary>
        private SceneVO currentSceneVO
        {
            get
            {
                // Indexes sceneVOs with _currentSceneIndex and no bounds check, so it is valid
                // only while storyVO is set (Dispose nulls it) and the index is in range; both
                // callers of ProceedScene check that a later scene exists before the index is
                // incremented.
                return this.storyVO.sceneVOs[this._currentSceneIndex];
            }
        }

        /// <summary>
        /// 現在のスタンディング キャラクターを取得する
        /// </summary>
        private StandingCharacter currentStandingCharacter
        {
            get
            {
                // position_type indexes the slot list built in Awake, where index 0 is null and 1
                // to 3 are Left, Center and Right. First() throws if the slot has no
                // StandingCharacter child, so StartSerif creates one before this is read for a
                // slot.
                return this._standingCharacterParentGOList[this.currentSceneVO.position_type].GetComponentsInChildren<StandingCharacter>().First();
            }
        }

        /// <summary>
        /// 現在のストーリー背景ゲームオブジェクトを取得する
        /// </summary>
        private UnityEngine.GameObject currentStoryBackGroundGameObject
        {
            get
            {
                UnityEngine.GameObject gameObject = null;
                // TryGetValue leaves gameObject null when the path is not a key, so a story
                // without a loaded background gives null here rather than an exception; a null
                // path would make the Dictionary throw ArgumentNullException.
                this._assetBundleNameToGameObject.TryGetValue(this.storyVO.story_bg_asset_bundle_path, out gameObject);

                return gameObject;
            }
        }

        /// <summary>
        /// 現在の顔シーン ゲームオブジェクトを取得する
        /// </summary>
        private UnityEngine.GameObject currentFaceSceneGameObject
        {
            get
            {
                UnityEngine.GameObject gameObject = null;
                // Same lookup for the current scene's face asset; a missing entry yields null,
                // which is passed on to StandingCharacter as is.
                this._assetBundleNameToGameObject.TryGetValue(this.currentSceneVO.face_scene_asset_bundle_path, out gameObject);

                return gameObject;
            }
        }
        /// <summary>
        /// Awake メソッド
        /// </summary>
        private void Awake()
        {
            // The null placeholder at index 0 lines the list up with position_type values 1, 2 and
            // 3; Dispose skips this entry.
            this._standingCharacterParentGOList.Add(null);
            this._standingCharacterParentGOList.Add(this.FindDeep("Left"));
            this._standingCharacterParentGOList.Add(this.FindDeep("Center"));
            this._standingCharacterParentGOList.Add(this.FindDeep("Right"));
            // The SEContainer must sit on the same GameObject; it is used only when a click
            // advances to another scene.
            this._seContainer = this.GetComponent<SEContainer>();
        }

        /// <summary>
        /// 初期化メソッド
        /// </summary>
        /// <param name="storyVO">VO</param>
        /// <param name="assetBundleNameToTexture2D">AssetBundle名とTexture2Dの辞書</param>
        /// <param name="assetBundleNameToGameObject">AssetBundle名とGameObjectの辞書</param>
        /// <param name="onComplete">完了時のコールバック</param>
        public void Initialize(StoryVO storyVO, Dictionary<string, UnityEngine.Texture2D> assetBundleNameToTexture2D, Dictionary<string, UnityEngine.GameObject> assetBundleNameToGameObject, Action onComplete = null)
        {
            // このクラスを破棄する
            this.Dispose();

            // Dispose has already reset the indices to 0, destroyed the previous characters,
            // panels and background children, and stopped any typing coroutine, so the new story
            // starts from a clean state.
            this.storyVO = storyVO;

            // A no-op delegate replaces a null callback, so the CompleteStory branch of Update can
            // invoke _onComplete without checking for null.
            if (onComplete != null)
            {
                this._onComplete = onComplete;
            }
            else
            {
                this._onComplete = () => { };
            }

            // The caller's dictionaries are stored by reference, not copied. Dispose later calls
            // Clear on the texture map, which therefore empties the caller's dictionary as well.
            this._assetBundleNameToTexture2DMap = assetBundleNameToTexture2D;
            this._assetBundleNameToGameObject = assetBundleNameToGameObject;

            // 背景オブジェクトがあれば
            if (this.currentStoryBackGroundGameObject != null)
            {
                // 背景の作成
                UnityEngine.GameObject storyBackGround = UnityEngine.Object.Instantiate(this.currentStoryBackGroundGameObject);
                // worldPositionStays is false, so the instance keeps its own local layout relative
                // to the background image instead of its world position.
                storyBackGround.transform.SetParent(this._backGroundImage.transform, false);
                this._backGroundImage.gameObject.SetActive(true);
            }
            else
            {
                // 背景を透過させて抜く
                UnityEngine.Color c = UnityEngine.Color.black;
                // Color.black has alpha 1, so subtracting 0.5 leaves a half-transparent black that
                // dims what lies behind, and the sprite is cleared.
                c.a -= 0.5f;
                this._backGroundImage.color = c;
                this._backGroundImage.sprite = null;
            }
            //BGMの再生
            var bgmName = storyVO.sceneVOs[0].bgm_name;
            // Uses the first scene's track, so sceneVOs must contain at least one scene or this
            // index throws.
            PlayBGMIfChanged(bgmName);

            // ストーリー開始
            this.mode = Mode.StartStory;
        }

        /// <summary>
        /// Update メソッド
        /// </summary>
        private void Update()
        {
            // Runs every frame in every mode, so panel tinting follows the scroll position even
            // while no scene is playing.
            updatespeakerGroup();

            // 再生モードで分岐
            switch(this.mode)
            {
                case Mode.None:
                break;

                // StartStory lasts exactly one frame before the first scene's setup begins.
                case Mode.StartStory:
                // セリフ開始へ
                this.mode = Mode.StartSerif;
                break;

                case Mode.StartSerif:
                {
                    // Moving the slot to the last sibling draws it after, and so in front of, the
                    // other position slots.
                    UnityEngine.Transform standingCharacterParentGO = this._standingCharacterParentGOList[this.currentSceneVO.position_type].transform;

                    // 表示を最前面に
                    standingCharacterParentGO.SetAsLastSibling();

                    // 立ち絵がなければ
                    if (standingCharacterParentGO.childCount == 0)
                    {
                        // 立ち絵を生成する
                        UnityEngine.GameObject standingCharacterGO = UnityEngine.Object.Instantiate(this._standingCharacterPrefab);
                        StandingCharacter standingCharacter = standingCharacterGO.GetComponent<StandingCharacter>();
                        // A slot with no character gets a new prefab instance, initialized with
                        // the scene's name, face asset and reverse flag before it is parented.
                        standingCharacter.Initialize(this.currentSceneVO.name, this.currentFaceSceneGameObject, this.currentSceneVO.reverse);
                        standingCharacterGO.transform.SetParent(standingCharacterParentGO, false);

                        // 立ち絵の配置時に発話していないタイプの状態ならば
                        if (this.currentSceneVO.character_type == 0)
                        {
                            // character_type 0 places the new character darkened and leaves it
                            // without a fade-in; any other value fades it in.
                            standingCharacter.Darken();
                        }
                        else
                        {
                            // フェードイン開始
                            standingCharacter.FadeIn();
                        }
                    }
                    else // 立ち絵が存在すれば
                    {
                        // 立ち絵の更新
                        this.currentStandingCharacter.UpdateNameAndGameObject(this.currentSceneVO.name, this.currentFaceSceneGameObject, this.currentSceneVO.reverse);

                        // 立ち絵の配置時に発話していないタイプの状態ならば
                        if (this.currentSceneVO.character_type == 0)
                        {
                            // For an existing character, type 0 both darkens and fades out. The
                            // fade ends in FadeOutFinish, which is one of the two states that let
                            // a scene with no line advance in WaitInput.
                            this.currentStandingCharacter.Darken();
                            this.currentStandingCharacter.FadeOut();
                        }
                        else
                        {
                            // 立ち絵が非表示状態なら
                            if (this.currentStandingCharacter.GetComponent<UnityEngine.CanvasGroup>().alpha == 0.0f)
                            {
                                // フェードイン開始
                                this.currentStandingCharacter.FadeIn();
                            }

                            // フェードインの状態によらず発話させるために明るさを戻す
                            this.currentStandingCharacter.Brighten();
                        }
                    }

                    // 立ち絵効果の種類
                    switch(this.currentSceneVO.effect_type)
                    {
                        // 揺れ
                        case 1:
                        // 立ち絵に揺れ演出開始
                        this.currentStandingCharacter.Shake();
                        // Only effect_type 1 has an effect, a shake; every other value falls to
                        // default and does nothing.
                        break;

                        default:
                        break;
                    }

                    //一番上にスクロールバーを移動させる
                    this._scrollRect.verticalNormalizedPosition = 1f;
                    // Every panel already in the list is grayed and loses its NextButton before
                    // the new scene's panel is created; the index from Select is not used here.
                    foreach(var value in this._speakerGroupGOList.Select((value, index) => new { value, index }))
                    {
                        onGrayout(value.value.FindDeep("SerifPanel"));
                        onGrayout(value.value.FindDeep("SpeakerPanel"));
                        // Only the NextButton lookup is null-checked; SerifPanel and SpeakerPanel
                        // are expected to exist in every speaker group.
                        UnityEngine.GameObject obj = value.value.FindDeep("SerifPanel").FindDeep("NextButton");
                        if(obj != null) {
                        obj.gameObject.SetActive(false);
                        }
                    }

                    // 発話コルーチンの開始
                    this._currentSpeakCoroutine = this.StartCoroutine(SpeakCoroutine());
                    // Mode becomes Speaking in the same frame the coroutine starts, and the
                    // coroutine's first yield delays the first text by one frame.
                    this.mode = Mode.Speaking;
                }
                break;

                // Stays here until SpeakCoroutine finishes or a click in OnPointerClick sets
                // FinishSerif.
                case Mode.Speaking:
                // 再生中セリフテキスト掃き出しを待つ
                break;

                case Mode.FinishSerif:
                // 入力待ちへ
                this.mode = Mode.WaitInput;
                // FinishSerif is a one-frame step; from WaitInput only a click, or the no-line
                // case below, moves on.
                break;

                case Mode.WaitInput:
                // セリフ無しは
                if (string.IsNullOrEmpty(this.currentSceneVO.serif))
                {
                    // A scene with a null or empty line needs no click. It advances once the
                    // character has finished fading in or out. On the last scene nothing happens
                    // here, and a click is needed to complete the story.
                    switch (this.currentStandingCharacter.mode)
                    {
                        case StandingCharacter.Mode.FadeInFinish:
                        case StandingCharacter.Mode.FadeOutFinish:
                            // 最後でないなら
                            if (this.storyVO.sceneVOs.Count - 1 > this._currentSceneIndex)
                            {
                                // The same advance as a click, except that no sound effect is
                                // played.
                                this.ProceedScene();
                                this.mode = Mode.StartSerif;
                            }
                            break;
                    }
                }
                break;

                case Mode.CompleteStory:
                // コールバック            
                this._onComplete();
                // Setting None right after the call means the completion callback runs only once
                // per Initialize.
                this._mode = Mode.None;
                break;
            }
        }

        /// <summary>
        /// セリフ掃き出しコルーチン
        /// </summary>
        /// <returns>コルーチン</returns>
        private System.Collections.IEnumerator SpeakCoroutine()
        {
            // 空行を発生させないために１フレーム後に実行
            yield return null;

            // A null line skips panel creation and only sets FinishSerif. An empty string still
            // creates an empty panel, then exits the typing loop at once.
            if(currentSceneVO.serif != null)
            {
                // スピーカーグループの作成
                UnityEngine.GameObject speakerGroupGO = UnityEngine.Object.Instantiate(this._speakerGroup);
                //改行カウント用
                int lineCount = currentSceneVO.serif.Length - currentSceneVO.serif.Replace("\n", string.Empty).Length;
                UnityEngine.GameObject serifPanelGO = speakerGroupGO.FindDeep("SerifPanel");

                //酒場の設定ではセリフの縦の大きさを改行に対応させるため不具合が出たため、セリフが追加されるごとに↓の処理を追加
                UnityEngine.UI.Text serifPanelText =speakerGroupGO.FindDeep("SerifText").GetComponent<UnityEngine.UI.Text>();
                UnityEngine.RectTransform serifPanelRectTransform = serifPanelGO.GetComponent<UnityEngine.RectTransform>();
                UnityEngine.Vector2 panelSize = serifPanelRectTransform.sizeDelta;
                // lineCount is the number of '\n' characters, found from the length difference
                // after removing them. Each one adds 38 units of panel height; for example, two
                // newlines add 76.
                panelSize.y += 38.0f * lineCount;
                serifPanelRectTransform.sizeDelta = panelSize;

                if(lineCount > 0)
                {
                    UnityEngine.UI.LayoutElement layout = speakerGroupGO.GetComponent<UnityEngine.UI.LayoutElement>();
                    // Only multi-line text raises the layout minimum, to 140 plus 38 per newline,
                    // so two newlines give 216. A single line keeps the prefab's LayoutElement
                    // value.
                    layout.minHeight = 140 + 38 * lineCount;
                }
                // セリフパネルの設定
                UnityEngine.UI.Image serifPanelImage = serifPanelGO.GetComponent<Image>();
                // The panel sprite is chosen by the scene's serif_panel_type through
                // SerifPanelImages.
                serifPanelImage.sprite = this._serifPanelImages.GetSerifPanelImage(currentSceneVO.serif_panel_type);

                // Panel type 2 also switches the text to a fixed color and italics; other types
                // keep the prefab's text style.
                if (currentSceneVO.serif_panel_type == 2)
                {
                    //セリフの色＆斜体を変更
                    serifPanelText.color = Utils.ConvertHexToColor(0x323c82ff);
                    serifPanelText.fontStyle = UnityEngine.FontStyle.Italic;
                }

                // スピーカーグループ GO リストに登録
                this._speakerGroupGOList.Add(speakerGroupGO);

                // スクロールビューに乗せる
                speakerGroupGO.transform.SetParent(this._scrollRect.content.transform, false);
                // First sibling puts the newest panel at the top of the content, which matches the
                // scroll being reset to verticalNormalizedPosition 1 in StartSerif.
                speakerGroupGO.transform.SetAsFirstSibling();

                // スピーカーの初期化
                this._speaker = speakerGroupGO.GetComponent<Speaker>();
                // _speaker is replaced with each new panel, so it always refers to the newest
                // speaker group.
                this._speaker.Initialize(this.currentSceneVO.name, this.currentSceneVO.position_type);

                // スピーカー表示開始
                this._speaker.FadeIn();

                // セリフテキスト GO を取得する
                this.serifText = this._speaker.getSerifText();

                // Each pass appends one character taken at _currentSerifStrIndex. The displayed
                // length and that index must stay in step, which is why ProceedScene and Dispose
                // reset the index to 0.
                while (this.serifText.text.Length < this.currentSceneVO.serif.Length)
                {
                    // テキスト掃き出しを開始する

                    // セリフテキストに追加した最後の１文字を取得する
                    char lastChar = this.serifText.text.ToCharArray().LastOrDefault();

                    // 取得した文字と次の１文字を表出させる際の間隔を予約
                    float interval = TYPING_CHAR_INTERVAL;
                    //セリフの先頭は間隔を多めに空けて生成
                    if(this.serifText.text.Length == 0)
                    {
                        // The first character of a line waits 0.02 + 0.4 = 0.42 seconds.
                        interval += 0.4f;
                    }

                    // “、”の後は間隔多めに開ける
                    switch(lastChar)
                    {
                        case '、':
                        interval += 0.3f;
                        break;

                        case '。':
                        interval += 0.5f;
                        break;

                        // A newline adds no delay of its own; only the "？\n" check below lengthens
                        // the wait after a line break.
                        case '\n':
                        break;

                        default:
                        break;
                    }

                    // 改行後の最初の１文字は間隔を空けて表示
                    if(this.serifText.text.EndsWith("？\n"))
                    {
                        // After "？\n" the last character is '\n', so the wait is 0.02 + 0.5 = 0.52
                        // seconds. After '、' it is 0.32 seconds and after '。' it is 0.52 seconds.
                        interval += 0.5f;
                    }

                    // 予約した時間待ってから
                    yield return new UnityEngine.WaitForSeconds(interval);

                    // セリフに次の１文字を追加して
                    this.InsertLastCharOfSerifText();
                }

                // ループから抜けるとセリフテキストは全て出し終わっているはずなので完成させる
                this.FinishSerif();
            }

            // セリフ完了
            this.mode = Mode.FinishSerif;
        }

        /// <summary>
        /// セリフ掃き出しを終了させる
        /// </summary>
        private void FinishSerif()
        {
            // セリフ掃き出しコルーチンを停止
            if (this._currentSpeakCoroutine != null)
            {
                // Stopping the coroutine first means no further characters are appended after the
                // full text is set below.
                this.StopCoroutine(this._currentSpeakCoroutine);
            }

            // Text に vo.serif を入れておく
            if (this.serifText != null)
            {
                // Writes the whole line at once, so a click during typing shows the complete line.
                // _currentSerifStrIndex is left as is until ProceedScene resets it.
                this.serifText.text = this.currentSceneVO.serif;
            }
        }

        /// <summary>
        /// セリフテキスト進行途中に一文字挿入する
        /// </summary>
        private void InsertLastCharOfSerifText()
        {
            // セリフから一文字抜き出し
            string insertString = this.currentSceneVO.serif.Substring(this._currentSerifStrIndex, 1);

            // セリフテキストに追加
            this.serifText.text += insertString;

            // セリフ文字列全体のインデックスをインクリメント
            this._currentSerifStrIndex++;
        }

        /// <summary>
        /// 再生中のシーンを次に進める
        /// </summary>
        private void ProceedScene()
        {
            // トゥイーンは前のをキャンセルしておく
            this.currentStandingCharacter.FinishCurrentAnimation();

            // キャラクターが次もセリフを語るなら時間見て立ち絵を明るくしよう
            this.currentStandingCharacter.Darken();

            // 前のシーンのセリフ掃き出しを強制完了させておく（まだ動いていれば）
            if (this._currentSpeakCoroutine != null)
            {
                // The coroutine reads currentSceneVO, so it is stopped before the index moves;
                // otherwise it would type the next scene's text into the old panel.
                this.StopCoroutine(this._currentSpeakCoroutine);
            }

            // シーンを次に進めて
            this._currentSceneIndex++;

            // セリフ文字列全体のインデックスをリセット
            this._currentSerifStrIndex = 0;
            // The track changes only when the next scene names a different one; an empty name
            // stops all BGM.
            PlayBGMIfChanged(this.currentSceneVO.bgm_name);
        }

        /// <summary>
        /// スピーカー生成グレーアウト処理
        /// </summary>
        private void onGrayout(UnityEngine.GameObject gameObject)
        {
            // The 0.7 gray tint darkens an older panel; offGrayout sets white, so the image shows
            // untinted.
            gameObject.GetComponent<UnityEngine.UI.Image>().color
                = new UnityEngine.Color(0.7f, 0.7f, 0.7f, 1f);
        }
        /// <summary>
        /// スピーカー生成カラー処理
        /// </summary>
        private void offGrayout(UnityEngine.GameObject gameObject)
        {
            gameObject.GetComponent<UnityEngine.UI.Image>().color
                = new UnityEngine.Color(1f, 1f, 1f, 1f);
        }
        /// <summary>
        /// このクラスを破棄する
        /// </summary>
        public void Dispose()
        {
            // 再生中のシーンインデックス初期化
            this._currentSceneIndex = 0;

            // 表示中のセリフのインデックス
            this._currentSerifStrIndex = 0;

            // vo 初期化
            this.storyVO = null;

            // コールバックの初期化
            this._onComplete = () => { };

            // 立ち絵のオブジェクトを破棄
            foreach (UnityEngine.GameObject standingCharacterParentGO in this._standingCharacterParentGOList)
            {
                // Skips the index-0 placeholder that Awake adds.
                if (standingCharacterParentGO == null)
                {
                    continue;
                }

                // Destroy takes effect at the end of the frame, so the children are still
                // enumerable while this loop runs.
                foreach (UnityEngine.Transform standingCharacterGO in standingCharacterParentGO.transform)
                {
                    // 破棄
                    UnityEngine.Object.Destroy(standingCharacterGO.gameObject);
                }
            }

            // ScrollRect の Content 直下の GameObject を削除する
            // スピーカー GameObject は破棄されるはずだが、もしのこりのこっていたら GameObject ごと破棄する
            if (this._scrollRect != null)
            {
                foreach (UnityEngine.Transform serifPanelAreaGO in this._scrollRect.content.transform)
                {
                    // Removes every speech panel from the scroll content, including any not
                    // tracked in _speakerGroupGOList.
                    UnityEngine.Object.Destroy(serifPanelAreaGO.gameObject);
                }
            }

            // 背景群
            if (this._backGroundImage != null)
            {
                foreach (UnityEngine.Transform speakerGroupGO in this._backGroundImage.transform)
                {
                    // Removes background instances that Initialize parented under the background
                    // image.
                    UnityEngine.Object.Destroy(speakerGroupGO.gameObject);
                }
            }

            // AssetBundle groupping object container
            this._assetBundleNameToTexture2DMap.Clear();
            // Clearing the list stops the tinting loops from touching destroyed panels. The
            // GameObject map is not cleared here; Initialize replaces it.
            this._speakerGroupGOList.Clear();

            // セリフ掃き出しコルーチン停止
            if (this._currentSpeakCoroutine != null)
            {
                // Stops a typing coroutine that may still be running, so it cannot write into a
                // panel that is being destroyed.
                this.StopCoroutine(this._currentSpeakCoroutine);
            }
    
            // 再生モード初期化
            this.mode = Mode.None;
        }
        /// <summary>
        /// スピーカー生成々グレイアウト更新
        /// </summary>
        private void updatespeakerGroup()
        {
            // Guards against an unassigned ScrollRect, since this runs every frame from Update.
            if(this._scrollRect == null){
                return;
            }

            //スクロールバーの現在位置が上限に達した時
            if(this._scrollRect.verticalNormalizedPosition > 0.95f ||
                this._scrollRect.verticalNormalizedPosition == 0f)
            {
                //最新以外のパネルをグレーアウトする
                foreach(var value in this._speakerGroupGOList.Select((value, index) => new { value, index }))
                {
                    // The last list entry is the newest panel. When the view is near the top
                    // (above 0.95) or exactly at 0, every other panel is grayed.
                    if(value.index < this._speakerGroupGOList.Count() - 1)
                    {
                        onGrayout(value.value.FindDeep("SerifPanel"));
                        onGrayout(value.value.FindDeep("SpeakerPanel"));
                    }
                }
            }
            else
            {
                foreach(UnityEngine.GameObject value in this._speakerGroupGOList)
                {
                    // At any other scroll position, every panel, including older ones, is shown at
                    // full color.
                    offGrayout(value.FindDeep("SerifPanel"));
                    offGrayout(value.FindDeep("SpeakerPanel"));
                }
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// ポインタクリック時
        /// </summary>
        /// <param name="eventData">イベントデータ</param>
        public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
        {
            // Clicks in modes other than Speaking and WaitInput are ignored.
            switch(this.mode)
            {
                // A click during typing completes the line at once and skips to FinishSerif, and
                // so on to WaitInput.
                case Mode.Speaking:
                // セリフを終わらせてから
                this.FinishSerif();

                // セリフ終了
                this.mode = Mode.FinishSerif;
                break;

                case Mode.WaitInput:
                // 最後でないなら
                if (this.storyVO.sceneVOs.Count - 1 > this._currentSceneIndex)
                {
                    this.ProceedScene();
                    // The sound effect plays only when advancing to another scene, not on the
                    // click that ends the story.
                    _seContainer.PlaySE();
                    this.mode = Mode.StartSerif;
                }
                else
                {
                    // The completion callback itself runs in the next Update, through the
                    // CompleteStory branch.
                    this.mode = Mode.CompleteStory;
                }
                break;
            }
        }

        /// <summary>
        /// Leaves playback alone when the player already reports this name as playing. Otherwise it
        /// stops all BGM for a null or empty name, or plays the named track, logging a warning
        /// either way.
        /// </summary>
        private void PlayBGMIfChanged(string bgmName)
        {
            if(SoundManager.Instance.bgmPlayer.IsPlaying(bgmName))
            {
                return;
            }

            if(string.IsNullOrEmpty(bgmName))
            {
                UnityEngine.Debug.logger.LogWarning("Warning", "BGM 止める");
                SoundManager.Instance.bgmPlayer.StopAll();
            }
            else
            {
                UnityEngine.Debug.logger.LogWarning("Warning", "BGM 鳴らす : " + bgmName);
                SoundManager.Instance.PlayBGM(bgmName);
            }
        }

        #endregion
    }
}
