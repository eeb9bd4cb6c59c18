/*
 * Holds one mission as loaded data: its ordered target groups, the player characters allowed to
 * run it, and two music cue names. The defaults allow every character.
 */
using System.Collections.Generic;

namespace JavelinV
{
    /// <summary>
    /// ELIGIBLE_CHARACTERS entries must match these names, ignoring case.
    /// </summary>
    public enum PlayerModel
    {
        FRANKLIN = -1692214353,
        MICHAEL = 225514697,
        TREVOR = -1686040670,
        PLAYER = 1885233650,
        LADY = -1667301416
    }

    class MissionBlueprint
    {
        public List<MissionTargetGroupBlueprint> targetGroups;
        public List<PlayerModel> characterEligible;
        public string musicStart;
        public string musicEnd;


        public MissionBlueprint()
        {
            // This default list stays unless the mission's XML has an ELIGIBLE_CHARACTERS element.
            characterEligible = new List<PlayerModel>()
            {
                    PlayerModel.FRANKLIN,
                    PlayerModel.MICHAEL,
                    PlayerModel.TREVOR,
                    PlayerModel.PLAYER,
                    PlayerModel.LADY
            };

            // MissionXMLLoader never assigns these two names, so every mission it loads keeps
            // these defaults.
            musicStart = "CAR1_MISSION_START";
            musicEnd = "CAR1_MISSION_FAIL";
        }
    }
}
