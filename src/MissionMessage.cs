/*
 * Pairs a message text with an integer delay, both read from one of a group's message lists.
 */
namespace JavelinV
{

    class MissionMessage
    {
        public string text;
        public int delay;

        public MissionMessage(string text, int delay)
        {
            this.text = text;
            this.delay = delay;
        }
    }
}
