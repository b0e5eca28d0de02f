/*
 * Keeps sync bookkeeping on Outlook contacts and appointments as named user properties (server
 * rid, pending action, client id, modify time), and rewrites the iCalendar files Outlook exports
 * or imports. Each getter returns a default when its property is absent. Each setter creates the
 * property with a fixed type on first use and overwrites it afterwards. The ICS helpers read a
 * whole file as lines, find lines by prefix, and write the file back; most catch any exception,
 * trace it and return what they had so far. Exported appointments, exception occurrences and split
 * occurrence files all go to GUID-named files under the add-in's temp "ics\" folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Windows.Forms;

using Outlook = Microsoft.Office.Interop.Outlook;
using Diagnostics = System.Diagnostics;
using Office = Microsoft.Office.Interop;
using Word = Microsoft.Office.Interop.Word;

namespace QuataVik
{
    /// <summary>
    /// Static helpers only; the class holds no state beyond the property-name constants.
    /// </summary>
    public class SyncUtil
    {
        /// <summary>
        /// Each getter and setter pair reaches the same Outlook user property only because both use
        /// the same constant, so renaming one of these orphans values already stored on items.
        /// </summary>
        public static readonly string ridPropName = "rid";
        public static readonly string actionPropName = "action";
        public static readonly string recordModifyDateTime = "modify";
        public static readonly string idPropName = "id";
        public static readonly string clientIdName = "clientId";
        /// <summary>
        /// Returns the stored rid, or an empty string when the contact has no rid property; the `as
        /// String` cast yields null if the stored value is not a string.
        /// </summary>
        public static string GetOutlookNativeItemServerRid(Outlook.ContactItem item)
        {
            Outlook.UserProperty userProperty = item.UserProperties.Find(ridPropName);
            if (userProperty != null)
            {
                // A property that exists but holds a non-string value gives null here, not an
                // empty string.
                return userProperty.Value as String;
            }
            return "";
        }

        /// <summary>
        /// Appointment counterpart of the contact overload, with the same empty-string and null
        /// results.
        /// </summary>
        public static string GetOutlookNativeItemServerRid(Outlook.AppointmentItem item)
        {
            Outlook.UserProperty userProperty = item.UserProperties.Find(ridPropName);
            if (userProperty != null)
            {
                return userProperty.Value as String;
            }
            return "";
        }

        /// <summary>
        /// Find-or-add: the property is created as text only when missing, so repeated calls
        /// overwrite one property and never add a second.
        /// </summary>
        public static void SetOutlookNativeItemServerRid(Outlook.ContactItem item, string rid)
        {
            Outlook.UserProperty userProperty = item.UserProperties.Find(ridPropName);
            if (userProperty == null)
            {
                userProperty = item.UserProperties.Add(ridPropName, Outlook.OlUserPropertyType.olText);
            }
            // This only sets the value; the item itself is not saved here.
            userProperty.Value = rid;
        }

        public static void SetOutlookNativeItemServerRid(Outlook.AppointmentItem item, string rid)
        {
            Outlook.UserProperty userProperty = item.UserProperties.Find(ridPropName);
            if (userProperty == null)
            {
                userProperty = item.UserProperties.Add(ridPropName, Outlook.OlUserPropertyType.olText);
            }
            userProperty.Value = rid;
        }

        /// <summary>
        /// Reads the stored number back as the enum; a contact never marked gets Action_None.
        /// </summary>
        public static OutlookNativeItemAction GetOutlookNativeItemAction(Outlook.ContactItem item)
        {
            Outlook.UserProperty userProperty = item.UserProperties.Find(actionPropName);
            if (userProperty != null)
            {
                // The cast unboxes the property value, so it relies on the setter having stored
                // the enum's integer value.
                return (OutlookNativeItemAction)userProperty.Value;
            }
            return OutlookNativeItemAction.Action_None;
        }

        public static OutlookNativeItemAction GetOutlookNativeItemAction(Outlook.AppointmentItem item)
        {
            Outlook.UserProperty userProperty = item.UserProperties.Find(actionPropName);
            if (userProperty != null)
            {
                return (OutlookNativeItemAction)userProperty.Value;
            }
            return OutlookNativeItemAction.Action_None;
        }

        /// <summary>
        /// The action is stored as an Outlook integer property, which GetOutlookNativeItemAction
        /// casts back to the enum.
        /// </summary>
        public static void SetOutlookNativeItemAction(Outlook.ContactItem item, OutlookNativeItemAction itemAction)
        {
            Outlook.UserProperty userProperty = item.UserProperties.Find(actionPropName);
            if (userProperty == null)
            {
                userProperty = item.UserProperties.Add(actionPropName, Outlook.OlUserPropertyType.olInteger);
            }
            userProperty.Value = itemAction;
        }

        /// <summary>
        /// Appointment counterpart of the contact overload, also stored as an integer property.
        /// </summary>
        public static void SetOutlookNativeItemAction(Outlook.AppointmentItem item, OutlookNativeItemAction itemAction)
        {
            Outlook.UserProperty userProperty = item.UserProperties.Find(actionPropName);
            if (userProperty == null)
            {
                userProperty = item.UserProperties.Add(actionPropName, Outlook.OlUserPropertyType.olInteger);
            }
            userProperty.Value = itemAction;
        }

        /// <summary>
        /// Contacts only; returns the stored client id, or an empty string when none has been set.
        /// </summary>
        public static string GetOutlookNativeItemClientId(Outlook.ContactItem item)
        {
            Outlook.UserProperty userProperty = item.UserProperties.Find(clientIdName);
            if (userProperty != null)
            {
                return userProperty.Value;
            }
            return "";
        }

        /// <summary>
        /// Find-or-add on a text property, as with the rid setter.
        /// </summary>
        public static void SetOutlookNativeItemClientId(Outlook.ContactItem item, string uuid)
        {
            Outlook.UserProperty userProperty = item.UserProperties.Find(clientIdName);
            if (userProperty == null)
            {
                userProperty = item.UserProperties.Add(clientIdName, Outlook.OlUserPropertyType.olText);
            }
            userProperty.Value = uuid;
        }

        /// <summary>
        /// An item whose modify time was never recorded is treated as last changed when it was
        /// created.
        /// </summary>
        public static DateTime GetOutlookNativeItemRecordModifyDateTime(Outlook.ContactItem item)
        {
            Outlook.UserProperty userProperty = item.UserProperties.Find(recordModifyDateTime);
            if (userProperty != null)
            {
                return userProperty.Value;
            }
            return item.CreationTime;
        }

        /// <summary>
        /// Same fallback to CreationTime for appointments.
        /// </summary>
        public static DateTime GetOutlookNativeItemRecordModifyDateTime(Outlook.AppointmentItem item)
        {
            Outlook.UserProperty userProperty = item.UserProperties.Find(recordModifyDateTime);
            if (userProperty != null)
            {
                return userProperty.Value;
            }
            return item.CreationTime;
        }

        /// <summary>
        /// Stored as an Outlook date-time property so the getter can return it as a DateTime.
        /// </summary>
        public static void SetOutlookNativeItemRecordModifyDateTime(Outlook.ContactItem item, DateTime modifyDateTime)
        {
            Outlook.UserProperty userProperty = item.UserProperties.Find(recordModifyDateTime);
            if (userProperty == null)
            {
                userProperty = item.UserProperties.Add(recordModifyDateTime, Outlook.OlUserPropertyType.olDateTime);
            }
            userProperty.Value = modifyDateTime;
        }

        public static void SetOutlookNativeItemRecordModifyDateTime(Outlook.AppointmentItem item, DateTime modifyDateTime)
        {
            Outlook.UserProperty userProperty = item.UserProperties.Find(recordModifyDateTime);
            if (userProperty == null)
            {
                userProperty = item.UserProperties.Add(recordModifyDateTime, Outlook.OlUserPropertyType.olDateTime);
            }
            userProperty.Value = modifyDateTime;
        }

        /// <summary>
        /// Splits a multi-VEVENT calendar into one file per block that carries RECURRENCE-ID, each
        /// made of the shared header, that block and the file's last line. The source file is
        /// rewritten with a marker line after METHOD and its path is appended after the split
        /// files. On any exception the list is emptied, which is the caller's only failure signal.
        /// </summary>
        public static void FormatICSFromServer(string icsLocalPath, List<string> newIcsLocalPaths)
        {
            try
            {
                string[] lines = File.ReadAllLines(icsLocalPath);
                // The first and last indexes differ only when at least two lines read exactly
                // "BEGIN:VEVENT"; with one or none the file is not touched and only its own path
                // is added.
                bool recurring = Array.IndexOf(lines, "BEGIN:VEVENT") != Array.LastIndexOf(lines, "BEGIN:VEVENT");
                if (recurring)
                {
                    int endVTimeZone = -1;
                    int beginVEvent = -1;
                    int endVEvent = -1;
                    int recurrenceId = -1;
                    int attendee = -1;
                    for (int i = 0; i != lines.Length; ++i)
                    {
                        string line = lines[i];
                        // The marker line is inserted right after METHOD by rebuilding the array;
                        // since the loop bound reads lines.Length each pass, the new line is
                        // visited next and matches none of the markers.
                        if (line.IndexOf("METHOD:") == 0)
                        {
                            List<string> tmpLines = new List<string>(lines);
                            tmpLines.Insert(i + 1, "X-MS-OLK-FORCEINSPECTOROPEN:TRUE");
                            lines = tmpLines.ToArray();
                            continue;
                        }
                        // Everything up to and including the END:VTIMEZONE line is copied as the
                        // header of each split file.
                        if (endVTimeZone == -1 && line.IndexOf("END:VTIMEZONE") == 0)
                        {
                            endVTimeZone = i;
                            continue;
                        }
                        if (beginVEvent == -1 && line.IndexOf("BEGIN:VEVENT") == 0)
                        {
                            beginVEvent = i;
                            continue;
                        }
                        if (recurrenceId == -1 && line.IndexOf("RECURRENCE-ID") == 0)
                        {
                            recurrenceId = i;
                            continue;
                        }
                        if (attendee == -1 && line.IndexOf("ATTENDEE") == 0)
                        {
                            attendee = i;
                            continue;
                        }
                        if (endVEvent == -1 && line.IndexOf("END:VEVENT") == 0)
                        {
                            endVEvent = i;
                            // Without a VTIMEZONE block the header is every line before the first
                            // BEGIN:VEVENT. Once set, endVTimeZone keeps that value for all later
                            // blocks.
                            if (endVTimeZone == -1)
                            {
                                endVTimeZone = beginVEvent - 1;
                            }

                            // A block without RECURRENCE-ID gets no file of its own and stays only
                            // in the rewritten source.
                            if (recurrenceId != -1)
                            {
                                string[] vEventsToInsert = new string[endVTimeZone + 1 + (endVEvent - beginVEvent + 1) + 1];
                                Array.Copy(lines, 0, vEventsToInsert, 0, endVTimeZone + 1);
                                Array.Copy(lines, beginVEvent, vEventsToInsert, endVTimeZone + 1, endVEvent - beginVEvent + 1);
                                // The final slot takes the source's last line, expected to close
                                // the calendar, so each split file is a complete calendar.
                                vEventsToInsert[vEventsToInsert.Length - 1] = lines[lines.Length - 1];

                                // GUID file names keep split files apart; CreateDirectory does
                                // nothing when the folder already exists.
                                string icsPath = ThisAddIn.GetApplicationTempDataDirectory() + @"ics\";
                                Directory.CreateDirectory(icsPath);
                                string tmpIcsFilePath = icsPath + System.Guid.NewGuid().ToString() + ".ics";
                                File.WriteAllLines(tmpIcsFilePath, vEventsToInsert);
                                newIcsLocalPaths.Add(tmpIcsFilePath);
                            }
                            // Resetting these markers lets the next VEVENT block be found again.
                            // endVTimeZone and attendee are kept across blocks, so every split
                            // file shares the same header.
                            beginVEvent = endVEvent = recurrenceId = -1;
                            continue;
                        }
                    }

                    // Rewriting keeps the inserted marker line in the source; split files taken
                    // after the insertion carry it too when METHOD falls inside their header.
                    File.WriteAllLines(icsLocalPath, lines);
                }
                // The source path is always added last, after any split files, on every path that
                // does not throw.
                newIcsLocalPaths.Add(icsLocalPath);
            }
            catch (Exception e)
            {
                Diagnostics.Trace.WriteLine(e, string.Format("exception occurred in the FormatICS. message {0}", e.Message));
                // Clear also drops entries the caller put in the list before this call, not just
                // the ones added here.
                newIcsLocalPaths.Clear();
            }
        }

        /// <summary>
        /// Looks for an ATTENDEE entry, unfolded, that names the current user as accepted. When it
        /// finds one and the appointment is a received meeting, it turns the reminder off and
        /// responds with acceptance. Read or parse errors are traced and ignored.
        /// </summary>
        public static void InsertMissingMessageFromICS(Outlook.AppointmentItem appointmentFromMeetingItem, string icsLocalPath)
        {
            try
            {
                string[] lines = File.ReadAllLines(icsLocalPath);
                for (int i = 0, n = lines.Length; i != n; ++i)
                {
                    string line = lines[i];
                    if (line.IndexOf("ATTENDEE") == 0)
                    {
                        string tempLine = line.Replace("\r\n", "");
                        // Unfolding: every non-empty line that starts with a tab or space is
                        // trimmed and appended, and empty lines are skipped. For example,
                        // "ATTENDEE;PARTSTAT=ACC" followed by " EPTED;ROLE=X" joins to contain
                        // "PARTSTAT=ACCEPTED".
                        for (int j = i + 1; j != n; ++j)
                        {
                            string nextLine = lines[j];
                            if (!string.IsNullOrEmpty(nextLine))
                            {
                                // The first non-empty line that does not start with whitespace
                                // ends the attendee entry.
                                if (nextLine.IndexOfAny(new char[] { '\t', ' ' }, 0) != 0)
                                {
                                    break;
                                }
                                tempLine += nextLine.Trim().Replace("\r\n", "");
                            }
                        }

                        // The user name and the status are case-sensitive substring tests on the
                        // whole joined entry, so the name may match in any parameter or in the
                        // address.
                        if (tempLine.IndexOf(Globals.ThisAddIn.GlobalData.UserName) != -1
                            && tempLine.IndexOf("PARTSTAT=ACCEPTED") != -1
                            && appointmentFromMeetingItem.MeetingStatus == Outlook.OlMeetingStatus.olMeetingReceived)
                        {
                            appointmentFromMeetingItem.ReminderSet = false;
                            appointmentFromMeetingItem.Respond(Outlook.OlMeetingResponse.olMeetingAccepted);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Diagnostics.Trace.WriteLine(e, string.Format("exception occurred in the InsertMissingMessageFromICS. message {0}", e.Message));
            }
        }

        /// <summary>
        /// Replaces the value of the first line starting with "UID:" and rewrites the file. When no
        /// such line exists, the file is not written at all.
        /// </summary>
        public static void RefreshUIDInTheICS(string icsLocalPath, string uid)
        {
            try
            {
                string[] lines = File.ReadAllLines(icsLocalPath);
                for (int i = 0, n = lines.Length; i != n; ++i)
                {
                    string line = lines[i];
                    if (line.IndexOf("UID:") == 0)
                    {
                        // remove all left lines for safety.
                        while (i + 1 != lines.Length)
                        {
                            // Any following line that has no colon is taken as a continuation of
                            // the old UID and removed, so a folded UID becomes a single line. For
                            // example, "UID:abc", " def", "DTSTART:..." leaves "UID:" plus the new
                            // value, then "DTSTART:...".
                            string l = lines[i + 1];
                            if (l.IndexOf(":") != -1)
                            {
                                break;
                            }
                            List<string> tmpLines = new List<string>(lines);
                            tmpLines.RemoveAt(i + 1);
                            lines = tmpLines.ToArray();
                        }

                        lines[i] = String.Format("UID:{0}", uid);
                        File.WriteAllLines(icsLocalPath, lines);
                        // Only the first UID line is changed, and the file is written once.
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                Diagnostics.Trace.WriteLine(e, string.Format("exception occurred in the RefreshUidInTheICS. message {0}", e.Message));
            }
        }

        /// <summary>
        /// Reads the first UID value, joining the trimmed continuation lines up to the first line
        /// that holds a colon. It returns an empty string when there is no UID or reading fails,
        /// and the same reading RefreshUIDInTheICS uses to decide which lines to drop.
        /// </summary>
        public static string GetUIDInTheICS(string icsLocalPath)
        {
            string uid = "";
            try
            {
                string[] lines = File.ReadAllLines(icsLocalPath);
                for (int i = 0, n = lines.Length; i != n; ++i)
                {
                    string line = lines[i];
                    if (line.IndexOf("UID:") == 0)
                    {
                        // Removing the four characters of "UID:" leaves the value; for example,
                        // "UID:abc" followed by " def" yields "abcdef".
                        uid = line.Remove(0, 4);
                        for (int j = i + 1; j != n; ++j)
                        {
                            string l = lines[j];
                            if (l.IndexOf(":") != -1)
                            {
                                break;
                            }
                            uid += l.Trim();
                        }
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                Diagnostics.Trace.WriteLine(e, string.Format("exception occurred in the GetUIDInTheICS. message {0}", e.Message));
            }

            return uid;
        }
        
        /// <summary>
        /// Returns the appointment's GlobalAppointmentID, or an empty string if reading that
        /// property throws.
        /// </summary>
        public static string GetCalendarUID(Outlook.AppointmentItem item)
        {
            string uid = "";
            try
            {
                uid = item.GlobalAppointmentID;
            }
            catch (Exception e)
            {
                Diagnostics.Trace.WriteLine(e, string.Format("exception occurred in the GetCalendarUID. message {0}", e.Message));
            }

            return uid;
        }

        /// <summary>
        /// Exports an appointment to a new .ics file and returns its path, or an empty string if
        /// the export fails before a path is chosen. For a recurring item with changed occurrences,
        /// each occurrence's exported VEVENT replaces a matching block in the series file.
        /// </summary>
        public static string SaveCalendarToICS(Outlook.AppointmentItem item)
        {
            string icsPath = ThisAddIn.GetApplicationTempDataDirectory() + @"ics\";
            string icsLocalPath = "";
            
            // create the dir.
            Directory.CreateDirectory(icsPath);

            // The directory creation above sits outside this try, so its failure reaches the
            // caller instead of being traced.
            try
            {
                if (item.IsRecurring)
                {
                    // not exception item, save as the master one.
                    icsLocalPath = icsPath + System.Guid.NewGuid().ToString() + ".ics";
                    // The path is set before SaveAs, so if the export throws after this point, the
                    // path is still returned.
                    item.SaveAs(icsLocalPath, Outlook.OlSaveAsType.olICal);

                    Outlook.RecurrencePattern recurrencePattern = item.GetRecurrencePattern();

                    // exception item, save them to a temporary file then put the vevents into the master ics.
                    if (recurrencePattern.Exceptions != null && recurrencePattern.Exceptions.Count > 0)
                    {
                        // The series file is read once and edited in memory; each exception may
                        // replace one block, and the result is written back once after the loop.
                        string[] masterIcsLines = System.IO.File.ReadAllLines(icsLocalPath);
                        foreach (Outlook.Exception e in recurrencePattern.Exceptions)
                        {
                            // A deleted occurrence has no item; the master's EXDATE holds it.
                            if (e.Deleted)
                            {
                                continue;
                            }
                            string exceptionIcsFilePath = icsPath + Guid.NewGuid().ToString() + ".ics";
                            // Each kept occurrence is exported to its own temporary file, which is
                            // read and then deleted right away.
                            e.AppointmentItem.SaveAs(exceptionIcsFilePath, Outlook.OlSaveAsType.olICal);

                            string originalDate = e.OriginalDate.ToString();

                            string[] exceptionIcsLines = File.ReadAllLines(exceptionIcsFilePath);
                            File.Delete(exceptionIcsFilePath);

                            int beginEvent = -1;
                            int endEvent = -1;
                            int exceptionIcsSeq = -1;
                            // Finds the first BEGIN:VEVENT, the first SEQUENCE value and the first
                            // END:VEVENT; a non-numeric SEQUENCE makes int.Parse throw and ends
                            // the whole export through the outer catch.
                            for (int i = 0; i < exceptionIcsLines.Length; ++i)
                            {
                                string l = exceptionIcsLines[i];
                                if (beginEvent == -1 && l.CompareTo("BEGIN:VEVENT") == 0)
                                {
                                    beginEvent = i;
                                    continue;
                                }
                                if (exceptionIcsSeq == -1 && l.IndexOf("SEQUENCE:") == 0)
                                {
                                    exceptionIcsSeq = int.Parse(l.Substring("SEQUENCE:".Length));
                                    continue;
                                }
                                if (l.CompareTo("END:VEVENT") == 0)
                                {
                                    endEvent = i;
                                    break;
                                }
                            }

                            // An exported occurrence lacking any of the three markers is skipped
                            // and leaves the series file unchanged.
                            if (beginEvent != -1 && endEvent != -1 && exceptionIcsSeq != -1)
                            {
                                int masterBeginEvent = -1;
                                int masterEndEvent = -1;
                                for (int i = 0, n = masterIcsLines.Length; i < n; ++i)
                                {
                                    string l = masterIcsLines[i];
                                    if (l.CompareTo("BEGIN:VEVENT") == 0)
                                    {
                                        masterBeginEvent = i;
                                        continue;
                                    }
                                    if (l.IndexOf("SEQUENCE:") == 0)
                                    {
                                        // Exceptions are matched to master VEVENT blocks only by
                                        // SEQUENCE number. masterBeginEvent is the last
                                        // BEGIN:VEVENT seen before the matching line. Only the
                                        // first match is replaced, and never the series block,
                                        // the one that holds RRULE.
                                        int sequence = int.Parse(l.Substring("SEQUENCE:".Length));
                                        if (sequence == exceptionIcsSeq)
                                        {
                                            // The end of the matched block is the first END:VEVENT
                                            // after the SEQUENCE line.
                                            for (int j = i + 1; j < n; ++j)
                                            {
                                                l = masterIcsLines[j];
                                                if (masterEndEvent == -1 && l.CompareTo("END:VEVENT") == 0)
                                                {
                                                    masterEndEvent = j;
                                                    break;
                                                }
                                            }

                                            // Without a closing line there is nothing to replace,
                                            // so the scan for this exception stops.
                                            if (masterEndEvent == -1)
                                            {
                                                break;
                                            }
                                            // The search covers the block from its BEGIN line up
                                            // to, not including, its END line; a block with RRULE
                                            // is passed over and the scan goes on to later blocks.
                                            if (Array.FindIndex(masterIcsLines, masterBeginEvent, masterEndEvent - masterBeginEvent, s => s.IndexOf("RRULE:") == 0) != -1)
                                            {
                                                masterEndEvent = -1;
                                                continue;
                                            }

                                            // The exception copy stops before its END:VEVENT and
                                            // the tail copy starts at the series block's
                                            // END:VEVENT, so that line closes the inserted block.
                                            // For example, a 40-line file, block at 20–30 and
                                            // exception at 5–15 give 40 − 11 + 11 = 40, filled as
                                            // 20 + 10 + 10.
                                            string[] newIcsLines = new string[masterIcsLines.Length - (masterEndEvent - masterBeginEvent + 1) + (endEvent - beginEvent + 1)];
                                            // before vevent with the exception
                                            Array.Copy(masterIcsLines, 0, newIcsLines, 0, masterBeginEvent);
                                            // vevent with exception
                                            Array.Copy(exceptionIcsLines, beginEvent, newIcsLines, masterBeginEvent, endEvent - beginEvent);
                                            // after vevent with the exception
                                            Array.Copy(masterIcsLines, masterEndEvent, newIcsLines, masterBeginEvent + endEvent - beginEvent, masterIcsLines.Length - masterEndEvent);
                                            // Later exceptions scan the edited array from the top,
                                            // so their indexes reflect earlier replacements.
                                            masterIcsLines = newIcsLines;
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        // Reached only when the series has exceptions; otherwise the file stays as
                        // Outlook exported it.
                        File.WriteAllLines(icsLocalPath, masterIcsLines);
                    }
                }
                else
                {
                    // A single appointment is exported as-is, with no further edits.
                    icsLocalPath = icsPath + System.Guid.NewGuid().ToString() + ".ics";
                    item.SaveAs(icsLocalPath, Outlook.OlSaveAsType.olICal);
                }
            }
            catch (Exception e)
            {
                Diagnostics.Trace.WriteLine(e, string.Format("exception occurred in the SaveCalendarToICS. message {0}", e.Message));
            }

            return icsLocalPath;
        }

        /// <summary>
        /// Reads each changed VEVENT's attendees and HTML description from the calendar file and
        /// applies them, in order, to the series' exception occurrences. For each one it replaces
        /// the recipients, pastes the description through the Word editor, and sends the
        /// occurrence. Any exception ends the whole pass and is only traced.
        /// </summary>
        public static void FixRecurringMeetingInfo(ref Outlook.AppointmentItem item, string icsLocalPath)
        {
            try
            {
                if (item.IsRecurring)
                {
                    Outlook.RecurrencePattern recurrencePattern = item.GetRecurrencePattern();
                    if (recurrencePattern.Exceptions != null && recurrencePattern.Exceptions.Count > 0)
                    {
                        string[] icsLines = File.ReadAllLines(icsLocalPath);

                        int beginEvent = -1;
                        int vEventSequence = -1;
                        // place of the changed VEVENT in the file -> attendee info.
                        SortedDictionary<int, List<string>> attendeesForOriginalSequence = new SortedDictionary<int, List<string>>();
                        // place of the changed VEVENT in the file -> discription.
                        Dictionary<int, string> htmlDescriptionForOriginalSequence = new Dictionary<int, string>();
                        // Prefix of the HTML description property; it is stripped from the joined
                        // text before the text is wrapped in html and body tags.
                        string xAltDesc = "X-ALT-DESC;FMTTYPE=text/html:";
                        for (int i = 0, n = icsLines.Length; i < n; ++i)
                        {
                            string l = icsLines[i];
                            if (beginEvent == -1 && l.CompareTo("BEGIN:VEVENT") == 0)
                            {
                                beginEvent = -1;
                                continue;
                            }

                            // vEventSequence stays set until END:VEVENT resets it, so only the
                            // first SEQUENCE line in a block counts.
                            if (vEventSequence == -1 && l.IndexOf("SEQUENCE:") == 0)
                            {
                                vEventSequence = int.Parse(l.Substring("SEQUENCE:".Length));
                                // Sequence 0 is not recorded, so a VEVENT with SEQUENCE:0
                                // contributes no attendees and no description. Others are keyed
                                // by their place in the file, which is the exceptions' order, so
                                // equal sequences stay apart.
                                if (vEventSequence > 0)
                                {
                                    // Example: blocks with SEQUENCE 0, 3 and 3 produce no key,
                                    // then keys 1 and 2.
                                    vEventSequence = attendeesForOriginalSequence.Count + 1;
                                    attendeesForOriginalSequence.Add(vEventSequence, new List<string>());
                                }
                                continue;
                            }

                            if (l.IndexOf("ATTENDEE;") == 0)
                            {
                                // ATTENDEE lines that come before the block's SEQUENCE line are
                                // ignored, because the key is still -1 at that point.
                                if (vEventSequence> 0)
                                {
                                    StringBuilder ll = new StringBuilder(l);
                                    // Folded lines go on with a tab or a space, dropped when joined;
                                    // empty lines between are skipped.
                                    for (int j = i + 1; j < n; ++j)
                                    {
                                        l = icsLines[j];
                                        if (l.Length == 0)
                                        {
                                            continue;
                                        }
                                        else if (l.IndexOf('\t') == 0 || l.IndexOf(' ') == 0)
                                        {
                                            // Only the single leading whitespace character is
                                            // dropped, so any text after it is kept exactly.
                                            ll.Append(l.Substring(1));
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                    // One entry per ATTENDEE property, in file order; the list
                                    // order sets the order recipients are added later.
                                    attendeesForOriginalSequence[vEventSequence].Add(ll.ToString());
                                }
                                continue;
                            }

                            if (l.IndexOf(xAltDesc) == 0)
                            {
                                if (vEventSequence> 0)
                                {
                                    StringBuilder ll = new StringBuilder(l.Trim());
                                    // Empty lines are skipped and folded lines, going on with a
                                    // tab or a space, are joined, until the first other line ends
                                    // the description.
                                    for (int j = i+1; j < n; ++j)
                                    {
                                        l = icsLines[j];
                                        if (l.Length == 0)
                                        {
                                            continue;
                                        }
                                        else if (l.IndexOf('\t') == 0 || l.IndexOf(' ') == 0)
                                        {
                                            ll.Append(l.Substring(1));
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }

                                    // After joining, only the escaped semicolons and commas are
                                    // unescaped; other backslash escapes stay as written.
                                    string description = ll.Replace("\r\n", "").Replace("\\;", ";").Replace("\\,", ",").ToString();
                                    // A second description in the same block would repeat the key,
                                    // make Add throw and end the method through the outer catch.
                                    htmlDescriptionForOriginalSequence.Add(vEventSequence, String.Format("<html><body>{0}</body></html>", description.Substring(xAltDesc.Length)));
                                }
                                continue;
                            }

                            if (l.CompareTo("END:VEVENT") == 0)
                            {
                                beginEvent = -1;
                                vEventSequence = -1;
                                continue;
                            }
                        }

                        string icsPath = ThisAddIn.GetApplicationTempDataDirectory() + @"ics\";

                        // The enumerator walks keys 1, 2, … in order and advances once per Outlook
                        // exception, pairing the nth exception with the nth changed VEVENT.
                        SortedDictionary<int, List<string>>.KeyCollection.Enumerator kenum = attendeesForOriginalSequence.Keys.GetEnumerator();
                        foreach (Outlook.Exception e in recurrencePattern.Exceptions)
                        {
                            // With no changed VEVENT recorded, no exception is modified or sent.
                            if (attendeesForOriginalSequence.Keys.Count == 0)
                            {
                                break;
                            }

                            // get the vEvent index to insert.
                            int vEventToInsert = -1;
                            // Each exception takes the next changed VEVENT in file order. If the
                            // exceptions outnumber the keys, Current no longer refers to a valid
                            // key.
                            kenum.MoveNext();
                            vEventToInsert = kenum.Current;

                            List<string> attendee;
                            // A key with no attendee list ends the loop, so the remaining
                            // exceptions are not sent.
                            if (!attendeesForOriginalSequence.TryGetValue(vEventToInsert, out attendee) || attendee == null)
                            {
                                break;
                            }

                            Outlook.AppointmentItem appoint = e.AppointmentItem;

                            // clear attendee.
                            while (appoint.Recipients.Count > 0)
                            {
                                appoint.Recipients.Remove(1);
                            }

                            // add attendee.
                            int cn = -1;
                            int mailto = -1;
                            foreach (string attendeeLine in attendee)
                            {
                                string name = "";
                                // The name is the text between CN=" and the next quote; an
                                // unquoted CN, or a missing closing quote that makes the length
                                // negative, leaves the name empty.
                                cn = attendeeLine.IndexOf("CN=\"");
                                if (cn != -1)
                                {
                                    int cnend = attendeeLine.IndexOf('\"', cn + "CN=\"".Length);
                                    if (cnend - cn - "CN=\"".Length > 0)
                                    {
                                        name =  attendeeLine.Substring(cn + "CN=\"".Length, cnend - cn - "CN=\"".Length);
                                    }
                                }
                                
                                string mail = "";
                                mailto = attendeeLine.IndexOf("mailto:");
                                if (mailto != -1)
                                {
                                    // The address runs from "mailto:" to the next semicolon, or to
                                    // the end of the line; for example, "...:mailto:u1" gives
                                    // "u1".
                                    int mailend = attendeeLine.IndexOf(';', mailto + "mailto:".Length);
                                    mailend = mailend == -1 ? attendeeLine.Length : mailend;
                                    if (mailend - mailto - "mailto:".Length > 0)
                                    {
                                        mail = attendeeLine.Substring(mailto + "mailto:".Length, mailend - mailto - "mailto:".Length);
                                    }
                                }
                                // With a name the entry becomes name, a no-break space, then the
                                // address in angle brackets; with neither found, an empty entry is
                                // still added.
                                string address = string.IsNullOrEmpty(name) ? mail : (name + "\u00A0<" + mail + ">"); // NO-BREAK SPACE
                                Outlook.Recipient recipient = appoint.Recipients.Add(address);
                                // Only ROLE=OPT-PARTICIPANT makes a recipient optional; every
                                // other role, or no role at all, becomes required.
                                recipient.Type = attendeeLine.IndexOf("ROLE=OPT-PARTICIPANT") != -1 ? Convert.ToInt32(Outlook.OlMeetingRecipientType.olOptional) : Convert.ToInt32(Outlook.OlMeetingRecipientType.olRequired); 
                            }

                            // Resolution results are not checked, so unresolved recipients stay on
                            // the occurrence.
                            appoint.Recipients.ResolveAll();

                            string htmlDescription = "";
                            if (htmlDescriptionForOriginalSequence.TryGetValue(vEventToInsert, out htmlDescription))
                            {
                                if (!string.IsNullOrEmpty(htmlDescription))
                                {
                                    // The HTML is rendered in a throwaway mail item whose Word
                                    // editor content is copied, then pasted into the occurrence's
                                    // Word editor.
                                    Outlook.MailItem mailItem = (Outlook.MailItem)Globals.ThisAddIn.Application.CreateItem(Outlook.OlItemType.olMailItem);
                                    mailItem.HTMLBody = htmlDescription;
                                    Office.Word.Document wDoc = mailItem.GetInspector.WordEditor as Office.Word.Document;
                                    ///apointWDoc，需修改源ics文件的邮件体，应修改日程的wordEditor
                                    Office.Word.Document apointWDoc = appoint.GetInspector.WordEditor as Office.Word.Document;
                                    // The user's clipboard is saved first and restored after the
                                    // paste, because the copy and paste go through the system
                                    // clipboard.
                                    System.Collections.Generic.IDictionary<string, object> cData = ClipboardUtil.GetClipboardData();
                                    System.Windows.Forms.Clipboard.Clear();
                                    wDoc.Content.Select();
                                    wDoc.Content.Copy();
                                    apointWDoc.Content.Select();
                                    apointWDoc.Content.Paste();
                                    ClipboardUtil.SetClipboardData(cData);
                                    // The temporary mail item is deleted once its content has been
                                    // copied.
                                    mailItem.Delete();
                                }
                            }
                            (e.AppointmentItem as Outlook._AppointmentItem).Send();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Occurrences handled before the failure stay changed and sent; later ones are
                // left as they were.
                Diagnostics.Trace.WriteLine(e, string.Format("exception occurred in the FixRecurringMeetingInfo. message {0}", e.Message));
            }
        }
    }
}
