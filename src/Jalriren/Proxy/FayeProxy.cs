/*
 * Connects the game's realtime features to two Faye pub/sub clients, one for battle and matching
 * traffic and one for world chat. Open and Close methods subscribe or unsubscribe channels, and
 * boolean flags make repeated opens do nothing. Incoming JSON is routed by an event key into
 * HandleMatchingEvent, HandleBattleEvent or HandleWorldChatEvent. Those handlers parse it into VO
 * and BattleInfo objects and push the results into shared App.core state such as currentMatchingVO
 * and currentRaidBattle. The Battle*Cmd methods publish messages stamped with player id, client id
 * and a timer on the command channel that OpenBattleCh sets, so a battle channel must be opened
 * before commands are sent.
 */
using System;
using System.Linq;
using LitJson;
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.Battle;
using BattleInfo = Jalriren.Battle.BattleInfo;
using Jalriren.Util;
using Jalriren.VO;
using Jalriren.Faye;
using UnityEngine;

namespace Jalriren.Proxy
{
    /// <summary>
    /// Besides the interface methods, the state this class keeps is the two clients, the two battle
    /// channel paths, the three connection flags and the world chat callback.
    /// </summary>
    public class FayeProxy : BaseProxy, IRealtimeBattleProxy
    {
		public delegate void FayeCallback();

        /// <summary>
        /// Routing keys handed to the handlers so they know which subscription a message came from.
        /// They are compared in switch statements and are not Faye channel paths; those are built
        /// separately, as literals such as /matching/list or from ids.
        /// </summary>
        public const string PLAYER_CHANNEL_EVENT = "playerCh";
		public const string LEGION_CHANNEL_EVENT = "legionCh";
		public const string FIELD_CHANNEL_EVENT = "fieldCh";
		public const string AREA_CHANNEL_EVENT = "areaCh";
        public const string BATTLE_CHANNEL_EVENT = "battleCh";
        public const string GROUP_CHAT_CHANNEL_EVENT = "groupChatCh";
        public const string WORLD_CHAT_EVENT = "worldChatCh";
        public const string MATCHING_LIST_EVENT = "matchingListCh";
        public const string MATCHING_INFO_EVENT = "matchingInfoCh";

        /// <summary>
        /// Client selectors. The promises from OpenPrivateCh and OpenMatchingListCh resolve with
        /// CLIENT_TYPE_BATTLE. IsConnected, SetStateUnConnected and SetConnectionErrorCallback use
        /// these values to choose which client to act on.
        /// </summary>
        public const int CLIENT_TYPE_BATTLE = 1;
        public const int CLIENT_TYPE_CHAT = 2;
        public static class ErrorID {
            /// <summary>
            /// Same value as CLIENT_TYPE_CHAT (2), so it can be passed wherever a client type is
            /// expected and it selects the chat client.
            /// </summary>
            public const int chat = CLIENT_TYPE_CHAT;
        }
        
        /// <summary>
        /// The battle client carries the private player channel, the matching channels and the
        /// battle info and command channels; the chat client carries only /chat/world. Both are
        /// built in CreateClient, or lazily in HandleMessage if still null.
        /// </summary>
        private FayeClient _battleClient;
        private ChatFayeClient _chatClient;

        /// <summary>
        /// Set by OpenBattleCh from the battle id: id 42 gives /battle/42/command and
        /// /battle/42/info. Most command methods publish on _battleCmdCh. BattleMessageNotifyCmd
        /// uses _battleInfoCh, and BattleEntryChatCmd uses the matching channel.
        /// </summary>
        private string _battleCmdCh;
        private string _battleInfoCh;

        /// <summary>
        /// Guards against subscribing twice. The matching list and matching info flags are set
        /// before Subscribe is called, while the chat flag is set only in the subscribe success
        /// callback. Reset clears all three; SuspendState clears only the chat flag.
        /// </summary>
        private bool _isConnectingMatchingList;			// マッチング一覧
        private bool _isConnectingMatchingInfo;		// マッチング情報
        private bool _isConnectingChat;					// チャット

        /// <summary>
        /// Receives each parsed world chat message. While it is null, incoming chat is dropped
        /// before any parsing.
        /// </summary>
        public System.Action<MessageVO> onReceiveWorldChatMessage;

		public FayeProxy() : base()
        {
        }

        /// <summary>
        /// Builds both clients from the server config URLs and logs each URL. A second call
        /// replaces whatever clients already exist.
        /// </summary>
        public void CreateClient()
        {
            _battleClient = new FayeClient(App.serverConfig.battleFayeUrl);
            Debug.Log("App.serverConfig.battleFayeUrl:" + App.serverConfig.battleFayeUrl);
            _chatClient = new ChatFayeClient(App.serverConfig.fayeUrl);
            Debug.Log("App.serverConfig.fayeUrl:" + App.serverConfig.fayeUrl);
        }

        /// <summary>
        /// Clears the three flags only. Subscriptions already held by the clients are not touched,
        /// so the next Open call for a channel subscribes it again.
        /// </summary>
        public void Reset() {
            _isConnectingMatchingList = _isConnectingMatchingInfo = _isConnectingChat = false;
        }
		
		/// <summary>
		/// Subscribes the player's own battle channel, whose path comes from
		/// playerVO.player_battle_ch, and routes its messages to HandleBattleEvent as
		/// PLAYER_CHANNEL_EVENT. No flag guards this method, so each call subscribes again. The
		/// promise resolves with CLIENT_TYPE_BATTLE when the client runs the completion callback.
		/// </summary>
		public RSG.Utils.Promise<int> OpenPrivateCh() {
			RSG.Utils.Promise<int> promise = new RSG.Utils.Promise<int>();
			_battleClient.Subscribe(App.core.playerVO.player_battle_ch, 
			                        delegate (JsonData json) {
				                        HandleBattleEvent(PLAYER_CHANNEL_EVENT, json);
			                        }, 
			                        delegate() {
				                        promise.Resolve(CLIENT_TYPE_BATTLE);
			                        });
			return promise;
		}

        public RSG.Utils.Promise<int> OpenMatchingListCh() {
            RSG.Utils.Promise<int> promise = new RSG.Utils.Promise<int> ();
			// Already subscribed or subscribing: resolve at once. The flag is set before Subscribe
			// is called, so a second call made while the first is still pending also resolves
			// immediately.
			if (_isConnectingMatchingList) {
				promise.Resolve(CLIENT_TYPE_BATTLE);
				return promise;
			}
            _isConnectingMatchingList = true;
            _battleClient.Subscribe("/matching/list",
                              delegate (JsonData json) {
                    HandleMatchingEvent(MATCHING_LIST_EVENT, json);
                },
                delegate () {
                    promise.Resolve(CLIENT_TYPE_BATTLE);
                });

            return promise;
        }

