/*
 * Posts an in-game notification: the text goes in through native calls, titled "Contractor" with
 * the given subject, then drawn.
 */
using GTA;
using GTA.Native;

namespace JavelinV
{
    class JavelinNotification
    {
        public static void notifyPlayer(string subject, string text)
        {
            Function.Call(Hash._SET_NOTIFICATION_TEXT_ENTRY, "STRING");
            Function.Call((Hash)0x5F68520888E69014, text);
            Function.Call((Hash)0x1CCD9A37359072CF, "CHAR_ARTHUR", "CHAR_ARTHUR", true, 4, "Contractor", subject);
            Function.Call(Hash._DRAW_NOTIFICATION, true);
        }
    }
}
