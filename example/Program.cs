// Does the host's part and no more: sets up the player, creates the script, raises its Tick every
// frame while game time passes, turns each line of standard input into a key press ("K") or a call
// to a phone contact ("call Contractor"), and prints what the stand-ins record.
using System;
using System.Linq;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;
using iFruitAddon2;

namespace JavelinV.Example
{
	static class Program
	{
		static int _notifications, _notices, _calls, _entities;

		static void Main(string[] args)
		{
			// The game's folder, which holds scripts/, is the working directory.
			Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
			Game.Player.Character = new Ped(args.Length > 0 ? args[0] : "mp_m_freemode_01", new Vector3(200, -1000, 30)) { RelationshipGroup = Game.GenerateHash("PLAYER") };
			var script = new JavelinV();
			Frames(script, 10);

			string line;
			while ((line = Console.ReadLine()) != null)
			{
				line = line.Trim();
				Keys key;
				if (line.StartsWith("call "))
				{
					CustomiFruit.Dial(line.Substring(5));
				}
				else if (Enum.TryParse(line, true, out key))
				{
					script.RaiseKeyDown(key);
					script.RaiseKeyUp(key);
				}
				Frames(script, 50);
			}
		}

		/// <summary>Frames of 100 ms of game time each.</summary>
		static void Frames(JavelinV script, int count)
		{
			for (int i = 0; i < count; i++)
			{
				Game.GameTime += 100;
				script.RaiseTick();
				Print();
			}
		}

		static void Print()
		{
			string time = (Game.GameTime / 1000.0).ToString("0.0s ", System.Globalization.CultureInfo.InvariantCulture);
			foreach (var n in Game.Notifications.Skip(_notifications))
			{
				Console.WriteLine(time + "phone: " + n.Sender + " | " + n.Subject + " | " + n.Text);
			}
			foreach (var notice in UI.Notifications.Skip(_notices))
			{
				Console.WriteLine(time + "notice: " + notice);
			}
			foreach (var call in Function.Calls.Skip(_calls).Where(c => c.Hash == Hash.TRIGGER_MUSIC_EVENT))
			{
				Console.WriteLine(time + "music: " + call.Arguments[0]);
			}
			foreach (var entity in World.Entities.Skip(_entities))
			{
				string kind = entity is Ped ? "ped" : entity is Vehicle ? "vehicle" : "pickup";
				Console.WriteLine(time + "world: " + kind + " " + entity.Model.Hash + " at " + entity.Position);
			}
			_notifications = Game.Notifications.Count;
			_notices = UI.Notifications.Count;
			_calls = Function.Calls.Count;
			_entities = World.Entities.Count;
		}
	}
}
