// Stand-in for the game and its script runner: a plain in-memory world, not the engine.
// It holds only the members that src/ calls, plus a few host-side entry points (raising a
// script's events, letting game time pass, killing, deleting and damaging entities, and lists
// of what the world holds and what the script asked of it) for example/ and tests/.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using GTA.Math;
using GTA.Native;

namespace GTA.Math
{
	public struct Vector3
	{
		public float X, Y, Z;

		public Vector3(float x, float y, float z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public float DistanceTo(Vector3 other)
		{
			float dx = X - other.X, dy = Y - other.Y, dz = Z - other.Z;
			return (float)System.Math.Sqrt(dx * dx + dy * dy + dz * dz);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", X, Y, Z);
		}
	}
}

namespace GTA.Native
{
	public enum Hash : ulong
	{
		_SET_NOTIFICATION_TEXT_ENTRY = 0x202709F4C58A0424,
		_DRAW_NOTIFICATION = 0x2ED7843F8F801023,
		TRIGGER_MUSIC_EVENT = 0x706D57B0F50DA710,
		DISABLE_CONTROL_ACTION = 0xFE99B66D079CF6BC,
		HAS_ENTITY_CLEAR_LOS_TO_ENTITY = 0xFCDFF7B72D23A1AC,
		HAS_ENTITY_CLEAR_LOS_TO_ENTITY_IN_FRONT = 0x0267D00AF114F17A,
		SET_PED_COMBAT_MOVEMENT = 0x4D9CA1009AFBD057,
		SET_PED_COMBAT_RANGE = 0x3C606747B23E497B,
		SET_PED_KEEP_TASK = 0x971D38760FBC02EF,
		SET_ENTITY_AS_MISSION_ENTITY = 0xAD738C3085FE7E11,
		TASK_PLANE_MISSION = 0x23703CD154E83B88
	}

	// Weapon hashes are the game's hash of the weapon name, as for models.
	public enum WeaponHash : uint
	{
		Unarmed = 2725352035, // WEAPON_UNARMED
		Minigun = 1119849093 // WEAPON_MINIGUN
	}

	public enum PedHash : uint
	{
	}

	public enum VehicleHash : uint
	{
	}

	public class InputArgument
	{
		public readonly object Value;

		InputArgument(object value)
		{
			Value = value;
		}

		public static implicit operator InputArgument(int value) { return new InputArgument(value); }
		public static implicit operator InputArgument(float value) { return new InputArgument(value); }
		public static implicit operator InputArgument(double value) { return new InputArgument(value); }
		public static implicit operator InputArgument(bool value) { return new InputArgument(value); }
		public static implicit operator InputArgument(string value) { return new InputArgument(value); }
		public static implicit operator InputArgument(Entity value) { return new InputArgument(value); }
	}

	public class NativeCall
	{
		public Hash Hash;
		public object[] Arguments;
	}

	public static class Function
	{
		// Host side: every native call the script made, in order.
		public static readonly List<NativeCall> Calls = new List<NativeCall>();

		static readonly StringBuilder _notificationText = new StringBuilder();
		static string _notificationSender, _notificationSubject;

		public static void Call(Hash hash, params InputArgument[] arguments)
		{
			Call<object>(hash, arguments);
		}

