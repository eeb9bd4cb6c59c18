/*
 * Exercises the gates and failure paths around a job: unlocks, pause, cooldown, separate distance
 * limits for key and phone, reward rounding, cancellation on a switch or death, music trigger
 * rules and loader recovery. Each test writes its own ini and mission XML, starts the script, sets
 * game state directly and asserts on notifications, texts, peds, money and music.
 */
using System.Linq;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using iFruitAddon2;
using Xunit;

namespace JavelinV.Tests
{
	/// <summary>The rules and error paths that the jobs rest on.</summary>
	public class RuleTests : Host
	{
		[Fact]
		public void CharacterGate_StoryCharacterNeedsItsUnlockAndGetsOnlyItsOwnMissions()
		{
			string forMichael = "<MISSION><ELIGIBLE_CHARACTERS><C>michael</C></ELIGIBLE_CHARACTERS><TARGET_GROUPS>" + Group(Targets(Target("boss"))) + "</TARGET_GROUPS></MISSION>";
			WriteMissionFiles(Mission(Group(Targets(Target("boss")))) + forMichael);
			// Without an ini the story character player_one is still locked, so the press spawns
			// nothing and a single notification is raised.
			Game.Player.Character = NewPlayer("player_one");
			Press(Start());
			Assert.Empty(MissionPeds());
			Assert.Single(Game.Notifications);

			// After the unlock a fresh script gives player_one only the general mission, since the
			// second one lists Michael alone.
			WriteIni("unlockedfranklin=true\nunlockedmichael=true\n");
			Press(Start());
			Assert.Single(MissionPeds());

			Game.Player.Character = NewPlayer("player_zero");
			Start();
			// Michael counts the general mission plus the one written for him, which is why the
			// text says 2 jobs.
			Assert.Equal("Jobs. Hey Michael, I have a 2 jobs for you, hit me up when you want to do something.", Texts().Last());
		}

		[Fact]
		public void Gate_NoStartWhilePausedOrWithoutMissions()
		{
			var script = Start();
			Game.IsPaused = true;
			// A press while paused is ignored outright, with no notification at all.
			Press(script);
			Assert.Empty(UI.Notifications);

			Game.IsPaused = false;
			Press(script);
			Assert.Equal(new[] { "JavelinV: Missions are not loaded!" }, UI.Notifications);
		}

		[Fact]
		public void Cooldown_BlocksANewJobUntilItRunsOut()
		{
			WriteIni("COOLDOWN=5000\n");
			WriteMissionFiles(Mission(Group(Targets(Target("boss")))));
			var script = Start();
			// The first press starts the job and the second ends it, so the third lands inside the
			// 5000 cooldown.
			Press(script);
			Press(script);

			Press(script);
			Assert.Equal("No jobs. I got nothing for you right now.", Texts().Last());
			Assert.Empty(MissionPeds());

			Frames(script, 50);
			Press(script);
			Assert.Single(MissionPeds());
		}

		[Fact]
		public void MissionPick_KeyNeeds100UnitsPhone200AndBothAtMostMissionDistance()
		{
			WriteIni("COOLDOWN=0\nMISSIONDISTANCE=600\n");
			WriteMissionFiles(Mission(Group(Targets(Target("boss")))));
			var script = Start();

			// The boss stands at x 500, so 450 is 50 units away, under the 100 a key press needs.
			Player.Position = new Vector3(450, 0, 0);
			Press(script);
			Assert.Equal("No jobs. I got nothing for you at your location.", Texts().Last());

			// At 350 the distance is 150, enough for a key but under the 200 a call needs.
			Player.Position = new Vector3(350, 0, 0);
			Call(script);
			Assert.Equal("No jobs. I got nothing for you at your location.", Texts().Last());
			Assert.False(CustomiFruit.IsOpen);
			Press(script);
			Assert.Single(MissionPeds());
			Press(script);

			Player.Position = new Vector3(-150, 0, 0);
			Press(script);
			Assert.Empty(MissionPeds());
			Assert.Equal(3, Texts().Count(t => t == "No jobs. I got nothing for you at your location."));
		}

		[Fact]
		public void GroupComplete_PaysARewardSnappedToTheStepAndSkipsWantedForAStealthKill()
		{
			// A reward of 1100 or 1101 lands on 1000, a multiple of the 250 step.
			WriteMissionFiles(Mission(Group(Targets(Target("boss")), reward: "MONEY_MIN=\"1100\" MONEY_MAX=\"1101\" MONEY_STEP=\"250\"")));
			var script = Start();
			Press(script);
			MissionPeds()[0].Kill();
			Frames(script);

			Assert.Equal(1000, Game.Player.Money);
			// Killing the ped straight away counts as a stealth kill, so no wanted level is set.
			Assert.Equal(0, Game.Player.WantedLevel);
		}

