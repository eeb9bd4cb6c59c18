/*
 * Builds MissionBlueprint objects from XML. A fixed reference file lists mission files by their
 * PATH attribute, and each mission file is parsed into missions, target groups, targets, vehicles,
 * pickups, messages, music triggers and tasks. getMissions passes one list by reference down this
 * chain, and a mission is appended only after all of its groups parse. An error in a mission file
 * drops the mission being built and every later one in that file, while other files still load.
 * Numbers use the invariant culture, and flags are integers where nonzero means true.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using GTA;
using GTA.Math;

namespace JavelinV
{
    class MissionXMLLoader
    {
        /// <summary>
        /// This is a relative path, so it resolves against the process's current directory.
        /// </summary>
        private static readonly string REFERENCE_FILE_PATH = "scripts/JavelinV/JavelinVMissionReferences.xml";

        /// <summary>
        /// Returns a new list on each call; if the reference file is missing or unreadable, the
        /// list comes back empty.
        /// </summary>
        public static List<MissionBlueprint> getMissions()
        {
            List<MissionBlueprint> result = new List<MissionBlueprint>();
            generateMissionsFromReferencedFiles(ref result);
            return result;
        }

        /// <summary>
        /// Hands each reference's PATH value to generateMissionsFromXML in document order, so
        /// missions appear in the result in file order.
        /// </summary>
        private static void generateMissionsFromReferencedFiles(ref List<MissionBlueprint> result)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, external DTDs and entities named in the XML are not fetched.
                doc.XmlResolver = null;
                doc.Load(REFERENCE_FILE_PATH);

                // Every child of the root counts as a reference and must carry PATH. One without
                // it throws here, and the catch then ends the loop, skipping all later references.
                foreach (XmlNode node in doc.DocumentElement.ChildNodes)
                {
                    // Errors inside the referenced file are caught by generateMissionsFromXML
                    // itself, so they do not end this loop.
                    generateMissionsFromXML(ref result, node.Attributes["PATH"].Value);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Parses one mission file, treating each child of the root as a mission and appending each
        /// finished mission to result. Any exception jumps to the empty catch at the end. Causes
        /// include a missing mandatory element or attribute, a bad number and an unknown enum name.
        /// The mission in progress is then dropped along with the rest of the file, while missions
        /// already appended stay.
        /// </summary>
        private static void generateMissionsFromXML(ref List<MissionBlueprint> result, String path)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(path);

                foreach (XmlNode missionNode in doc.DocumentElement.ChildNodes)
                {
                    MissionBlueprint mission = new MissionBlueprint();
                    mission.targetGroups = new List<MissionTargetGroupBlueprint>();

                    // The default list is replaced only when ELIGIBLE_CHARACTERS exists; an empty
                    // element leaves the mission with no eligible characters.
                    if (missionNode.SelectSingleNode("ELIGIBLE_CHARACTERS") != null)
                    {
                        mission.characterEligible = new List<PlayerModel>();
                        foreach (XmlNode eligibleCharacterNode in missionNode.SelectSingleNode("ELIGIBLE_CHARACTERS").ChildNodes)
                        {
                            // Each child's text is matched to a PlayerModel name ignoring case, so
                            // trevor gives TREVOR; an unknown name throws and ends the file.
                            mission.characterEligible.Add(((PlayerModel)Enum.Parse(typeof(PlayerModel), eligibleCharacterNode.InnerText, true)));
                        }
                    }

                    debugUINotify("LoadMission");


                    // TARGET_GROUPS is mandatory; without it, SelectSingleNode returns null and
                    // the ChildNodes access throws.
                    foreach (XmlNode targetGroupNode in missionNode.SelectSingleNode("TARGET_GROUPS").ChildNodes)
                    {
                        debugUINotify("LoadGroup");
                        // Every list is created up front, so a group without an optional section
                        // still holds an empty list rather than null.
                        MissionTargetGroupBlueprint targetGroup = new MissionTargetGroupBlueprint();
                        targetGroup.targets = new List<MissionTargetBlueprint>();
                        targetGroup.pickups = new List<MissionPickupBlueprint>();
                        targetGroup.vehicles = new List<MissionVehicleBlueprint>();
                        targetGroup.onGroupStartMessages = new List<MissionMessage>();
                        targetGroup.onGroupKilledMessages = new List<MissionMessage>();
                        targetGroup.onGroupFailedMessages = new List<MissionMessage>();
                        targetGroup.musicTriggers = new List<MissionMusicTrigger>();
                        debugUINotify("GroupSetup OK");
                        // Both wanted attributes and the REWARD element with all three money
                        // attributes are mandatory for every group.
                        targetGroup.wantedLevelOnComplete = int.Parse(targetGroupNode.Attributes["WANTED_LEVEL_ON_COMPLETE"].Value, CultureInfo.InvariantCulture);
                        // Flags are integers where any nonzero value means true, so 2 counts as
                        // true while the text true throws a FormatException.
                        targetGroup.skipWantedOnStealthKill = int.Parse(targetGroupNode.Attributes["SKIP_WANTED_ON_STEALTH"].Value, CultureInfo.InvariantCulture) != 0;
                        debugUINotify("Wanted OK");
                        // REWARD is looked up once per attribute, and each lookup returns the same
                        // first REWARD child.
                        targetGroup.moneyRewardMin = int.Parse(targetGroupNode.SelectSingleNode("REWARD").Attributes["MONEY_MIN"].Value, CultureInfo.InvariantCulture);
                        targetGroup.moneyRewardMax = int.Parse(targetGroupNode.SelectSingleNode("REWARD").Attributes["MONEY_MAX"].Value, CultureInfo.InvariantCulture);
                        targetGroup.moneyRewardStep = int.Parse(targetGroupNode.SelectSingleNode("REWARD").Attributes["MONEY_STEP"].Value, CultureInfo.InvariantCulture);
                        debugUINotify("Reward OK");

                        if (targetGroupNode.SelectSingleNode("MUSIC_TRIGGERS") != null)
                        {
                            debugUINotify("MusicTriggers");
                            foreach (XmlNode musicTriggerNode in targetGroupNode.SelectSingleNode("MUSIC_TRIGGERS").ChildNodes)
                            {
                                // createMissionMusicTriggerFromXMLNode builds the subclass that
                                // matches each child's TYPE.
                                targetGroup.musicTriggers.Add(createMissionMusicTriggerFromXMLNode(musicTriggerNode));
                            }
                            debugUINotify("MusicTriggers OK");
                        }

                        // TARGETS is optional; a group without it has no targets but can still
                        // have vehicles and pickups.
                        if (targetGroupNode.SelectSingleNode("TARGETS") != null)
                        {
                            foreach (XmlNode targetNode in targetGroupNode.SelectSingleNode("TARGETS").ChildNodes)
                            {
                                debugUINotify("LoadTarget");
                                MissionTargetBlueprint target = new MissionTargetBlueprint();
                                // ID is mandatory. Each attribute checked for null after it is
                                // optional and keeps its MissionTargetBlueprint default when
                                // absent.
                                target.id = targetNode.Attributes["ID"].Value;
                                if (targetNode.Attributes["REQUIRED"] != null)
                                {
                                    // Only a value of 0 clears isRequired, which starts true; for
                                    // example, 1 or 5 keep it true.
                                    target.isRequired = int.Parse(targetNode.Attributes["REQUIRED"].Value, CultureInfo.InvariantCulture) != 0;
                                }
                                if (targetNode.Attributes["DEFEND_REQUIRED"] != null)
                                {
                                    target.isDefendRequired = int.Parse(targetNode.Attributes["DEFEND_REQUIRED"].Value, CultureInfo.InvariantCulture) != 0;
                                }
                                if (targetNode.Attributes["IS_DRIVER"] != null)
                                {
                                    target.isDriver = int.Parse(targetNode.Attributes["IS_DRIVER"].Value, CultureInfo.InvariantCulture) != 0;
                                }

                                if (targetNode.Attributes["CHAT_TO_TARGET_ID"] != null)
                                {
                                    target.chatToTargetID = targetNode.Attributes["CHAT_TO_TARGET_ID"].Value;
                                }

                                if (targetNode.Attributes["CRUISE_VEHICLE_ID"] != null)
                                {
                                    target.cruiseVehicleID = targetNode.Attributes["CRUISE_VEHICLE_ID"].Value;
                                }
                                if (targetNode.Attributes["CRUISE_VEHICLE_SPEED"] != null)
                                {
                                    // Parsed with the invariant culture, so 12.5 means 12.5 on any
                                    // machine locale, while 12,5 treats the comma as a thousands
                                    // separator and gives 125.
                                    target.cruiseVehicleSpeed = float.Parse(targetNode.Attributes["CRUISE_VEHICLE_SPEED"].Value, CultureInfo.InvariantCulture);
                                }

                                if (targetNode.Attributes["START_IN_VEHICLE"] != null)
                                {
                                    target.startInVehicle = int.Parse(targetNode.Attributes["START_IN_VEHICLE"].Value, CultureInfo.InvariantCulture) != 0;
                                }
                                if (targetNode.Attributes["MARKED_ON_MAP"] != null)
                                {
                                    target.isMarkedOnMap = int.Parse(targetNode.Attributes["MARKED_ON_MAP"].Value, CultureInfo.InvariantCulture) != 0;
                                }

                                if (targetNode.Attributes["WALKING_AROUND"] != null)
                                {
                                    target.isWalkingAround = int.Parse(targetNode.Attributes["WALKING_AROUND"].Value, CultureInfo.InvariantCulture) != 0;
                                }
                                if (targetNode.Attributes["GUARD"] != null)
                                {
                                    target.isguard = int.Parse(targetNode.Attributes["GUARD"].Value, CultureInfo.InvariantCulture) != 0;
                                }
                                if (targetNode.Attributes["DEFENSIVE"] != null)
                                {
                                    target.isdefensive = int.Parse(targetNode.Attributes["DEFENSIVE"].Value, CultureInfo.InvariantCulture) != 0;
                                }

                                if (targetNode.Attributes["ACCURACY_MIN"] != null)
                                {
                                    // Each accuracy bound is read on its own, so setting only
                                    // ACCURACY_MAX keeps the default minimum of 10.
                                    target.minAccuracy = int.Parse(targetNode.Attributes["ACCURACY_MIN"].Value, CultureInfo.InvariantCulture);
                                }
                                if (targetNode.Attributes["ACCURACY_MAX"] != null)
                                {
                                    target.maxAccuracy = int.Parse(targetNode.Attributes["ACCURACY_MAX"].Value, CultureInfo.InvariantCulture);
                                }

                                if (targetNode.Attributes["ARMOR"] != null)
                                {
                                    target.armor = int.Parse(targetNode.Attributes["ARMOR"].Value, CultureInfo.InvariantCulture);
                                }

                                if (targetNode.Attributes["MIN_FLY_Z"] != null)
                                {
                                    // Either height bound may be given alone; the other keeps its
                                    // default of 200 or 2700.
                                    target.minFlyZ = float.Parse(targetNode.Attributes["MIN_FLY_Z"].Value, CultureInfo.InvariantCulture);
                                }
                                if (targetNode.Attributes["MAX_FLY_Z"] != null)
                                {
                                    target.maxFlyZ = float.Parse(targetNode.Attributes["MAX_FLY_Z"].Value, CultureInfo.InvariantCulture);
                                }

                                if (targetNode.Attributes["PLAYER_RELATIONSHIP"] != null)
                                {
                                    target.playerRelationship = targetNode.Attributes["PLAYER_RELATIONSHIP"].Value;
                                }

                                // The lists are created only after all attributes parse, and are
                                // then filled from the child elements below.
                                target.locations = new List<MissionEntityLocation>();
                                target.modelHashes = new List<long>();
                                target.weaponHashes = new List<long>();
                                target.tasks = new List<TaskBlueprint>();

                                debugUINotify("TargetSetup OK");

                                // LOCATIONS and MODEL_HASHES are mandatory for every target, and
                                // each location needs X, Y, Z and ANGLE.
                                foreach (XmlNode locationNode in targetNode.SelectSingleNode("LOCATIONS").ChildNodes)
                                {
                                    target.locations.Add(new MissionEntityLocation(float.Parse(locationNode.Attributes["X"].Value, CultureInfo.InvariantCulture), float.Parse(locationNode.Attributes["Y"].Value, CultureInfo.InvariantCulture), float.Parse(locationNode.Attributes["Z"].Value, CultureInfo.InvariantCulture), float.Parse(locationNode.Attributes["ANGLE"].Value, CultureInfo.InvariantCulture)));
                                }


                                debugUINotify("Locations OK");

                                foreach (XmlNode modelHashNode in targetNode.SelectSingleNode("MODEL_HASHES").ChildNodes)
                                {
                                    // Hashes are read as long, so values beyond the int range
                                    // still parse; a non-numeric HASH throws.
                                    target.modelHashes.Add(long.Parse(modelHashNode.Attributes["HASH"].Value, CultureInfo.InvariantCulture));
                                }
                                debugUINotify("TargetModelHashes OK");
                                // WEAPONS and TASKS are optional, and their lists stay empty when
                                // they are absent.
                                if (targetNode.SelectSingleNode("WEAPONS") != null)
                                {
                                    foreach (XmlNode weaponNode in targetNode.SelectSingleNode("WEAPONS").ChildNodes)
                                    {
                                        target.weaponHashes.Add(long.Parse(weaponNode.Attributes["HASH"].Value, CultureInfo.InvariantCulture));
                                    }
                                }
                                debugUINotify("WeaponHashes OK");

                                if (targetNode.SelectSingleNode("TASKS") != null)
                                {
                                    foreach (XmlNode taskNode in targetNode.SelectSingleNode("TASKS").ChildNodes)
                                    {
                                        // Only five task types are built; GUARD or DEFENSIVE yield
                                        // null, which is left out of the list.
                                        TaskBlueprint task = createTaskFromXMLNode(taskNode);
                                        if (task != null) target.tasks.Add(task);
                                    }
                                }
                                debugUINotify("WeaponHashes OK");

                                // The target is added only after all of its parts parse; a throw
                                // anywhere in it ends the whole file.
                                targetGroup.targets.Add(target);
                            }
                        }

                        // VEHICLES is optional. Each vehicle needs LOCATIONS and MODEL_HASHES
                        // elements, while REQUIRED and MARKED_ON_MAP are optional and default to
                        // false.
                        if (targetGroupNode.SelectSingleNode("VEHICLES") != null)
                        {
                            foreach (XmlNode vehicleNode in targetGroupNode.SelectSingleNode("VEHICLES").ChildNodes)
                            {
                                debugUINotify("LoadVehicle");
                                MissionVehicleBlueprint vehicle = new MissionVehicleBlueprint();
                                // Vehicle ID is required; targets name it in CRUISE_VEHICLE_ID,
                                // but no link is checked here.
                                vehicle.id = vehicleNode.Attributes["ID"].Value;
                                if (vehicleNode.Attributes["REQUIRED"] != null)
                                {
                                    vehicle.isRequired = int.Parse(vehicleNode.Attributes["REQUIRED"].Value, CultureInfo.InvariantCulture) != 0;
                                }
                                if (vehicleNode.Attributes["MARKED_ON_MAP"] != null)
                                {
                                    vehicle.isMarkedOnMap = int.Parse(vehicleNode.Attributes["MARKED_ON_MAP"].Value, CultureInfo.InvariantCulture) != 0;
                                }

                                vehicle.locations = new List<MissionEntityLocation>();
                                vehicle.modelHashes = new List<long>();

                                debugUINotify("VehicleSetup OK");

                                foreach (XmlNode locationNode in vehicleNode.SelectSingleNode("LOCATIONS").ChildNodes)
                                {
                                    vehicle.locations.Add(new MissionEntityLocation(float.Parse(locationNode.Attributes["X"].Value, CultureInfo.InvariantCulture), float.Parse(locationNode.Attributes["Y"].Value, CultureInfo.InvariantCulture), float.Parse(locationNode.Attributes["Z"].Value, CultureInfo.InvariantCulture), float.Parse(locationNode.Attributes["ANGLE"].Value, CultureInfo.InvariantCulture)));
                                }

                                debugUINotify("Locations OK");

                                foreach (XmlNode modelHashNode in vehicleNode.SelectSingleNode("MODEL_HASHES").ChildNodes)
                                {
                                    vehicle.modelHashes.Add(long.Parse(modelHashNode.Attributes["HASH"].Value, CultureInfo.InvariantCulture));
                                }

                                debugUINotify("VehicleModelHashes OK");

                                targetGroup.vehicles.Add(vehicle);
                            }
                        }


                        // Unlike targets and vehicles, a pickup must carry both MARKED_ON_MAP and
                        // REQUIRED. It also needs LOCATIONS and a MODEL element with HASH.
                        if (targetGroupNode.SelectSingleNode("PICKUPS") != null)
                        {
                            foreach (XmlNode pickupNode in targetGroupNode.SelectSingleNode("PICKUPS").ChildNodes)
                            {

                                MissionPickupBlueprint pickup = new MissionPickupBlueprint();
                                pickup.isMarkedOnMap = int.Parse(pickupNode.Attributes["MARKED_ON_MAP"].Value, CultureInfo.InvariantCulture) != 0;
                                pickup.isRequired = int.Parse(pickupNode.Attributes["REQUIRED"].Value, CultureInfo.InvariantCulture) != 0;
                                pickup.locations = new List<MissionEntityLocation>();
 

                                debugUINotify("PickupSetup OK");

                                foreach (XmlNode locationNode in pickupNode.SelectSingleNode("LOCATIONS").ChildNodes)
                                {
                                    pickup.locations.Add(new MissionEntityLocation(float.Parse(locationNode.Attributes["X"].Value, CultureInfo.InvariantCulture), float.Parse(locationNode.Attributes["Y"].Value, CultureInfo.InvariantCulture), float.Parse(locationNode.Attributes["Z"].Value, CultureInfo.InvariantCulture), float.Parse(locationNode.Attributes["ANGLE"].Value, CultureInfo.InvariantCulture)));
                                }

                                // Read as long, so an unsigned hash above 2147483647 is taken too.
                                pickup.modelHash = (int)long.Parse(pickupNode.SelectSingleNode("MODEL").Attributes["HASH"].Value, CultureInfo.InvariantCulture);

                                debugUINotify("Pickup OK");

                                targetGroup.pickups.Add(pickup);
                            }
                        }



                        // The three message sections are optional, but every entry in them must
                        // have a DELAY attribute.
                        if (targetGroupNode.SelectSingleNode("ON_GROUP_START_MESSAGES") != null)
                        {
                            foreach (XmlNode startMessageNode in targetGroupNode.SelectSingleNode("ON_GROUP_START_MESSAGES").ChildNodes)
                            {
                                // Trim drops the indentation and line breaks around text written
                                // on its own lines inside the element.
                                targetGroup.onGroupStartMessages.Add(new MissionMessage(startMessageNode.InnerText.Trim(), int.Parse(startMessageNode.Attributes["DELAY"].Value, CultureInfo.InvariantCulture)));
                            }

                        }
                        debugUINotify("GroupStartMessages OK");
                        if (targetGroupNode.SelectSingleNode("ON_GROUP_KILLED_MESSAGES") != null)
                        {
                            foreach (XmlNode killedMessageNode in targetGroupNode.SelectSingleNode("ON_GROUP_KILLED_MESSAGES").ChildNodes)
                            {
                                targetGroup.onGroupKilledMessages.Add(new MissionMessage(killedMessageNode.InnerText.Trim(), int.Parse(killedMessageNode.Attributes["DELAY"].Value, CultureInfo.InvariantCulture)));
                            }

                        }
                        debugUINotify("GroupKilledMessages OK");
                        if (targetGroupNode.SelectSingleNode("ON_GROUP_FAILED_MESSAGES") != null)
                        {
                            foreach (XmlNode failedMessageNode in targetGroupNode.SelectSingleNode("ON_GROUP_FAILED_MESSAGES").ChildNodes)
                            {
                                targetGroup.onGroupFailedMessages.Add(new MissionMessage(failedMessageNode.InnerText.Trim(), int.Parse(failedMessageNode.Attributes["DELAY"].Value, CultureInfo.InvariantCulture)));
                            }

                        }
                        debugUINotify("GroupFailedMessages OK");

                        // Groups are appended in document order.
                        mission.targetGroups.Add(targetGroup);

                    }

                    // This is reached only after every group has parsed, so a half-built mission
                    // is never added.
                    result.Add(mission);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads TYPE in any case plus two optional flags, then builds the subclass for that type
        /// from child elements. Both kinds read TARGET, START_MUSIC and END_MUSIC, and only
        /// proximity reads DISTANCE. A missing child element throws at its InnerText access.
        /// </summary>
        private static MissionMusicTrigger createMissionMusicTriggerFromXMLNode(XmlNode musicTriggerNode)
        {
            MusicTriggerType type = (MusicTriggerType)Enum.Parse(typeof(MusicTriggerType), musicTriggerNode.Attributes["TYPE"].Value, true);
            // Both flags stay false unless their attributes are present and nonzero.
            bool triggerIfTheSameIsPlaying = false;
            bool canBeReTriggered = false;

            if (musicTriggerNode.Attributes["TRIGGER_REGARDLESS_CURRENT"] != null)
            {
                triggerIfTheSameIsPlaying = int.Parse(musicTriggerNode.Attributes["TRIGGER_REGARDLESS_CURRENT"].Value, CultureInfo.InvariantCulture) != 0;
            }
            if (musicTriggerNode.Attributes["CAN_BE_RETRIGGERED"] != null)
            {
                canBeReTriggered = int.Parse(musicTriggerNode.Attributes["CAN_BE_RETRIGGERED"].Value, CultureInfo.InvariantCulture) != 0;
            }

            switch (type)
            {
                case MusicTriggerType.TARGET_PROXIMITY:
                    return new MissionMusicTargetProximityTrigger(musicTriggerNode.SelectSingleNode("TARGET").InnerText, float.Parse(musicTriggerNode.SelectSingleNode("DISTANCE").InnerText, CultureInfo.InvariantCulture), musicTriggerNode.SelectSingleNode("START_MUSIC").InnerText, musicTriggerNode.SelectSingleNode("END_MUSIC").InnerText, triggerIfTheSameIsPlaying, canBeReTriggered);
                case MusicTriggerType.TARGET_DEAD:
                    return new MissionMusicTargetDeadTrigger(musicTriggerNode.SelectSingleNode("TARGET").InnerText, musicTriggerNode.SelectSingleNode("START_MUSIC").InnerText, musicTriggerNode.SelectSingleNode("END_MUSIC").InnerText, triggerIfTheSameIsPlaying, canBeReTriggered);
            }
            return null;
        }

        /// <summary>
        /// Maps a TASKS child to a task object by its TYPE attribute, reading only the child
        /// elements that kind needs. An unknown TYPE name throws from Enum.Parse and ends the whole
        /// file.
        /// </summary>
        private static TaskBlueprint createTaskFromXMLNode(XmlNode taskNode)
        {
            TaskType type = (TaskType)Enum.Parse(typeof(TaskType), taskNode.Attributes["TYPE"].Value, true);

            switch (type)
            {
                case TaskType.RUN_TO:
                    // RUN_TO needs a LOCATION element with X, Y and Z; no angle is read.
                    XmlNode runToLocation = taskNode.SelectSingleNode("LOCATION");
                    return new TaskRunTo(new Vector3(float.Parse(runToLocation.Attributes["X"].Value, CultureInfo.InvariantCulture), float.Parse(runToLocation.Attributes["Y"].Value, CultureInfo.InvariantCulture), float.Parse(runToLocation.Attributes["Z"].Value, CultureInfo.InvariantCulture)));
                case TaskType.WAIT:
                    // DURATION is read from a child element named WAIT, not from the task node
                    // itself.
                    return new TaskWait(int.Parse(taskNode.SelectSingleNode("WAIT").Attributes["DURATION"].Value, CultureInfo.InvariantCulture));
                case TaskType.JUMP:
                    return new TaskJump();
                case TaskType.CHAT_TO:
                    // CHAT_TO and FIGHT_AGAINST both take the other target's ID from a TASK_TARGET
                    // child; it is stored as text and not matched to any target here.
                    return new TaskChatTo(taskNode.SelectSingleNode("TASK_TARGET").Attributes["ID"].Value);
                case TaskType.FIGHT_AGAINST:
                    return new TaskFightAgainst(taskNode.SelectSingleNode("TASK_TARGET").Attributes["ID"].Value);
            }
            return null;
        }

        /// <summary>
        /// Shows a progress message as an in-game notification, but only while JavelinV.XML_DEBUG
        /// is true. Parse errors are otherwise silent, so the last message shown points to where
        /// loading stopped.
        /// </summary>
        private static void debugUINotify(string message)
        {
            if (JavelinV.XML_DEBUG)
            {
                UI.Notify(message);
            }
        }
    }
}