		/// <summary>
		/// Unlike the real Function.Call, which runs the native in the game, this one only records
		/// the call in Calls and fakes the notification and line-of-sight natives. Every other
		/// hash, such as TASK_PLANE_MISSION or DISABLE_CONTROL_ACTION, has no effect beyond that
		/// record and returns default(T).
		/// </summary>
		public static T Call<T>(Hash hash, params InputArgument[] arguments)
		{
			object[] values = arguments.Select(a => a.Value).ToArray();
			Calls.Add(new NativeCall { Hash = hash, Arguments = values });
			switch ((ulong)hash)
			{
				case (ulong)Hash._SET_NOTIFICATION_TEXT_ENTRY:
					_notificationText.Clear();
					_notificationSender = _notificationSubject = null;
					break;
				case 0x5F68520888E69014: // adds a text component to the pending notification
					_notificationText.Append(values[0]);
					break;
				case 0x1CCD9A37359072CF: // sets the pending notification's picture, sender and subject
					_notificationSender = (string)values[4];
					_notificationSubject = (string)values[5];
					break;
				case (ulong)Hash._DRAW_NOTIFICATION:
					Game.Notifications.Add(new Notification { Sender = _notificationSender, Subject = _notificationSubject, Text = _notificationText.ToString() });
					break;
				case (ulong)Hash.HAS_ENTITY_CLEAR_LOS_TO_ENTITY:
				case (ulong)Hash.HAS_ENTITY_CLEAR_LOS_TO_ENTITY_IN_FRONT:
					// An empty world blocks no line of sight.
					return (T)(object)(Entity.Exists(values[0] as Entity) && Entity.Exists(values[1] as Entity));
			}
			return default(T);
		}
	}
}

namespace GTA
{
	public class Notification
	{
		public string Sender, Subject, Text;
	}

	public abstract class Script
	{
		public event EventHandler Tick;
		public event KeyEventHandler KeyDown;
		public event KeyEventHandler KeyUp;

		/// <summary>
		/// In the game, Wait suspends the script while frames pass. Here it returns at once after
		/// adding ms to GameTime, and no frame runs in between.
		/// </summary>
		public static void Wait(int ms)
		{
			Game.GameTime += ms;
		}

		// Host side: the script runner raises these.
		public void RaiseTick()
		{
			Tick?.Invoke(this, EventArgs.Empty);
		}

		public void RaiseKeyDown(Keys key)
		{
			KeyDown?.Invoke(this, new KeyEventArgs(key));
		}

		public void RaiseKeyUp(Keys key)
		{
			KeyUp?.Invoke(this, new KeyEventArgs(key));
		}
	}

	public static class UI
	{
		public static readonly List<string> Notifications = new List<string>();

		public static void Notify(string message)
		{
			Notifications.Add(message);
		}
	}

	public class Player
	{
		public Ped Character { get; set; }
		public int Money { get; set; }
		public int WantedLevel { get; set; }
		public bool IsPlaying { get; set; } = true;
		public bool CanStartMission { get; set; } = true;
	}

	public static class Game
	{
		public static Player Player { get; set; } = new Player();
		public static int GameTime { get; set; }
		public static bool IsLoading { get; set; }
		public static bool IsPaused { get; set; }
		public static bool IsScreenFadedOut { get; set; }
		public static bool IsScreenFadingIn { get; set; }
		public static bool IsScreenFadingOut { get; set; }
		public static bool MissionFlag { get; set; }

		// Host side: the phone notifications drawn so far.
		public static readonly List<Notification> Notifications = new List<Notification>();

		// Jenkins one-at-a-time hash of the lower-cased name.
		public static int GenerateHash(string name)
		{
			uint hash = 0;
			foreach (byte c in Encoding.UTF8.GetBytes(name.ToLowerInvariant()))
			{
				hash += c;
				hash += hash << 10;
				hash ^= hash >> 6;
			}
			hash += hash << 3;
			hash ^= hash >> 11;
			hash += hash << 15;
			return unchecked((int)hash);
		}
	}

	public struct Model
	{
		static readonly HashSet<int> _loaded = new HashSet<int>();
		// Host side: models the game does not have; a request never loads them.
		public static readonly HashSet<int> Missing = new HashSet<int>();

		public int Hash { get; }

		public Model(int hash)
		{
			Hash = hash;
		}

		public Model(string name) : this(Game.GenerateHash(name))
		{
		}

		public Model(PedHash hash) : this(unchecked((int)hash))
		{
		}

		public Model(VehicleHash hash) : this(unchecked((int)hash))
		{
		}

		public bool IsLoaded
		{
			get { return _loaded.Contains(Hash); }
		}