        public void CloseMatchingListCh() {
            // Does nothing when the list channel was never opened or was already closed.
            if (!_isConnectingMatchingList) {
                return;
            }
            _isConnectingMatchingList = false;
            _battleClient.Unsubscribe("/matching/list", delegate(JsonData json) {
            });
        }

        /// <summary>
        /// Opens /matching/{id} with no completion callback. One flag covers every matching id, so
        /// while any matching channel is open, a call for a different id is ignored.
        /// </summary>
        public void OpenMatchingCh(int matchingId) {

            if (_isConnectingMatchingInfo) {
                return;
            }
            _isConnectingMatchingInfo = true;
            _battleClient.Subscribe(MatchingCh(matchingId),
                                    delegate(JsonData json) {
                                        HandleMatchingEvent(MATCHING_INFO_EVENT, json);
                                    }, null);
        }

        /// <summary>
        /// The flag is not tied to an id, so callers must pass the same id they opened with; the
        /// path to unsubscribe is rebuilt from this argument.
        /// </summary>
        public void CloseMatchingCh(int matchingId) {
            if (!_isConnectingMatchingInfo) {
                return;
            }
            _isConnectingMatchingInfo = false;
            _battleClient.Unsubscribe(MatchingCh(matchingId), delegate(JsonData json) {});
        }

        /// <summary>
        /// Channel path for one matching room: id 15 gives /matching/15. It is used both for
        /// subscribing and for publishing chat.
        /// </summary>
        private string MatchingCh(int matchingId) {
            return "/matching/" + matchingId;
        }

        /// <summary>
        /// Subscribes /chat/world on the chat client. The flag is set only when the subscription
        /// succeeds, so calls made before then each subscribe again. onSuccessCallBack runs without
        /// a null check, so callers must pass one.
        /// </summary>
        public void OpenChatCh(Action onSuccessCallBack) {
            if (_isConnectingChat) {
                return;
            }
            _chatClient.Subscribe("/chat/world",
                                    delegate(JsonData json) {
                                        HandleWorldChatEvent(WORLD_CHAT_EVENT, json);
                                    }, delegate () {
                                        _isConnectingChat = true;
                                        onSuccessCallBack();
                                    });
        }

        /// <summary>
        /// Unlike the matching Close methods, this has no flag check: it always clears the flag and
        /// unsubscribes.
        /// </summary>
        public void CloseChatCh() {
            _isConnectingChat = false;
            _chatClient.Unsubscribe("/chat/world", delegate (JsonData json) {
            });
        }

        /// <summary>
        /// Handles both matching channels. Cases that change state mutate
        /// App.core.currentMatchingVO in place, after checking it for null. The raid battle and the
        /// speak manager are reached through App.core as well.
        /// </summary>
        private void HandleMatchingEvent(string eventName, JsonData json) {
            // The checks run in order, first data and then command_type. A failed check logs and
            // returns without touching any state.
            if (!json.Keys.Contains("data")) {
                Utils.Log("not contain data.");
                return;
            }
            var data = json["data"];
            if (!data.Keys.Contains("command_type")) {
                Utils.Log("not contain command_type.");
                return;
            }
            // Cast directly to string. Values no case matches fall to a default branch and are
            // logged as errors.
            var commandType = (string)data["command_type"];
			// Read once before the switch, so every case works on the matching that was current
			// when the message arrived.
			MatchingVO vo = App.core.currentMatchingVO;

            switch (eventName) {
				// List channel updates are only logged; nothing is stored.
				case MATCHING_LIST_EVENT:
				    switch (commandType) {
						case "new":
		                    Utils.Log("command_type: new");
							break;
						case "delete":
		                    Utils.Log("command_type: delete");
							break;
						case "update_member":
		                    Utils.Log("command_type: update_member");
							break;
						default:
							Utils.LogError("handleMatchingListEvent, not implemented: " + commandType);
							break;
					}
					break;
				case MATCHING_INFO_EVENT:
					switch (commandType) {
						// Writes status 3 and marks the raid battle as started. Each step is
						// skipped on its own when its object is absent.
						case "battle_started":
		                    Utils.Log("command_type: battle_started");
							if (vo != null) {
								vo.status.Value = 3;
							}
							if (App.core.currentRaidBattle != null) {
								App.core.currentRaidBattle.isBattleStarted = true;
							}
							break;
						// ParseBattleStart gets the info payload and a callback. In the callback,
						// only a player who does not own the current battle asks the raid battle
						// to load its scene, so the owner's client does not load from this
						// message.
						case "scene_load_info":
                            Utils.Log("command_type: scene_load_info");
                            App.proxy.battleProxy.ParseBattleStart(data["info"],
                                mode => {
                                    if (App.core.currentBattleVO != null && 
                                        App.core.currentBattleVO.owner_id != App.core.playerVO.id) {
                                        if(App.core.currentRaidBattle != null) {
                                            App.core.currentRaidBattle.TryLoadScene();
                                        }
                                    }
                                });
							break;
						case "join_completed":
		                    Utils.Log("command_type: battle_started");
							break;
						// Adds the joining player and their party unless a raid player with the
						// same id is already listed, so a repeated join leaves the list and
						// member_count unchanged. data.player is parsed even when the VO is null
						// or the player is a duplicate.
						case "join":
		                    Utils.Log("command_type: join");
							RaidPlayerVO ru = new RaidPlayerVO();
							PlayerVO player = App.proxy.playerProxy.BuildPlayerVO(data["player"]);
                            JsonData units = data["units"];
							
							if (vo != null && vo.raidPlayers.Count(raidPlayer => raidPlayer.playerVO.id == player.id) < 1) {
								ru.playerVO = player;
								// Each unit field is cast directly from the JSON, so every unit
								// entry must carry all seven keys with these types.
								for (int i = 0; i < units.Count; i++) {
									UnitVO unit = new UnitVO();
									unit.job_kind  = (int)units[i]["job_kind"];
									unit.face_name = (string)units[i]["face_name"];
									unit.face_name_avatar = (string)units[i]["face_name_avatar"];
									unit.job_level = (int)units[i]["job_level"];
                                    unit.player_unit_flg = (bool)units[i]["player_unit_flg"];
                                    unit.bonus_total = (int)units[i]["bonus_total"];
                                    unit.bonus_total_cap = (int)units[i]["bonus_total_cap"];
									ru.partyUnitVOs.Add(unit);
								}
								vo.raidPlayers.Add(ru);
								vo.member_count++;
							}
							break;
						// Removes the first raid player whose id matches. member_count is
						// decremented whether or not a matching entry was found.
						case "leave":
		                    Utils.Log("command_type: leave");
							if (vo != null) {
                                int leaved_player_id = (int)data["player_id"];
								RaidPlayerVO p = vo.raidPlayers.FirstOrDefault(
									delegate(RaidPlayerVO raidPlayer)
									{
										return raidPlayer.playerVO.id == leaved_player_id;
									});
								if (p != null) {
									vo.raidPlayers.Remove(p);
								}
								vo.member_count--;
							}
							break;
						// Writes status 5 and changes nothing else.
						case "quit":
		                    Utils.Log("command_type: quit");
							if (vo != null) {
								vo.status.Value = 5;
							}
							break;
						// If the kicked id is this player's own, only status changes, to 6, and
						// the list stays as it is. Any other id is removed as in leave, with the
						// same decrement of member_count whether or not an entry was found.
						case "kick":
		                    Utils.Log("command_type: kick");
							if (vo != null) {
								int kicked_player_id = (int)data["player_id"];
								if(App.core.playerVO.id == kicked_player_id)
								{
									vo.status.Value = 6;
								}
								else
								{
									RaidPlayerVO p = vo.raidPlayers.FirstOrDefault(
										delegate(RaidPlayerVO raidPlayer)
										{
											return raidPlayer.playerVO.id == kicked_player_id;
										});
									if (p != null) {
										vo.raidPlayers.Remove(p);
									}
									vo.member_count--;
								}
							}
							break;
						// Writes status 2 and changes nothing else.
						case "ready":
		                    Utils.Log("command_type: ready");
							if (vo != null) {
								vo.status.Value = 2;
							}
							break;
						// Appends a single string of the form (name)message: name P1 and message
						// hi are stored as (P1)hi.
						case "chat":
							Utils.Log("command_type: chat");
							if (App.core.currentMatchingVO != null) {
								string speak = string.Format ("({0}){1}", (string)data["name"], (string)data["message"]);
								App.core.currentMatchingVO.chat_messages.Add (speak);
							}
							break;
						// Forwards the pair (player_id, stamp_id) to the speak manager, or only
						// logs it when there is no manager.
						case "stamp":
							Utils.Log("command_type: stamp");
							Debug.Log("Stamp is received! *** PlayerID:" + (int)data["player_id"] + " StampID:" + (int)data["stamp_id"]);
							if (App.core.currentSpeakManager != null) {
								App.core.currentSpeakManager.Speak ((int)data["player_id"], (int)data["stamp_id"]);
							}
							break;
						default:
							Utils.LogError("handleMatchingInfoEvent, not implemented: " + commandType);
							break;
					}
					break;
				default:
					Utils.LogError("FayeProxy.handleMatchingEvent error, illigal eventName");
					break;
			}
        }

