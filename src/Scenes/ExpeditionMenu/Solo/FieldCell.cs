/*
 * FieldCell is one cell of the field grid. It holds its row and column indexes and shows them in a
 * child Text named "IndexText". Build creates a cell from a prefab and labels it, and Dispose puts
 * both indexes back to -1.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.ExpeditionMenu.Solo
{
    [RequireComponent(typeof(RectTransform))]
    public class FieldCell : MonoBehaviour
    {
        private RectTransform _rectTransform;
        private Text _indexText;

        /// <summary>
        /// -1 means the cell has not been initialized or has been disposed.
        /// </summary>
        private int _rowIndex = -1;
        private int _columnIndex = -1;
        public int rowIndex { get { return _rowIndex; } }
        public int columnIndex { get { return _columnIndex; } }
        /// <summary>
        /// Returns a new [row, column] array on each call, in the order FieldGrid.GetCell(int[])
        /// expects.
        /// </summary>
        public int[] indexes { get { return new int[] { _rowIndex, _columnIndex }; } }

        public RectTransform rectTransform {
            get {
                if (_rectTransform == null) {
                    _rectTransform = transform as RectTransform;
                }
                return _rectTransform;
            }
        }
        private Text indexText {
            get {
                if (_indexText == null) {
                    // The text child is searched for once and then cached.
                    _indexText = this.FindDeep("IndexText", false).GetComponent<Text>();
                }
                return _indexText;
            }
        }

        public static FieldCell Build(GameObject prefab, int rowIndex, int columnIndex)
        {
            FieldCell cell = Instantiate(prefab).GetComponent<FieldCell>();
            cell.Initialize(rowIndex, columnIndex);
            return cell;
        }

        public void Initialize(int rowIndex, int columnIndex)
        {
            _rowIndex = rowIndex;
            _columnIndex = columnIndex;
            // For example, row 2 and column 3 display as "( 2, 3 )".
            indexText.text = "( " + _rowIndex.ToString() + ", " + _columnIndex.ToString() + " )";
        }

        public void Dispose()
        {
            _rowIndex = -1;
            _columnIndex = -1;
        }
    }
}
