/*
 * Singleton list of watched enemy codes, written to storage by Save.
 */
using System.Collections.Generic;
using Jalriren.Core;

namespace Scenes.Shared.RaidWatch
{
    public class RaidWatchCodes : SavableSingleton<RaidWatchCodes>
    {
        public List<int> codes = new List<int>();
    }
}