        /// <summary>
        /// Handles the player channel and the battle info channel. A message needs data.info_type
        /// and a current raid battle, or it is dropped. Every message that passes these checks
        /// refreshes the battle's no-response time before its type is examined.
        /// </summary>
        private void HandleBattleEvent(string eventName, JsonData json) {
            JsonData data;
            if (json.Keys.Contains("data")) {
                data = json["data"];
            } else {
                Utils.Log("not contain data.");
                return;
            }
            string infoType;
            if (data.Keys.Contains("info_type")) {
                 infoType = (string)data["info_type"];
            } else {
                Utils.Log("not contain info_type.");
                return;
            }

            RaidBattle battle = App.core.currentRaidBattle;
            // No raid battle means the message is discarded. This check comes before
            // UpdateNoResTime, so messages arriving outside a battle never refresh it.
            if(battle == null) {
                return;
            }
            battle.UpdateNoResTime();

            switch (eventName) {
	            case PLAYER_CHANNEL_EVENT:
	                switch (infoType) {
	                    // Builds one PlayerDetail per element of info and passes the whole list to
	                    // SyncAll in one call: three entries give a three-item list.
	                    case "sync_all":
		                    Utils.Log("info_type: sync_all");
	                        var playerDetails = new List<BattleInfo.PlayerDetail>();
	                        for (var i = 0; i < data["info"].Count; i++) {
	                            var playerDetail = CreatePlayerDetail(data["info"][i]);
	                            playerDetails.Add(playerDetail);
	                        }
	                        battle.SyncAll(playerDetails);
	                        break;
	                    case "sync_unit":
		                    Utils.Log("info_type: sync_unit");
	                        var actorUnit = CreateUnit(data["info"]);
	                        battle.SyncUnit(actorUnit);
	                        break;
	                    // Items arrive under info.items, with the owning player's id in
	                    // info.player_id.
	                    case "sync_item":
		                    Utils.Log("info_type: sync_item");
	                        var ii = new BattleInfo.SyncItemInfo();
	                        ii.player_id = (int)data["info"]["player_id"];
	                        for (int i = 0; i < data["info"]["items"].Count; i++) {
	                            BattleInfo.Item item = new BattleInfo.Item();
	                            json2vo(item, data["info"]["items"][i]);
	                            ii.items.Add(item);
	                        }
	                        battle.SyncItem(ii);
	                        break;
	                    // Same handling as the battle channel's failed case: the actor inside info
	                    // is resynced.
	                    case "failed":
		                    Utils.Log("PlayerCh received failed"); 
	                        var failActor = CreateUnit(data["info"]["actor"]);
	                        battle.SyncUnit(failActor);
	                        break;
	                    case "next_auto_target":
		                    Utils.Log("PlayerCh received next_auto_target");
	                        var info = new BattleInfo.NextAutoTargetInfo();
	                        json2vo(info, data["info"]);
	                        battle.NextAutoTarget(info);
	                        break;
	                    case "battle_finished":
		                    Utils.Log("PlayerCh received battle_finished");
	                        battle.BattleFinished();
	                        break;
	                    case "lot_command":
		                    Utils.Log("PlayerCh recieved lot_command");
	                        battle.LotCommand(data["info"]);
	                        break;
	                    // The sally and wait cases carry the outcome of BattleSortieCmd and
	                    // BattleWaitCmd as a bool. Only wait_reject also passes the raw data on.
	                    case "sally_accept":
	                        battle.SortieCmdResponse(true);
	                        break;
	                    case "sally_reject":
	                        battle.SortieCmdResponse(false);
	                        break;
	                    case "wait_accept":
	                        battle.WaitCmdResponse(true);
	                        break;
	                    case "wait_reject":
	                        battle.WaitCmdResponse(false, data);
	                        break;
	                    // info is a plain array of integer ids, matching the player_ids command
	                    // that BattlePlayerIdsCmd sends.
	                    case "player_ids":
		                    Utils.Log("BattleCh player_ids");
	                        List<int> ids = new List<int>();
	                        for (var i = 0; i < data["info"].Count; i++) {
	                            ids.Add((int)data["info"][i]);
	                        }
	                        battle.PlayerIds(ids);
	                        break;
	                    case "mode":
		                    Utils.Log("BattleCh mode");
	                        var mode = (int)data["info"]["mode"];
	                        battle.ModePsoss(mode);
	                        break;
	                    // Unlike sync_all, each player goes to SyncPlayers in its own call, one
	                    // per array entry. This info_type matches the command BattleSyncPlayerCmd
	                    // sends.
	                    case "sync_players":
		                    Utils.Log("BattleCh sync_players");
	                        for (var i = 0; i < data["info"].Count; i++) {
	                            var playerDetail = CreatePlayerDetail(data["info"][i]);
	                            battle.SyncPlayers(playerDetail);
	                        }
	                        break;
	                    default:
	                        Utils.LogError("PLAYER_CHANNEL_EVENT, not implemented: " + infoType);
	                        break;
	                }
	                break;
	            case BATTLE_CHANNEL_EVENT:
	                // Battle channel messages are ignored until the battle reports it has joined.
	                // Player channel messages above are not gated this way.
	                if (!battle.isBattleJoined) {
	                    return;
	                }
	                switch (infoType) {
	                    // action and after_battle_recover are parsed and applied in the same way.
	                    case "action":
	                        var aci1 = CreateActionInfo(data["info"]);
	                        battle.Action(aci1, false);
	                        break;
	                    case "after_battle_recover":
	                        var aci4 = CreateActionInfo(data["info"]);
	                        battle.Action(aci4, false);
	                        break;
	                    case "stance_prepare":
	                        var spi = CreateStancePrepareInfo(data["info"]);
	                        battle.StancePrepare(spi);
	                        break;
	                    case "failed":
	                        var failActor = CreateUnit(data["info"]["actor"]);
	                        battle.SyncUnit(failActor);
	                        break;
	                    case "hot":
	                        var hi = CreateHotDotInfo(data["info"]);
	                        battle.HpHot(hi);
	                        break;
	                    case "mphot":
	                        var mi = CreateHotDotInfo(data["info"]);
	                        battle.MpHot(mi);
	                        break;
	                    case "hp_burst":
	                        var hbi = CreateHpBurstInfo(data["info"]);
	                        battle.HpBurst(hbi);
	                        break;
	                    case "dot":
	                        var di = CreateHotDotInfo(data["info"]);
	                        battle.Dot(di);
	                        break;
	                    case "buff_notify":
	                        var bui = CreateBuff(data["info"]);
	                        battle.BuffNotify(bui);
	                        break;
	                    case "battle_result":
	                        var resVO = new BattleResultVO(data["info"]);
	                        battle.BattleResult(resVO, true);
	                        break;
	                    case "join":
		                    Utils.Log("BattleCh join");
	                        var pd1 = CreatePlayerDetail(data["info"]);
	                        battle.Join(pd1);
	                        break;
	                    case "change_mode":
	                        // Every player is collected first, and the list goes to ChangeMode in
	                        // one call.
	                        List<BattleInfo.PlayerDetail> playerList = new List<BattleInfo.PlayerDetail>();
	                        for (var i = 0; i < data["info"].Count; i++) {
	                            var player = CreatePlayerDetail(data["info"][i]);
	                            playerList.Add(player);
	                        }
	                        battle.ChangeMode(playerList);
	                        break;
	                    // Reads data.player_info rather than data.info as the other cases do.
	                    case "knockback":
	                        var kbpd = CreatePlayerDetail(data["player_info"]);
	                        battle.KnockBack(kbpd);
	                        break;
	                    // The payload has the same shape BattleMessageNotifyCmd publishes,
	                    // info.player_id plus an info.notify integer array. The log joins the ids,
	                    // so [4,9] logs message_notify recv: 4,9.
	                    case "message_notify":
	                        var mnVO = CreateMessageNotify(data["info"]);
	                        battle.MessageNotify(mnVO);
	                        Utils.Log("message_notify recv: " + string.Join(",", mnVO.notify.Select(i => i.ToString()).ToArray()));
	                        break;
	                    case "battle_message":
	                        // Here info is a plain string, not an object.
	                        var battleMsgVo = (string)data["info"];
	                        battle.ShowSmokeMsg(battleMsgVo);
	                        break;
	                    case "mutate_enemy":
	                        // All mutated units are parsed into one list and passed to MutateEnemy
	                        // together.
	                        List<BattleInfo.Unit> units = new List<BattleInfo.Unit> ();
	                        for (var i = 0; i < data["info"].Count; i++) {
	                            var unit = CreateUnit (data["info"][i]);
	                            units.Add(unit);
	                        }
	                        battle.MutateEnemy(units);
	                        break;
	                    default:
	                        Utils.LogError("BATTLE_CHANNEL_EVENT, not implemented: " + infoType);
	                        break;
	                }
	                break;
				default:
					Utils.LogError("FayeProxy.HandleBattleEvent error, illigal eventName");
					break;
			}
        }
		
