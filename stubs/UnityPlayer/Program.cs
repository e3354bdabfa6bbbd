// Stand-in for Unity's player: the program that starts the game. Unity would load the scene list of the build,
// open the first scene (Initialize) with what its scene file holds, and drive frames while the user taps. Here:
//  - the scene table is every non-abstract scene controller class, by its sceneName (where a subclass shares its base's
//    name, the subclass, which the scene file holds);
//  - the first scene's persistent objects are an open root "App" carrying App, with WindowManager, ToolTipManager,
//    EffectManager, AssetBundleManager (its Update drives the bundle downloads), EventSystem and WebViewManager under
//    it; what the code looks up under App by name (SceneLoader, canvases, managers, ...) is found as open blanks (see
//    stubs/UnityEngine/Core/Open.cs);
//  - what the absent scene and prefab files hold, where the code depends on it (see Start below):
//      Engine.SetArrayLength   the arrays the code indexes: the home screen's discs (one per party, 3) and their chips
//                              (one per party slot, 4); PlayerCreate's job descriptions, 6; the crib notes' tabs, 3;
//                              a result screen's party slots, 4 (12 where a carrier shows three parties); UnitDetail's
//                              status boards, 4, and level-bonus buttons, 2; the AI strategy icons, 6; the passive
//                              frames, 3; the summon animations, one per rarity, 6; the battle faces, 5; JoinRoomList's
//                              party slots, 3;
//      Engine.SetChildNames / SetChildCount   the children the code takes by position or name (UnitDetail's tabs,
//                              FriendSearch's id field, the summon tabs, the class pages of ChangeJob, EquipChange's
//                              slot tabs, types 1-6, the raid's stamp buttons) or gathers by component (PlayerCreate's
//                              toggles: one per job a new player may choose, 6, and per hair style and colour, 6 each,
//                              as its preloaded appearance codes; the field's party panel faces, 8: two parties of 4);
//      Engine.SetFieldValue    values on prefabs (PartyList's page counts, its carousel's one scroll direction, the
//                              row kinds of the friend and equipment lists) and components on scene objects
//                              (EquipChange's tab row keeps one tab selected);
//      Engine.SetComponentType the row class of each scene's list;
//      Engine.SetArrayAssets   the sounds of a sound container (a select sound, the summon rarity sounds, a reward
//                              window's RankUp and cancel);
//      Engine.SetAnimatorStates / SetAnimatorEvent   the states of the animations the code waits for (summons,
//                              enchant and produce effects, battle encounters, a raid boss's motions) and the events
//                              their clips end with;
//      Engine.SetPrefabComponents / SetAbsentComponent / SetStartsInactive   the field map's unit actor, the battle's
//                              party effect and boss gauge;
//      marks / covers          objects whose look, not text, tells the user something (a lack-material logo, an
//                              error message, a filter that locks an entry), which `screen` shows by name while they
//                              are active; a filter covers the entry a scene file wires to a handler (the equipment
//                              menu's enchant entry under _disableEnchantFilter): `call` of that handler is refused
//                              while it is active (the tap lands on the filter);
//  - the user's taps are commands, one a line, from standard input or the file given as the argument:
//      tap NAME [#N]         press the active Button/Toggle named NAME (else the object's IPointerClickHandler, else its
//                            press and release handlers); with
//                            #N the N-th such one (1-based, in screen order), for rows of a list that share a name
//      hold NAME [#N]        press and hold the active object named NAME (its IPointerDownHandler, e.g. a long tap)
//      release NAME [#N]     let go of the held object NAME (its IPointerUpHandler, e.g. a skill button whose target
//                            the user picked while holding it)
//      call TYPE[#N].METHOD ARGS  a public method of the active TYPE component (the N-th one with #N), or a static
//                            one (what a scene file would have wired to a button); arguments are converted to the
//                            parameter types
//      type NAME TEXT        type TEXT into the active InputField named NAME (its end-of-edit event runs); without one,
//                            into the field NAME of the topmost open window (made by its prefab, the code reads it later)
//      drag NAME [#N] X Y    long-press the active object NAME (its press handler, e.g. a LongTap), move the held pointer
//                            to the screen point X Y (0 0 bottom left, 640 1136 top right) and let go
//      slide NAME VALUE      drag the active Slider named NAME to VALUE (its value-changed event runs)
//      wait [SECONDS]        run frames until nothing is pending (a running battle to its end), or for SECONDS of
//                            game time
//      sleep SECONDS         run frames for SECONDS of real time, the game's clock keeping pace (as a user waits for
//                            other players or a server that lives in real time, e.g. a raid battle)
//      screen                print what the screen shows, one line each:
//                              scene NAME (the one in front) | window TYPE | panel NAME (a tutorial guide panel) |
//                              text NAME "TEXT" | toggle NAME on|off | input NAME "TEXT" | slider NAME VALUE |
//                              button NAME | mark NAME (see marks)
//                                                 (texts that are empty and buttons that are not interactable are left out)
//      quit                  end (so does the end of the input); lines starting with # are comments
//    After the start and after each tap/call/type, frames run until nothing is pending (as a user waits for the
//    screen to settle), or while a battle runs (time going) for one frame: a step that starts a battle returns once
//    its screen is up, and the battle (with a window opened meanwhile) goes on only while the user waits. Commands
//    read from a file or pipe are echoed as "> COMMAND". The errors the game logs, printed by the engine stand-in
//    ("[Error] ...", "[Exception] ..."), go to standard output in their place.
// Servers are reached only through UNITY_HOST_MAP (stubs/UnityEngine/Core/WWW.cs); data stays in UNITY_DATA_DIR.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Jalriren.Core;
using Jalriren.Effect;
using Jalriren.SceneController;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program {
	const float SettleSeconds = 60f;
	static readonly Assembly game = typeof(App).Assembly;
	static readonly string[] marks = { "_disableEnchantFilter", "LackMaterialLogo", "ErrorMessage" };
	// The handlers whose entry a filter covers, and the filter.
	static readonly Dictionary<string, string> covers = new Dictionary<string, string> {
		{ "EquipmentMenuSceneController.OnClickEnchantListButton", "_disableEnchantFilter" },
	};

	public static int Main (string[] args) {
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		bool echo = args.Length > 0 || Console.IsInputRedirected;
		Console.SetError(Console.Out);
		Start();
		Settle();
		string line;
		while (!Engine.QuitRequested && (line = input.ReadLine()) != null) {
			line = line.Trim();
			if (line == "" || line.StartsWith("#")) continue;
			if (echo) Console.WriteLine("> " + line);
			string[] words = line.Split(new[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries);
			string rest = line.Substring(words[0].Length).Trim();
			switch (words[0]) {
			case "tap": Tap(rest); Settle(); break;
			case "hold": Hold(rest); Settle(); break;
			case "release": Hold(rest, false); Settle(); break;
			case "call": Call(words.Length > 1 ? words[1] : "", line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries).Skip(2).ToArray()); Settle(); break;
			case "type": Type(words.Length > 1 ? words[1] : "", words.Length > 2 ? words[2] : ""); Settle(); break;
			case "drag": Drag(rest); Settle(); break;
			case "slide": Slide(words.Length > 1 ? words[1] : "", words.Length > 2 ? words[2] : ""); Settle(); break;
			case "wait": Wait(rest); break;
			case "sleep": Sleep(rest); break;
			case "screen": Screen(); break;
			case "quit": Engine.Quit(); return 0;
			default: Console.WriteLine("unknown command: " + words[0]); break;
			}
		}
		if (Engine.QuitRequested) Console.WriteLine("the game quit");
		Engine.Quit();
		return 0;
	}

	static System.Type Find (string name) {
		return game.GetTypes().FirstOrDefault(t => t.Name == name || t.FullName == name);
	}

	static int Depth (System.Type t) { return t.BaseType == null ? 0 : 1 + Depth(t.BaseType); }

	// The scene table and the first scene, as the player's build settings and Initialize's scene file give them.
	static void Start () {
		foreach (System.Type t in game.GetTypes().OrderBy(Depth)) {
			if (t.IsAbstract || !typeof(SceneControllerBase).IsAssignableFrom(t)) continue;
			string sceneName = ((SceneControllerBase)RuntimeHelpers.GetUninitializedObject(t)).sceneName;
			if (!string.IsNullOrEmpty(sceneName)) Engine.RegisterScene(sceneName, t);
		}
		Engine.SetArrayLength(typeof(MainMenuSceneController), "_charChipsOnDiscs", 3);
		Engine.SetArrayLength(typeof(CharChipsOnDisc), "_charChips", 4);
		Engine.SetArrayLength(typeof(PlayerCreateSceneController), "_jobDescriptionGOs", 6);
		Engine.SetArrayLength(typeof(ActiveAbilityChangeSceneController), "_strategyIcons", 6);
		Engine.SetArrayLength(typeof(PassiveAbilityChangeSceneController), "_emptyListItems", 3);
		Engine.SetArrayLength(typeof(UnitDetailSceneController), "_activeAbilityGOs", 12);
		Engine.SetArrayLength(typeof(UnitDetailSceneController), "_passiveAbilityGOs", 5);
		Engine.SetArrayLength(typeof(UnitDetailSceneController), "_statusBoards", 4);
		Engine.SetArrayLength(typeof(UnitDetailSceneController), "_activeAbilityLvBonusButtonGOs", 2);
		Engine.SetArrayLength(typeof(UnitDetailSceneController), "_strategyTextures", 6);
		Engine.SetChildCount("Content", typeof(Scenes.HeroineMenu.JobInfo), 6);
		Engine.SetChildCount("tabGroup", typeof(Jalriren.UI.SpriteChangeTab), 6);
		Engine.SetChildNames("UnitDetail", "Tabs", "Equip", "Status");
		Engine.SetChildNames("UnitDetail", "TabGroup", "Base", "Offense", "Defense", "Resistance");
		Engine.SetChildNames("FriendSearch", "FriendSearch", "DisplayIdField");
		Engine.SetChildNames("PlayerCreate", "_jobTogglesGroup", typeof(Toggle), "Job1", "Job2", "Job3", "Job4", "Job5", "Job6");
		Engine.SetChildNames("PlayerCreate", "_hairStyleTogglesGroup", typeof(Toggle), "HairStyle1", "HairStyle2", "HairStyle3", "HairStyle4", "HairStyle5", "HairStyle6");
		Engine.SetChildNames("PlayerCreate", "_hairColorTogglesGroup", typeof(Toggle), "HairColor1", "HairColor2", "HairColor3", "HairColor4", "HairColor5", "HairColor6");
		Engine.SetChildNames("EquipChange", "_selectedEquipmentTabGO", typeof(Jalriren.UI.SpriteChangeTab), "Weapon", "Shield", "Armor", "Arm", "LowerPart", "Accessory");
		Engine.SetFieldValue("EquipChangeSceneController._selectedEquipmentTabGO", typeof(Jalriren.UI.TabGroup));
		Engine.SetFieldValue("_uiIndicator1Prefab", typeof(Jalriren.UI.UIIndicator), "_pageNum", 1);
		Engine.SetFieldValue("_uiIndicator2Prefab", typeof(Jalriren.UI.UIIndicator), "_pageNum", 2);
		Engine.SetFieldValue("_uiIndicator3Prefab", typeof(Jalriren.UI.UIIndicator), "_pageNum", 3);
		Engine.SetFieldValue("_partyCarouselRect", typeof(Jalriren.UI.CarouselRect), "m_Vertical", false);
		Engine.SetFieldValue("FriendListScrollView.cellBase", typeof(Scenes.FriendMenu.FriendList.FriendListItem));
		Engine.SetFieldValue("OfferdListScrollView.cellBase", typeof(Scenes.FriendMenu.OfferdList.OfferdListItem));
		Engine.SetFieldValue("EquipmentsListScrollView.cellBase", typeof(Scenes.EquipmentMenu.EquipmentsList.EquipmentsListItem));
		Engine.SetFieldValue("ProducableEquipmentsListScrollView.cellBase", typeof(Scenes.EquipmentMenu.ProducableEquipmentsList.ProducableEquipmentsListItem));
		Engine.SetArrayLength(typeof(SingleSummonAnimation), "_lotteryAnimationPrefab", 6);
		Engine.SetArrayLength(typeof(SingleSummonAnimation), "_resultBackGroundAnimationPrefab", 6);
		Engine.SetArrayLength(typeof(ChainSummonSceneController), "_resultBackGroundAnimationPrefab", 6);
		Engine.SetArrayAssets(typeof(Jalriren.Sound.SEContainer), "seDatum", "select", "summon_bg_c", "summon_bg_uc", "summon_bg_r", "summon_bg_sr", "summon_bg_ur", "RankUp", "cancel");
		Engine.SetChildNames("SummonIntroduction", "Types", "Gold", "Skill", "Item");
		Engine.SetAnimatorStates("_lotteryAnimationPrefab", "is_start", "Idle", "Playing", "Flashing");
		Engine.SetAnimatorStates("_chainAnimationPrefab", "is_start", "IdleChain", "Falling", "FlashEnd", "RarityPoint", "PopShikihime", "ChainPoint");
		foreach (string effect in new[] { "_enchantEffectPrefab", "_openSlotEffetPrefab", "_produceEffectPrefab" }) {
			Engine.SetAnimatorStates(effect, "is_start", "Effect");
			Engine.SetAnimatorEvent(effect, "Effect", "OnMotionFinish", "effect");
		}
		foreach (string effect in new[] { "_itemSummonEffectPrefab", "_skillBookSummonEffectPrefab" }) {
			Engine.SetAnimatorStates(effect, "is_start", "Idle", "Summon");
			Engine.SetAnimatorEvent(effect, "Summon", "OnMotionFinish", "summon");
		}
		Engine.SetArrayLength(typeof(Scenes.School.CribNotes.CribNotesWindow), "TagContents", 3);
		Engine.SetArrayLength(typeof(QuestResultExpSceneController), "_partyUnitGOs", 4);
		Engine.SetArrayLength(typeof(QuestResultExpCarrierSceneController), "_partyUnitGOs", 12);
		Engine.SetComponentType(typeof(Jalriren.UI.TableViewCell<Jalriren.VO.QuestsListItemVO>), "Quest", typeof(Scenes.School.Quest.QuestListItem));
		Engine.SetComponentType(typeof(Jalriren.UI.TableViewCell<Jalriren.VO.QuestsListItemVO>), "ReleaseLevelCapQuest", typeof(Scenes.School.Quest.ReleaseLevelCapListItem));
		Engine.SetComponentType(typeof(Jalriren.UI.TableViewCell<Jalriren.VO.EventExchangeListItemVO>), "EventQuest", typeof(Scenes.School.Quest.EventExchangeListItem));
		Engine.SetComponentType(typeof(Jalriren.UI.TableViewCell<Jalriren.VO.QuestsListItemVO>), "EventQuest", typeof(Scenes.School.Quest.EventQuestListItem));
		Engine.SetComponentType(typeof(Jalriren.UI.TableViewCell<Jalriren.VO.PlayerRentalVO>), "PlayerRentalList", typeof(Scenes.ExpeditionMenu.Solo.PlayerRentalListItem));
		Engine.SetPrefabComponents(typeof(Scenes.ExpeditionMenu.Solo.FieldMap), "_unitActorPrefab", typeof(Scenes.ExpeditionMenu.Solo.PointMove));
		Engine.SetArrayLength(typeof(Jalriren.Battle.UI.FaceManager), "faces", 5);
		Engine.SetChildCount("faceListGO", typeof(Scenes.ExpeditionMenu.Solo.Face), 8);
		Engine.SetArrayLength(typeof(ExpeditionResultExpSceneController), "_partyUnitGOs", 4);
		Engine.SetArrayLength(typeof(ExpeditionResultExpCarrierSceneController), "_partyUnitGOs", 12);
		Engine.SetAbsentComponent(typeof(Jalriren.Battle.Unit.OwnPartyEffect));
		Engine.SetStartsInactive(typeof(Jalriren.Battle.UI.BossHPGauge));
		// The battle's target manager sits on its unit manager's object (it takes the unit manager with GetComponent).
		Engine.SetFieldPath(typeof(Jalriren.Battle.UI.BattleUIManager), "targetManager", "battleUnitManager");
		// A face's selected frame shows once its unit is selected; the tutorial battle waits for the second face's
		// selected frame and for its skill panel (a skill set for that unit).
		Engine.SetStartsInactive(typeof(Jalriren.Battle.UI.Face), "iconSelectedFrame");
		Engine.SetFieldPath(typeof(TutorialSoloBattleScene), "targetActiveFrame", "uiManager.faceManager.faces.1.iconSelectedFrame");
		Engine.SetFieldPath(typeof(TutorialSoloBattleScene), "targetSkillPanel", "uiManager.faceManager.faces.1.skillPanel");
		foreach (string effect in new[] { "_battleEncountEffectPrefab", "_soloBattleAchieveEffectPrefab", "_lostEffectPrefab" }) {
			Engine.SetAnimatorStates(effect, "", "Play");
			Engine.SetAnimatorEvent(effect, "Play", "OnMotionFinish", "end");
		}
		foreach (string scene in new[] { "ItemList", "UseItemList", "SellItemList" })
			Engine.SetComponentType(typeof(Jalriren.UI.TableViewCell<Jalriren.VO.ItemsListItemVO>), scene, typeof(Scenes.ItemMenu.ItemsList.ItemsListItem));
		Engine.SetComponentType(typeof(Jalriren.UI.TableViewCell<Jalriren.VO.UseTargetUnitsListItemVO>), "UseItemTargetSelect", typeof(Scenes.UnitMenu.UseTargetUnitsList.UseTargetUnitsListItem));
		Engine.SetComponentType(typeof(Jalriren.UI.TableViewCell<Jalriren.VO.ExchangeItemVO>), "ExchangeItemList", typeof(Scenes.School.Exchange.ExchangeItemListItem));
		Engine.SetComponentType(typeof(Jalriren.UI.TableViewCell<Jalriren.VO.ExchangeItemVO>), "ExchangeSoulList", typeof(Scenes.School.Exchange.ExchangeSoulListItem));
		Engine.SetArrayLength(typeof(JoinRoomListSceneController), "_myUnitInfoGOs", 3);
		Engine.SetComponentType(typeof(Jalriren.UI.TableViewCell<Jalriren.VO.PopBossesListItemVO>), "JoinBossList", typeof(Scenes.School.Raidmatching.JoinBossesListItem));
		Engine.SetComponentType(typeof(Jalriren.UI.TableViewCell<Jalriren.VO.JoinRoomsListItemVO>), "JoinRoomList", typeof(Scenes.School.Raidmatching.JoinRoomsListItem));
		foreach (string room in new[] { "RecruitRoom", "JoinRoom" })
			Engine.SetComponentType(typeof(Jalriren.UI.TableViewCell<Jalriren.VO.RoomMembersListItemVO>), room, typeof(Scenes.School.Raidmatching.RoomMembersListItem));
		// The stamp buttons of a raid room's stamp panel and of the raid battle's speak panel, one per slot of a stamp page.
		foreach (string panel in new[] { "StampListPanel", "speakPanel" }) Engine.SetChildCount(panel, typeof(Button), 8);
		Engine.SetComponentType(typeof(Jalriren.UI.TableViewCell<Jalriren.VO.SelectableFriendsListItemVO>), null, typeof(Scenes.ExpeditionMenu.SelectableFriendsList.SelectableFriendsListItem));
		Engine.SetComponentType(typeof(Jalriren.UI.TableViewCell<Jalriren.VO.FriendCandidatesListItemVO>), "RaidFriendsApplication", typeof(Scenes.ExpeditionMenu.Result.FriendCandidatesListItem));
		foreach (string motion in new[] { "attack_f", "magic_f" }) Engine.SetAnimatorEvent("Base", motion, "OnMotionFinish", motion);
		GameObject app = Engine.AddSceneObject("App", typeof(App));
		foreach (System.Type t in new[] { typeof(WindowManager), typeof(ToolTipManager), typeof(EffectManager), typeof(Jalriren.Core.AssetBundle.AssetBundleManager), typeof(EventSystem), typeof(Shared.WebViewManager) })
			Engine.AddSceneObject(t.Name, t).transform.SetParent(app.transform, false);
		Engine.LoadScene("Initialize");
	}

	// A step returns once the screen has settled, or once a battle runs (its screen up, time going): the battle goes on
	// only while the user waits.
	static void Settle (bool battle = true) {
		if (!Engine.RunUntilIdle(SettleSeconds, battle ? Battling : (Func<bool>)null)) Console.WriteLine("still busy after " + SettleSeconds + " s");
	}

	static readonly FieldInfo battleMode = typeof(Jalriren.Battle.BaseBattle).GetField("_mode", BindingFlags.NonPublic | BindingFlags.Instance);

	static bool Battling () {
		Jalriren.Battle.BaseBattle battle = App.core.currentBattleVO != null ? App.core.currentBattle : null;
		return battle != null && Time.timeScale > 0 && battleMode.GetValue(battle).ToString() == "BATTLE_LOOP";
	}

	static void Wait (string seconds) {
		float s;
		if (seconds == "") { Settle(false); return; }
		if (!float.TryParse(seconds, NumberStyles.Float, CultureInfo.InvariantCulture, out s)) { Console.WriteLine("wait: not a number of seconds: " + seconds); return; }
		for (float end = Time.realtimeSinceStartup + s; Time.realtimeSinceStartup < end; ) Engine.RunUntilIdle(end - Time.realtimeSinceStartup);
	}

	static void Sleep (string seconds) {
		float s;
		if (!float.TryParse(seconds, NumberStyles.Float, CultureInfo.InvariantCulture, out s)) { Console.WriteLine("sleep: not a number of seconds: " + seconds); return; }
		var clock = System.Diagnostics.Stopwatch.StartNew();
		for (int frames = 1; clock.Elapsed.TotalSeconds < s; frames++) {
			Engine.Frame();
			int ahead = (int)(frames * Engine.FrameStep * 1000 - clock.ElapsedMilliseconds);
			if (ahead > 0) System.Threading.Thread.Sleep(ahead);
		}
	}

	// Active objects, depth first in hierarchy order.
	static IEnumerable<GameObject> Active () {
		foreach (GameObject root in Engine.Roots) foreach (GameObject g in Walk(root)) yield return g;
	}

	static IEnumerable<GameObject> Walk (GameObject go) {
		if (go == null || !go.activeInHierarchy) yield break;
		yield return go;
		for (int i = 0; i < go.transform.childCount; i++) foreach (GameObject g in Walk(go.transform.GetChild(i).gameObject)) yield return g;
	}

	static T Live<T> (GameObject go) where T : Component {
		return go.GetComponents<T>().FirstOrDefault(c => !(c is Behaviour b) || b.isActiveAndEnabled);
	}

	static bool Clickable (Component c) { return c is IPointerClickHandler && (!(c is Behaviour b) || b.isActiveAndEnabled); }

	// "NAME #N" -> NAME and N - 1; else NAME and 0.
	static int Nth (ref string name) {
		int hash = name.LastIndexOf('#'), n;
		if (hash < 0 || !int.TryParse(name.Substring(hash + 1), out n) || n < 1) return 0;
		name = name.Substring(0, hash).Trim();
		return n - 1;
	}

	static void Drag (string args) {
		string[] words = args.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		float x, y;
		if (words.Length < 3 || !float.TryParse(words[words.Length - 2], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
			|| !float.TryParse(words[words.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)) { Console.WriteLine("drag: NAME [#N] X Y"); return; }
		string name = string.Join(" ", words.Take(words.Length - 2));
		int nth = Nth(ref name);
		GameObject target = Pressable(name, nth);
		if (target == null) { Console.WriteLine("drag: no active press handler named " + name); return; }
		Engine.SetPointer(Vector2.zero, true);
		ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
		Wait("1");
		Engine.SetPointer(new Vector2(x, y), true);
		Wait("0.2");
		Engine.SetPointer(new Vector2(x, y), false);
	}

	// The N-th active object named so that takes a press.
	static GameObject Pressable (string name, int nth) {
		return Active().Where(g => g.name == name && g.GetComponents<Component>().Any(c => c is IPointerDownHandler && (!(c is Behaviour b) || b.isActiveAndEnabled))).Skip(nth).FirstOrDefault();
	}

	static void Tap (string name) {
		int nth = Nth(ref name);
		GameObject[] named = Active().Where(g => g.name == name).ToArray();
		GameObject target = named.Where(g => g.GetComponents<Component>().Any(c => Clickable(c) && (c is Button || c is Toggle))).Skip(nth).FirstOrDefault()
			?? named.Where(g => g.GetComponents<Component>().Any(Clickable)).Skip(nth).FirstOrDefault();
		// Else an object that takes a press and its release (a battle face, a skill button).
		GameObject pressed = target == null ? Pressable(name, nth) : null;
		if (pressed != null) {
			ExecuteEvents.Execute(pressed, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
			ExecuteEvents.Execute(pressed, new PointerEventData(EventSystem.current), ExecuteEvents.pointerUpHandler);
			return;
		}
		if (target == null) { Console.WriteLine("tap: no active button, toggle or click handler named " + name); return; }
		Selectable s = Live<Selectable>(target);
		if (s != null && !s.IsInteractable()) { Console.WriteLine("tap: " + name + " is not interactable"); return; }
		ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
	}

	static void Hold (string name, bool down = true) {
		int nth = Nth(ref name);
		GameObject target = Pressable(name, nth);
		if (target == null) { Console.WriteLine((down ? "hold" : "release") + ": no active press handler named " + name); return; }
		if (down) ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
		else ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerUpHandler);
	}

	static void Call (string what, string[] args) {
		int dot = what.LastIndexOf('.');
		string typeName = dot > 0 ? what.Substring(0, dot) : what;
		int nth = Nth(ref typeName);
		System.Type type = dot > 0 ? Find(typeName) : null;
		if (type == null) { Console.WriteLine("call: no class " + typeName); return; }
		string methodName = what.Substring(dot + 1);
		string cover;
		if (covers.TryGetValue(type.Name + "." + methodName, out cover) && Active().Any(g => g.name == cover)) { Console.WriteLine("call: " + what + " is covered by " + cover); return; }
		foreach (MethodInfo m in type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy)) {
			ParameterInfo[] ps = m.GetParameters();
			if (m.Name != methodName || args.Length > ps.Length || args.Length < ps.Count(p => !p.IsOptional)) continue;
			object[] values = new object[ps.Length];
			try {
				for (int i = 0; i < ps.Length; i++) values[i] = i < args.Length ? Convert(args[i], ps[i].ParameterType) : ps[i].DefaultValue;
			} catch (Exception) { continue; }
			object target = null;
			if (!m.IsStatic) {
				target = nth == 0 ? UnityEngine.Object.FindObjectOfType(type)
					: Active().SelectMany(g => g.GetComponents(type)).Where(c => !(c is Behaviour b) || b.isActiveAndEnabled).Skip(nth).FirstOrDefault();
				if (target == null) { Console.WriteLine("call: no active " + type.Name); return; }
			}
			try { m.Invoke(target, values); } catch (TargetInvocationException e) {
				Console.WriteLine("call: " + what + " failed: " + e.InnerException);
			}
			return;
		}
		Console.WriteLine("call: no public method " + what + " taking " + args.Length + " argument(s) of those values");
	}

	static object Convert (string value, System.Type type) {
		if (type.IsEnum) return Enum.Parse(type, value, true);
		return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
	}

	static void Type (string name, string text) {
		InputField field = Active().Select(g => g.name == name ? Live<InputField>(g) : null).FirstOrDefault(f => f != null);
		// A window whose code looks its field up only when it reads it: the field its prefab holds.
		WindowManager windows = UnityEngine.Object.FindObjectOfType<WindowManager>();
		WindowBase window = field == null && windows != null
			? windows.transform.Cast<Transform>().Select(t => t.gameObject.activeInHierarchy ? Live<WindowBase>(t.gameObject) : null).LastOrDefault(w => w != null) : null;
		if (window != null) field = window.gameObject.FindDeep(name, false, false, true)?.GetComponent<InputField>();
		if (field == null) { Console.WriteLine("type: no active input field named " + name); return; }
		field.ActivateInputField();
		field.text = text;
		field.DeactivateInputField();
	}

	static void Slide (string name, string value) {
		Slider slider = Active().Select(g => g.name == name ? Live<Slider>(g) : null).FirstOrDefault(x => x != null);
		float v;
		if (slider == null) { Console.WriteLine("slide: no active slider named " + name); return; }
		if (!float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out v)) { Console.WriteLine("slide: not a number: " + value); return; }
		slider.value = v;
	}

	static void Screen () {
		// The scene in front: the loader's (a scene it brings back from its cache is not loaded again).
		SceneLoader loader = UnityEngine.Object.FindObjectOfType<SceneLoader>();
		string front = loader != null ? loader.currentSceneName : null;
		Console.WriteLine("scene " + (string.IsNullOrEmpty(front) || front == "Initialize" ? SceneManager.GetActiveScene().name : front));
		WindowManager windows = UnityEngine.Object.FindObjectOfType<WindowManager>();
		if (windows != null)
			foreach (Transform w in windows.transform)
				if (w.gameObject.activeInHierarchy) foreach (WindowBase c in w.GetComponents<WindowBase>()) Console.WriteLine("window " + c.GetType().Name);
		foreach (GameObject g in Active()) {
			// The tutorial's guide panels (Resources prefabs, blank here) by name.
			if (g.transform.parent != null && g.transform.parent.name == "_tutorialStepPanelGO") Console.WriteLine("panel " + g.name);
			if (marks.Contains(g.name)) Console.WriteLine("mark " + g.name);
			foreach (Component c in g.GetComponents<Component>()) {
				if (c is Behaviour b && !b.isActiveAndEnabled) continue;
				if (c is Text t && t.text != "") Console.WriteLine("text " + g.name + " " + Quote(t.text));
				else if (c is Toggle tg) Console.WriteLine("toggle " + g.name + " " + (tg.isOn ? "on" : "off"));
				else if (c is InputField f) Console.WriteLine("input " + g.name + " " + Quote(f.text));
				else if (c is Slider sl) Console.WriteLine("slider " + g.name + " " + sl.value.ToString(CultureInfo.InvariantCulture));
				else if (c is Button bt && bt.IsInteractable()) Console.WriteLine("button " + g.name);
			}
		}
	}

	static string Quote (string s) {
		return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\r", "") + "\"";
	}
}
