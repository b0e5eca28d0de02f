// Stand-in for Outlook's items (contacts, distribution lists, mails, appointments, meetings):
// in-memory objects that keep their folder, user properties and times as Outlook does, and raise
// the folder events when they are saved, moved or deleted. Not the real interop assembly.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>What every item shares here; the interop assembly has no such base.</summary>
    public abstract class OutlookItem
    {
        /// <summary>Raised when an item is displayed, so that the host can show it.</summary>
        public static event Action<object> Displayed;

        protected OutlookItem()
        {
            UserProperties = new UserProperties();
            PropertyAccessor = new PropertyAccessor();
            CreationTime = LastModificationTime = new DateTime(4501, 1, 1);
            EntryID = "";
        }

        public string EntryID { get; private set; }
        public dynamic Parent { get; internal set; }
        public UserProperties UserProperties { get; private set; }
        public PropertyAccessor PropertyAccessor { get; private set; }
        public DateTime CreationTime { get; private set; }
        public DateTime LastModificationTime { get; private set; }

        /// <summary>Saves the item; the first save puts it into its folder and raises ItemAdd there.</summary>
        public void Save()
        {
            Check();
            DateTime now = DateTime.Now;
            if (EntryID.Length == 0)
            {
                EntryID = NewEntryID();
                CreationTime = now;
            }
            LastModificationTime = now;
            Folder folder = Parent as Folder;
            if (folder != null && !_moved && !folder.ItemList.Contains(this))
            {
                folder.ItemList.Add(this);
                folder.Items.RaiseItemAdd(this);
            }
        }

        /// <summary>Deletes the item after BeforeItemMove (MoveTo null) unless a handler cancels.</summary>
        public void Delete()
        {
            Check();
            Folder folder = Parent as Folder;
            if (folder != null && folder.ItemList.Contains(this))
            {
                if (folder.RaiseBeforeItemMove(this, null))
                {
                    return;
                }
                folder.ItemList.Remove(this);
            }
            Detach(!_moved);
        }

        /// <summary>Moves the item to another folder and returns it there; this object is then gone, as in Outlook.</summary>
        public dynamic Move(MAPIFolder destFldr)
        {
            Check();
            Folder source = Parent as Folder;
            if (source != null && source.ItemList.Contains(this))
            {
                if (source.RaiseBeforeItemMove(this, destFldr))
                {
                    return null;
                }
                source.ItemList.Remove(this);
            }
            OutlookItem moved = Clone();
            moved.Parent = destFldr;
            moved._moved = false;
            Detach(true);
            moved.Save();
            return moved;
        }

        public void Display(object modal = null)
        {
            if (Displayed != null)
            {
                Displayed(this);
            }
        }

        public Inspector GetInspector { get { return new Inspector(this); } }

        internal void Detach(bool deleted)
        {
            _moved = true;
            _deleted = deleted;
        }

        protected void Check()
        {
            if (_deleted)
            {
                throw new COMException("The item has been moved or deleted.");
            }
        }

        protected virtual OutlookItem Clone()
        {
            var copy = (OutlookItem)MemberwiseClone();
            copy.UserProperties = UserProperties.Copy();
            return copy;
        }

        internal static OutlookItem Create(OlItemType itemType, MAPIFolder parent)
        {
            OutlookItem item;
            switch (itemType)
            {
                case OlItemType.olContactItem: item = new ContactItem(); break;
                case OlItemType.olDistributionListItem: item = new DistListItem(); break;
                case OlItemType.olAppointmentItem: item = new AppointmentItem(); break;
                case OlItemType.olMailItem: item = new MailItem(); break;
                // Task, note, post and journal item types throw here, although Outlook's
                // CreateItem creates them.
                default: throw new COMException("This item type cannot be created here.");
            }
            item.Parent = parent;
            return item;
        }

        internal static string NewEntryID()
        {
            return "00000000" + Guid.NewGuid().ToString("N").ToUpperInvariant();
        }

        private bool _moved;
        private bool _deleted;
    }

    public class ContactItem : OutlookItem
    {
        public ContactItem()
        {
            Birthday = Anniversary = new DateTime(4501, 1, 1);
        }

        public string FullName { get { Check(); return _fullName; } set { _fullName = value; } }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string Email1Address { get; set; }
        public string Email2Address { get; set; }
        public string Email3Address { get; set; }
        public string MobileTelephoneNumber { get; set; }
        public string Business2TelephoneNumber { get; set; }
        public string Home2TelephoneNumber { get; set; }
        public string HomeFaxNumber { get; set; }
        public string AssistantTelephoneNumber { get; set; }
        public string CarTelephoneNumber { get; set; }
        public string CompanyMainTelephoneNumber { get; set; }
        public string RadioTelephoneNumber { get; set; }
        public string PagerNumber { get; set; }
        public string HomeTelephoneNumber { get; set; }
        public string BusinessTelephoneNumber { get; set; }
        public string BusinessFaxNumber { get; set; }
        public string HomeAddress { get; set; }
        public string BusinessAddress { get; set; }
        public DateTime Birthday { get; set; }
        public DateTime Anniversary { get; set; }
        public string CompanyName { get; set; }
        public string Department { get; set; }
        public string JobTitle { get; set; }
        public string IMAddress { get; set; }
        public string PersonalHomePage { get; set; }

        private string _fullName;
    }

    public class DistListItem : OutlookItem
    {
        public string DLName { get; set; }
    }

    public class MailItem : OutlookItem
    {
        public MailItem()
        {
            Recipients = new Recipients();
        }

        public string Subject { get; set; }
        public string Body { get; set; }
        public string HTMLBody { get; set; }
        public Recipients Recipients { get; private set; }
        public AddressEntry Sender { get; set; }
        public string SentOnBehalfOfName { get; set; }
        /// <summary>
        /// To, CC and BCC are read-only in this stub and are built only from Recipients, unlike
        /// Outlook, where they can also be set.
        /// </summary>
        public string To { get { return Recipients.Names((int)OlMailRecipientType.olTo); } }
        public string CC { get { return Recipients.Names((int)OlMailRecipientType.olCC); } }
        public string BCC { get { return Recipients.Names((int)OlMailRecipientType.olBCC); } }

        /// <summary>The MAPI IMessage of the item, which only COM can give.</summary>
        public dynamic MAPIOBJECT { get { throw new COMException("MAPIOBJECT needs MAPI, which this stand-in has not."); } }
    }

    public interface _AppointmentItem
    {
        void Send();
    }

    public class AppointmentItem : OutlookItem, _AppointmentItem
    {
        public AppointmentItem()
        {
            Recipients = new Recipients();
            GlobalAppointmentID = "040000008200E00074C5B7101A82E008" + Guid.NewGuid().ToString("N").ToUpperInvariant();
            Start = End = DateTime.Now.Date.AddHours(DateTime.Now.Hour + 1);
            ReminderSet = true;
        }

        public string Subject { get; set; }
        public string Body { get { Check(); return _body; } set { _body = value; } }
        public string Location { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string GlobalAppointmentID { get; internal set; }
        /// <summary>
        /// This is always false in this stub, unlike Outlook, where it is true for an appointment
        /// that recurs.
        /// </summary>
        public bool IsRecurring { get { return false; } }
        /// <summary>
        /// This is always olApptNotRecurring here, whereas Outlook reports olApptMaster,
        /// olApptOccurrence or olApptException for parts of a recurring series.
        /// </summary>
        public OlRecurrenceState RecurrenceState { get { return OlRecurrenceState.olApptNotRecurring; } }
        public OlMeetingStatus MeetingStatus { get; set; }
        public bool ReminderSet { get; set; }
        public bool ResponseRequested { get; set; }
        public int Sequence { get; set; }
        public Recipients Recipients { get; private set; }

        /// <summary>
        /// This always gives null in this stub, while Outlook gives the address entry of the
        /// meeting's organizer.
        /// </summary>
        public AddressEntry GetOrganizer()
        {
            return null;
        }

        public RecurrencePattern GetRecurrencePattern()
        {
            return new RecurrencePattern();
        }

        /// <summary>
        /// The response is ignored and null is returned here, while Outlook creates the response
        /// item and returns it.
        /// </summary>
        public dynamic Respond(OlMeetingResponse response, object noUI = null, object additionalTextDialog = null)
        {
            return null;
        }

        /// <summary>
        /// The body is empty in this stub, so nothing is sent, while Outlook sends the meeting
        /// request to the recipients.
        /// </summary>
        public void Send()
        {
        }

        /// <summary>Writes the appointment as an iCalendar file (olICal); other formats are not written here.</summary>
        public void SaveAs(string path, object type = null)
        {
            if (type == null || (OlSaveAsType)Convert.ToInt32(type) != OlSaveAsType.olICal)
            {
                throw new COMException("Only olICal is written by this stand-in.");
            }
            File.WriteAllText(path, ICalendar.Write(this), new UTF8Encoding(false));
        }

        protected override OutlookItem Clone()
        {
            var copy = (AppointmentItem)base.Clone();
            copy.Recipients = new Recipients();
            foreach (Recipient recipient in Recipients)
            {
                copy.Recipients.Add(recipient.Name).Type = recipient.Type;
            }
            return copy;
        }

        private string _body;
    }

    public class MeetingItem : OutlookItem
    {
        /// <summary>
        /// This always gives null in this stub, even when addToCalendar is true, while Outlook
        /// gives the appointment that belongs to the meeting request.
        /// </summary>
        public AppointmentItem GetAssociatedAppointment(bool addToCalendar)
        {
            return null;
        }
    }

    public class RecurrencePattern
    {
        /// <summary>
        /// A new empty list comes back on each read in this stub, whereas Outlook lists the changed
        /// or deleted occurrences of the series.
        /// </summary>
        public Exceptions Exceptions { get { return new Exceptions(); } }
    }

    public class Exceptions : List<Exception>
    {
    }

    public class Exception
    {
        public AppointmentItem AppointmentItem { get; set; }
        public DateTime OriginalDate { get; set; }
        public bool Deleted { get; set; }
    }

    /// <summary>The iCalendar (RFC 5545) text of one appointment: the fields Outlook puts in a VEVENT.</summary>
    internal static class ICalendar
    {
        public static string Write(AppointmentItem item)
        {
            var text = new StringBuilder();
            text.Append("BEGIN:VCALENDAR\r\nPRODID:-//QuataVik stand-in//Outlook//EN\r\nVERSION:2.0\r\nMETHOD:PUBLISH\r\nBEGIN:VEVENT\r\n");
            text.AppendFormat("UID:{0}\r\n", item.GlobalAppointmentID);
            text.AppendFormat("SUMMARY:{0}\r\n", Escape(item.Subject));
            text.AppendFormat("DTSTART:{0:yyyyMMdd'T'HHmmss'Z'}\r\n", item.Start.ToUniversalTime());
            text.AppendFormat("DTEND:{0:yyyyMMdd'T'HHmmss'Z'}\r\n", item.End.ToUniversalTime());
            text.AppendFormat("LOCATION:{0}\r\n", Escape(item.Location));
            text.AppendFormat("DESCRIPTION:{0}\r\n", Escape(item.Body));
            text.AppendFormat("SEQUENCE:{0}\r\n", item.Sequence);
            text.Append("END:VEVENT\r\nEND:VCALENDAR\r\n");
            return text.ToString();
        }

        /// <summary>Reads the first VEVENT into the item; folded lines are joined first.</summary>
        public static void Read(AppointmentItem item, string[] lines)
        {
            var unfolded = new List<string>();
            foreach (string line in lines)
            {
                if ((line.StartsWith(" ") || line.StartsWith("\t")) && unfolded.Count != 0)
                {
                    unfolded[unfolded.Count - 1] += line.Substring(1);
                }
                else
                {
                    unfolded.Add(line);
                }
            }
            bool inEvent = false;
            foreach (string line in unfolded)
            {
                if (line == "BEGIN:VEVENT") { inEvent = true; continue; }
                if (line == "END:VEVENT") { break; }
                int colon = line.IndexOf(':');
                if (!inEvent || colon == -1) { continue; }
                string name = line.Substring(0, colon);
                string parameters = "";
                int semicolon = name.IndexOf(';');
                if (semicolon != -1)
                {
                    parameters = name.Substring(semicolon);
                    name = name.Substring(0, semicolon);
                }
                string value = line.Substring(colon + 1);
                switch (name)
                {
                    case "UID": item.GlobalAppointmentID = value; break;
                    case "SUMMARY": item.Subject = Unescape(value); break;
                    case "LOCATION": item.Location = Unescape(value); break;
                    case "DESCRIPTION": item.Body = Unescape(value); break;
                    case "DTSTART": item.Start = ParseDate(value); break;
                    case "DTEND": item.End = ParseDate(value); break;
                    case "SEQUENCE": item.Sequence = int.Parse(value, CultureInfo.InvariantCulture); break;
                }
            }
        }

        private static DateTime ParseDate(string value)
        {
            string[] formats = { "yyyyMMdd'T'HHmmss", "yyyyMMdd" };
            DateTime time = DateTime.ParseExact(value.TrimEnd('Z'), formats, CultureInfo.InvariantCulture, DateTimeStyles.None);
            return value.EndsWith("Z") ? DateTime.SpecifyKind(time, DateTimeKind.Utc).ToLocalTime() : time;
        }

        private static string Escape(string text)
        {
            return (text ?? "").Replace("\\", "\\\\").Replace(";", "\\;").Replace(",", "\\,").Replace("\r\n", "\\n").Replace("\n", "\\n");
        }

        private static string Unescape(string text)
        {
            var result = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\\' && i + 1 < text.Length)
                {
                    char next = text[++i];
                    result.Append(next == 'n' || next == 'N' ? '\n' : next);
                }
                else
                {
                    result.Append(text[i]);
                }
            }
            return result.ToString();
        }
    }
}