		/// <summary>
		/// Accepts only WORLD_CHAT_EVENT. json2vo copies the data object into a new MessageVO,
		/// which is handed to onReceiveWorldChatMessage.
		/// </summary>
		private void HandleWorldChatEvent(string eventName, JsonData json) {
			if (!json.Keys.Contains("data")) {
				Utils.Log("not contain data.");
				return;
			}
			JsonData data = json["data"];

			if (eventName == WORLD_CHAT_EVENT) {
			    if(onReceiveWorldChatMessage != null) {
			        MessageVO vo = new MessageVO();
			        json2vo(vo, data);
			        onReceiveWorldChatMessage(vo);
			    }
			} else {
				Utils.LogError("invalid event name:" + eventName);
			}
		}

        /// <summary>
        /// Creates either client if it is missing, so this works even when CreateClient has not
        /// run. The battle client then handles its messages before the chat client.
        /// </summary>
        public void HandleMessage() {
			if (_battleClient == null) {
				_battleClient = new FayeClient(App.serverConfig.battleFayeUrl);
			}
            _battleClient.HandleMessage();

            if(_chatClient == null) {
                _chatClient = new ChatFayeClient(App.serverConfig.fayeUrl);
            }
            _chatClient.HandleMessage();
        }

        public void PublishTest() {
            Message msg = new Message();
            msg["command_type"] = "new";
			_battleClient.Publish("/matching/list", msg);
        }

        public void InitializeChatChannel()
        {
        }

        /// <summary>
        /// Publishes a chat line on the current matching's channel, so currentMatchingVO must be
        /// set. It uses the command_type, name and message keys that the chat case of
        /// HandleMatchingEvent reads.
        /// </summary>
        public void BattleEntryChatCmd(string message)
        {
            Faye.Message msg = new Faye.Message();
            msg["command_type"] = "chat";
            msg["name"] = App.core.playerVO.name;
            msg["message"] = message;
            _battleClient.Publish(MatchingCh(App.core.currentMatchingVO.id), msg);
        }

