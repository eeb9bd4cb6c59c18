/*
 * Base class for task blueprints. Each subclass fixes its TaskType at construction, and
 * MissionTarget switches on that type before casting.
 */
namespace JavelinV
{
    abstract class TaskBlueprint
    {
        protected TaskType _type;
        public TaskBlueprint(TaskType type)
        {
            _type = type;
        }

        public TaskType type
        {
            get
            {
                return _type;
            }
        }
    }
}
