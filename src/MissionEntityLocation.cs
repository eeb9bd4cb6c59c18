/*
 * Pairs a world position with a heading angle; targets, vehicles and pickups each keep a list of
 * these.
 */
using GTA.Math;

namespace JavelinV
{
    class MissionEntityLocation
    {
        public Vector3 location;
        public float angle;

        public MissionEntityLocation(float x, float y, float z, float angle)
        {
            location = new Vector3(x, y, z);
            this.angle = angle;
        }
    }
}