        /// <summary>
        /// Command methods stamp publish_timer with Utils.GetTimer, and those that return an int
        /// hand back that same value, so the caller holds the exact stamp that was sent. All need
        /// OpenBattleCh to have set _battleCmdCh first.
        /// </summary>
        public int BattleStartCmd()
        {
            int timer = Utils.GetTimer();
            Faye.Message msg = new Faye.Message();
            msg["command_type"] = "start";
            msg["player_id"]    = App.core.playerVO.id;
            msg["client_id"]    = App.loader.client_id;
            msg["publish_timer"]    = timer;

            _battleClient.Publish(_battleCmdCh, msg);
            return timer;
        }

        /// <summary>
        /// Same payload as BattleStartCmd except for command_type, but the timer is not returned.
        /// </summary>
        public void BattleSyncAllCmd()
        {
            Faye.Message msg = new Faye.Message();
            msg["command_type"] = "sync_all";
            msg["player_id"]    = App.core.playerVO.id;
            msg["client_id"]    = App.loader.client_id;
            msg["publish_timer"]    = Utils.GetTimer();

            _battleClient.Publish(_battleCmdCh, msg);
        }

        public int BattleSyncUnitCmd(int a_unit_type, int a_battle_index)
        {
            int timer = Utils.GetTimer();
            var msg = new Faye.Message();
            msg["command_type"] = "sync_unit";
            msg["player_id"]    = App.core.playerVO.id;
            msg["unit_type"]    = a_unit_type;
            msg["battle_index"] = a_battle_index;
            msg["client_id"]    = App.loader.client_id;
            msg["publish_timer"]    = timer;
            _battleClient.Publish(_battleCmdCh, msg);
            return timer;
        }

        public void BattleSyncPlayerCmd(List<int> target_player_ids) {
            var msg = new Faye.Message();
            msg["command_type"] = "sync_players";
            msg["player_id"]    = App.core.playerVO.id;
            msg["client_id"]    = App.loader.client_id;
            msg["publish_timer"]    = Utils.GetTimer();

            // target_player_ids is built by adding each id in order, so ids 3 and 5 are sent as
            // the array [3,5].
            var ids_json = new JsonData();
            foreach(var id in target_player_ids) {
                ids_json.Add(id);
            }
            msg["target_player_ids"] = ids_json;

            _battleClient.Publish(_battleCmdCh, msg);
        }

        /// <summary>
        /// This and BattleModeCmd send no publish_timer. Their answers are read by the player_ids
        /// and mode cases of HandleBattleEvent.
        /// </summary>
        public void BattlePlayerIdsCmd()
        {
            var msg = new Faye.Message();
            msg["command_type"] = "player_ids";
            msg["player_id"]    = App.core.playerVO.id;
            msg["client_id"]    = App.loader.client_id;
            _battleClient.Publish(_battleCmdCh, msg);
        }

        public void BattleModeCmd()
        {
            var msg = new Faye.Message();
            msg["command_type"] = "mode";
            msg["player_id"]    = App.core.playerVO.id;
            msg["client_id"]    = App.loader.client_id;
            _battleClient.Publish(_battleCmdCh, msg);
        }

        /// <summary>
        /// battle_message_id lives in App.core and is shared by every action command. It is
        /// incremented before use, so if it was 4 this command sends 5 and the next action command
        /// sends 6.
        /// </summary>
        public int BattleAttackSelectedTargetCmd(UnitVO a_unitVO, UnitVO a_target_unitVO)
        {
            App.core.battle_message_id += 1;
            int timer = Utils.GetTimer();
            Faye.Message msg = new Faye.Message();
            msg["command_type"]     = "battle_command";
            msg["player_id"]        = App.core.playerVO.id;
            msg["battle_message_id"]        = App.core.battle_message_id;
            msg["client_id"]        = App.loader.client_id;
            msg["battle_index"]     = a_unitVO.battle_index;
            msg["enemy_index"]      = a_target_unitVO.battle_index;
            msg["publish_timer"]        = timer;

            Utils.Log("BattleAttackSelectedTargetCmd=" + msg.ToJson());

            _battleClient.Publish(_battleCmdCh, msg);
            return timer;
        }

        /// <summary>
        /// Item used on one target: target_index is that target unit's battle_index.
        /// </summary>
        public int BattleItemOneCommandCmd(UnitVO a_unitVO, UnitVO a_target_unitVO, ItemVO a_itemVO)
        {
            App.core.battle_message_id += 1;
            int timer = Utils.GetTimer();
            Faye.Message msg = new Faye.Message();
            msg["command_type"]     = "battle_item";
            msg["player_id"]        = App.core.playerVO.id;
            msg["battle_message_id"]     = App.core.battle_message_id;
            msg["client_id"]        = App.loader.client_id;
            msg["battle_index"]     = a_unitVO.battle_index;
            msg["target_index"]     = a_target_unitVO.battle_index;
            msg["item_code"]        = a_itemVO.code;
            msg["publish_timer"]        = timer;

            Utils.Log("battleItemOneCommandCmd=" + msg.ToJson());

            _battleClient.Publish(_battleCmdCh, msg);
            return timer;
        }

        /// <summary>
        /// The party and all item variants send target_index 0 instead of a unit's index, so the
        /// two methods publish identical messages.
        /// </summary>
        public int BattleItemPartyCommandCmd(UnitVO a_unitVO, ItemVO a_itemVO)
        {
            App.core.battle_message_id += 1;
            int timer = Utils.GetTimer();
            Faye.Message msg = new Faye.Message();
            msg["command_type"]     = "battle_item";
            msg["player_id"]        = App.core.playerVO.id;
            msg["battle_message_id"]     = App.core.battle_message_id;
            msg["client_id"]        = App.loader.client_id;
            msg["battle_index"]     = a_unitVO.battle_index;
            msg["target_index"]     = 0;
            msg["item_code"]        = a_itemVO.code;
            msg["publish_timer"]        = timer;

            Utils.Log("battleItemPartyCommandCmd=" + msg.ToJson());

            _battleClient.Publish(_battleCmdCh, msg);
            return timer;
        }

