/*
 * Checks that a target's armour, its task list and the start music reach the running mission: the
 * XML is written, the script started and the key pressed, then the spawned peds and the music cues
 * are asserted.
 */
using System.Linq;
using Xunit;

namespace JavelinV.Tests
{
	/// <summary>Parts of a mission that were written but not joined: task sequences, armour, start music.</summary>
	public class JoinedPartsTests : Host
	{
		[Fact]
		public void Target_GetsItsArmourAndPerformsItsTasks()
		{
			string tasks = "<TASKS><TASK TYPE=\"RUN_TO\"><LOCATION X=\"600\" Y=\"10\" Z=\"55\"/></TASK><TASK TYPE=\"wait\"><WAIT DURATION=\"2000\"/></TASK>"
				+ "<TASK TYPE=\"JUMP\"/><TASK TYPE=\"GUARD\"/><TASK TYPE=\"CHAT_TO\"><TASK_TARGET ID=\"guard\"/></TASK><TASK TYPE=\"FIGHT_AGAINST\"><TASK_TARGET ID=\"guard\"/></TASK></TASKS>";
			WriteMissionFiles(Mission(Group(Targets(Target("boss", 500, "ARMOR=\"50\"", tasks), Target("guard")))));
			var script = Start();
			Press(script);

			var boss = MissionPeds()[0];
			Assert.Equal(50, boss.Armor);
			// Only the last five log entries are compared, and they expect Z 55 to come back as 0,
			// the lowercase wait to still run, and GUARD to add no entry.
			Assert.Equal(new[] { "RunTo (600, 10, 0)", "Wait 2000", "Jump", "ChatTo", "FightAgainst" }, boss.TaskLog.Skip(boss.TaskLog.Count - 5));
			Assert.True(boss.IsInCombatAgainst(MissionPeds()[1]));
		}

		[Fact]
		public void MissionStart_PlaysTheStartMusic()
		{
			WriteMissionFiles(Mission(Group(Targets(Target("boss")))));
			var script = Start();
			Press(script);

			Assert.Equal(new object[] { "CAR1_MISSION_START" }, Music());
		}
	}
}
