using Jalriren.Core;
using UnityEngine.UI;
using UnityEngine;

namespace Jalriren.Battle
{
    public class RestartRaidBattleButtonEnabler : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {
            // The button is usable only while the player is in a fight and the game info allows
            // restarts.
            if (!Jalriren.Core.App.core.playerVO.battling
                || !Jalriren.Core.App.core.gameInfoVO.battle_restart)
            {
                GetComponent<Button>().interactable = false;
            }
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