        public int BattleItemAllCommandCmd(UnitVO a_unitVO, ItemVO a_itemVO)
        {
            App.core.battle_message_id += 1;
            int timer = Utils.GetTimer();
            Faye.Message msg = new Faye.Message();
            msg["command_type"]     = "battle_item";
            msg["player_id"]        = App.core.playerVO.id;
            msg["battle_message_id"]     = App.core.battle_message_id;
            msg["client_id"]        = App.loader.client_id;
            msg["battle_index"]     = a_unitVO.battle_index;
            msg["target_index"]     = 0;
            msg["item_code"]        = a_itemVO.code;
            msg["publish_timer"]        = timer;

            Utils.Log("battleItemPartyCommandCmd=" + msg.ToJson());

            _battleClient.Publish(_battleCmdCh, msg);
            return timer;
        }

        /// <summary>
        /// ability_enemy aimed at the chosen enemy's battle_index. The All variant below sends
        /// enemy_index 0 instead.
        /// </summary>
        public int BattleAbilityEnemyOneCommandCmd(UnitVO a_unitVO, EnemyUnitVO a_enemyUnitVO, ActiveAbilityVO a_activeAbilityVO)
        {
            App.core.battle_message_id += 1;
            int timer = Utils.GetTimer();
            Faye.Message msg = new Faye.Message();
            msg["command_type"]     = "ability_enemy";
            msg["player_id"]        = App.core.playerVO.id;
            msg["battle_message_id"]     = App.core.battle_message_id;
            msg["client_id"]        = App.loader.client_id;
            msg["battle_index"]     = a_unitVO.battle_index;
            msg["enemy_index"]      = a_enemyUnitVO.battle_index;
            msg["ability_code"]     = a_activeAbilityVO.code;
            msg["publish_timer"]        = timer;

            Utils.Log("battleAbilityEnemyOneCommandCmd=" + msg.ToJson());

            _battleClient.Publish(_battleCmdCh, msg);
            return timer;
        }

        public int BattleAbilityEnemyAllCommandCmd(UnitVO a_unitVO, ActiveAbilityVO a_activeAbilityVO)
        {
            App.core.battle_message_id += 1;
            int timer = Utils.GetTimer();
            Faye.Message msg = new Faye.Message();
            msg["command_type"]     = "ability_enemy";
            msg["player_id"]        = App.core.playerVO.id;
            msg["battle_message_id"]     = App.core.battle_message_id;
            msg["client_id"]        = App.loader.client_id;
            msg["battle_index"]     = a_unitVO.battle_index;
            msg["enemy_index"]      = 0;
            msg["ability_code"]     = a_activeAbilityVO.code;
            msg["publish_timer"]        = timer;

            Utils.Log("battleAbilityEnemyAllCommandCmd=" + msg.ToJson());

            _battleClient.Publish(_battleCmdCh, msg);
            return timer;
        }

        /// <summary>
        /// ability_player aimed at one target's battle_index. PartyAll and PlayerAll both send
        /// target_index 0 and so publish identical messages.
        /// </summary>
        public int BattleAbilityOneCommandCmd(UnitVO a_unitVO, UnitVO a_target_unitVO, ActiveAbilityVO a_activeAbilityVO)
        {
            App.core.battle_message_id += 1;
            int timer = Utils.GetTimer();
            Faye.Message msg = new Faye.Message();
            msg["command_type"]     = "ability_player";
            msg["player_id"]        = App.core.playerVO.id;
            msg["battle_message_id"]     = App.core.battle_message_id;
            msg["client_id"]        = App.loader.client_id;
            msg["battle_index"]     = a_unitVO.battle_index;
            msg["target_index"]     = a_target_unitVO.battle_index;
            msg["ability_code"]     = a_activeAbilityVO.code;
            msg["publish_timer"]        = timer;

            Utils.Log("battleAbilityOneCommandCmd=" + msg.ToJson());

            _battleClient.Publish(_battleCmdCh, msg);
            return timer;
        }

        public int BattleAbilityPartyAllCommandCmd(UnitVO a_unitVO, ActiveAbilityVO a_activeAbilityVO)
        {
            App.core.battle_message_id += 1;
            int timer = Utils.GetTimer();
            Faye.Message msg = new Faye.Message();
            msg["command_type"]     = "ability_player";
            msg["player_id"]        = App.core.playerVO.id;
            msg["battle_message_id"]     = App.core.battle_message_id;
            msg["client_id"]        = App.loader.client_id;
            msg["battle_index"]     = a_unitVO.battle_index;
            msg["target_index"]     = 0;
            msg["ability_code"]     = a_activeAbilityVO.code;
            msg["publish_timer"]        = timer;

            Utils.Log("battleAbilityPartyAllCommandCmd=" + msg.ToJson());

            _battleClient.Publish(_battleCmdCh, msg);
            return timer;
        }

        public int BattleAbilityPlayerAllCommandCmd(UnitVO a_unitVO, ActiveAbilityVO a_activeAbilityVO)
        {
            App.core.battle_message_id += 1;
            int timer = Utils.GetTimer();
            Faye.Message msg = new Faye.Message();
            msg["command_type"]     = "ability_player";
            msg["player_id"]        = App.core.playerVO.id;
            msg["battle_message_id"]     = App.core.battle_message_id;
            msg["client_id"]        = App.loader.client_id;
            msg["battle_index"]     = a_unitVO.battle_index;
            msg["target_index"]     = 0;
            msg["ability_code"]     = a_activeAbilityVO.code;
            msg["publish_timer"]        = timer;

            Utils.Log("battleAbilityPlayerAllCommandCmd=" + msg.ToJson());

            _battleClient.Publish(_battleCmdCh, msg);
            return timer;
        }

        /// <summary>
        /// Does not advance battle_message_id; only the attack, item and ability commands do.
        /// </summary>
        public int BattleSetAutoTargetCmd(EnemyUnitVO a_enemyUnitVO)
        {
            int timer = Utils.GetTimer();
            Faye.Message msg = new Faye.Message();
            msg["command_type"]     = "set_auto_target";
            msg["player_id"]        = App.core.playerVO.id;
            msg["client_id"]        = App.loader.client_id;
            msg["target_index"]        = a_enemyUnitVO.battle_index;
            msg["publish_timer"]        = timer;

            _battleClient.Publish(_battleCmdCh, msg);
            return timer;
        }

        /// <summary>
        /// Its outcome arrives through the sally_accept and sally_reject cases, which call
        /// SortieCmdResponse.
        /// </summary>
        public int BattleSortieCmd()
        {
            int timer = Utils.GetTimer();
            Faye.Message msg = new Faye.Message();
            msg["command_type"]     = "sally";
            msg["player_id"]        = App.core.playerVO.id;
            msg["client_id"]        = App.loader.client_id;
            msg["publish_timer"]        = timer;

            Utils.Log("battleSortieCmd=" + msg.ToJson());

            _battleClient.Publish(_battleCmdCh, msg);
            return timer;
        }