		/// <summary>
		/// In the game a requested model loads over later frames. Here it is loaded at once, or
		/// never if its hash is in Missing.
		/// </summary>
		public void Request()
		{
			if (!Missing.Contains(Hash))
			{
				_loaded.Add(Hash);
			}
		}

		public void MarkAsNoLongerNeeded()
		{
			_loaded.Remove(Hash);
		}

		public static implicit operator Model(string name) { return new Model(name); }
		public static bool operator ==(Model left, Model right) { return left.Hash == right.Hash; }
		public static bool operator !=(Model left, Model right) { return left.Hash != right.Hash; }
		public override bool Equals(object obj) { return obj is Model && ((Model)obj).Hash == Hash; }
		public override int GetHashCode() { return Hash; }
	}

	public enum Relationship
	{
		Respect = 1,
		Dislike = 4,
		Pedestrians = 255
	}

	public enum BlipColor
	{
		Red = 1,
		Green = 2,
		Blue = 3,
		Yellow = 5
	}

	public enum PickupType
	{
		CustomScript
	}

	public enum VehicleSeat
	{
		Driver = -1,
		Passenger = 0
	}

	public enum VehicleClass
	{
		Compacts = 0,
		Planes = 16
	}

	public class Blip
	{
		bool _exists;

		internal Blip(bool exists)
		{
			_exists = exists;
		}

		public BlipColor Color { get; set; }
		public float Scale { get; set; }
		public bool ShowRoute { get; set; }
		public int Alpha { get; set; } = 255;

		public bool Exists()
		{
			return _exists;
		}

		public void Remove()
		{
			_exists = false;
		}
	}

	public abstract class Entity
	{
		Blip _blip;
		bool _deleted;
		readonly List<Entity> _damagedBy = new List<Entity>();

		protected Entity(Model model, Vector3 position, float heading)
		{
			Model = model;
			Position = position;
			Heading = heading;
		}

		public Model Model { get; }
		public Vector3 Position { get; set; }
		public float Heading { get; set; }
		public Vector3 Rotation { get; set; }
		public bool IsPersistent { get; set; }
		public bool IsDead { get; private set; }
		// Host side: set once the script hands the entity back to the game.
		public bool IsNoLongerNeeded { get; private set; }

		public bool IsAlive
		{
			get { return Exists() && !IsDead; }
		}

		// Never null: an entity without a blip answers one that does not exist.
		public Blip CurrentBlip
		{
			get { return _blip != null && _blip.Exists() ? _blip : new Blip(false); }
		}

		public Blip AddBlip()
		{
			return _blip = new Blip(true);
		}

		public bool Exists()
		{
			return !_deleted;
		}

		public static bool Exists(Entity entity)
		{
			return entity != null && entity.Exists();
		}

		public bool HasBeenDamagedBy(Entity entity)
		{
			return _damagedBy.Contains(entity);
		}

		public bool IsInRangeOf(Vector3 position, float range)
		{
			return Position.DistanceTo(position) < range;
		}

		public void MarkAsNoLongerNeeded()
		{
			IsPersistent = false;
			IsNoLongerNeeded = true;
		}

		// Host side
		public void Kill()
		{
			IsDead = true;
		}

		public void Delete()
		{
			_deleted = true;
		}

		public void DamageBy(Entity attacker)
		{
			_damagedBy.Add(attacker);
		}
	}

	public class Weapon
	{
		public WeaponHash Hash { get; internal set; }
	}

	public class WeaponCollection
	{
		readonly List<Weapon> _weapons = new List<Weapon>();

		public Weapon Current { get; private set; } = new Weapon { Hash = WeaponHash.Unarmed };

		/// <summary>
		/// The game picks a ped's best weapon by its own ranking. This stub returns the weapon
		/// given last, or null if none was given.
		/// </summary>
		public Weapon BestWeapon
		{
			get { return _weapons.LastOrDefault(); }
		}

