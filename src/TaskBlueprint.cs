namespace JavelinV
{
    /// <summary>
    /// Base for task steps; the type tells the sequence builder which subclass to cast to.
    /// </summary>
    abstract class TaskBlueprint
    {
        protected TaskType _type;
        public TaskBlueprint(TaskType __type)
        {
            _type = __type;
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
