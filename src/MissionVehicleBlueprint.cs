/*
 * Holds one vehicle's ID, flags, possible locations and model hashes; both flags stay false unless
 * the loader finds their attributes.
 */
using System.Collections.Generic;

namespace JavelinV
{
    class MissionVehicleBlueprint
    {
        public string id;
        public bool isRequired;
        public bool isMarkedOnMap;
        public List<MissionEntityLocation> locations;
        public List<long> modelHashes;

        public MissionVehicleBlueprint()
        {

        }
    }
}