		/// <summary>
		/// ammo, equipNow and isAmmoLoaded are ignored here, so the given weapon always becomes
		/// Current. The game equips it only when equipNow is true.
		/// </summary>
		public void Give(WeaponHash hash, int ammo, bool equipNow, bool isAmmoLoaded)
		{
			Current = new Weapon { Hash = hash };
			_weapons.Add(Current);
		}
	}

	public class Ped : Entity
	{
		public Ped(Model model, Vector3 position, float heading = 0f) : base(model, position, heading)
		{
			Task = new Tasks(this);
		}

		public int RelationshipGroup { get; set; }
		public int Accuracy { get; set; }
		public int Armor { get; set; }
		public bool IsEnemy { get; set; }
		public bool CanSwitchWeapons { get; set; }
		public bool AlwaysKeepTask { get; set; }
		public bool IsShooting { get; set; }
		public bool IsFleeing { get; internal set; }
		public Ped CombatTarget { get; internal set; }
		public Vehicle CurrentVehicle { get; private set; }
		public VehicleSeat Seat { get; private set; }
		public WeaponCollection Weapons { get; } = new WeaponCollection();
		public Tasks Task { get; }
		// Host side: each task the ped was given, in order.
		public readonly List<string> TaskLog = new List<string>();

		public bool IsInCombat
		{
			get { return CombatTarget != null; }
		}

		public bool IsOnFoot
		{
			get { return CurrentVehicle == null; }
		}

		public bool IsInCombatAgainst(Ped target)
		{
			return CombatTarget == target;
		}

		public bool IsInVehicle()
		{
			return CurrentVehicle != null;
		}

		public void SetIntoVehicle(Vehicle vehicle, VehicleSeat seat)
		{
			CurrentVehicle = vehicle;
			Seat = seat;
			Position = vehicle.Position;
		}
	}

	public class Vehicle : Entity
	{
		public Vehicle(Model model, Vector3 position, float heading) : base(model, position, heading)
		{
		}

		public VehicleClass ClassType { get; set; }
		public bool IsStolen { get; set; }
	}

	public class Prop : Entity
	{
		public Prop(Model model, Vector3 position) : base(model, position, 0f)
		{
		}
	}

	// A ped's tasks; a TaskSequence's AddTask holds its steps until a ped performs the sequence.
	public class Tasks
	{
		readonly Ped _ped;
		internal readonly List<Action<Ped>> Steps = new List<Action<Ped>>();

		internal Tasks(Ped ped)
		{
			_ped = ped;
		}

		void Give(string task, Action<Ped> effect = null)
		{
			Action<Ped> step = ped =>
			{
				ped.TaskLog.Add(task);
				ped.CombatTarget = null;
				ped.IsFleeing = false;
				effect?.Invoke(ped);
			};
			if (_ped != null)
			{
				step(_ped);
			}
			else
			{
				Steps.Add(step);
			}
		}

		public void StandStill(int duration) { Give("StandStill"); }
		public void LookAt(Vector3 position) { Give("LookAt"); }
		public void WanderAround() { Give("WanderAround"); }
		public void UseMobilePhone() { Give("UseMobilePhone"); }
		public void ChatTo(Ped ped) { Give("ChatTo"); }
		public void RunTo(Vector3 position) { Give("RunTo " + position); }
		public void Wait(int duration) { Give("Wait " + duration); }
		public void Jump() { Give("Jump"); }
		public void CruiseWithVehicle(Vehicle vehicle, float speed, int drivingStyle) { Give("CruiseWithVehicle"); }
		public void FightAgainst(Ped target) { Give("FightAgainst", ped => ped.CombatTarget = target); }
		public void FleeFrom(Ped ped) { Give("FleeFrom", p => p.IsFleeing = true); }

		public void PerformSequence(TaskSequence sequence)
		{
			foreach (var step in sequence.AddTask.Steps)
			{
				step(_ped);
			}
		}
	}

