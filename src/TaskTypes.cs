/*
 * Defines the task kinds a target can be given and one small data class per kind. Each class
 * passes its own TaskType to the TaskBlueprint base and stores what that kind needs, such as a
 * location, a duration or another target's ID.
 */
using GTA.Math;

namespace JavelinV
{
    /// <summary>
    /// The loader matches TYPE attribute text to these names ignoring case, so run_to selects
    /// RUN_TO.
    /// </summary>
    enum TaskType
    {
        RUN_TO,
        WAIT,
        JUMP,
        CHAT_TO,
        FIGHT_AGAINST,
        GUARD,
        DEFENSIVE
    }

    class TaskRunTo : TaskBlueprint
    {
        public Vector3 location;

        public TaskRunTo(Vector3 location) : base(TaskType.RUN_TO)
        {
            this.location = location;
        }
    }

    class TaskWait : TaskBlueprint
    {
        /// <summary>
        /// Holds the integer read from the WAIT element's DURATION attribute, unconverted.
        /// </summary>
        public int duration;

        public TaskWait(int duration) : base(TaskType.WAIT)
        {
            this.duration = duration;
        }
    }

    class TaskJump : TaskBlueprint
    {

        public TaskJump() : base(TaskType.JUMP)
        {

        }
    }

    class TaskChatTo : TaskBlueprint
    {
        /// <summary>
        /// Holds the other target's ID exactly as written in the TASK_TARGET element.
        /// </summary>
        public string targetID;

        public TaskChatTo(string targetID) : base(TaskType.CHAT_TO)
        {
            this.targetID = targetID;
        }
    }

    class TaskFightAgainst : TaskBlueprint
    {
        /// <summary>
        /// Same ID source as TaskChatTo, read from the TASK_TARGET element's ID attribute.
        /// </summary>
        public string targetID;

        public TaskFightAgainst(string targetID) : base(TaskType.FIGHT_AGAINST)
        {
            this.targetID = targetID;
        }
    }


    class TaskGuard : TaskBlueprint
    {
        public int guarding;

        public TaskGuard(int guarding) : base(TaskType.GUARD)
        {
            this.guarding = guarding;
        }
    }

    class TaskDefensive : TaskBlueprint
    {
        public int defending;

        public TaskDefensive(int defending) : base(TaskType.DEFENSIVE)
        {
            this.defending = defending;
        }
    }
}
