/*
 * Pages through a help window whose pages are the children of a "Main" object, named "Page1",
 * "Page2" and so on. A reactive current-page number, starting at 1, drives the counter text and
 * the arrows: the left arrow hides on the first page and the right arrow on the last. The arrow
 * buttons step the number and show the matching page. Closing plays the close animation, and
 * Dispose destroys the window.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Jalriren.UI;

namespace Jalriren.SceneController
{

/// <summary>
/// シーンヘルプ画面のウィンドウ.
/// </summary>
public class SceneHelpWindow : WindowBase {

	//Mainオブジェクト
	private GameObject _mainGO;
	private GameObject mainGO {
		get {
			if (_mainGO == null) {
				_mainGO = transform.FindDeep ("Main");
			}

			return _mainGO;
		}
	}

	//右矢印画像
	private GameObject _rightArrowGO;
	private GameObject rightArrowGO {
		get {
			if (_rightArrowGO == null) {
				_rightArrowGO = transform.FindDeep ("RightArrow");
			}

			return _rightArrowGO;
		}
	}

	//右矢印ボタン
	private Button _rightArrowButton;
	private Button rightArrowButton {
		get {
			if (_rightArrowButton == null) {
				_rightArrowButton = rightArrowGO.GetComponent<Button> ();
			}

			return _rightArrowButton;
		}
	}

	//左矢印画像
	private GameObject _leftArrowGO;
	private GameObject leftArrowGO {
		get {
			if(_leftArrowGO == null){
				_leftArrowGO = transform.FindDeep("LeftArrow");
			}

			return _leftArrowGO;
		}
	}

	//左矢印ボタン
	private Button _leftArrowButton;
	private Button leftArrowButton {
		get {
			if(_leftArrowButton == null){
				_leftArrowButton = leftArrowGO.GetComponent<Button>();
			}

			return _leftArrowButton;
		}
	}

	//現在ページを表示するテキスト
	private Text _pagesText;
	private Text pagesText {
		get {
			if(_pagesText == null) {
				_pagesText = transform.FindDeep("Pages").GetComponent<Text>();
			}

			return _pagesText;
		}
	}

	//エディタで切り替えるページ番号
	[SerializeField] private int _page = 1;

	//現在ページ番号
	private ReactiveProperty<int> _currentPage = new ReactiveProperty<int>(1);

	//全ページ数
	private int _totalPageNum = 1;

	[Button("ChangePageInEditor", "ページ切り替え")]
	public int changePageButton;
	/// <summary>
	/// Editor button target: shows page _page without changing _currentPage, so the counter and
	/// arrows stay as they were.
	/// </summary>
	private void ChangePageInEditor(){
		ChangePage(_page);
	}

	//Awake内でFindDeepしてるので必須
	protected override void Awake ()
	{
		base.Awake ();

		// Set before subscribing. A ReactiveProperty sends its current value on Subscribe, so the
		// counter and arrows are set at once.
		_currentPage.Value = 1;

		// Every child of Main counts as a page. With 3 children the counter reads "1/3".
		_totalPageNum = mainGO.transform.childCount;

		//ページを変える
		ChangePage(_currentPage.Value);

		//ページ番号に変更あったら
		_currentPage.Subscribe((currentPage) => {

			//ページ番号表示更新
			pagesText.text = currentPage + "/" + _totalPageNum;

			//矢印をとりあえず全部表示させる
			rightArrowGO.SetActive(true);
			// Both arrows are shown first, and then hidden at the ends. With a single page, both
			// end up hidden.
			leftArrowGO.SetActive(true);

			//ページを超えていたら矢印を消す
			if(currentPage >= _totalPageNum) {
				rightArrowGO.SetActive(false);
			}

			if(currentPage <= 1) {
				leftArrowGO.SetActive(false);
			}

		});

		leftArrowButton.onClick.AddListener(OnClickLeftButton);
		rightArrowButton.onClick.AddListener(OnClickRightButton);
	}

	/// <summary>
	/// Shows only the child named "Page" plus the number, for example "Page2" for 2. A number with
	/// no matching child hides every page.
	/// </summary>
	private void ChangePage(int page) {

		//全ページを見て
		foreach (Transform child in mainGO.transform) {
			//番号が一緒なら表示、それ以外は非表示
			if (child.gameObject.name == "Page" + page) {
				child.gameObject.SetActive(true);
			} else {
				child.gameObject.SetActive(false);
			}
		}

		//ここからダサい処理、色を戻しつつ点滅を初期化している
		{
			// On every page change, both arrow images are set back to white and their blinking
			// restarts.
			GameObject r = rightArrowGO.FindDeep("Image");
			r.GetComponent<Image>().color = Color.white;
			r.GetComponent<Jalriren.UI.BlinkGraphic>().Initialize();
		}

		{
			GameObject l = leftArrowGO.FindDeep("Image");
			l.GetComponent<Image>().color = Color.white;
			l.GetComponent<Jalriren.UI.BlinkGraphic>().Initialize();
		}

	}

	/// <summary>
	/// 左矢印押下
	/// </summary>
	public void OnClickLeftButton() {

		//1ページ以下だったら何も変化されない
		if (_currentPage.Value <= 1) {
			return;
		}

		// The bound is checked before the change, so the page stays between 1 and _totalPageNum.
		_currentPage.Value--;

		ChangePage(_currentPage.Value);

	}

	/// <summary>
	/// 右矢印押下
	/// </summary>
	public void OnClickRightButton() {

		//最終ページを超えていたら何も変化しない
		if (_currentPage.Value >= _totalPageNum) {
			return;
		}

		_currentPage.Value++;

		ChangePage(_currentPage.Value);

	}

	/// <summary>
	/// メニューを閉じるボタン押下時
	/// base.AnimationClose()を呼ぶ必要あり。
	/// </summary>
	public void OnClickCloseButton() {
		AnimationClose();
	}

	/// <summary>
	/// ヘルプ消去
	/// </summary>
	protected override void Dispose()
	{
		base.Dispose();

		// After the base cleanup, the window's own GameObject is destroyed.
		Destroy(gameObject);
	}
}

}
