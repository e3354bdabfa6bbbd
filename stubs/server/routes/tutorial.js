// The tutorial as the server keeps it: the client moves its own step on screen by screen and takes the server's
// tutorial_step (playerJson sends it) only at a start (PlayerProxy.BuildPlayerVO), where TutorialManager.LoadSceneByStep
// resumes by it (0 the tutorial story, 14 the select summon's list, 18 the party list, any other step the home screen;
// 99 has ended the tutorial). So a tutorial player's step moves on at the calls that end a part of the tutorial.
'use strict';

const KEPT = [
	[/^POST \/api\/solo_battles\/exit_mobile\.json$/, 10],	// the tutorial expedition is left: the home screen's summon guide
	[/^POST \/api\/summons\.json$/, 14],	// the select summon: its list again
	[/^POST \/api\/units\/update_party\.json$/, 18],	// a unit put in the party: the party list
	[/^POST \/api\/units\/\d+\/set_ai_type\.json$/, 99]	// the strategy chosen: what is left is the home screen's last guide
];

module.exports = s => {
	s.watch((c, call) => {
		const p = c.user && c.user.player, kept = KEPT.find(k => k[0].test(call));
		if (p && kept && p.tutorial_step < kept[1]) p.tutorial_step = kept[1];
	});
};
