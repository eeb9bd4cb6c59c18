/*
 * Describes music cues tied to a mission target. The base class holds the start and end cue names,
 * the replay flags and the trigger kind. Two subclasses each fix that kind, and the proximity
 * subclass adds a distance. The loader builds one of them per MUSIC_TRIGGERS child and picks the
 * subclass from its TYPE attribute.
 */
namespace JavelinV
{
    public enum MusicTriggerType
    {
        TARGET_PROXIMITY,
        TARGET_DEAD
    }

    class MissionMusicTrigger
    {
        /// <summary>
        /// Starts false, because neither the constructors nor the loader set it.
        /// </summary>
        public bool isTriggered;
        public bool canBeReTriggered;
        public bool triggerIfTheSameIsPlaying;

        public string start;
        public string end;

        public MusicTriggerType type;

        public MissionMusicTrigger(MusicTriggerType type, string start, string end, bool triggerIfTheSameIsPlaying, bool canBeReTriggered)
        {
            this.triggerIfTheSameIsPlaying = triggerIfTheSameIsPlaying;
            this.canBeReTriggered = canBeReTriggered;
            this.type = type;
            this.start = start;
            this.end = end;
        }
    }

    class MissionMusicWithTarget : MissionMusicTrigger
    {
        public string targetID;
        /// <summary>
        /// Neither these constructors nor the loader assign this, so it starts null; targetID is
        /// the link to a target's ID.
        /// </summary>
        public GTA.Entity targetEntity;

        public MissionMusicWithTarget(MusicTriggerType type, string targetID, string start, string end, bool triggerIfTheSameIsPlaying, bool canBeReTriggered) : base(type, start, end, triggerIfTheSameIsPlaying, canBeReTriggered)
        {
            this.targetID = targetID;
        }
    }

    class MissionMusicTargetDeadTrigger : MissionMusicWithTarget
    {
        public MissionMusicTargetDeadTrigger(string targetID, string start, string end, bool triggerIfTheSameIsPlaying, bool canBeReTriggered) : base(MusicTriggerType.TARGET_DEAD, targetID, start, end, triggerIfTheSameIsPlaying, canBeReTriggered)
        {

        }
    }

    class MissionMusicTargetProximityTrigger : MissionMusicWithTarget
    {
        /// <summary>
        /// Read from the DISTANCE element's text as an invariant-culture float.
        /// </summary>
        public float distance;

        public MissionMusicTargetProximityTrigger(string targetID, float distance, string start, string end, bool triggerIfTheSameIsPlaying, bool canBeReTriggered) : base(MusicTriggerType.TARGET_PROXIMITY, targetID, start, end, triggerIfTheSameIsPlaying, canBeReTriggered)
        {
            this.distance = distance;
        }
    }
}