        /// <summary>
        /// Its outcome arrives through the wait_accept and wait_reject cases, which call
        /// WaitCmdResponse.
        /// </summary>
        public int BattleWaitCmd()
        {
            int timer = Utils.GetTimer();
            Faye.Message msg = new Faye.Message();
            msg["command_type"]     = "wait";
            msg["player_id"]        = App.core.playerVO.id;
            msg["client_id"]        = App.loader.client_id;
            msg["publish_timer"]        = timer;

            Utils.Log("battleWaitCmd=" + msg.ToJson());

            _battleClient.Publish(_battleCmdCh, msg);
            return timer;
        }

        /// <summary>
        /// Unlike the other commands, this publishes on the info channel. info_type sits at the top
        /// level, and player and client ids are nested under info, the shape the message_notify
        /// case reads. The timer is returned but not put in the message.
        /// </summary>
        public int BattleMessageNotifyCmd(List<int> notifies)
        {
            int timer = Utils.GetTimer();
            Faye.Message msg = new Faye.Message();
            msg["info_type"]     = "message_notify";
            JsonData notifies_json = new JsonData();
            foreach(var notify in notifies) {
                notifies_json.Add(notify);
            }
            // A second Message serves as the nested info object, and the notify array is attached
            // to it.
            var info_json = new Faye.Message();
            info_json["notify"] = notifies_json;
            info_json["player_id"] = App.core.playerVO.id;
            info_json["client_id"] = App.loader.client_id;
            msg["info"] = info_json;

            Utils.Log("battleMessageNotifyCmd=" + msg.ToJson());

            _battleClient.Publish(_battleInfoCh, msg);
            return timer;
        }

        /// <summary>
        /// command_type starts as unset_ai and becomes set_ai only when is_set is true.
        /// </summary>
        public int SetAICmd(bool is_set)
        {
            int timer = Utils.GetTimer();
            Faye.Message msg = new Faye.Message();
            msg["command_type"]     = "unset_ai";
            if(is_set) {
                msg["command_type"]     = "set_ai";
            }
            msg["player_id"]        = App.core.playerVO.id;
            msg["client_id"]        = App.loader.client_id;
            msg["publish_timer"]        = timer;

            Utils.Log("setAICmd=" + msg.ToJson());

            _battleClient.Publish(_battleCmdCh, msg);
            return timer;
        }

        public int BattleChangeUnitCmd(int slotNo1, int a_battle_index, int slotNo2, int b_battle_index)
        {
            return Utils.GetTimer();
        }

		/// <summary>
		/// Subscribes the info channel and routes its messages as BATTLE_CHANNEL_EVENT.
		/// _battleCmdCh is assigned after Subscribe returns, regardless of when onSuccess runs.
		/// </summary>
		public void OpenBattleCh(int battle_id, Action onSuccess=null) {
            _battleInfoCh = "/battle/" + battle_id + "/info";
			_battleClient.Subscribe(_battleInfoCh, delegate (JsonData json) {
				HandleBattleEvent(BATTLE_CHANNEL_EVENT, json);
			}, onSuccess);
            _battleCmdCh = "/battle/" + battle_id + "/command";
		}

		/// <summary>
		/// Only _battleCmdCh is cleared. _battleInfoCh keeps its last path, so the null check
		/// returns early only when OpenBattleCh has never run.
		/// </summary>
		public void CloseBattleCh() {
            if(_battleInfoCh == null) {
                return;
            }
			_battleClient.Unsubscribe(_battleInfoCh,
                                      delegate(JsonData json) {
                                      Utils.Log("battle unsubscribe: " + _battleInfoCh);
                                      });
            _battleCmdCh = null;
		}

        /// <summary>
        /// json2vo fills the scalar fields. items and units are then rebuilt as typed lists, each
        /// only when its key is present.
        /// </summary>
        private BattleInfo.PlayerDetail CreatePlayerDetail(JsonData json) {
        	var pd = new BattleInfo.PlayerDetail();
            json2vo(pd, json);
            if (json.Keys.Contains("items")) {
                pd.items = new List<BattleInfo.Item>();
                for (var i = 0; i < json["items"].Count; i++) {
                    var item = new BattleInfo.Item();
                    json2vo(item, json["items"][i]);
                    pd.items.Add(item);
                }
            }
            if (json.Keys.Contains("units")) {
                pd.units = new List<BattleInfo.Unit>();
                for (var i = 0; i < json["units"].Count; i++) {
                    pd.units.Add(CreateUnit(json["units"][i]));
                }
            }
            return pd;
        }

        /// <summary>
        /// Recurses through CreateBuff, because every buff carries an actor unit that may itself
        /// carry buffs. ability_info and effect_infos are filled only when their keys exist.
        /// </summary>
        private BattleInfo.Unit CreateUnit(JsonData json) {
            var unit = new BattleInfo.Unit();
            json2vo(unit, json);
            if (json.Keys.Contains("buffs")) {
                unit.buffs = new List<BattleInfo.Buff>();
                for (int i = 0; i < json["buffs"].Count; i++) {
                    unit.buffs.Add(CreateBuff(json["buffs"][i]));
                }
            }
            if (json.Keys.Contains("ability_info")) {
                unit.ability_info = new List<BattleInfo.Ability>();
                for (int i = 0; i < json["ability_info"].Count; i++) {
                    var ability = new BattleInfo.Ability();
                    json2vo(ability, json["ability_info"][i]);
                    unit.ability_info.Add(ability);
                }
            }
            if (json.Keys.Contains("effect_infos")) {
                unit.effect_infos = new List<BattleInfo.Effect> ();
                for (int i = 0; i < json["effect_infos"].Count; i++) {
                    unit.effect_infos.Add(CreateEffect(json["effect_infos"][i]));
                }
            }
            return unit;
        }

        /// <summary>
        /// hp_value and mp_value are always non-null lists, empty when the key is missing or holds
        /// JSON null, so readers can iterate without checks.
        /// </summary>
        private BattleInfo.Effect CreateEffect(JsonData json) {
            var e = new BattleInfo.Effect();
            json2vo(e, json);
            e.hp_value = new List<int>();
            e.mp_value = new List<int>();
            if (json.Keys.Contains("hp_value") && json["hp_value"] != null) {
                for (int i = 0; i < json["hp_value"].Count; i++) {
                    e.hp_value.Add((int)json["hp_value"][i]);
                }
            }
            if (json.Keys.Contains("mp_value") && json["mp_value"] != null) {
                for (int i = 0; i < json["mp_value"].Count; i++) {
                    e.mp_value.Add((int)json["mp_value"][i]);
                }
            }
            return e;
        }

