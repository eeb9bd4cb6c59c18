/*
 * Spawns and directs one mission ped from its blueprint. The constructor picks a random model,
 * location and weapon. It sets the relationship group and blip colour from the blueprint's
 * relationship string or defend flag, then starts on-foot behaviour. After that the caller may
 * hand the ped a task sequence, send it to chat with another target, or put it in its cruise
 * vehicle. The vehicle step sets a flag that blocks later chat orders, and clear() releases the
 * ped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GTA;
using GTA.Native;
using GTA.Math;

namespace JavelinV
{
   class MissionTarget
    {
        private const int DEFAULT_PED_MODEL = 2111372120; // a_m_o_soucent_03
        private MissionTargetBlueprint _blueprint;
        private string _id;
        private bool _lookingForOwnVehicle = false;
        public TaskSequence taskSequence;
        private Ped _ped;
        public Ped ped
        {
            get
            {
                return _ped;
            }
        }
        public MissionTarget(MissionTargetBlueprint blueprint)
        {
            this._blueprint = blueprint;
            this._id = blueprint.id;

            // Next's upper bound is exclusive, so each listed model can be chosen.
            long modelHash = blueprint.modelHashes[JavelinV.randomInstance.Next(0, blueprint.modelHashes.Count)];
            Model pedModel = new Model((PedHash)modelHash);
            pedModel.Request();
            int loadTime = 100;
            // Unlike the pickup and vehicle loaders, this loop has no exit on timeout. Every 100
            // polls (about a second) it switches to DEFAULT_PED_MODEL, resets the counter, and
            // keeps waiting until some model is loaded.
            while (!pedModel.IsLoaded)
            {
                JavelinV.debugUINotify("Loading model: " + modelHash);
                Script.Wait(10);
                loadTime--;
                if (loadTime == 0)
                {
                    pedModel = new Model(DEFAULT_PED_MODEL);
                    pedModel.Request();
                    loadTime = 100;
                }
            }
            JavelinV.debugUINotify("Model loaded.");
            MissionEntityLocation location = blueprint.locations[JavelinV.randomInstance.Next(0, blueprint.locations.Count)];
            _ped = World.CreatePed(pedModel, location.location);
            // The model is released once the ped exists, because the ped no longer needs the
            // request held.
            pedModel.MarkAsNoLongerNeeded();

            _ped.IsPersistent = true;
            _ped.Heading = location.angle;
            _ped.Armor = blueprint.armor;
            if (blueprint.weaponHashes.Count > 0)
            {
                // The ped gets a random blueprint weapon with 999 rounds. Accuracy is only set
                // when a weapon is given.
                _ped.Weapons.Give((WeaponHash)blueprint.weaponHashes[JavelinV.randomInstance.Next(0, blueprint.weaponHashes.Count)], 999, false, true);
                _ped.CanSwitchWeapons = true;
                // The maximum is exclusive: min 40 and max 60 give 40 to 59, and min greater than
                // max throws.
                _ped.Accuracy = JavelinV.randomInstance.Next(blueprint.minAccuracy, blueprint.maxAccuracy);
            }
            _ped.Task.StandStill(1000);
            Function.Call(Hash.SET_PED_KEEP_TASK, _ped, false);

            _ped.Task.LookAt(_ped.Position);

            
            BlipColor TargetColor;

            // An unrecognised relationship string falls back to the CLUELESS setup. Defend targets
            // skip the switch and keep IsEnemy unchanged.
            if (blueprint.isDefendRequired==false)
            {
                switch (blueprint.playerRelationship)
                {
                    case "CLUELESS":
                        _ped.RelationshipGroup = JavelinV.CLUELESS_TARGET_RELATIONSHIP_GROUP;
                        _ped.IsEnemy = false;
                        TargetColor = BlipColor.Yellow;
                        break;
                    case "AWARE":
                        _ped.RelationshipGroup = JavelinV.AWARE_TARGET_RELATIONSHIP_GROUP;
                        // AWARE targets use a numeric blip colour that has no named BlipColor.
                        TargetColor = (BlipColor)51;
                        _ped.IsEnemy = true;
                        break;
                    case "HOSTILE":
                        _ped.RelationshipGroup = JavelinV.HOSTILE_TARGET_RELATIONSHIP_GROUP;
                        _ped.IsEnemy = true;
                        TargetColor = BlipColor.Red;
                        break;
                    default:
                        _ped.RelationshipGroup = JavelinV.CLUELESS_TARGET_RELATIONSHIP_GROUP;
                        _ped.IsEnemy = false;
                        TargetColor = BlipColor.Yellow;
                        break;
                }
            }
            else
            {
                TargetColor = BlipColor.Green;
                _ped.RelationshipGroup = JavelinV.DEFEND_TARGET_RELATIONSHIP_GROUP;
            }
            // The on-foot behaviours apply only to peds without a cruise vehicle;
            // lookForOwnVehicle handles the others.
            if (blueprint.cruiseVehicleID.Length == 0)
            {
                if (blueprint.isWalkingAround == true)
                {
                    _ped.Task.WanderAround();
                }
                if (blueprint.isguard == true)
                {
					// For isguard, a native is called by hash with the ped's position and heading,
					// 5.0 and -1.
					Function.Call((Hash)0xD2A207EEBDF9889B, _ped, _ped.Position.X, _ped.Position.Y, _ped.Position.Z, _ped.Heading, 5.0f, -1);
                }    
                if (blueprint.isdefensive == true)
                {
					Function.Call((Hash)0x9D3151A373974804, _ped, _ped.Position.X, _ped.Position.Y, _ped.Position.Z, _ped.Heading, 5.0f);
                    Function.Call(Hash.SET_PED_COMBAT_MOVEMENT, _ped, 1); // 1 = defensive
                    Function.Call(Hash.SET_PED_COMBAT_RANGE, _ped, 0); // 0 = near
                }
                else if (JavelinV.randomInstance.Next(0, 100) < 5)
                {
                    _ped.Task.UseMobilePhone();
                }
            }
            JavelinV.debugUINotify("Target created.");
            // A blip is always added, so clear() always has one to remove. Unmarked targets keep
            // it with Alpha 0 and no route, which makes it invisible.
            _ped.AddBlip();

            if (blueprint.isMarkedOnMap == true)
            {
				_ped.CurrentBlip.Color = TargetColor ;
				_ped.CurrentBlip.Scale = 0.7f;
				_ped.CurrentBlip.ShowRoute = true;
				_ped.CurrentBlip.Alpha = 250;
            }
			if (blueprint.isMarkedOnMap == false)
			{
				_ped.CurrentBlip.Color = TargetColor;
				_ped.CurrentBlip.Scale = 0.7f;
				_ped.CurrentBlip.Alpha = 0;
			}
			// The native is called by hash with the spawn X and Y and 600.0; MissionVehicle makes
			// the same call.
			Function.Call((Hash)0x387EAD7EE42F6685, location.location.X, location.location.Y, 600.00f);
            // mark target as mission entity
            Function.Call(Hash.SET_ENTITY_AS_MISSION_ENTITY, _ped);
        }


        /// <summary>
        /// Builds the blueprint's tasks into one sequence and starts it on the ped. CHAT_TO and
        /// FIGHT_AGAINST use the first target in the list whose id matches; if none matches, that
        /// step is left out without error.
        /// </summary>
        public void beginTaskSequence(List<MissionTarget> targets)
        {
            if (_blueprint.tasks.Count == 0) return;
            if (Entity.Exists(_ped))
            {
                taskSequence = new TaskSequence();

                //START: BUILD THE TASK SEQUENCE
                foreach (TaskBlueprint task in _blueprint.tasks)
                {
                    switch (task.type)
                    {

                        case TaskType.RUN_TO:
                            // The blueprint Z is discarded and replaced with the ground height at
                            // that X, Y, so run points are given in two dimensions.
                            Vector3 runLocation = new Vector3(((TaskRunTo)task).location.X, ((TaskRunTo)task).location.Y, 0.0f);
                            runLocation.Z = World.GetGroundHeight(runLocation);
                            taskSequence.AddTask.RunTo(runLocation);
                            break;
                        case TaskType.WAIT:
                            taskSequence.AddTask.Wait(((TaskWait)task).duration);
                            break;
                        case TaskType.JUMP:
                            taskSequence.AddTask.Jump();
                            break;
                        case TaskType.CHAT_TO:
                            foreach (MissionTarget thisTarget in targets)
                            {
                                if (thisTarget.id == ((TaskChatTo)task).targetID)
                                {
                                    taskSequence.AddTask.ChatTo(thisTarget.ped);
                                    break;
                                }
                            }
                            break;
                        case TaskType.FIGHT_AGAINST:
                            foreach (MissionTarget thisTarget in targets)
                            {
                                if (thisTarget.id == ((TaskFightAgainst)task).targetID)
                                {
                                    taskSequence.AddTask.FightAgainst(thisTarget.ped);
                                    break;
                                }
                            }
                            break;
                    }
                }
                // The sequence must be closed before the ped can perform it. It is disposed right
                // after being handed over, so the public taskSequence field then refers to a
                // disposed sequence.
                taskSequence.Close();
                _ped.Task.PerformSequence(taskSequence);
                taskSequence.Dispose();
                //END: BUILD THE TASK SEQUENCE
            }
        }

        /// <summary>
        /// Only the first target with a matching id is used, and no match means no task. Once the
        /// ped has been sent to its vehicle, this returns without acting.
        /// </summary>
        public void chatToTarget(List<MissionTarget> missionTargets)
        {
            // This target chats with another target
            if (_blueprint.chatToTargetID.Length > 0 && !_lookingForOwnVehicle)
            {
                MissionTarget chatToTarget = null;
                foreach (MissionTarget target in missionTargets)
                {
                    if (target.id == _blueprint.chatToTargetID)
                    {
                        chatToTarget = target;
                        break;
                    }
                }
                if (chatToTarget != null) _ped.Task.ChatTo(chatToTarget.ped);
            }
        }

        /// <summary>
        /// Nothing here checks _lookingForOwnVehicle, so each call with a matching vehicle issues
        /// the seat change and drive task again.
        /// </summary>
        public void lookForOwnVehicle(List<MissionVehicle> missionVehicles)
        {
            // This target gets into cruise vehicle
            if (_blueprint.cruiseVehicleID.Length > 0)
            {
                MissionVehicle cruiseVehicle = null;
                foreach (MissionVehicle vehicle in missionVehicles)
                {
                    if (vehicle.id == _blueprint.cruiseVehicleID)
                    {
                        cruiseVehicle = vehicle;
                        break;
                    }
                }
                if (cruiseVehicle != null)
                {
                    if (_blueprint.startInVehicle == true)
                    {
                        // The ped is warped straight into the seat: driver when isDriver is set,
                        // otherwise passenger.
                        _ped.SetIntoVehicle(cruiseVehicle.vehicle, (_blueprint.isDriver==true ? VehicleSeat.Driver : VehicleSeat.Passenger));
                    }
                    if (cruiseVehicle.vehicle.ClassType == VehicleClass.Planes) {
                        // Planes get a plane mission aimed at the vehicle's current position, with
                        // maxFlyZ and minFlyZ passed last in that order. Other vehicle classes
                        // cruise at the blueprint speed with a fixed driving-style value.
                        Function.Call(Hash.TASK_PLANE_MISSION,
                            _ped,
                            cruiseVehicle.vehicle,
                            0,
                            _ped,
                            cruiseVehicle.vehicle.Position.X,
                            cruiseVehicle.vehicle.Position.Y,
                            cruiseVehicle.vehicle.Position.Z,
                            8,
                            0.0,
                            0.0,
                            0.0,
                            _blueprint.maxFlyZ,
                            _blueprint.minFlyZ);
                    } else {
                        _ped.Task.CruiseWithVehicle(cruiseVehicle.vehicle, _blueprint.cruiseVehicleSpeed, 0x000000ab);
                    }
                    // Setting this flag stops chatToTarget from overriding the drive task later.
                    _lookingForOwnVehicle = true;
                    cruiseVehicle.vehicle.IsStolen = false;
                }
            }
        }
        
        public bool isDefendRequired
        {
            get
            {
                return _blueprint.isDefendRequired;
            }
        }

        public bool isRequired
        {
            get
            {
                return _blueprint.isRequired;
            }
        }

        /// <summary>
        /// The id is copied from the blueprint when the ped is built.
        /// </summary>
        public string id
        {
            get
            {
                return _id;
            }
        }

        public void clear()
        {
			// AlwaysKeepTask is set first so the ped keeps doing its current task after it is
			// released.
			_ped.AlwaysKeepTask = true;
			_ped.CurrentBlip.Remove();
			_ped.MarkAsNoLongerNeeded();
        }


    }
}
