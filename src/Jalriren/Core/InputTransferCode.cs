/*
 * Persisted singleton holding the transfer code and password the user typed, both empty until set
 * or loaded.
 */
using UnityEngine;
using LitJson;

namespace Jalriren.Core {
    /// <summary>
    /// 入力された引き継ぎコード.
    /// </summary>
    public class InputTransferCode : SavableSingleton<InputTransferCode>
    {
        public string code = string.Empty;
        public string password = string.Empty;
    }
}