        /// <summary>
        /// action, targets and actor are read without a Keys check, so an action payload must
        /// contain all three; items is optional.
        /// </summary>
        private BattleInfo.ActionInfo CreateActionInfo(JsonData json) {
            var ai = new BattleInfo.ActionInfo();
            ai.action = new BattleInfo.ActionDetail();
            json2vo(ai.action, json["action"]);

            ai.targets = new List<BattleInfo.Unit>();
            for (var i = 0; i < json["targets"].Count; i++) {
                var tu = CreateUnit(json["targets"][i]);
                ai.targets.Add(tu);
            }

            ai.actor = CreateUnit(json["actor"]);
            if (json.Keys.Contains("items")) {
                ai.items = new List<BattleInfo.Item>();
                for (var i = 0; i < json["items"].Count; i++) {
                    var item = new BattleInfo.Item();
                    json2vo(item, json["items"][i]);
                    ai.items.Add(item);
                }
            }
            return ai;
        }
        
        /// <summary>
        /// battle_index and name are required. share_targets is assigned only when its key exists.
        /// </summary>
        private BattleInfo.StancePrepareInfo CreateStancePrepareInfo(JsonData json) {
            var spi = new BattleInfo.StancePrepareInfo();
            spi.battle_index = (int)json["battle_index"];
            spi.name         = (string)json["name"];
            if (json.Keys.Contains("share_targets")) {
                spi.share_targets = new List<int>();
                var stJson        = json["share_targets"];
                for (int i = 0; i < stJson.Count; i++) {
                    spi.share_targets.Add((int)stJson[i]);
                }
            }

            return spi;
        }

        /// <summary>
        /// actor is required, so every buff, including buffs nested inside units, must carry one.
        /// </summary>
        private BattleInfo.Buff CreateBuff(JsonData json) {
            var buff = new BattleInfo.Buff();
            json2vo(buff, json);
            buff.actor = CreateUnit(json["actor"]);
            return buff;
        }

        /// <summary>
        /// Shared by the hot, mphot and dot messages. value and actor are set explicitly after
        /// json2vo.
        /// </summary>
        private BattleInfo.HotDotInfo CreateHotDotInfo(JsonData json) {
            var hi = new BattleInfo.HotDotInfo();
            json2vo(hi, json);
            hi.value = (int)json["value"];
            hi.actor = CreateUnit(json["actor"]);
            return hi;
        }

        /// <summary>
        /// Built without json2vo: only value, actor and ability_name are read.
        /// </summary>
        private BattleInfo.HpBurstInfo CreateHpBurstInfo(JsonData json) {
            var hbi = new BattleInfo.HpBurstInfo();
            hbi.value = (int)json["value"];
            hbi.actor = CreateUnit(json["actor"]);
            hbi.ability_name = (string)json["ability_name"];
            return hbi;
        }
        
        /// <summary>
        /// player_id and the notify array are both required.
        /// </summary>
        private BattleInfo.MessageNotify CreateMessageNotify(JsonData json) {
            var mnfo = new BattleInfo.MessageNotify();
            mnfo.player_id = (int)json["player_id"];

            mnfo.notify = new List<int> ();
            for (int i = 0; i < json["notify"].Count; i++) {
                mnfo.notify.Add((int)json["notify"][i]);
            }
            return mnfo;
        }

      	/// <summary>
      	/// Only the battle client is disconnected; the chat client is left as it is.
      	/// </summary>
      	public void Disconnect () {
      		if (_battleClient != null) {
      			_battleClient.Disconnect ();
      		}
      	}

      	/// <summary>
      	/// Clears each existing client's notifier and calls SaveAndDisconnect. The chat flag is
      	/// cleared so OpenChatCh would subscribe again, while the matching flags are kept.
      	/// </summary>
      	public void SuspendState () {
            if(_battleClient != null) {
                Utils.Log("FayeProxy SuspendState");
                _battleClient.notifier.Clear();
                _battleClient.SaveAndDisconnect();
            }
            if(_chatClient != null) {
                _isConnectingChat = false;
                Utils.Log("FayeProxy SuspendState");
                _chatClient.notifier.Clear();
                _chatClient.SaveAndDisconnect();
            }
      	}

      	/// <summary>
      	/// Both existing clients get the same callback through LoadAndConnect. The chat flag is set
      	/// to true before reconnecting, so OpenChatCh returns early from then on.
      	/// </summary>
      	public void ResumeState (Action callback = null) {
            if(_battleClient != null) {
                Utils.Log("FayeProxy ResumeState");
                _battleClient.LoadAndConnect(callback);
            }
            if(_chatClient != null) {
                _isConnectingChat = true;
                Utils.Log("FayeProxy SuspendState");
                _chatClient.LoadAndConnect(callback);
            }
      	}

        /// <summary>
        /// Returns false when the chosen client has not been created or when clientType matches
        /// neither constant.
        /// </summary>
        public bool IsConnected(int clientType = CLIENT_TYPE_BATTLE) {
            switch(clientType) {
                case CLIENT_TYPE_BATTLE:
                    if(_battleClient != null) {
                        return _battleClient.IsConnected();
                    }
                    break;
                case CLIENT_TYPE_CHAT:
                    if(_chatClient != null) {
                        return _chatClient.IsConnected();
                    }
                    break;
                default:
			        return false;
            }
            return false;
        }

      	/// <summary>
      	/// Unknown types are ignored, and a client that has not been created is skipped.
      	/// </summary>
      	public void SetStateUnConnected (int clientType = CLIENT_TYPE_BATTLE) {
            switch(clientType) {
                case CLIENT_TYPE_BATTLE:
        	        if (_battleClient != null) {
        		        _battleClient.SetStateUnConnected ();
        	        }
                    break;
                case CLIENT_TYPE_CHAT:
        	        if (_chatClient != null) {
        		        _chatClient.SetStateUnConnected ();
        	        }
                    break;
            }
        }

        /// <summary>
        /// Assigns rather than adds, so the new callback replaces any earlier one, and passing null
        /// clears it. Only the client chosen by clientType is changed.
        /// </summary>
        public void SetConnectionErrorCallback(Action onConnectionErrorCalback = null, int clientType = CLIENT_TYPE_BATTLE) {
            switch(clientType) {
                case CLIENT_TYPE_BATTLE:
                    if (_battleClient != null) {
                        _battleClient.onConnectionErrorCalback = onConnectionErrorCalback;
                    }
                    break;
                case CLIENT_TYPE_CHAT:
                    if (_chatClient != null) {
                        _chatClient.onConnectionErrorCalback = onConnectionErrorCalback;
                    }
                    break;
            }
        }

      	/// <summary>
      	/// Only the battle client is told to return to the title.
      	/// </summary>
      	public void ReturnToTitle () {
      		if (_battleClient != null) {
      			_battleClient.ReturnToTitle ();
      		}
      	}
    }
}
