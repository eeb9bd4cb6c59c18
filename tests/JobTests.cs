using System.Windows.Forms;
using GTA;
using Xunit;

namespace JavelinV.Tests
{
	/// <summary>One short test a job of shared/jobs.md, through JavelinV as the host drives it.</summary>
	public class JobTests : Host
	{
		[Fact]
		public void Settings_StartStopKeyComesFromTheIni()
		{
			WriteIni("START_STOP_KEY=l\n");
			WriteMissionFiles(Mission(Group(Targets(Target("boss")))));
			var script = Start();

			Press(script, Keys.K);
			Assert.Empty(MissionPeds());

			Press(script, Keys.L);
			Assert.Single(MissionPeds());
		}
	}
}
