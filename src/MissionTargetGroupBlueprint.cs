/*
 * Groups the targets, vehicles, pickups, message lists and music triggers that a mission handles
 * together, plus its wanted-level and money-reward settings. The constructor leaves all seven
 * lists null, and the loader creates each of them before filling it.
 */
using System.Collections.Generic;

namespace JavelinV
{
    class MissionTargetGroupBlueprint
    {
        public List<MissionTargetBlueprint> targets;
        public List<MissionPickupBlueprint> pickups;
        public List<MissionVehicleBlueprint> vehicles;
        public List<MissionMessage> onGroupStartMessages;
        public List<MissionMessage> onGroupKilledMessages;
        public List<MissionMessage> onGroupFailedMessages;
        public List<MissionMusicTrigger> musicTriggers;
        public bool skipWantedOnStealthKill;
        public int wantedLevelOnComplete;
        public int moneyRewardMin;
        public int moneyRewardMax;
        public int moneyRewardStep;

        public MissionTargetGroupBlueprint()
        {

        }
    }
}
