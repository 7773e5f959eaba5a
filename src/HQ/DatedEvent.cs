/*
 * Counts days down toward an action: each IncrementDay removes a day, and once Days is zero or
 * less it runs the action, queues an overlay prompt with the notice and returns true.
 */
using System;

namespace YCOM.HQ
{
    public class DatedEvent
    {
        /// <summary>
        /// An event with no side bar note counts as hidden.
        /// </summary>
        public bool Hidden { get { return SideBarNote == null; } }
        Action onTrigger;
        public int Days { get; private set; }
        string notice;
        public string SideBarNote { get; private set; }

        public DatedEvent(string notice, string sideBarNote, int days, Action onTrigger)
        {
            this.onTrigger = onTrigger;
            Days = days;
            this.notice = notice;
            this.SideBarNote = sideBarNote;
        }
        public bool IncrementDay(HeadQuatersRoom room)
        {
            Days--;
            if (Days <= 0)
            {
                onTrigger();
                room.AddPrompt(new OverlayWindow(notice));
                return true;
            }
            return false;
        }
    }
}
