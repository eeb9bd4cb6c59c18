/*
 * Runs the JavelinV script end to end through the Host helpers. Each test writes an ini and
 * mission XML, starts the script, and drives it with key presses, phone dials, frames of game time
 * and changes to the player or targets. It then checks what the stubs recorded: persistent peds,
 * vehicles and pickups, phone texts, music events, native calls, money, wanted level and the saved
 * ini. Game time moves only through Frames, at 100 ms each, or by setting Game.GameTime directly,
 * so every delay asserted here can be counted in frames.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;
using iFruitAddon2;
using Xunit;

namespace JavelinV.Tests
{
	/// <summary>One short test a job of shared/jobs.md, through JavelinV as the host drives it.</summary>
	public class JobTests : Host
	{
		[Fact]
		public void Settings_StartStopKeyComesFromTheIni()
		{
			// The ini gives a lower-case "l", yet Keys.L starts the job while the default K does
			// nothing, as the two presses below show.
			WriteIni("START_STOP_KEY=l\n");
			WriteMissionFiles(Mission(Group(Targets(Target("boss")))));
			var script = Start();

			Press(script, Keys.K);
			Assert.Empty(MissionPeds());

			Press(script, Keys.L);
			Assert.Single(MissionPeds());
		}
	
		[Fact]
		public void LoadMissions_TheShippedFilesGiveThePlayerOneJob()
		{
			// Copies the mission files placed beside the test binary into the temporary game
			// folder. Start raises only the first tick, and that alone must send exactly one job
			// offer to the phone.
			foreach (var file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "scripts", "JavelinV")))
			{
				File.Copy(file, Path.Combine(Folder, "scripts", "JavelinV", Path.GetFileName(file)));
			}
			Start();

			Assert.Equal(new[] { "Job. Hey Player, I have a job for you, hit me up when you want to do it." }, Texts());
		}
	
		[Fact]
		public void PhoneContact_ContractorAnswersOnceItsDialTimeoutHasPassed()
		{
			var script = Start();
			CustomiFruit.Dial("Contractor");
			// At 999 ms after dialling nothing is answered yet. One more frame brings it to 1099
			// ms, and with no mission files written, the answer is the "Missions are not loaded!"
			// notice.
			Game.GameTime += 999;
			script.RaiseTick();
			Assert.Empty(UI.Notifications);

			Frames(script);
			Assert.Equal(new[] { "JavelinV: Missions are not loaded!" }, UI.Notifications);
		}

		[Fact]
		public void RelationshipGroups_AreCreatedWithTheirRelations()
		{
			// Constructing the script alone, with no tick, sets the relations. The stub stores
			// each relation in both directions, so the order of the pair in these lookups does not
			// matter.
			new JavelinV();

			Assert.Equal(Relationship.Pedestrians, World.Relations[Tuple.Create(Player.RelationshipGroup, JavelinV.CLUELESS_TARGET_RELATIONSHIP_GROUP)]);
			Assert.Equal(Relationship.Dislike, World.Relations[Tuple.Create(JavelinV.DEFEND_TARGET_RELATIONSHIP_GROUP, JavelinV.AWARE_TARGET_RELATIONSHIP_GROUP)]);
			Assert.Equal(Relationship.Respect, World.Relations[Tuple.Create(Game.GenerateHash("ARMY"), JavelinV.HOSTILE_BODYGUARD_RELATIONSHIP_GROUP)]);
			Assert.Equal(6, new[] { JavelinV.HOSTILE_TARGET_RELATIONSHIP_GROUP, JavelinV.AWARE_TARGET_RELATIONSHIP_GROUP, JavelinV.CLUELESS_TARGET_RELATIONSHIP_GROUP,
				JavelinV.HOSTILE_BODYGUARD_RELATIONSHIP_GROUP, JavelinV.CLUELESS_BODYGUARD_RELATIONSHIP_GROUP, JavelinV.DEFEND_TARGET_RELATIONSHIP_GROUP }.Distinct().Count());
		}

		[Fact]
		public void KeyUp_StartsAJobAndCancelsIt()
		{
			WriteMissionFiles(Mission(Group(Targets(Target("boss")))));
			var script = Start();

			// The first K press spawns exactly one persistent ped. The second press cancels the
			// job: that ped is released and CAR1_MISSION_FAIL is the last music event.
			Press(script);
			var boss = Assert.Single(MissionPeds());

			Press(script);
			Assert.True(boss.IsNoLongerNeeded);
			Assert.Equal("CAR1_MISSION_FAIL", Music().Last());
		}

		[Fact]
		public void Phone_StartsAJobAndCancelsIt()
		{
			WriteMissionFiles(Mission(Group(Targets(Target("boss", 300)))));
			var script = Start();

			// Each Call dials the contractor and runs 10 frames. The phone must be closed again
			// after both the start and the cancel.
			Call(script);
			var boss = Assert.Single(MissionPeds());
			Assert.False(CustomiFruit.IsOpen);

			Call(script);
			Assert.True(boss.IsNoLongerNeeded);
			Assert.False(CustomiFruit.IsOpen);
		}

		[Fact]
		public void TargetGroup_IsBuiltFromItsBlueprint()
		{
			// The vehicle is at x 520, and the pickups are at x 510 near the boss at 500.
			// ACCURACY_MIN 30 with MAX 31 is expected to give exactly 30. The pickup hash
			// 3000000000 is above int.MaxValue, so unchecked it wraps to 3000000000 − 4294967296 =
			// −1294967296, and that is the model the test expects.
			string vehicles = "<VEHICLES><VEHICLE ID=\"car\" REQUIRED=\"1\" MARKED_ON_MAP=\"1\">" + Locations(520) + "<MODEL_HASHES><MODEL HASH=\"-1216765807\"/></MODEL_HASHES></VEHICLE></VEHICLES>";
			string boss = Target("boss", 500, "PLAYER_RELATIONSHIP=\"AWARE\" ACCURACY_MIN=\"30\" ACCURACY_MAX=\"31\" CRUISE_VEHICLE_ID=\"car\" START_IN_VEHICLE=\"1\" IS_DRIVER=\"1\"",
				"<WEAPONS><WEAPON HASH=\"453432689\"/></WEAPONS>");
			string pickups = "<PICKUPS><PICKUP MARKED_ON_MAP=\"1\" REQUIRED=\"0\">" + Locations(510) + "<MODEL HASH=\"289396019\"/></PICKUP>"
				+ "<PICKUP MARKED_ON_MAP=\"0\" REQUIRED=\"0\">" + Locations(510) + "<MODEL HASH=\"3000000000\"/></PICKUP></PICKUPS>";
			WriteMissionFiles(Mission(Group(vehicles + Targets(boss) + pickups)));
			var script = Start();
			Press(script);

			var ped = Assert.Single(MissionPeds());
			var car = World.Entities.OfType<Vehicle>().Single();
			Assert.Equal(new Model(-912318012), ped.Model);
			Assert.Equal(90f, ped.Heading);
			Assert.Equal((WeaponHash)453432689, ped.Weapons.Current.Hash);
			Assert.Equal(30, ped.Accuracy);
			Assert.Equal(JavelinV.AWARE_TARGET_RELATIONSHIP_GROUP, ped.RelationshipGroup);
			Assert.Equal((BlipColor)51, ped.CurrentBlip.Color);
			Assert.Same(car, ped.CurrentVehicle);
			Assert.Equal(VehicleSeat.Driver, ped.Seat);
			Assert.Equal("CruiseWithVehicle", ped.TaskLog.Last());
			Assert.Equal(new Model(-1216765807), car.Model);
			Assert.Equal(BlipColor.Red, car.CurrentBlip.Color);
			var pickupsMade = World.Entities.OfType<Prop>().ToArray();
			Assert.Equal(new[] { new Model(289396019), new Model(unchecked((int)3000000000)) }, pickupsMade.Select(p => p.Model));
			Assert.Equal(BlipColor.Blue, pickupsMade[0].CurrentBlip.Color);
		}

		[Fact]
		public void TargetGroup_AVehicleOrPickupWhoseModelNeverLoadsDoesNotHoldUpTheStart()
		{
			// Marking both models as missing means Request never loads them. Pressing K runs on
			// another thread with a 10 s limit, so a start that waits forever fails the test
			// instead of hanging it. The boss must still spawn.
			Model.Missing.UnionWith(new[] { -1216765807, 289396019 });
			string vehicles = "<VEHICLES><VEHICLE ID=\"car\">" + Locations(520) + "<MODEL_HASHES><MODEL HASH=\"-1216765807\"/></MODEL_HASHES></VEHICLE></VEHICLES>";
			string pickups = "<PICKUPS><PICKUP MARKED_ON_MAP=\"0\" REQUIRED=\"0\">" + Locations(510) + "<MODEL HASH=\"289396019\"/></PICKUP></PICKUPS>";
			WriteMissionFiles(Mission(Group(vehicles + Targets(Target("boss")) + pickups)));
			var script = Start();

			Assert.True(System.Threading.Tasks.Task.Run(() => Press(script)).Wait(10000));
			Assert.Single(MissionPeds());
		}

		[Fact]
		public void TargetGroup_APilotInHisOwnPlaneFliesIt()
		{
			// Registering the model as a plane makes CreateVehicle give it VehicleClass.Planes.
			// The pilot must then get TASK_PLANE_MISSION instead of CruiseWithVehicle, with its
			// last two arguments being MAX_FLY_Z 900 and then MIN_FLY_Z 300.
			World.VehicleClasses[-1216765807] = VehicleClass.Planes;
			string vehicles = "<VEHICLES><VEHICLE ID=\"plane\">" + Locations(520) + "<MODEL_HASHES><MODEL HASH=\"-1216765807\"/></MODEL_HASHES></VEHICLE></VEHICLES>";
			WriteMissionFiles(Mission(Group(vehicles + Targets(Target("pilot", 500, "CRUISE_VEHICLE_ID=\"plane\" START_IN_VEHICLE=\"1\" IS_DRIVER=\"1\" MIN_FLY_Z=\"300\" MAX_FLY_Z=\"900\"")))));
			Press(Start());

			var pilot = Assert.Single(MissionPeds());
			var flight = Function.Calls.Single(c => c.Hash == Hash.TASK_PLANE_MISSION).Arguments;
			Assert.Same(pilot, flight[0]);
			Assert.Same(World.Entities.OfType<Vehicle>().Single(), flight[1]);
			Assert.Equal(new object[] { 900f, 300f }, flight.Skip(11));
			Assert.DoesNotContain("CruiseWithVehicle", pilot.TaskLog);
		}

		[Fact]
		public void Groups_CompleteInTurnAndThenTheMission()
		{
			// The first group sets SKIP_WANTED_ON_STEALTH to 0, so the wanted level of 2 applies
			// even to a quiet kill. Each group's reward of MONEY_MIN 1000, MAX 1001 and STEP 1
			// yields 1000, so two groups total 2000. The second group's target spawns only after
			// the first group dies, at x 450.
			string first = Group(Targets(Target("first")) + Messages("ON_GROUP_KILLED_MESSAGES", "0:First down."), "WANTED_LEVEL_ON_COMPLETE=\"2\" SKIP_WANTED_ON_STEALTH=\"0\"");
			WriteMissionFiles(Mission(first, Group(Targets(Target("second", 450)))));
			var script = Start();
			Press(script);

			MissionPeds()[0].Kill();
			Frames(script);
			Assert.Equal(1000, Game.Player.Money);
			Assert.Equal(2, Game.Player.WantedLevel);
			var second = MissionPeds().Single(p => p.IsAlive);
			Assert.Equal(450f, second.Position.X);

			second.Kill();
			Frames(script);
			Assert.Equal(2000, Game.Player.Money);
			Assert.True(second.IsNoLongerNeeded);
			Assert.Equal(new object[] { "CAR1_MISSION_START", "CAR1_MISSION_FAIL" }, Music());
			Assert.Contains("Job First down.", Texts());
		}

		[Fact]
		public void DefendTargetDeath_FailsTheMission()
		{
			string failed = Messages("ON_GROUP_FAILED_MESSAGES", "0:You let him die.");
			// The client is marked DEFEND_REQUIRED. One frame after the start, controls are being
			// disabled. MissionPeds keeps creation order, so [0] is the boss and [1] is the
			// client. Killing the client fails the whole mission within two frames.
			WriteMissionFiles(Mission(Group(Targets(Target("boss"), Target("client", 510, "DEFEND_REQUIRED=\"1\"")) + failed)));
			var script = Start();
			Press(script);
			Frames(script);
			Assert.Contains(Function.Calls, c => c.Hash == Hash.DISABLE_CONTROL_ACTION);

			var boss = MissionPeds()[0];
			MissionPeds()[1].Kill();
			Frames(script, 2);
			Assert.True(boss.IsNoLongerNeeded);
			Assert.Equal("CAR1_MISSION_FAIL", Music().Last());
			Assert.Equal("Job You let him die.", Texts().Last());
		}

		[Fact]
		public void Messages_AppearEachAfterItsDelay()
		{
			// The press happens at game time 0. Nine frames reach 900 ms with no text yet, and the
			// tenth, at 1000 ms, shows "First.". "Second." appears only 20 frames later, at 3000
			// ms, so its delay of 2000 counts from the first message, not from the start.
			WriteMissionFiles(Mission(Group(Targets(Target("boss")) + Messages("ON_GROUP_START_MESSAGES", "1000:First.", "2000:Second."))));
			var script = Start();
			Press(script);

			Frames(script, 9);
			Assert.DoesNotContain("Job First.", Texts());
			Frames(script);
			Assert.Equal("Job First.", Texts().Last());
			Frames(script, 19);
			Assert.Equal("Job First.", Texts().Last());
			Frames(script);
			Assert.Equal("Job Second.", Texts().Last());
		}

		[Fact]
		public void ProximityMusic_StartsWhenThePlayerComesNear()
		{
			// The trigger distance is 50 and the boss is at x 500. The player at the origin is 500
			// away, so only the start music plays. At x 460 the player is 40 away, and the next
			// frame triggers NEAR.
			string music = "<MUSIC_TRIGGERS><TRIGGER TYPE=\"TARGET_PROXIMITY\"><TARGET>boss</TARGET><DISTANCE>50</DISTANCE><START_MUSIC>NEAR</START_MUSIC><END_MUSIC>NEAR_END</END_MUSIC></TRIGGER></MUSIC_TRIGGERS>";
			WriteMissionFiles(Mission(Group(music + Targets(Target("boss")))));
			var script = Start();
			Press(script);
			Frames(script);
			Assert.Equal(new object[] { "CAR1_MISSION_START" }, Music());

			Player.Position = new Vector3(460, 0, 0);
			Frames(script);
			Assert.Equal(new object[] { "CAR1_MISSION_START", "NEAR" }, Music());
		}

		[Fact]
		public void ArmedPlayerNearby_MakesAnArmedTargetFightAndEndsTheStealth()
		{
			// With a weapon out and standing 10 m from the armed boss, the player draws him into
			// combat within one frame. Because the fight ends the stealth, killing the boss later
			// brings wanted level 2, even though the default group skips the wanted level on
			// stealth.
			WriteMissionFiles(Mission(Group(Targets(Target("boss", 500, "", "<WEAPONS><WEAPON HASH=\"453432689\"/></WEAPONS>")))));
			var script = Start();
			Press(script);
			var boss = MissionPeds()[0];

			Player.Weapons.Give(WeaponHash.Minigun, 100, true, true);
			Player.Position = new Vector3(490, 0, 0);
			Frames(script);
			Assert.True(boss.IsInCombatAgainst(Player));

			Frames(script);
			boss.Kill();
			Frames(script);
			Assert.Equal(2, Game.Player.WantedLevel);
		}

		[Fact]
		public void StoryCharacter_UnlocksAfterAMinigunRampageAndTheUnlockIsSaved()
		{
			// The rampage frame runs with MissionFlag set, and the next frame puts the player high
			// up at z 110. Neither frame sends the opportunity; only the frame at (300, 0, 0)
			// does. Skip(1) passes over the job offer sent at start. The unlock is written to the
			// ini, so a second Start with the same player_zero character can take a job.
			WriteIni("COOLDOWN=120000\n");
			WriteMissionFiles(Mission(Group(Targets(Target("boss")))));
			Game.Player.Character = NewPlayer("player_zero");
			var script = Start();
			Player.Weapons.Give(WeaponHash.Minigun, 100, true, true);
			Player.IsShooting = true;
			Player.Position = new Vector3(13.6702f, -1097.184f, 29.8347f);
			Game.MissionFlag = true;
			Frames(script);
			Game.MissionFlag = false;
			Player.Position = new Vector3(13.6702f, -1097.184f, 110f);
			Frames(script);
			Assert.DoesNotContain(Game.Notifications, n => n.Subject == "Opportunity");

			Player.Position = new Vector3(300, 0, 0);
			Frames(script);
			Assert.Equal(new[] { "Unknown", "Opportunity" }, Game.Notifications.Skip(1).Select(n => n.Subject));
			Assert.Contains("unlockedmichael=True", File.ReadAllText(Path.Combine(Folder, "scripts", "JavelinV", "JavelinV.ini")));

			Press(Start());
			Assert.Single(MissionPeds());
		}

		[Fact]
		public void DebugNotices_AppearOnlyWhenSetInTheIni()
		{
			// UI.Notifications is not cleared between the two Starts. The debug notices must come
			// only from the second script, which reads DEBUG and XML_DEBUG from the new ini.
			WriteMissionFiles(Mission(Group(Targets(Target("boss")))));
			Start();
			Assert.Empty(UI.Notifications);

			WriteIni("DEBUG=true\nXML_DEBUG=true\n");
			Start();
			Assert.Contains("JavelinV: Debug ON", UI.Notifications);
			Assert.Contains("LoadMission", UI.Notifications);
		}
	}
}
