/*
 * Persisted singleton for a uuid and a transfer code with password. Each field starts empty until
 * loaded from the save or assigned.
 */
using UnityEngine;

namespace Jalriren.Core {
    /// <summary>
    /// ユーザー情報の総称.
    /// ユニークIDや引き継ぎコードなどを仮で定義する.
    /// </summary>
    public class LoginID : SavableSingleton<LoginID>
    {
        public string uuid = string.Empty;
        public string transferCode = string.Empty;
        public string transferPassword = string.Empty;
    }
}