		[Fact]
		public void CharacterSwitchOrPlayerDeath_CancelsTheJob()
		{
			WriteIni("COOLDOWN=0\n");
			WriteMissionFiles(Mission(Group(Targets(Target("boss")))));
			var script = Start();
			Press(script);
			var boss = MissionPeds()[0];

			// Switching to the freemode female model releases the boss and re-sends the offer,
			// greeting her as Lady.
			Game.Player.Character = NewPlayer("mp_f_freemode_01");
			Frames(script);
			Assert.True(boss.IsNoLongerNeeded);
			Assert.Equal("Job. Hey Lady, I have a job for you, hit me up when you want to do it.", Texts().Last());

			Press(script);
			boss = MissionPeds()[0];
			Player.Kill();
			Frames(script);
			Assert.True(boss.IsNoLongerNeeded);
		}

		[Fact]
		public void CharacterSwitch_TheReturningCharacterGetsHisJobAgainByKeyAndPhone()
		{
			WriteIni("COOLDOWN=0\nunlockedmichael=true\nunlockedfranklin=true\n");
			WriteMissionFiles("<MISSION><ELIGIBLE_CHARACTERS><C>MICHAEL</C></ELIGIBLE_CHARACTERS><TARGET_GROUPS>" + Group(Targets(Target("boss"))) + "</TARGET_GROUPS></MISSION>");
			var michael = NewPlayer("player_zero");
			Game.Player.Character = michael;
			var script = Start();
			Press(script);
			Game.Player.Character = NewPlayer("player_one");
			Frames(script);

			// Back on Michael, his job is offered again, taken first by a key press and after a
			// second switch by a phone call.
			Game.Player.Character = michael;
			Frames(script);
			Press(script);
			Assert.Single(MissionPeds());

			Game.Player.Character = NewPlayer("player_one");
			Frames(script);
			Game.Player.Character = michael;
			Frames(script);
			Call(script);
			Assert.Single(MissionPeds());
		}

		[Fact]
		public void MusicTriggers_FireOnceUnlessReTriggeredAndNotOverTheSameMusic()
		{
			string music = "<MUSIC_TRIGGERS>"
				+ "<TRIGGER TYPE=\"TARGET_PROXIMITY\"><TARGET>boss</TARGET><DISTANCE>50</DISTANCE><START_MUSIC>A</START_MUSIC><END_MUSIC>A_END</END_MUSIC></TRIGGER>"
				+ "<TRIGGER TYPE=\"TARGET_PROXIMITY\" CAN_BE_RETRIGGERED=\"1\"><TARGET>boss</TARGET><DISTANCE>50</DISTANCE><START_MUSIC>A</START_MUSIC><END_MUSIC>A_END</END_MUSIC></TRIGGER>"
				+ "<TRIGGER TYPE=\"TARGET_DEAD\"><TARGET>boss</TARGET><START_MUSIC>B</START_MUSIC><END_MUSIC>B_END</END_MUSIC></TRIGGER>"
				+ "<TRIGGER TYPE=\"TARGET_PROXIMITY\" TRIGGER_REGARDLESS_CURRENT=\"1\"><TARGET>boss</TARGET><DISTANCE>50</DISTANCE><START_MUSIC>A</START_MUSIC><END_MUSIC>A_END</END_MUSIC></TRIGGER>"
				+ "</MUSIC_TRIGGERS>";
			WriteMissionFiles(Mission(Group(music + Targets(Target("boss", 500, "REQUIRED=\"0\""), Target("guard")))));
			var script = Start();
			Press(script);
			// At x 460 the player is within the 50 distance of the boss at 500, so the proximity
			// triggers can fire.
			Player.Position = new Vector3(460, 0, 0);
			Frames(script, 2);
			MissionPeds()[0].Kill();
			Frames(script);

			// The expected cues are the start music, then A, then A_END and A again, then B when
			// the boss dies.
			Assert.Equal(new object[] { "CAR1_MISSION_START", "A", "A_END", "A", "B" }, Music());
		}

		[Fact]
		public void Loader_KeepsTheMissionsReadBeforeAFaultAndSkipsTheRestOfThatFile()
		{
			string good = Mission(Group(Targets(Target("boss"))));
			string unknownCharacter = "<MISSION><ELIGIBLE_CHARACTERS><C>NOBODY</C></ELIGIBLE_CHARACTERS><TARGET_GROUPS>" + Group(Targets(Target("boss"))) + "</TARGET_GROUPS></MISSION>";
			string noReward = Mission("<TARGET_GROUP WANTED_LEVEL_ON_COMPLETE=\"0\" SKIP_WANTED_ON_STEALTH=\"0\">" + Targets(Target("boss")) + "</TARGET_GROUP>");
			// The first file keeps one mission before the unknown character stops it; the second
			// keeps two before the missing reward does, giving 3.
			WriteMissionFiles(good + unknownCharacter + good, good + good + noReward + good);
			Start();

			Assert.Equal("Jobs. Hey Player, I have a 3 jobs for you, hit me up when you want to do something.", Texts().Last());
		}
	}
}