	public class TaskSequence : IDisposable
	{
		public Tasks AddTask { get; } = new Tasks(null);

		/// <summary>
		/// Close and Dispose are empty here, whereas in the game they close and clear the native
		/// sequence. The steps stay in AddTask.Steps, and PerformSequence runs all of them at once.
		/// </summary>
		public void Close()
		{
		}

		public void Dispose()
		{
		}
	}

	public static class World
	{
		// Host side: every entity created, and the relations between groups.
		public static readonly List<Entity> Entities = new List<Entity>();
		public static readonly Dictionary<Tuple<int, int>, Relationship> Relations = new Dictionary<Tuple<int, int>, Relationship>();

		public static int AddRelationshipGroup(string name)
		{
			return Game.GenerateHash(name);
		}

		public static void SetRelationshipBetweenGroups(Relationship relationship, int group1, int group2)
		{
			Relations[Tuple.Create(group1, group2)] = relationship;
			Relations[Tuple.Create(group2, group1)] = relationship;
		}

		public static float GetDistance(Vector3 origin, Vector3 destination)
		{
			return origin.DistanceTo(destination);
		}

		// The ground is flat, at height 0.
		public static float GetGroundHeight(Vector3 position)
		{
			return 0f;
		}

		public static Ped CreatePed(Model model, Vector3 position)
		{
			return Add(new Ped(model, position));
		}

		// Host side: the class of a vehicle model, as the game knows it; empty unless the host fills it.
		public static readonly Dictionary<int, VehicleClass> VehicleClasses = new Dictionary<int, VehicleClass>();

		public static Vehicle CreateVehicle(Model model, Vector3 position, float heading)
		{
			VehicleClass classType;
			VehicleClasses.TryGetValue(model.Hash, out classType);
			return Add(new Vehicle(model, position, heading) { ClassType = classType });
		}

		public static Prop CreateAmbientPickup(PickupType type, Vector3 position, Model model)
		{
			return Add(new Prop(model, position));
		}

		static T Add<T>(T entity) where T : Entity
		{
			Entities.Add(entity);
			return entity;
		}
	}

	// An ini file: [section] lines, then key=value lines.
	public class ScriptSettings
	{
		readonly string _path;
		readonly Dictionary<string, Dictionary<string, string>> _sections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

		ScriptSettings(string path)
		{
			_path = path;
		}

		public static ScriptSettings Load(string path)
		{
			// The game's platform takes \ as a separator too.
			var settings = new ScriptSettings(path.Replace('\\', Path.DirectorySeparatorChar));
			if (File.Exists(settings._path))
			{
				string section = "";
				foreach (string rawLine in File.ReadAllLines(settings._path))
				{
					string line = rawLine.Trim();
					if (line.StartsWith("[") && line.EndsWith("]"))
					{
						section = line.Substring(1, line.Length - 2).Trim();
					}
					else if (line.Contains("=") && !line.StartsWith(";"))
					{
						int equals = line.IndexOf('=');
						settings.SetValue(section, line.Substring(0, equals).Trim(), line.Substring(equals + 1).Trim());
					}
				}
			}
			return settings;
		}

		public T GetValue<T>(string section, string key, T defaultValue)
		{
			Dictionary<string, string> values;
			string value;
			if (!_sections.TryGetValue(section, out values) || !values.TryGetValue(key, out value))
			{
				return defaultValue;
			}
			try
			{
				return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
			}
			catch (FormatException)
			{
				return defaultValue;
			}
		}

		public void SetValue<T>(string section, string key, T value)
		{
			if (!_sections.ContainsKey(section))
			{
				_sections[section] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			}
			_sections[section][key] = Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		public void Save()
		{
			var text = new StringBuilder();
			foreach (var section in _sections)
			{
				text.AppendLine("[" + section.Key + "]");
				foreach (var value in section.Value)
				{
					text.AppendLine(value.Key + "=" + value.Value);
				}
			}
			File.WriteAllText(_path, text.ToString());
		}
	}
}
