/*
 * Runs a contract-killing mission system. Missions are loaded once from XML and sorted per
 * playable character. A job is drawn at random when the start key is released or the phone contact
 * is answered, as long as its locations are neither too close to the player nor beyond the
 * configured range. A mission is a sequence of target groups: startMission sets the index to -1,
 * and nextTargetGroup advances it and spawns each group until the last one ends in
 * missionComplete. OnTick watches targets, pickups, vehicles and music triggers of the active
 * group, and every ending goes through clearMissionEntities while _onAssassinationMission is still
 * true. A separate two-stage unlock sequence per story model writes unlock flags back to the ini
 * file.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GTA;
using GTA.Native;
using GTA.Math;
using iFruitAddon2;
using Blip = GTA.Blip;

namespace JavelinV
{
	/// <summary>
	/// Script subclass whose constructor runs once when the script loads. The fields below persist
	/// across missions; only the per-group lists are rebuilt for each mission.
	/// </summary>
	public class JavelinV : Script
	{
		/// <summary>
		/// Gates debugUINotify; read from the ini Options section with a default of false.
		/// </summary>
		public static bool DEBUG;
		public static bool XML_DEBUG;
		/// <summary>
		/// Releasing this key starts a job or cancels the running one. It is parsed
		/// case-insensitively from the ini with a default of K, so an unrecognised key name makes
		/// Enum.Parse throw in the constructor.
		/// </summary>
		public static Keys START_STOP_KEY;
		/// <summary>
		/// Kept after loading so OnTick can write unlock flags back and save the file.
		/// </summary>
		public static ScriptSettings currentSettings;

		/// <summary>
		/// Relationship group hash of the player character, captured once in the constructor.
		/// </summary>
		public static int PLAYER_RELATIONSHIP_GROUP;
		/// <summary>
		/// These hold the hashes returned by World.AddRelationshipGroup. OnTick compares spawned
		/// peds' RelationshipGroup against them to choose between fighting and fleeing.
		/// </summary>
		public static int HOSTILE_TARGET_RELATIONSHIP_GROUP;
		public static int CLUELESS_TARGET_RELATIONSHIP_GROUP;
		public static int AWARE_TARGET_RELATIONSHIP_GROUP;
		public static int HOSTILE_BODYGUARD_RELATIONSHIP_GROUP;
		public static int CLUELESS_BODYGUARD_RELATIONSHIP_GROUP;
		public static int DEFEND_TARGET_RELATIONSHIP_GROUP;

		// entities for one mission
		List<MissionPickup> _requiredPickups;
		/// <summary>
		/// Optional pickups are only passed to clear() on teardown; they never hold a group open.
		/// </summary>
		List<MissionPickup> _optionalPickups;

		/// <summary>
		/// Subset of _vehicles whose blueprint marks them required. The group cannot finish while
		/// any of them still reports alive.
		/// </summary>
		List<MissionVehicle> _requiredVehicles;

		/// <summary>
		/// Live targets of the current group only; rebuilt by nextTargetGroup and emptied by
		/// clearMissionEntities.
		/// </summary>
		List<MissionTarget> _targets;
		List<MissionVehicle> _vehicles;

		/// <summary>
		/// Every loaded mission. It is also the pool for player models that are not one of the
		/// three story characters.
		/// </summary>
		List<MissionBlueprint> _missions;

		/// <summary>
		/// Holds the blueprint's own trigger objects rather than copies, which is why
		/// nextTargetGroup resets their isTriggered flag.
		/// </summary>
		List<MissionMusicTrigger> _musicTriggers;

		/// <summary>
		/// Per-character pools filled once by loadMissionsFromXML. A mission eligible for several
		/// characters sits in each of their lists.
		/// </summary>
		List<MissionBlueprint> _franklinMissions;
		List<MissionBlueprint> _michaelMissions;
		List<MissionBlueprint> _trevorMissions;

		/// <summary>
		/// Trigger that last started music. Proximity triggers compare against it and send its end
		/// event before starting their own.
		/// </summary>
		MissionMusicTrigger _currentMissionMusic;

		/// <summary>
		/// Indexes into the matching per-character pool already used since the last reset, so
		/// random selection skips them until the pool is exhausted.
		/// </summary>
		List<int> _missionIndexesSoFarFranklin;
		List<int> _missionIndexesSoFarMichael;
		List<int> _missionIndexesSoFarTrevor;

		/// <summary>
		/// Null whenever no mission runs.
		/// </summary>
		MissionBlueprint _currentMission;

		/// <summary>
		/// Index into _currentMission.targetGroups; -1 before the first group and after every
		/// teardown.
		/// </summary>
		int _currentTargetGroup;
		/// <summary>
		/// Starts true for each group. It turns false once a required, non-defend target fights,
		/// flees or has its vehicle damaged by the player. It decides whether the completion wanted
		/// level may be skipped.
		/// </summary>
		bool _currentGroupIsStealth;

		// messaging
		List<MissionMessage> _currentMessages;
		/// <summary>
		/// Non-null while a message queue is pending. OnTick drains _currentMessages only while
		/// this is set, so nulling it silences the rest of the queue.
		/// </summary>
		MissionMessage _currentMessageShown;
		/// <summary>
		/// Milliseconds to wait, counted from _currentMessageStart, before the next queued message
		/// is shown.
		/// </summary>
		int _nextMessageDelay;
		int _currentMessageStart;
		/// <summary>
		/// Ped in control when the job was requested. A mismatch in OnTick means the player
		/// switched characters.
		/// </summary>
		Ped _currentPlayerPed;

		public static Random randomInstance;

		// state data
		bool _onAssassinationMission;
		/// <summary>
		/// Set on the tick that loads missions, so the XML is read only once per script instance.
		/// </summary>
		bool _inited;

		private CustomiFruit _iFruit;

		// relationship groups
		public static int BALLAS_TARGET_RELATIONSHIP_GROUP;

		/// <summary>
		/// Shows a notification only when DEBUG is set. It is used for spawn counts and mission
		/// indexes.
		/// </summary>
		public static void debugUINotify(String message)
		{
			if (DEBUG)
			{
				UI.Notify(message);
			}
		}

		/// <summary>
		/// Sets up the phone contact, reads settings, hooks events and creates relationship groups.
		/// Missions are not loaded here but on the first tick without a screen fade.
		/// </summary>
		public JavelinV()
		{

			_iFruit = new CustomiFruit();
			var contactJavelinV = new iFruitContact("Contractor");
			contactJavelinV.Answered += ContactAnswered;
			contactJavelinV.DialTimeout = 1000;
			contactJavelinV.Active = true;
			_iFruit.Contacts.Add(contactJavelinV);

			// Any key missing from the file falls back to the default passed to each GetValue
			// call.
			currentSettings = ScriptSettings.Load("scripts\\JavelinV\\JavelinV.ini");
			DEBUG = currentSettings.GetValue("Options", "DEBUG", false);
			michaelUnlocked = currentSettings.GetValue("Options", "unlockedmichael", false);
			franklinUnlocked = currentSettings.GetValue("Options", "unlockedfranklin", false);
			trevorUnlocked = currentSettings.GetValue("Options", "unlockedtrevor", false);
			// Cooldown in milliseconds between jobs; the default 120000 is two minutes of game
			// time.
			cooldown = currentSettings.GetValue<int>("Options", "COOLDOWN", 120000);
			XML_DEBUG = currentSettings.GetValue("Options", "XML_DEBUG", false);
			// Upper bound on the distance between the player and every location of the first
			// group's first target and first vehicle for a mission to be picked.
			range = currentSettings.GetValue<float>("Options", "MISSIONDISTANCE", 1000f);
			START_STOP_KEY = (Keys)Enum.Parse(typeof(Keys), currentSettings.GetValue("Options", "START_STOP_KEY", "K"), true);

			debugUINotify("JavelinV: Debug ON");
			randomInstance = new Random();

			// Subscribe event handlers
			Tick += OnTick;
			Tick += ifruitupdate;
			KeyDown += OnKeyDown;
			KeyUp += OnKeyUp;

			_missionIndexesSoFarFranklin = new List<int>();
			_missionIndexesSoFarMichael = new List<int>();
			_missionIndexesSoFarTrevor = new List<int>();
			// The lists start empty, so the _missions.Count check in OnKeyUp and ContactAnswered
			// reports missions as not loaded until the first loading tick.
			_missions = new List<MissionBlueprint>();

			_franklinMissions = new List<MissionBlueprint>();
			_michaelMissions = new List<MissionBlueprint>();
			_trevorMissions = new List<MissionBlueprint>();

			_targets = new List<MissionTarget>();
			_vehicles = new List<MissionVehicle>();
			_requiredPickups = new List<MissionPickup>();
			_optionalPickups = new List<MissionPickup>();
			_requiredVehicles = new List<MissionVehicle>();
			_musicTriggers = new List<MissionMusicTrigger>();

			_inited = false;

			_onAssassinationMission = false;

			_currentPlayerPed = Game.Player.Character;
			// Read once here; every player relationship below is keyed to this hash.
			PLAYER_RELATIONSHIP_GROUP = Game.Player.Character.RelationshipGroup;

			// Relationship groups below
			HOSTILE_TARGET_RELATIONSHIP_GROUP = World.AddRelationshipGroup("JavelinV_HOSTILE_TARGET");
			AWARE_TARGET_RELATIONSHIP_GROUP = World.AddRelationshipGroup("JavelinV_AWARE_TARGET");
			CLUELESS_TARGET_RELATIONSHIP_GROUP = World.AddRelationshipGroup("JavelinV_CLUELESS_TARGET");
			HOSTILE_BODYGUARD_RELATIONSHIP_GROUP = World.AddRelationshipGroup("JavelinV_HOSTILE_BODYGUARD");
			CLUELESS_BODYGUARD_RELATIONSHIP_GROUP = World.AddRelationshipGroup("JavelinV_CLUELESS_BODYGUARD");

			DEFEND_TARGET_RELATIONSHIP_GROUP = World.AddRelationshipGroup("DEFEND_TARGET_RELATIONSHIP_GROUP");

			// The player's group gets a relationship here only with the clueless target, clueless
			// bodyguard, defend and aware groups; the hostile target and hostile bodyguard groups
			// get none toward the player in this constructor.
			World.SetRelationshipBetweenGroups(Relationship.Pedestrians, PLAYER_RELATIONSHIP_GROUP, CLUELESS_TARGET_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Pedestrians, PLAYER_RELATIONSHIP_GROUP, CLUELESS_BODYGUARD_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Pedestrians, PLAYER_RELATIONSHIP_GROUP, DEFEND_TARGET_RELATIONSHIP_GROUP);

			World.SetRelationshipBetweenGroups(Relationship.Dislike, PLAYER_RELATIONSHIP_GROUP, AWARE_TARGET_RELATIONSHIP_GROUP);
			// Aware targets dislike both the player and the peds in the defend group.
			World.SetRelationshipBetweenGroups(Relationship.Dislike, DEFEND_TARGET_RELATIONSHIP_GROUP, AWARE_TARGET_RELATIONSHIP_GROUP);

			// The same thirteen ambient, gang and security group hashes are paired with Respect
			// toward the hostile target, hostile bodyguard, clueless target, clueless bodyguard
			// and aware target groups in turn; the defend group is left out.
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("AMBIENT_GANG_BALLAS"), HOSTILE_TARGET_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("AMBIENT_GANG_MEXICAN"), HOSTILE_TARGET_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("AMBIENT_GANG_LOST"), HOSTILE_TARGET_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("AMBIENT_GANG_MARABUNTE"), HOSTILE_TARGET_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("AMBIENT_GANG_CULT"), HOSTILE_TARGET_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("AMBIENT_GANG_SALVA"), HOSTILE_TARGET_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("AMBIENT_GANG_WEICHENG"), HOSTILE_TARGET_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("AMBIENT_GANG_HILLBILLY"), HOSTILE_TARGET_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("HATES_PLAYER"), HOSTILE_TARGET_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("ARMY"), HOSTILE_TARGET_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("GUARD_DOG"), HOSTILE_TARGET_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("PRIVATE_SECURITY"), HOSTILE_TARGET_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("SECURITY_GUARD"), HOSTILE_TARGET_RELATIONSHIP_GROUP);

			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("AMBIENT_GANG_BALLAS"), HOSTILE_BODYGUARD_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("AMBIENT_GANG_MEXICAN"), HOSTILE_BODYGUARD_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("AMBIENT_GANG_LOST"), HOSTILE_BODYGUARD_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("AMBIENT_GANG_MARABUNTE"), HOSTILE_BODYGUARD_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("AMBIENT_GANG_CULT"), HOSTILE_BODYGUARD_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("AMBIENT_GANG_SALVA"), HOSTILE_BODYGUARD_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("AMBIENT_GANG_WEICHENG"), HOSTILE_BODYGUARD_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("AMBIENT_GANG_HILLBILLY"), HOSTILE_BODYGUARD_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("HATES_PLAYER"), HOSTILE_BODYGUARD_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("ARMY"), HOSTILE_BODYGUARD_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("GUARD_DOG"), HOSTILE_BODYGUARD_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("PRIVATE_SECURITY"), HOSTILE_BODYGUARD_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("SECURITY_GUARD"), HOSTILE_BODYGUARD_RELATIONSHIP_GROUP);

			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("AMBIENT_GANG_BALLAS"), CLUELESS_TARGET_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("AMBIENT_GANG_MEXICAN"), CLUELESS_TARGET_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("AMBIENT_GANG_LOST"), CLUELESS_TARGET_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("AMBIENT_GANG_MARABUNTE"), CLUELESS_TARGET_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("AMBIENT_GANG_CULT"), CLUELESS_TARGET_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("AMBIENT_GANG_SALVA"), CLUELESS_TARGET_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("AMBIENT_GANG_WEICHENG"), CLUELESS_TARGET_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("AMBIENT_GANG_HILLBILLY"), CLUELESS_TARGET_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("HATES_PLAYER"), CLUELESS_TARGET_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("ARMY"), CLUELESS_TARGET_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("GUARD_DOG"), CLUELESS_TARGET_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("PRIVATE_SECURITY"), CLUELESS_TARGET_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("SECURITY_GUARD"), CLUELESS_TARGET_RELATIONSHIP_GROUP);

			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("AMBIENT_GANG_BALLAS"), CLUELESS_BODYGUARD_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("AMBIENT_GANG_MEXICAN"), CLUELESS_BODYGUARD_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("AMBIENT_GANG_LOST"), CLUELESS_BODYGUARD_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("AMBIENT_GANG_MARABUNTE"), CLUELESS_BODYGUARD_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("AMBIENT_GANG_CULT"), CLUELESS_BODYGUARD_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("AMBIENT_GANG_SALVA"), CLUELESS_BODYGUARD_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("AMBIENT_GANG_WEICHENG"), CLUELESS_BODYGUARD_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("AMBIENT_GANG_HILLBILLY"), CLUELESS_BODYGUARD_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("HATES_PLAYER"), CLUELESS_BODYGUARD_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("ARMY"), CLUELESS_BODYGUARD_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("GUARD_DOG"), CLUELESS_BODYGUARD_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("PRIVATE_SECURITY"), CLUELESS_BODYGUARD_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("SECURITY_GUARD"), CLUELESS_BODYGUARD_RELATIONSHIP_GROUP);

			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("AMBIENT_GANG_BALLAS"), AWARE_TARGET_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("AMBIENT_GANG_MEXICAN"), AWARE_TARGET_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("AMBIENT_GANG_LOST"), AWARE_TARGET_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("AMBIENT_GANG_MARABUNTE"), AWARE_TARGET_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("AMBIENT_GANG_CULT"), AWARE_TARGET_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("AMBIENT_GANG_SALVA"), AWARE_TARGET_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("AMBIENT_GANG_WEICHENG"), AWARE_TARGET_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("AMBIENT_GANG_HILLBILLY"), AWARE_TARGET_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("HATES_PLAYER"), AWARE_TARGET_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("ARMY"), AWARE_TARGET_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("GUARD_DOG"), AWARE_TARGET_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("PRIVATE_SECURITY"), AWARE_TARGET_RELATIONSHIP_GROUP);
			World.SetRelationshipBetweenGroups(Relationship.Respect, Game.GenerateHash("SECURITY_GUARD"), AWARE_TARGET_RELATIONSHIP_GROUP);
		}

		/// <summary>
		/// Loads missions and sorts them by eligible character, then announces the current
		/// character's job count. _inited is set right after the loader returns, so OnTick will not
		/// call this again even if the sorting throws; only a throw from getMissions leaves it
		/// false for a retry on the next tick.
		/// </summary>
		private void loadMissionsFromXML()
		{
			_missions = MissionXMLLoader.getMissions();
			_inited = true;
			foreach (var mission in _missions)
			{
				// IndexOf != -1 tests membership. The three checks are independent, so one mission
				// can land in several pools.
				if (mission.characterEligible.IndexOf(PlayerModel.FRANKLIN) != -1)
				{
					_franklinMissions.Add(mission);
				}
				if (mission.characterEligible.IndexOf(PlayerModel.MICHAEL) != -1)
				{
					_michaelMissions.Add(mission);
				}
				if (mission.characterEligible.IndexOf(PlayerModel.TREVOR) != -1)
				{
					_trevorMissions.Add(mission);
				}
			}
			characterChanged();
		}

		/// <summary>
		/// Advances to the next target group and spawns it; once the index reaches
		/// targetGroups.Count the mission completes instead. Example: a two-group mission goes from
		/// -1 to 0 in startMission, from 0 to 1 when the first group finishes, and from 1 to 2,
		/// which calls missionComplete.
		/// </summary>
		private void nextTargetGroup()
		{
			if (!_onAssassinationMission)
			{
				return;
			}
			_currentTargetGroup++;

			if (_currentTargetGroup == _currentMission.targetGroups.Count)
			{
				// Mission complete
				missionComplete();
				return;
			}

			_vehicles = new List<MissionVehicle>();
			_targets = new List<MissionTarget>();
			_optionalPickups = new List<MissionPickup>();
			_requiredVehicles = new List<MissionVehicle>();
			_requiredPickups = new List<MissionPickup>();

			// Each group starts stealthy; OnTick clears this when a required target is alerted.
			_currentGroupIsStealth = true;

			debugUINotify("Current target group: " + _currentTargetGroup);
			debugUINotify("Vehicles to create: "+_currentMission.targetGroups[_currentTargetGroup].vehicles.Count);
			// Vehicles are built before targets so that each target can find its own vehicle in
			// _vehicles through lookForOwnVehicle.
			foreach (var vehicle in _currentMission.targetGroups[_currentTargetGroup].vehicles)
			{
				var missionVehicle = new MissionVehicle(vehicle);
				_vehicles.Add(missionVehicle);
				if (missionVehicle.isRequired)
				{
					_requiredVehicles.Add(missionVehicle);
				}
			}
			debugUINotify("Vehicles created: "+_vehicles.Count);
			debugUINotify("Targets to create: " + _currentMission.targetGroups[_currentTargetGroup].targets.Count);
			foreach (var target in _currentMission.targetGroups[_currentTargetGroup].targets)
			{
				var missionTarget = new MissionTarget(target);
				_targets.Add(missionTarget);
				missionTarget.lookForOwnVehicle(_vehicles);
			}
			debugUINotify("Targets created: " + _targets.Count);
			debugUINotify("Pickups to create: " + _currentMission.targetGroups[_currentTargetGroup].pickups.Count);
			// Each pickup goes into exactly one of the two lists; only the required ones gate
			// completion in OnTick.
			foreach (var pickup in _currentMission.targetGroups[_currentTargetGroup].pickups)
			{
				var missionPickup = new MissionPickup(pickup);
				if (missionPickup.isRequired)
				{
					_requiredPickups.Add(missionPickup);
				}
				else
				{
					_optionalPickups.Add(missionPickup);
				}
			}
			debugUINotify("Mission ready.");

			// Chat and task sequences start only after every target exists, because both receive
			// the whole _targets list.
			foreach (var target in _targets)
			{
				target.chatToTarget(_targets);
				target.beginTaskSequence(_targets);
			}
			_musicTriggers = new List<MissionMusicTrigger>();
			foreach (var musicTrigger in _currentMission.targetGroups[_currentTargetGroup].musicTriggers)
			{
				_musicTriggers.Add(musicTrigger);

				// The trigger objects belong to the blueprint and are reused when the same mission
				// runs again, so their fired state is reset here.
				musicTrigger.isTriggered = false;
				if (musicTrigger is MissionMusicWithTarget)
				{
					// Targets are searched before vehicles, so if a target and a vehicle share an
					// id, the target's ped wins.
					bool foundEntity = false;
					// Targets are searched first, then vehicles. If neither id matches,
					// targetEntity stays null and the trigger never fires.
					((MissionMusicWithTarget)musicTrigger).targetEntity = null;
					foreach (var target in _targets)
					{
						if (target.id == ((MissionMusicWithTarget)musicTrigger).targetID)
						{
							((MissionMusicWithTarget)musicTrigger).targetEntity = target.ped;
							foundEntity = true;
							break;
						}
					}
					if (!foundEntity)
					{
						foreach (var vehicle in _vehicles)
						{
							if (vehicle.id == ((MissionMusicWithTarget)musicTrigger).targetID)
							{
								((MissionMusicWithTarget)musicTrigger).targetEntity = vehicle.vehicle;
								foundEntity = true;
								break;
							}
						}
					}
				}
			}
			// When this list is non-empty, the start messages replace any queue still pending,
			// such as the previous group's killed messages.
			showMessages(_currentMission.targetGroups[_currentTargetGroup].onGroupStartMessages);
		}


		/// <summary>
		/// Does nothing if the game refuses a mission start. Otherwise it sets the index to -1 so
		/// that nextTargetGroup's increment lands on group 0, fires the mission's start music
		/// event, then spawns the first group.
		/// </summary>
		private void startMission(MissionBlueprint mission)
		{
			if (!Game.Player.CanStartMission)
			{
				return;
			}
			_currentTargetGroup = -1;
			_currentMission = mission;

			debugUINotify("JavelinV: Mission started!");
			// Must be set before nextTargetGroup, which returns at once when no mission is
			// flagged.
			_onAssassinationMission = true;
			Function.Call(Hash.TRIGGER_MUSIC_EVENT, mission.musicStart);
			nextTargetGroup();
		}

		/// <summary>
		/// Player-requested or forced end, used on a key press, a phone call, a character switch or
		/// the player's death. It sends the end music event without any wanted-level condition.
		/// </summary>
		private void cancelMission()
		{
			if (!_onAssassinationMission)
			{
				return;
			}
			Function.Call(Hash.TRIGGER_MUSIC_EVENT, _currentMission.musicEnd);
			// Teardown runs before the flag is cleared because clearMissionEntities returns early
			// when no mission is flagged.
			clearMissionEntities();

			_onAssassinationMission = false;
			_currentMission = null;
			_currentTargetGroup = -1;
			// Nulling the shown message stops OnTick from delivering queued messages after a
			// cancel; missionFail and missionComplete leave the queue running.
			_currentMessageShown = null;
		}

		/// <summary>
		/// Calls clear() on every target, vehicle and pickup of the current group, then drops the
		/// lists. _requiredVehicles is not walked separately because each of its entries is also in
		/// _vehicles.
		/// </summary>
		private void clearMissionEntities()
		{
			if (!_onAssassinationMission)
			{
				return;
			}
			foreach (var target in _targets)
			{
				target.clear();
			}

			foreach (var vehicle in _vehicles)
			{
				vehicle.clear();
			}

			foreach (var pickup in _requiredPickups)
			{
				pickup.clear();
			}

			foreach (var pickup in _optionalPickups)
			{
				pickup.clear();
			}

			_targets = new List<MissionTarget>();
			_vehicles = new List<MissionVehicle>();
			_requiredPickups = new List<MissionPickup>();
			_optionalPickups = new List<MissionPickup>();
			_requiredVehicles = new List<MissionVehicle>();

			// Runs after every teardown so the history restarts as soon as the last unused mission
			// has been played.
			resetRandomisationIfAllMissionsCompleted();
		}

		// Reset randomisation if all missions completed
		private void resetRandomisationIfAllMissionsCompleted()
		{
			// Clears the current character's history once it holds as many indexes as the pool has
			// missions. Example: with four missions in the pool and a history of [2, 0, 3, 1],
			// both counts are 4, so the list is emptied and all four become eligible again. Other
			// models get a fresh empty list from the property, so the clear changes nothing for
			// them.
			if (currentCharacterMissionIndexesSoFar.Count == currentCharactersMissions.Count)
			{
				currentCharacterMissionIndexesSoFar.Clear();
			}
		}

		/// <summary>
		/// Normal end after the last group. The end music event is sent only when the wanted level
		/// is below 3; otherwise no end event is sent here.
		/// </summary>
		private void missionComplete()
		{
			if (!_onAssassinationMission)
			{
				return;
			}
			if (Game.Player.WantedLevel < 3)
			{
				Function.Call(Hash.TRIGGER_MUSIC_EVENT, _currentMission.musicEnd);
			}

			clearMissionEntities();

			_onAssassinationMission = false;
			_currentMission = null;
			_currentTargetGroup = -1;
		}

		/// <summary>
		/// Queues the current group's failed messages before teardown. Because _currentMessageShown
		/// stays set, OnTick keeps delivering them after the mission has ended.
		/// </summary>
		private void missionFail()
		{
			if (!_onAssassinationMission)
			{
				return;
			}
			showMessages(_currentMission.targetGroups[_currentTargetGroup].onGroupFailedMessages);
			Function.Call(Hash.TRIGGER_MUSIC_EVENT, _currentMission.musicEnd);
			clearMissionEntities();

			_onAssassinationMission = false;
			_currentMission = null;
			_currentTargetGroup = -1;
		}

		/// <summary>
		/// Copies the list so that OnTick's RemoveAt does not consume the blueprint's own messages.
		/// An empty list is ignored and leaves any pending queue intact. Nothing is shown here;
		/// OnTick shows the first message once its delay has passed from now.
		/// </summary>
		private void showMessages(List<MissionMessage> messages)
		{
			if (messages.Count > 0)
			{
				_currentMessages = new List<MissionMessage>();
				_currentMessages.AddRange(messages);
				_currentMessageStart = Game.GameTime;
				_currentMessageShown = _currentMessages[0];
				_nextMessageDelay = _currentMessageShown.delay;
			}
		}

		/// <summary>
		/// Refreshes the tracked ped and reports the size of the new character's pool as a phone
		/// notification, with three wordings for more than one, exactly one and zero jobs.
		/// </summary>
		private void characterChanged()
		{
			_currentPlayerPed = Game.Player.Character;
			if (currentCharactersMissions.Count > 1)
			{
				JavelinNotification.notifyPlayer("Jobs.", "Hey " + characterName + ", I have a " + currentCharactersMissions.Count + " jobs for you, hit me up when you want to do something.");
				return;
			}
			if (currentCharactersMissions.Count == 1)
			{
				JavelinNotification.notifyPlayer("Job.", "Hey " + characterName + ", I have a job for you, hit me up when you want to do it.");
				return;
			}
			JavelinNotification.notifyPlayer("No jobs.", "Hey " + characterName + ", I have no job for you at the moment, hit me up another time.");
		}

		/// <summary>
		/// Scratch references reused by each target's vehicle checks in OnTick.
		/// </summary>
		Vehicle vehicledriven;
		Vehicle playervehicle;
		/// <summary>
		/// Read from MISSIONDISTANCE in the constructor, with a default of 1000.
		/// </summary>
		float range;
		bool actionstarted = false;

		/// <summary>
		/// Persistent per-model unlock flags read from the ini. Each matching Unlocking flag marks
		/// the first stage of the sequence in OnTick and is not saved.
		/// </summary>
		bool michaelUnlocked;
		bool michaelUnlocking = false;
		bool franklinUnlocked;
		bool franklinUnlocking = false;
		bool trevorUnlocked;
		bool trevorUnlocking = false;
		bool unlockable = false;
		bool uselessbool;

		/// <summary>
		/// cooldown is the length in milliseconds; cooldowntime is the absolute Game.GameTime
		/// before which no new job is offered.
		/// </summary>
		int cooldown;
		int cooldowntime;

		/// <summary>
		/// Per tick, in this order: the unlock sequence, one-time mission loading, the message
		/// queue and, while a mission runs, target reactions, completion checks and music triggers.
		/// It returns early on the loading tick, when no mission runs, and after any teardown.
		/// </summary>
		private void OnTick(object sender, EventArgs e)
		{
			// First unlock stage for the Player_zero model. It needs the mission flag to be set,
			// the player within 5 units of either fixed point, and the player shooting a minigun.
			// The single & and | evaluate every operand instead of short-circuiting.
			if (Game.Player.Character.Model == "Player_zero" & !michaelUnlocked & !michaelUnlocking & Game.MissionFlag & (Game.Player.Character.Position.DistanceTo(new Vector3(13.6702f, -1097.184f, 29.8347f)) < 5 | Game.Player.Character.Position.DistanceTo(new Vector3(821.9152f, -2163.593f, 29.6567f)) < 5) & Game.Player.Character.IsShooting & Game.Player.Character.Weapons.Current.Hash == GTA.Native.WeaponHash.Minigun)
			{
				michaelUnlocking = true;
			}

			// Second stage: once the mission flag is off and the player is more than 100 units
			// from both points, the unlock is stored in the ini and saved, so it survives a
			// reload.
			if (Game.Player.Character.Model == "Player_zero" & !michaelUnlocked & michaelUnlocking & !Game.MissionFlag & Game.Player.Character.Position.DistanceTo(new Vector3(13.6702f, -1097.184f, 29.8347f)) > 100 & Game.Player.Character.Position.DistanceTo(new Vector3(821.9152f, -2163.593f, 29.6567f)) > 100)
			{
				JavelinNotification.notifyPlayer("Unknown", "You seem like you can handle a gun, almost as if you did it a lot in a past life.");
				// Script.Wait pauses this script for five seconds between the two notifications
				// and holds up the rest of this tick.
				Script.Wait(5000);
				JavelinNotification.notifyPlayer("Opportunity", "I might have an opportunity for you, if you are up for it, give me a call.");
				currentSettings.SetValue<bool>("Options", "unlockedmichael", true);
				michaelUnlocked = true;
				michaelUnlocking = false;
				currentSettings.Save();
			}

			// The same two-stage sequence for the Player_one model, with its own flags, messages
			// and ini key.
			if (Game.Player.Character.Model == "Player_one" & !franklinUnlocked & !franklinUnlocking & Game.MissionFlag & (Game.Player.Character.Position.DistanceTo(new Vector3(13.6702f, -1097.184f, 29.8347f)) < 5 | Game.Player.Character.Position.DistanceTo(new Vector3(821.9152f, -2163.593f, 29.6567f)) < 5) & Game.Player.Character.IsShooting & Game.Player.Character.Weapons.Current.Hash == GTA.Native.WeaponHash.Minigun)
			{
				franklinUnlocking = true;
			}

			if (Game.Player.Character.Model == "Player_one" & !franklinUnlocked & franklinUnlocking & !Game.MissionFlag & Game.Player.Character.Position.DistanceTo(new Vector3(13.6702f, -1097.184f, 29.8347f)) > 100 & Game.Player.Character.Position.DistanceTo(new Vector3(821.9152f, -2163.593f, 29.6567f)) > 100)
			{
				JavelinNotification.notifyPlayer("Unknown", "You're a good shot, for a gang banger, I wonder if you're fond of drive bys.");
				Script.Wait(5000);
				JavelinNotification.notifyPlayer("Opportunity", "I might have work for someone like you, if you are down for it that is, call this number.");
				currentSettings.SetValue<bool>("Options", "unlockedfranklin", true);
				franklinUnlocked = true;
				franklinUnlocking = false;
				currentSettings.Save();
			}

			// The same two-stage sequence for the Player_two model, with its own flags, messages
			// and ini key.
			if (Game.Player.Character.Model == "Player_two" & !trevorUnlocked & !trevorUnlocking & Game.MissionFlag & (Game.Player.Character.Position.DistanceTo(new Vector3(13.6702f, -1097.184f, 29.8347f)) < 5 | Game.Player.Character.Position.DistanceTo(new Vector3(821.9152f, -2163.593f, 29.6567f)) < 5) & Game.Player.Character.IsShooting & Game.Player.Character.Weapons.Current.Hash == GTA.Native.WeaponHash.Minigun)
			{
				trevorUnlocking = true;
			}

			if (Game.Player.Character.Model == "Player_two" & !trevorUnlocked & trevorUnlocking & !Game.MissionFlag & Game.Player.Character.Position.DistanceTo(new Vector3(13.6702f, -1097.184f, 29.8347f)) > 100 & Game.Player.Character.Position.DistanceTo(new Vector3(821.9152f, -2163.593f, 29.6567f)) > 100)
			{
				JavelinNotification.notifyPlayer("Unknown", "You look like  you have just the right amount of crazy, enough to make money off it");
				Script.Wait(5000);
				JavelinNotification.notifyPlayer("Opportunity", "I might have an opportunity for you, if you are up for it, give me a call.");
				currentSettings.SetValue<bool>("Options", "unlockedtrevor", true);
				trevorUnlocked = true;
				trevorUnlocking = false;
				currentSettings.Save();
			}

			// Loading waits for a tick without a screen fade, then skips the rest of that tick.
			if (!_inited && !Game.IsScreenFadingIn && !Game.IsScreenFadingOut)
			{
				loadMissionsFromXML();
				return;
			}

			// messages
			if (_currentMessageShown != null && Game.GameTime >= _currentMessageStart + _nextMessageDelay)
			{
				// Each message waits its own delay, measured from when the previous one was shown.
				// Example: delays 0 and 3000 queued at time T show the first message on the next
				// tick at or after T and the second 3000 ms later. After that the queue is empty
				// and _currentMessageShown becomes null.
				if (_currentMessages.Count > 0)
				{
					_currentMessageStart = Game.GameTime;
					_currentMessageShown = _currentMessages[0];
					JavelinNotification.notifyPlayer("Job", _currentMessageShown.text);
					_currentMessages.RemoveAt(0);
					if (_currentMessages.Count == 0)
					{
						_currentMessageShown = null;
					}
					else
					{
						_nextMessageDelay = _currentMessages[0].delay;
					}
				}
				else
				{
					_currentMessageShown = null;
				}
			}

			// Everything below runs only while a mission is active.
			if (!_onAssassinationMission)
			{
				return;
			}

			// prevent character switching
			Function.Call(Hash.DISABLE_CONTROL_ACTION, 2, 19, true);

			// A different ped means the player switched characters, so the mission is cancelled
			// and the new character is told about their jobs.
			if (_currentPlayerPed != Game.Player.Character)
			{
				cancelMission();
				characterChanged();
				return;
			}
			_currentPlayerPed = Game.Player.Character;

			// Death cancels rather than fails, so no failed messages are queued.
			if (Game.Player.Character.IsDead)
			{
				cancelMission();
				return;
			}
			// The three completion flags start true and are cleared by any required entity still
			// outstanding. A group with no required targets, pickups or vehicles therefore
			// completes on its first tick.
			int targetsLength = _targets.Count;
			bool killAllRequiredTargetsCompleted = true;
			bool pickupsCollected = true;
			bool vehiclesRetained = true;
			for (int i = 0; i < targetsLength; i++)
			{
				// A dead defend-required target fails the whole mission at once; any other dead
				// target just loses its blip.
				if (!_targets[i].ped.IsAlive)
				{
					if (_targets[i].isDefendRequired)
					{
						missionFail();
						return;
					}

					_targets[i].ped.CurrentBlip.Remove();
				}
				else
				{
					// Player within 15 units; the same radius is repeated in the checks below.
					bool isNearby = Game.Player.Character.Position.DistanceTo(_targets[i].ped.Position) < 15.0f;
					if (_targets[i].ped.IsInCombat || _targets[i].ped.IsFleeing)
					{
						if (_targets[i].isRequired && !_targets[i].isDefendRequired)
						{
							_currentGroupIsStealth = false;
						}
					}
					// The two vehicle checks differ only in the damage source: the player's ped
					// here, the player's current vehicle below. An unarmed target flees unless it
					// is already fleeing, and an armed one fights.
					if (!_targets[i].ped.IsOnFoot && _targets[i].ped.IsInVehicle())
					{
						vehicledriven = _targets[i].ped.CurrentVehicle;
						{
							if (vehicledriven.Exists() & vehicledriven.HasBeenDamagedBy(Game.Player.Character))
							{
								if (_targets[i].isRequired && !_targets[i].isDefendRequired)
								{
									_currentGroupIsStealth = false;
								}
								if (!_targets[i].ped.IsFleeing & _targets[i].ped.Weapons.BestWeapon == null)
								{
									_targets[i].ped.Task.FleeFrom(Game.Player.Character);
								}
								else if (_targets[i].ped.Weapons.BestWeapon != null)
								{
									_targets[i].ped.Task.FightAgainst(Game.Player.Character);
								}
							}
						}
					}

					if (!_targets[i].ped.IsOnFoot && _targets[i].ped.IsInVehicle())
					{
						vehicledriven = _targets[i].ped.CurrentVehicle;
						if (Game.Player.Character.IsInVehicle())
						{
							playervehicle = Game.Player.Character.CurrentVehicle;
							if (vehicledriven.Exists() & playervehicle.Exists() & vehicledriven.HasBeenDamagedBy(playervehicle))
							{
								if (_targets[i].isRequired && !_targets[i].isDefendRequired)
								{
									_currentGroupIsStealth = false;
								}
								if (!_targets[i].ped.IsFleeing & _targets[i].ped.Weapons.BestWeapon == null)
								{
									_targets[i].ped.Task.FleeFrom(Game.Player.Character);
								}
								else if (_targets[i].ped.Weapons.BestWeapon != null)
								{
									_targets[i].ped.Task.FightAgainst(Game.Player.Character);
								}
							}
						}
					}

					// This reaction needs the player on foot within 15 units and holding anything
					// but Unarmed, and the target must have clear line of sight in front of it to
					// the player.
					var isPlayerOnFootNearby = Game.Player.Character.IsOnFoot && Game.Player.Character.Position.DistanceTo(_targets[i].ped.Position) < 15.0f;
					if (isPlayerOnFootNearby && Game.Player.Character.Weapons.Current.Hash != WeaponHash.Unarmed)
					{
						if (isNearby && Function.Call<bool>(Hash.HAS_ENTITY_CLEAR_LOS_TO_ENTITY_IN_FRONT, _targets[i].ped, Game.Player.Character))
						{
							// Armed targets with a yellow or BlipColor 51 blip, or in the clueless
							// or aware group, attack; unarmed targets flee whatever their blip.
							if (((_targets[i].ped.CurrentBlip.Color == BlipColor.Yellow) | (_targets[i].ped.CurrentBlip.Color == (BlipColor)51) | (_targets[i].ped.RelationshipGroup == CLUELESS_TARGET_RELATIONSHIP_GROUP) | (_targets[i].ped.RelationshipGroup == AWARE_TARGET_RELATIONSHIP_GROUP)) && _targets[i].ped.Weapons.BestWeapon != null)
							{
								_targets[i].ped.Task.FightAgainst(Game.Player.Character);
							}
							else if (_targets[i].ped.Weapons.BestWeapon == null)
							{
								_targets[i].ped.Task.FleeFrom(Game.Player.Character);
								uselessbool = false;
							}
						}
					}
					// The same reaction for red or BlipColor 51 blips and the hostile or aware
					// groups, without the on-foot or weapon requirement. Because | binds tighter
					// than &&, the unparenthesised condition groups the same way as the
					// parenthesised one that follows.
					if (isNearby && Function.Call<bool>(Hash.HAS_ENTITY_CLEAR_LOS_TO_ENTITY_IN_FRONT, _targets[i].ped, Game.Player.Character))
					{
						if (Game.Player.Character.Position.DistanceTo(_targets[i].ped.Position) < 15.00f)
						{
							if ((_targets[i].ped.CurrentBlip.Color == BlipColor.Red) | (_targets[i].ped.CurrentBlip.Color == (BlipColor)51) | (_targets[i].ped.RelationshipGroup == HOSTILE_TARGET_RELATIONSHIP_GROUP) | (_targets[i].ped.RelationshipGroup == AWARE_TARGET_RELATIONSHIP_GROUP) && _targets[i].ped.Weapons.BestWeapon != null)
							{
								_targets[i].ped.Task.FightAgainst(Game.Player.Character);
							}
							else if (_targets[i].ped.Weapons.BestWeapon == null)
							{
								_targets[i].ped.Task.FleeFrom(Game.Player.Character);
								uselessbool = false;
							}
						}
					}
					// An identical reaction, gated on a native called by raw hash with the target
					// and the player instead of the front-facing line-of-sight test.
					if (isNearby && Function.Call<bool>((Hash)0xF297383AA91DCA29, _targets[i].ped, Game.Player.Character))
					{
						if (Game.Player.Character.Position.DistanceTo(_targets[i].ped.Position) < 15.00f)
						{
							if (((_targets[i].ped.CurrentBlip.Color == BlipColor.Red) | (_targets[i].ped.CurrentBlip.Color == (BlipColor)51) | (_targets[i].ped.RelationshipGroup == HOSTILE_TARGET_RELATIONSHIP_GROUP) | (_targets[i].ped.RelationshipGroup == AWARE_TARGET_RELATIONSHIP_GROUP)) && _targets[i].ped.Weapons.BestWeapon != null)
							{
								_targets[i].ped.Task.FightAgainst(Game.Player.Character);
							}
							else if (_targets[i].ped.Weapons.BestWeapon == null)
							{
								_targets[i].ped.Task.FleeFrom(Game.Player.Character);
								uselessbool = false;
							}
						}
					}
					// Targets in combat with the player but more than 50 units away get a raw-hash
					// native call with the player's position, heading and 500.0, plus fixed combat
					// movement and combat range values.
					if (Game.Player.Character.Position.DistanceTo(_targets[i].ped.Position) > 50.0f && _targets[i].ped.IsInCombatAgainst(Game.Player.Character))
					{
						Function.Call((Hash)0x9D3151A373974804, _targets[i].ped, Game.Player.Character.Position.X, Game.Player.Character.Position.Y, Game.Player.Character.Position.Z, Game.Player.Character.Heading, 500.0f);
						Function.Call(Hash.SET_PED_COMBAT_MOVEMENT, _targets[i].ped, 2);
						Function.Call(Hash.SET_PED_COMBAT_RANGE, _targets[i].ped, 3);
					}

					// react when a dead fellow target is in line of sight
					bool isCloseToDeadPed = false;
					// isCloseToDeadPed becomes true when this target has clear line of sight to
					// any other target that exists and is dead; no distance is measured.
					for (int j = 0; j < _targets.Count; j++)
					{
						if (i != j && _targets[j].ped.Exists() && _targets[j].ped.IsDead && Function.Call<bool>(Hash.HAS_ENTITY_CLEAR_LOS_TO_ENTITY, _targets[i].ped, _targets[j].ped, 17))
						{
							isCloseToDeadPed = true;
							break;
						}
					}
					// The reaction also needs the target's blip to exist and the player within 15
					// units; & binds tighter than &&.
					if (_targets[i].ped.CurrentBlip.Exists() & isNearby && isCloseToDeadPed)
					{
						if (_targets[i].ped.Weapons.BestWeapon != null)
						{
							_targets[i].ped.Task.FightAgainst(Game.Player.Character);
						}
						else if (_targets[i].ped.Weapons.BestWeapon == null)
						{
							_targets[i].ped.Task.FleeFrom(Game.Player.Character);
							uselessbool = false;
						}
					}

					// Only living required, non-defend targets hold the group open.
					// Defend-required targets never block completion and matter only by dying.
					if (_targets[i].isRequired && !_targets[i].isDefendRequired)
					{
						killAllRequiredTargetsCompleted = false;
					}
				}
			}

			// A required pickup whose entity no longer reports alive has its blip removed and
			// stops blocking completion.
			int pickupsLength = _requiredPickups.Count;
			for (int i = 0; i < pickupsLength; i++)
			{
				if (!_requiredPickups[i].pickup.IsAlive)
				{
					_requiredPickups[i].pickup.CurrentBlip.Remove();
				}
				else
				{
					pickupsCollected = false;
				}
			}

			// vehiclesRetained stays true only when every required vehicle reports not alive.
			int vehiclesLength = _requiredVehicles.Count;
			for (int i = 0; i < vehiclesLength; i++)
			{
				if (!_requiredVehicles[i].vehicle.IsAlive)
				{
					_requiredVehicles[i].vehicle.CurrentBlip.Remove();
				}
				else
				{
					vehiclesRetained = false;
				}
			}

			foreach (var musicTrigger in _musicTriggers)
			{
				// A fired trigger is skipped unless canBeReTriggered. A trigger whose start event
				// matches the music now playing is skipped unless triggerIfTheSameIsPlaying.
				if (musicTrigger.isTriggered && !musicTrigger.canBeReTriggered)
				{
					continue;
				}
				if (_currentMissionMusic != null && _currentMissionMusic.start == musicTrigger.start && !musicTrigger.triggerIfTheSameIsPlaying)
				{
					continue;
				}
				switch (musicTrigger.type)
				{
					case MusicTriggerType.TARGET_PROXIMITY:
						{
							// The cast relies on type matching the trigger's class; a mismatch
							// throws InvalidCastException. A null targetEntity, left by an
							// unmatched id, never fires.
							MissionMusicTargetProximityTrigger trigger = (MissionMusicTargetProximityTrigger)musicTrigger;
							if (trigger.targetEntity != null && World.GetDistance(trigger.targetEntity.Position, Game.Player.Character.Position) < trigger.distance)
							{
								trigger.isTriggered = true;
								// Proximity triggers send the current music's end event before
								// starting their own.
								if (_currentMissionMusic != null)
								{
									Function.Call(Hash.TRIGGER_MUSIC_EVENT, _currentMissionMusic.end);
								}
								Function.Call(Hash.TRIGGER_MUSIC_EVENT, trigger.start);
								_currentMissionMusic = musicTrigger;
							}
						}
						break;
					case MusicTriggerType.TARGET_DEAD:
						{
							MissionMusicTargetDeadTrigger trigger = (MissionMusicTargetDeadTrigger)musicTrigger;
							// Dead triggers fire once their entity is dead and start their music
							// without sending an end event for the current one.
							if (trigger.targetEntity != null && trigger.targetEntity.IsDead)
							{
								trigger.isTriggered = true;
								Function.Call(Hash.TRIGGER_MUSIC_EVENT, trigger.start);
								_currentMissionMusic = musicTrigger;
							}
						} break;
				}
			}

			if (killAllRequiredTargetsCompleted && pickupsCollected && vehiclesRetained)
			{
				// Pays a random amount from moneyRewardMin up to but excluding moneyRewardMax,
				// rounded to the nearest moneyRewardStep. Example: min 1000, max 5000, step 250
				// and a draw of 3130 give 12.52, rounded to 13, so 3250 is paid. Math.Round rounds
				// halves to even, so a draw of 3125 gives 12.5, then 12, then 3000.
				Game.Player.Money += (int)(Math.Round((float)randomInstance.Next(_currentMission.targetGroups[_currentTargetGroup].moneyRewardMin, _currentMission.targetGroups[_currentTargetGroup].moneyRewardMax) / _currentMission.targetGroups[_currentTargetGroup].moneyRewardStep) * _currentMission.targetGroups[_currentTargetGroup].moneyRewardStep);

				// The wanted level is applied unless the group allows skipping it and stayed
				// stealthy. It is only ever raised, never lowered.
				if (!_currentMission.targetGroups[_currentTargetGroup].skipWantedOnStealthKill || !_currentGroupIsStealth)
				{
					if (Game.Player.WantedLevel < _currentMission.targetGroups[_currentTargetGroup].wantedLevelOnComplete)
					{
						Game.Player.WantedLevel = _currentMission.targetGroups[_currentTargetGroup].wantedLevelOnComplete;
					}
				}
				// Killed messages are queued before nextTargetGroup, which may replace them with
				// the next group's start messages or end the mission.
				showMessages(_currentMission.targetGroups[_currentTargetGroup].onGroupKilledMessages);

				nextTargetGroup();
			}
		}

		/// <summary>
		/// Empty; only key release acts.
		/// </summary>
		private void OnKeyDown(object sender, KeyEventArgs e)
		{
		}

		/// <summary>
		/// On release of START_STOP_KEY, starts a random eligible job or cancels the running one.
		/// </summary>
		private void OnKeyUp(object sender, KeyEventArgs e)
		{

			// & binds tighter than |, so each story model is paired with its own unlock flag,
			// while the two freemode models are always allowed.
			if (Game.Player.Character.Model == "Player_two" & trevorUnlocked | Game.Player.Character.Model == "Player_one" & franklinUnlocked | Game.Player.Character.Model == "Player_zero" & michaelUnlocked | Game.Player.Character.Model == "MP_M_Freemode_01" | Game.Player.Character.Model == "MP_F_Freemode_01")
			{
				// No job is started or cancelled while loading, paused, during a fade, during
				// another mission, or when the player is not playing.
				if (Game.IsLoading || Game.IsPaused || Game.IsScreenFadedOut || Game.IsScreenFadingIn || Game.IsScreenFadingOut || Game.MissionFlag || !Game.Player.IsPlaying || !Game.Player.CanStartMission)
				{
					return;
				}
				if (e.KeyCode == START_STOP_KEY)
				{
					if (_missions.Count == 0)
					{
						UI.Notify("JavelinV: Missions are not loaded!");
						return;
					}

					// The cooldown only blocks starting; a running mission can still be cancelled.
					if (cooldowntime > Game.GameTime && !_onAssassinationMission)
					{
						JavelinNotification.notifyPlayer("No jobs.", "I got nothing for you right now.");
						return;
					}
					// Recording the ped here gives OnTick its baseline for spotting a character
					// switch.
					_currentPlayerPed = Game.Player.Character;
					var missionsForCurrentCharacter = currentCharactersMissions;
					if (missionsForCurrentCharacter.Count == 0)
					{
						JavelinNotification.notifyPlayer("No jobs.", "Hey, I have no job for you at the moment, hit me up another time.");
						return;
					}

					if (!_onAssassinationMission)
					{
						// Emptying a full history first makes sure at least one unused index
						// exists before drawing.
						resetRandomisationIfAllMissionsCompleted();
						// Makes up to 5000 random draws; an already-used index or a rejected
						// location each cost one attempt. In a do-while, continue still evaluates
						// the loop condition, so used indexes cannot loop forever.
						int attempts = 5000;
						int index;
						do
						{
							index = randomInstance.Next(0, missionsForCurrentCharacter.Count);
							if (currentCharacterMissionIndexesSoFar.IndexOf(index) != -1)
							{
								attempts--;
								continue;
							}

							var mission = missionsForCurrentCharacter[index];
							// Set when a location is too close or farther than range.
							bool isLocationRejected = false;
							// Only the locations of the first target and first vehicle in group 0
							// are checked, so group 0 must exist. A mission is rejected if any
							// such location is within 100 units or beyond range. Example: with a
							// range of 1000, locations at 60 or 1200 units reject the mission,
							// while 300 and 900 pass.
							if (mission.targetGroups[0].targets.Count > 0)
							{
								foreach (var targetLocation in mission.targetGroups[0].targets[0].locations)
								{
									if (Game.Player.Character.IsInRangeOf(targetLocation.location, 100f))
									{
										isLocationRejected = true;
									}
								}
							}
							if (mission.targetGroups[0].vehicles.Count > 0)
							{
								foreach (var vehicleLocation in mission.targetGroups[0].vehicles[0].locations)
								{
									if (Game.Player.Character.IsInRangeOf(vehicleLocation.location, 100f))
									{
										isLocationRejected = true;
									}
								}
							}
							if (mission.targetGroups[0].targets.Count > 0)
							{
								foreach (var targetLocation in mission.targetGroups[0].targets[0].locations)
								{
									if (!Game.Player.Character.IsInRangeOf(targetLocation.location, range))
									{
										isLocationRejected = true;
									}
								}
							}
							if (mission.targetGroups[0].vehicles.Count > 0)
							{
								foreach (var vehicleLocation in mission.targetGroups[0].vehicles[0].locations)
								{
									if (!Game.Player.Character.IsInRangeOf(vehicleLocation.location, range))
									{
										isLocationRejected = true;
									}
								}
							}

							if (!isLocationRejected)
							{
								break;
							}
							attempts--;
						} while (attempts != 0);

						// attempts is at least 1 after a break, so 0 means every draw failed.
						if (attempts == 0)
						{
							JavelinNotification.notifyPlayer("No jobs.", "I got nothing for you at your location.");
							return;
						}

						// The cooldown starts when a job is given, not when it ends.
						cooldowntime = Game.GameTime + cooldown;
						startMission(missionsForCurrentCharacter[index]);
						// The index is stored in the current model's history; for non-story models
						// nothing is kept, so their jobs may repeat.
						addToCurrentCharacterMissionIndexesSoFar(index);
						debugUINotify("Mission index: " + index);
					}
					else
					{
						cancelMission();
					}
				}
			}
		}

		/// <summary>
		/// Maps the player model hash to that character's pool and returns the list itself; any
		/// other model gets the full mission list.
		/// </summary>
		private List<MissionBlueprint> currentCharactersMissions
		{
			get
			{
				switch ((PlayerModel)Game.Player.Character.Model.Hash)
				{
					case PlayerModel.FRANKLIN:
						return _franklinMissions;
					case PlayerModel.TREVOR:
						return _trevorMissions;
					case PlayerModel.MICHAEL:
						return _michaelMissions;
				}
				return _missions;
			}
		}

		/// <summary>
		/// Models other than the three story characters have no history, so their index is dropped.
		/// </summary>
		private void addToCurrentCharacterMissionIndexesSoFar(int index)
		{
			switch ((PlayerModel)Game.Player.Character.Model.Hash)
			{
				case PlayerModel.FRANKLIN:
					_missionIndexesSoFarFranklin.Add(index);
					break;
				case PlayerModel.TREVOR:
					_missionIndexesSoFarTrevor.Add(index);
					break;
				case PlayerModel.MICHAEL:
					_missionIndexesSoFarMichael.Add(index);
					break;
			}
		}

		/// <summary>
		/// Returns the live list for story characters, so callers can clear it. Other models get a
		/// new empty list on each call, so additions and clears have no effect for them.
		/// </summary>
		private List<int> currentCharacterMissionIndexesSoFar
		{
			get
			{
				switch ((PlayerModel)Game.Player.Character.Model.Hash)
				{
					case PlayerModel.FRANKLIN:
						return _missionIndexesSoFarFranklin;
					case PlayerModel.TREVOR:
						return _missionIndexesSoFarTrevor;
					case PlayerModel.MICHAEL:
						return _missionIndexesSoFarMichael;
				}
				return new List<int>();
			}
		}

		/// <summary>
		/// Name used in job notifications; a model outside the listed five gives ERROR.
		/// </summary>
		public static string characterName
		{
			get
			{
				switch ((PlayerModel)Game.Player.Character.Model.Hash)
				{
					case PlayerModel.FRANKLIN:
						return "Franklin";
					case PlayerModel.TREVOR:
						return "Trevor";
					case PlayerModel.MICHAEL:
						return "Michael";
					case PlayerModel.PLAYER:
						return "Player";
					case PlayerModel.LADY:
						return "Lady";
				}
				return "ERROR";
			}
		}

		/// <summary>
		/// Phone counterpart of the start key. It makes the same checks, except that the cooldown
		/// is tested before mission loading and the too-close radius is 200 instead of 100. Each
		/// exit path calls _iFruit.Close.
		/// </summary>
		private void ContactAnswered(iFruitContact contact)
		{

			if (Game.Player.Character.Model == "Player_two" & trevorUnlocked | Game.Player.Character.Model == "Player_one" & franklinUnlocked | Game.Player.Character.Model == "Player_zero" & michaelUnlocked | Game.Player.Character.Model == "MP_M_Freemode_01" | Game.Player.Character.Model == "MP_F_Freemode_01")
			{
				if (Game.IsLoading || Game.IsPaused || Game.IsScreenFadedOut || Game.IsScreenFadingIn || Game.IsScreenFadingOut || Game.MissionFlag || !Game.Player.IsPlaying || !Game.Player.CanStartMission)
				{
					_iFruit.Close(1000);
					return;
				}

				// As with the key, the cooldown only blocks starting a job; answering during a
				// mission still cancels it.
				if (cooldowntime > Game.GameTime && !_onAssassinationMission)
				{
					JavelinNotification.notifyPlayer("No jobs.", "I got nothing for you right now.");
					_iFruit.Close(1000);
					return;
				}

				if (_missions.Count == 0)
				{
					UI.Notify("JavelinV: Missions are not loaded!");
					_iFruit.Close(1000);
					return;
				}
				_currentPlayerPed = Game.Player.Character;
				var missionsForCurrentCharacter = currentCharactersMissions;
				if (missionsForCurrentCharacter.Count == 0)
				{
					JavelinNotification.notifyPlayer("No jobs.", "Hey, I have no job for you at the moment, hit me up another time.");
					_iFruit.Close(1000);
					return;
				}
				if (!_onAssassinationMission )
				{
					resetRandomisationIfAllMissionsCompleted();
					int attempts = 5000;
					int index;
					do
					{
						index = randomInstance.Next(0, missionsForCurrentCharacter.Count);
						if (currentCharacterMissionIndexesSoFar.IndexOf(index) != -1)
						{
							attempts--;
							continue;
						}

						var mission = missionsForCurrentCharacter[index];
						bool isLocationRejected = false;
						// Example: a location 150 units away passes the key path's 100-unit check
						// but is rejected here.
						if (mission.targetGroups[0].targets.Count > 0)
						{
							foreach (var targetLocation in mission.targetGroups[0].targets[0].locations)
							{
								if (Game.Player.Character.IsInRangeOf(targetLocation.location, 200f))
								{
									isLocationRejected = true;
								}
							}
						}
						if (mission.targetGroups[0].vehicles.Count > 0)
						{
							foreach (var vehicleLocation in mission.targetGroups[0].vehicles[0].locations)
							{
								if (Game.Player.Character.IsInRangeOf(vehicleLocation.location, 200f))
								{
									isLocationRejected = true;
								}
							}
						}
						if (mission.targetGroups[0].targets.Count > 0)
						{
							foreach (var targetLocation in mission.targetGroups[0].targets[0].locations)
							{
								if (!Game.Player.Character.IsInRangeOf(targetLocation.location, range))
								{
									isLocationRejected = true;
								}
							}
						}
						if (mission.targetGroups[0].vehicles.Count > 0)
						{
							foreach (var vehicleLocation in mission.targetGroups[0].vehicles[0].locations)
							{
								if (!Game.Player.Character.IsInRangeOf(vehicleLocation.location, range))
								{
									isLocationRejected = true;
								}
							}
						}

						if (!isLocationRejected)
						{

							break;
						}
						attempts--;
					} while (attempts != 0);

					if (attempts == 0)
					{
						JavelinNotification.notifyPlayer("No jobs.", "I got nothing for you at your location.");
						_iFruit.Close(1000);
						return;
					}

					cooldowntime = Game.GameTime + cooldown;
					_iFruit.Close(1000);
					startMission(missionsForCurrentCharacter[index]);
					addToCurrentCharacterMissionIndexesSoFar(index);
					debugUINotify("Mission index: " + index);
					_iFruit.Close(1000);
				}
				else
				{
					_iFruit.Close(1000);
					cancelMission();
				}
			}
		}

		/// <summary>
		/// Advances the phone add-on once per tick; subscribed alongside OnTick in the constructor.
		/// </summary>
		private void ifruitupdate(object sender, EventArgs e)
		{
			_iFruit.Update();
		}
	}
}
