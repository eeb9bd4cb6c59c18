/*
 * Gives each test a fresh copy of the static state that the stubs share: a new temporary folder
 * made the working directory, emptied world, native-call, notification and missing-model lists,
 * game time 0, cleared game flags and a new free-mode player at the origin. Tests write the ini
 * and mission XML with the helpers, create the script with Start, then drive it with Frames, Press
 * and Call, and read results back through MissionPeds, Texts and Music. Because all of this state
 * is static and shared, the assembly attribute runs tests one at a time.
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

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JavelinV.Tests
{
	/// <summary>
	/// Plays the host's part for a test: a fresh world, a temporary game folder holding
	/// scripts/JavelinV, a free-mode player at the origin, and the script's events.
	/// </summary>
	public abstract class Host
	{
		protected readonly string Folder;

		protected Host()
		{
			// Each test gets its own folder as the working directory, so the script's relative
			// paths such as scripts/JavelinV/JavelinV.ini resolve here and no file carries over
			// from another test.
			Folder = Path.Combine(Path.GetTempPath(), "JavelinV-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(Folder, "scripts", "JavelinV"));
			Environment.CurrentDirectory = Folder;
			World.Entities.Clear();
			World.Relations.Clear();
			World.VehicleClasses.Clear();
			Model.Missing.Clear();
			Function.Calls.Clear();
			UI.Notifications.Clear();
			Game.Notifications.Clear();
			Game.GameTime = 0;
			Game.MissionFlag = Game.IsLoading = Game.IsPaused = Game.IsScreenFadedOut = Game.IsScreenFadingIn = Game.IsScreenFadingOut = false;
			Game.Player = new Player { Character = NewPlayer("mp_m_freemode_01") };
		}

		protected static Ped NewPlayer(string model)
		{
			return new Ped(model, new Vector3(0, 0, 0)) { RelationshipGroup = Game.GenerateHash("PLAYER") };
		}

		protected static Ped Player
		{
			get { return Game.Player.Character; }
		}

		protected void WriteIni(string options)
		{
			File.WriteAllText(Path.Combine(Folder, "scripts", "JavelinV", "JavelinV.ini"), "[Options]\n" + options);
		}

		/// <summary>Writes each argument as a mission file, and the references to them.</summary>
		protected void WriteMissionFiles(params string[] missionFiles)
		{
			string references = "";
			for (int i = 0; i < missionFiles.Length; i++)
			{
				// Files are named by position (0.xml, 1.xml, and so on), and each reference uses
				// the same path relative to the working folder, which is where the script reads
				// them from.
				File.WriteAllText(Path.Combine(Folder, "scripts", "JavelinV", i + ".xml"), "<MISSIONS>" + missionFiles[i] + "</MISSIONS>");
				references += "<MISSION PATH=\"scripts/JavelinV/" + i + ".xml\"/>";
			}
			File.WriteAllText(Path.Combine(Folder, "scripts", "JavelinV", "JavelinVMissionReferences.xml"), "<REFERENCES>" + references + "</REFERENCES>");
		}

		protected static string Mission(params string[] groups)
		{
			return "<MISSION><TARGET_GROUPS>" + string.Concat(groups) + "</TARGET_GROUPS></MISSION>";
		}

		protected static string Group(string content, string attributes = "WANTED_LEVEL_ON_COMPLETE=\"2\" SKIP_WANTED_ON_STEALTH=\"1\"", string reward = "MONEY_MIN=\"1000\" MONEY_MAX=\"1001\" MONEY_STEP=\"1\"")
		{
			return "<TARGET_GROUP " + attributes + "><REWARD " + reward + "/>" + content + "</TARGET_GROUP>";
		}

		protected static string Targets(params string[] targets)
		{
			return "<TARGETS>" + string.Concat(targets) + "</TARGETS>";
		}

		protected static string Target(string id, int x = 500, string attributes = "", string content = "")
		{
			// Every target stands at (x, 0, 0) facing 90 with one model hash, so with the default
			// x of 500 it spawns 500 m from the player at the origin.
			return "<TARGET ID=\"" + id + "\" " + attributes + ">" + Locations(x) + "<MODEL_HASHES><MODEL HASH=\"-912318012\"/></MODEL_HASHES>" + content + "</TARGET>";
		}

		protected static string Locations(int x)
		{
			return "<LOCATIONS><LOCATION X=\"" + x + "\" Y=\"0\" Z=\"0\" ANGLE=\"90\"/></LOCATIONS>";
		}

		protected static string Messages(string element, params string[] delayedTexts)
		{
			// Each argument has the form delay:text, so "1000:First." becomes a MESSAGE with DELAY
			// 1000 and text "First."; any text after a second colon is dropped.
			return "<" + element + ">" + string.Concat(delayedTexts.Select(m => "<MESSAGE DELAY=\"" + m.Split(':')[0] + "\">" + m.Split(':')[1] + "</MESSAGE>")) + "</" + element + ">";
		}

		/// <summary>Creates the script as the host does and raises the first tick, which loads the missions.</summary>
		protected static JavelinV Start()
		{
			var script = new JavelinV();
			script.RaiseTick();
			return script;
		}

		/// <summary>Raises frames of 100 ms of game time each.</summary>
		protected static void Frames(JavelinV script, int count = 1)
		{
			for (int i = 0; i < count; i++)
			{
				Game.GameTime += 100;
				script.RaiseTick();
			}
		}

		protected static void Press(JavelinV script, Keys key = Keys.K)
		{
			script.RaiseKeyDown(key);
			script.RaiseKeyUp(key);
		}

		protected static void Call(JavelinV script)
		{
			// Ten 100 ms frames take game time 1000 ms past the moment of dialling; the phone test
			// shows this is enough for the contractor to answer, and that 999 ms is not.
			CustomiFruit.Dial("Contractor");
			Frames(script, 10);
		}

		protected static Ped[] MissionPeds()
		{
			// Only persistent peds count here, so a ped the test kills stays in the list until it
			// is marked as no longer needed.
			return World.Entities.OfType<Ped>().Where(p => p.IsPersistent).ToArray();
		}

		protected static string[] Texts()
		{
			return Game.Notifications.Select(n => n.Subject + " " + n.Text).ToArray();
		}

		protected static object[] Music()
		{
			return Function.Calls.Where(c => c.Hash == Hash.TRIGGER_MUSIC_EVENT).Select(c => c.Arguments[0]).ToArray();
		}
	}
}
