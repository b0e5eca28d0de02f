/*
 * Carries a calendar change set for FunctionId_SubCalendar and applies it to a local list. The
 * four lists give either a full replacement (calendarsWithReset) or changes matched by rid.
 * MergeAnswer checks them in a fixed order: error, reset, no lists at all, then update, delete and
 * insert, so a reset wins over any changes sent with it. FindInList is a separate rid lookup over
 * any calendar list.
 */
using System.Collections.Generic;

/// <summary>
/// Client≤‡Name◊÷∂Œ£∫CalendarSubscribeAnswer
/// </summary>
namespace QuataVik
{
    public class CalendarSubscribeAnswer
    {
        public CalendarSubscribeAnswer()
        {
            function = FunctionId.FunctionId_SubCalendar;
        }

        /// <summary>
        /// ¥˙¬Î±‡–¥ ±ª·◊‘∂Ø÷√∏≥÷µ
        /// </summary>
        public FunctionId function { get; set; }

        /// <summary>
        /// ¥˙¬Î±‡–¥ ±¥Ê‘⁄µƒ –≈∫≈∏≥÷µ£¨ÕºÕ®—∂”¶¥Œœ‡Õ¨
        /// </summary>
        public int packetId { get; set; }

        public List<Calendar> calendarsWithReset { get; set; }
        public List<Calendar> calendarsWithUpdate { get; set; }
        public List<Calendar> calendarsWithDelete { get; set; }
        public List<Calendar> calendarsWithInsert { get; set; }

        public ErrorAnswer error { get; set; }

        /// <summary>
        /// Linear scan by rid; a null list yields false, and calendar must be non-null whenever the
        /// list has entries because its rid is read on each comparison.
        /// </summary>
        public static bool FindInList(List<Calendar> calendars, Calendar calendar)
        {
            if (calendars != null)
            {
                foreach (Calendar c in calendars)
                {
                    if (c.rid == calendar.rid)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// ∏˘æ›â∫r A¬È’Ïœ˚œ¢¡––ﬁ∏ƒcalendars
        /// </summary>
        /// <param name="calendars"></param>
        /// <param name="answer"></param>
        public static void MergeAnswer(ref List<Calendar> calendars, CalendarSubscribeAnswer answer)
        {
            // An answer with an error leaves the caller's list exactly as passed, even if it is
            // null.
            if (answer.error != null)
            {
                return;
            }

            if (calendars == null)
            {
                calendars = new List<Calendar>();
            }

            // Reset hands the caller the answer's own list object, so later edits through either
            // reference change the same list; a null reset list does not count as a reset.
            if (answer.calendarsWithReset != null)
            {
                calendars = answer.calendarsWithReset;
                return;
            }

            // With no reset and no change lists at all, the local list is emptied.
            if (answer.calendarsWithDelete == null &&
            answer.calendarsWithInsert == null &&
            answer.calendarsWithUpdate == null)
            {
                calendars.Clear();
                return;
            }

            // Each update replaces the entry at the first matching rid; an update whose rid is not
            // in the list is dropped rather than inserted.
            if (answer.calendarsWithUpdate != null)
            {
                foreach (Calendar calendarUpdate in answer.calendarsWithUpdate)
                {
                    int index = calendars.FindIndex(delegate(Calendar calendar)
                    {
                        if (calendar.rid == calendarUpdate.rid)
                            return true;
                        return false;
                    });
                    if (index != -1)
                    {
                        calendars[index] = calendarUpdate;
                    }
                }
            }
            if (answer.calendarsWithDelete != null)
            {
                foreach (Calendar calendarDelete in answer.calendarsWithDelete)
                {
                    int index = calendars.FindIndex(delegate(Calendar calendar)
                    {
                        if (calendar.rid == calendarDelete.rid)
                            return true;
                        return false;
                    });
                    if (index != -1)
                    {
                        calendars.RemoveAt(index);
                    }
                }
            }
            // Worked order: local rids [1,2,3] with update 2, delete 3 and insert 4 become [1, new
            // 2, 4]; inserts are appended as given, with no rid check.
            if (answer.calendarsWithInsert != null)
            {
                calendars.AddRange(answer.calendarsWithInsert);
            }
        }
    }
}
