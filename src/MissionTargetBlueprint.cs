/*
 * Holds one target's settings. The field initializers are the values kept when the loader finds no
 * matching attribute, and the loader creates and fills the four lists.
 */
using System.Collections.Generic;

namespace JavelinV
{
    class MissionTargetBlueprint
    {
        /// <summary>
        /// Stays true unless the loader reads a REQUIRED value of 0.
        /// </summary>
        public bool isRequired = true;
        public bool isDefendRequired;
        public bool startInVehicle;
        public bool isDriver;
        public bool isWalkingAround;
        public bool isguard;
        public bool isdefensive;
        public int armor;

        /// <summary>
        /// The loader always overwrites this from the mandatory ID attribute, so NOID remains only
        /// on targets not built by the loader.
        /// </summary>
        public string id = "NOID";
        public string chatToTargetID = "";
        public string cruiseVehicleID = "";
        public float cruiseVehicleSpeed = 10f;

        /// <summary>
        /// Defaults to true, unlike a vehicle's map flag, which starts false.
        /// </summary>
        public bool isMarkedOnMap = true;

        public int minAccuracy = 10;
        public int maxAccuracy = 70;

        public float maxFlyZ = 2700f;
        public float minFlyZ = 200f;

        public string playerRelationship = "CLUELESS";

        public List<MissionEntityLocation> locations;
        public List<long> modelHashes;
        public List<long> weaponHashes;
        public List<TaskBlueprint> tasks;

        public MissionTargetBlueprint()
        {

        }
    }
}
