/*
 * Holds one saved DateTime as a SavableSingleton for other code to read.
 */
using System;
using Jalriren.Core;

namespace Scenes.MainMenu
{
    /// <summary>
    /// 新着チェック最終時間
    /// </summary>
    public class NewNoticeTime : SavableSingleton<NewNoticeTime>
    {
        public DateTime time;
    }
}
