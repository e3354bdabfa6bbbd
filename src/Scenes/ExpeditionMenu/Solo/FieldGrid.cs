/*
 * FieldGrid builds and looks up a staggered grid of FieldCell objects under this RectTransform.
 * Initialize clears the old grid and creates rowCount by columnCount cells, placed by
 * GetCellPosition from the parent's lower-left corner. Cells can be found by their [row, column]
 * indexes or by their exact anchored position. _showFieldGrid controls whether the cells are
 * visible.
 */
using UniRx;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.ExpeditionMenu.Solo
{
    [RequireComponent(typeof(RectTransform))]
    public class FieldGrid : MonoBehaviour
    {
        private const int CELL_WIDTH = 128;
        private const int CELL_HEIGHT = 64;

        [SerializeField]
        private bool _showFieldGrid;
        [SerializeField]
        private GameObject _fieldCellPrefab;

        private RectTransform _rectTransform;
        /// <summary>
        /// The half-cell offset puts each position at the cell's centre rather than its corner.
        /// </summary>
        private readonly Vector2 POSITION_OFFSET = new Vector2(CELL_WIDTH / 2, CELL_HEIGHT / 2);

        public int rowCount { get { return _rowCount; } }
        public int columnCount { get { return _columnCount; } }
        // _rowCount 行数、_columnCount 列数
        private int _rowCount = -1;
        private int _columnCount = -1;
        /// <summary>
        /// Outer index is the row and inner index is the column. The matrix is filled by
        /// CreateFieldCell.
        /// </summary>
        private List<List<FieldCell>> _fieldCellMatrix = new List<List<FieldCell>>();

        private RectTransform rectTransform {
            get {
                if (_rectTransform == null) {
                    _rectTransform = transform as RectTransform;
                }
                return _rectTransform;
            }
        }

        /// <summary>
        /// データ初期化
        /// </summary>
        public void Initialize(int rowCount, int columnCount)
        {
            // The old cells are removed before the counts change. Unity's Destroy takes effect at
            // the end of the frame, so the old cells remain on screen until then.
            Dispose();

            _rowCount = rowCount;
            _columnCount = columnCount;

            CreateFieldCell(_rowCount, _columnCount);
        }

        /// <summary>
        /// フィールドのセルを作成
        /// </summary>
        private void CreateFieldCell(int rowCount, int columnCount)
        {
            // row_position 行のインデックスを 上から 0 までデクリメント
            for (int row_position = rowCount - 1 ; 0 <= row_position ; row_position--)
            {
                // Rows are built from the top row down. Each row is inserted at the front, so once
                // the loop ends _fieldCellMatrix[r] holds row r.
                var rowCellList = new List<FieldCell>();			// セルを格納するリストを用意
                // column_position 列のインデックスを 0 からインクリメント
                for (int column_position = 0 ; column_position < columnCount ; column_position++)
                {
                    // フィールドのセルを作成
                    var cell = FieldCell.Build(_fieldCellPrefab, row_position, column_position);
                    cell.rectTransform.SetParent(rectTransform, false);
                    // Both anchors are at the lower-left, so anchoredPosition counts from the
                    // parent's bottom-left corner.
                    cell.rectTransform.anchorMin = Vector2.zero;
                    cell.rectTransform.anchorMax = Vector2.zero;
                    cell.rectTransform.anchoredPosition = GetCellPosition(row_position, column_position);
                    // Hidden cells still exist and can still be looked up.
                    cell.gameObject.SetActive(_showFieldGrid);
                    // 作成したセルを格納
                    rowCellList.Add(cell);
                }
                // 作成したセルをセルの保管リストに保管
                _fieldCellMatrix.Insert(0, rowCellList);
            }
        }

        /// <summary>
        /// インデックスからセルを取得
        /// </summary>
        public FieldCell GetCell(int[] indexes)
        {
            // 指定のインデックスに表示しているセルを取得する
            return _fieldCellMatrix[indexes[0]][indexes[1]];
        }

        /// <summary>
        /// ポジションからセルを取得
        /// </summary>
        public FieldCell GetCell(Vector2 position)
        {
            // _fieldCellMatrix の中から一致するもの探す
            foreach (var fieldCell in _fieldCellMatrix.SelectMany(cell => cell).ToList())
            {
                // Unity's Vector2 equality allows tiny float differences, but the position must
                // still match a value from GetCellPosition. Any other position returns null.
                if (fieldCell.rectTransform.anchoredPosition == position)
                {
                    return fieldCell;
                }
            }
            return null;
        }

        public Vector2 GetCellPosition(Vector2 indexes)
        {
            // x is taken as the row and y as the column, and both are truncated to int.
            return GetCellPosition((int)indexes.x, (int)indexes.y);
        }

        /// <summary>
        /// インデックスの番号からフィールドのセルの座標を計算
        /// </summary>
        private Vector2 GetCellPosition(int rowIndex, int columnIndex)
        {
            // Rows advance by half a cell height, and odd rows shift right by half a width, giving
            // the staggered layout. For example, (0,0) is at (64,32), (1,0) at (128,64) and (2,1)
            // at (192,96).
            if (rowIndex % 2 == 1)    //行数番号が奇数の場合
            {
                var oddNumOffset = new Vector2(CELL_WIDTH / 2, 0);    // 調整用オフセット
                return POSITION_OFFSET + oddNumOffset + new Vector2(CELL_WIDTH * columnIndex, CELL_HEIGHT * rowIndex / 2);    // 偶数行との座標のずれを修正
            }

            return POSITION_OFFSET + new Vector2(CELL_WIDTH * columnIndex, CELL_HEIGHT * rowIndex / 2);
        }

        /// <summary>
        /// 登録しているGameObjectを削除してInt値を初期化
        /// </summary>
        public void Dispose()
        {
            // 表示しているセルを削除
            foreach (Transform c in rectTransform)
            {
                // Every child transform of this object is destroyed, not only the cells.
                Destroy(c.gameObject);
            }

            // 格納しているリストをクリア
            _fieldCellMatrix.Clear();

            // 各種変数初期化
            _rowCount = -1;
            _columnCount = -1;
        }
    }
}
