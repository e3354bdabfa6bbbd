namespace Jalriren.VO
{
    /// <summary>
    /// プレイヤー生産情報の必要素材VO
    /// </summary>
    public class ProductionRequireItemVO
    {
        /// <summary>アイテムコード</summary>
        public int code;

        /// <summary>アイテム名</summary>
        public string name;

        /// <summary>必要アイテム数</summary>
        public int required_num;

        /// <summary>サムネイル画像のパス</summary>
        public string icon_path;
    }
}
