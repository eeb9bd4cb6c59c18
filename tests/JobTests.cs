using System;
using System.IO;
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
	
		[Fact]
		public void LoadMissions_TheShippedFilesGiveThePlayerOneJob()
		{
			foreach (var file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "scripts", "JavelinV")))
			{
				File.Copy(file, Path.Combine(Folder, "scripts", "JavelinV", Path.GetFileName(file)));
			}
			Start();

			Assert.Equal(new[] { "Job. Hey Player, I have a job for you, hit me up when you want to do it." }, Texts());
		}
	}
}
