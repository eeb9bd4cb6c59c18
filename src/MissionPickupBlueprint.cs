/*
 * Holds one pickup: whether it is marked on the map and required, its possible locations, and a
 * model hash that the loader stores as an int.
 */
using System.Collections.Generic;

namespace JavelinV
{
    class MissionPickupBlueprint
    {
        public bool isMarkedOnMap;
        public bool isRequired;
        public List<MissionEntityLocation> locations;
        public int modelHash;

        public MissionPickupBlueprint()
        {

        }
    }
}
