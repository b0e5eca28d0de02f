// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook), not the real interop
// assembly: an in-memory Outlook holding the members the add-in calls, written from those calls.
// Members that return object in the interop assembly return dynamic here, as embedded interop
// types do.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// An in-memory imitation of Outlook's object model: one application and session, accounts that
    /// each own a store with the usual default folders, folder trees raising item and folder
    /// events, and the property and recipient collections the add-in uses.
    /// </summary>
    public enum OlItemType { olMailItem = 0, olAppointmentItem = 1, olContactItem = 2, olTaskItem = 3, olJournalItem = 4, olNoteItem = 5, olPostItem = 6, olDistributionListItem = 7 }

    public enum OlDefaultFolders
    {
        olFolderDeletedItems = 3, olFolderOutbox = 4, olFolderSentMail = 5, olFolderInbox = 6,
        olFolderCalendar = 9, olFolderContacts = 10, olFolderJournal = 11, olFolderNotes = 12,
        olFolderTasks = 13, olFolderDrafts = 16, olFolderJunk = 23
    }

    public enum OlUserPropertyType { olText = 1, olNumber = 3, olDateTime = 5, olYesNo = 6, olInteger = 20 }

    public enum OlSaveAsType { olTXT = 0, olMSG = 3, olICal = 8 }

    public enum OlAccountType { olExchange = 0, olImap = 1, olPop3 = 2, olHttp = 3, olEas = 4, olOtherAccount = 5 }

    public enum OlMeetingStatus { olNonMeeting = 0, olMeeting = 1, olMeetingReceived = 3, olMeetingCanceled = 5 }

    public enum OlMeetingResponse { olMeetingTentative = 2, olMeetingAccepted = 3, olMeetingDeclined = 4 }

    public enum OlMeetingRecipientType { olOrganizer = 0, olRequired = 1, olOptional = 2, olResource = 3 }

    public enum OlMailRecipientType { olOriginator = 0, olTo = 1, olCC = 2, olBCC = 3 }

    public enum OlRecurrenceState { olApptNotRecurring = 0, olApptMaster = 1, olApptOccurrence = 2, olApptException = 3 }

    public delegate void ItemsEvents_ItemAddEventHandler(object Item);

    public delegate void MAPIFolderEvents_12_BeforeItemMoveEventHandler(object Item, MAPIFolder MoveTo, ref bool Cancel);

    public delegate void FoldersEvents_FolderAddEventHandler(MAPIFolder Folder);

    /// <summary>Outlook itself: one session, the open inspectors and the explorer.</summary>
    public class Application
    {
        public Application(string version = "16.0.0.0")
        {
            Version = version;
            Session = new NameSpace(this);
            Inspectors = new Inspectors();
        }

        public string Version { get; private set; }
        public NameSpace Session { get; private set; }
        public Inspectors Inspectors { get; private set; }

        /// <summary>
        /// The type argument is ignored in this stub, whereas Outlook supports only "MAPI" here.
        /// </summary>
        public NameSpace GetNamespace(string type)
        {
            return Session;
        }

        public Inspector ActiveInspector()
        {
            return Inspectors.LastOrDefault();
        }

        public Explorer ActiveExplorer()
        {
            return _explorer;
        }

        public dynamic CreateItem(OlItemType itemType)
        {
            OlDefaultFolders folder = itemType == OlItemType.olAppointmentItem ? OlDefaultFolders.olFolderCalendar
                : itemType == OlItemType.olContactItem ? OlDefaultFolders.olFolderContacts : OlDefaultFolders.olFolderDrafts;
            return OutlookItem.Create(itemType, Session.GetDefaultFolder(folder));
        }

        private readonly Explorer _explorer = new Explorer();
    }

    public class Explorer
    {
        /// <summary>
        /// Always null in this stub, unlike Outlook, which gives the reply or forward being written
        /// in the reading pane when one is open.
        /// </summary>
        public dynamic ActiveInlineResponse { get { return null; } }
    }

    public class Inspector
    {
        public Inspector(object item)
        {
            CurrentItem = item;
        }

        public dynamic CurrentItem { get; private set; }
        /// <summary>
        /// Each read builds a new, empty Word document in this stub, so edits are not kept between
        /// reads, whereas Outlook gives the inspector's own editor document.
        /// </summary>
        public dynamic WordEditor { get { return new Word.Document(); } }
    }

    public class Inspectors : List<Inspector>
    {
    }

    /// <summary>The MAPI session: accounts, their stores' root folders and shared items.</summary>
    public class NameSpace
    {
        internal NameSpace(Application application)
        {
            Application = application;
            Accounts = new Accounts();
            Folders = new Folders(null);
        }

        public Application Application { get; private set; }
        public Accounts Accounts { get; private set; }
        public Folders Folders { get; private set; }

        /// <summary>Adds an account with a store of its own holding Outlook's default folders.</summary>
        public Account AddAccount(string smtpAddress, OlAccountType accountType)
        {
            var store = new Store(smtpAddress);
            Folders.Attach(store.Root);
            var account = new Account(smtpAddress, accountType, store);
            Accounts.Add(account);
            return account;
        }

        public MAPIFolder GetDefaultFolder(OlDefaultFolders folderType)
        {
            Store store = Accounts.Select(a => a.DeliveryStore).FirstOrDefault();
            Folder folder;
            if (store == null || !store.Defaults.TryGetValue(folderType, out folder))
            {
                throw new COMException("The default folder does not exist.");
            }
            return folder;
        }

        public bool CompareEntryIDs(string firstEntryID, string secondEntryID)
        {
            // Only a case-insensitive text comparison in this stub; Outlook asks the message
            // store, so two differing entry IDs can still match when they refer to the same
            // object.
            return string.Equals(firstEntryID, secondEntryID, StringComparison.OrdinalIgnoreCase);
        }

        public Recipient CreateRecipient(string recipientName)
        {
            return new Recipient(recipientName);
        }

        /// <summary>Opens an iCalendar file as an appointment of the default calendar, not yet saved.</summary>
        public dynamic OpenSharedItem(string path)
        {
            var item = new AppointmentItem();
            item.Parent = GetDefaultFolder(OlDefaultFolders.olFolderCalendar);
            ICalendar.Read(item, System.IO.File.ReadAllLines(path));
            return item;
        }
    }

    public class Accounts : List<Account>
    {
    }

    public class Account
    {
        internal Account(string smtpAddress, OlAccountType accountType, Store store)
        {
            SmtpAddress = smtpAddress;
            DisplayName = smtpAddress;
            AccountType = accountType;
            DeliveryStore = store;
            CurrentUser = new Recipient(smtpAddress);
        }

        public string SmtpAddress { get; private set; }
        public string DisplayName { get; private set; }
        public OlAccountType AccountType { get; private set; }
        public Store DeliveryStore { get; private set; }
        public Recipient CurrentUser { get; private set; }
    }

    public class Store
    {
        internal Store(string displayName)
        {
            DisplayName = displayName;
            StoreID = Guid.NewGuid().ToString("N").ToUpperInvariant();
            Root = new Folder(displayName, OlItemType.olMailItem, null, this);
            Add(OlDefaultFolders.olFolderInbox, "Inbox", OlItemType.olMailItem);
            Add(OlDefaultFolders.olFolderDrafts, "Drafts", OlItemType.olMailItem);
            Add(OlDefaultFolders.olFolderSentMail, "Sent Items", OlItemType.olMailItem);
            Add(OlDefaultFolders.olFolderDeletedItems, "Deleted Items", OlItemType.olMailItem);
            Add(OlDefaultFolders.olFolderJunk, "Junk Email", OlItemType.olMailItem);
            Add(OlDefaultFolders.olFolderOutbox, "Outbox", OlItemType.olMailItem);
            Add(OlDefaultFolders.olFolderCalendar, "Calendar", OlItemType.olAppointmentItem);
            Add(OlDefaultFolders.olFolderContacts, "Contacts", OlItemType.olContactItem);
            Add(OlDefaultFolders.olFolderTasks, "Tasks", OlItemType.olTaskItem);
            Add(OlDefaultFolders.olFolderNotes, "Notes", OlItemType.olNoteItem);
            Add(OlDefaultFolders.olFolderJournal, "Journal", OlItemType.olJournalItem);
        }

        public string StoreID { get; private set; }
        public string DisplayName { get; private set; }
        internal Folder Root { get; private set; }
        internal Dictionary<OlDefaultFolders, Folder> Defaults = new Dictionary<OlDefaultFolders, Folder>();

        public MAPIFolder GetRootFolder()
        {
            return Root;
        }

        private void Add(OlDefaultFolders type, string name, OlItemType itemType)
        {
            Defaults[type] = (Folder)Root.Folders.Add(name, type);
        }
    }

    /// <summary>A folder's items; ItemAdd is raised when an item is first saved into it or moved in.</summary>
    public class Items : IEnumerable
    {
        internal Items(Folder folder)
        {
            _folder = folder;
        }

        public event ItemsEvents_ItemAddEventHandler ItemAdd;

        public int Count { get { return _folder.Check().ItemList.Count; } }

        public dynamic Add(object type)
        {
            return OutlookItem.Create((OlItemType)Convert.ToInt32(type), _folder);
        }

        /// <summary>Removes the item at a 1-based index without any event, as Outlook does.</summary>
        public void Remove(int index)
        {
            OutlookItem item = _folder.Check().ItemList[index - 1];
            _folder.ItemList.RemoveAt(index - 1);
            item.Detach(true);
        }

        public IEnumerator GetEnumerator()
        {
            return _folder.Check().ItemList.ToList().GetEnumerator();
        }

        internal void RaiseItemAdd(object item)
        {
            if (ItemAdd != null)
            {
                ItemAdd(item);
            }
        }

        private readonly Folder _folder;
    }

    public class Folders : IEnumerable
    {
        internal Folders(Folder parent)
        {
            _parent = parent;
        }

        public event FoldersEvents_FolderAddEventHandler FolderAdd;

        public int Count { get { return _list.Count; } }

        public MAPIFolder Add(string name, object type)
        {
            OlItemType itemType = OlItemType.olMailItem;
            switch ((OlDefaultFolders)Convert.ToInt32(type))
            {
                case OlDefaultFolders.olFolderCalendar: itemType = OlItemType.olAppointmentItem; break;
                case OlDefaultFolders.olFolderContacts: itemType = OlItemType.olContactItem; break;
                case OlDefaultFolders.olFolderTasks: itemType = OlItemType.olTaskItem; break;
                case OlDefaultFolders.olFolderNotes: itemType = OlItemType.olNoteItem; break;
                case OlDefaultFolders.olFolderJournal: itemType = OlItemType.olJournalItem; break;
            }
            if (_list.Any(f => f.Name == name))
            {
                throw new COMException("Cannot create the folder: a folder of that name already exists.");
            }
            var folder = new Folder(name, itemType, _parent, _parent.Store);
            _list.Add(folder);
            if (FolderAdd != null)
            {
                FolderAdd(folder);
            }
            return folder;
        }

        public IEnumerator GetEnumerator()
        {
            return _list.ToList().GetEnumerator();
        }

        internal void Attach(Folder folder)
        {
            _list.Add(folder);
        }

        internal void Detach(Folder folder)
        {
            _list.Remove(folder);
        }

        private readonly Folder _parent;
        private readonly List<Folder> _list = new List<Folder>();
    }

    public class MAPIFolder
    {
        internal MAPIFolder(string name, OlItemType itemType, Folder parent, Store store)
        {
            Name = name;
            DefaultItemType = itemType;
            Parent = parent;
            Store = store;
            EntryID = OutlookItem.NewEntryID();
            FolderPath = parent == null ? "\\\\" + name : parent.FolderPath + "\\" + name;
            PropertyAccessor = new PropertyAccessor();
        }

        public string Name { get; set; }
        public string EntryID { get; private set; }
        public string FolderPath { get; private set; }
        public OlItemType DefaultItemType { get; private set; }
        public dynamic Parent { get; private set; }
        public Store Store { get; private set; }
        public PropertyAccessor PropertyAccessor { get; private set; }

        public Items Items { get { return ((Folder)this).Check()._items; } }
        public Folders Folders { get { return ((Folder)this).Check()._folders; } }

        /// <summary>Deletes the folder with all it holds; the object throws when used again.</summary>
        public void Delete()
        {
            var folder = (Folder)this;
            if (Parent != null)
            {
                ((Folder)Parent).Check()._folders.Detach(folder);
            }
            folder.Removed = true;
        }
    }

    public class Folder : MAPIFolder
    {
        internal Folder(string name, OlItemType itemType, Folder parent, Store store)
            : base(name, itemType, parent, store)
        {
            _items = new Items(this);
            _folders = new Folders(this);
        }

        /// <summary>Raised before an item leaves the folder: moved (MoveTo is the target) or deleted (MoveTo is null).</summary>
        public event MAPIFolderEvents_12_BeforeItemMoveEventHandler BeforeItemMove;

        /// <summary>What Outlook does as the user drags or removes an item: true when a handler cancels it.</summary>
        public bool RaiseBeforeItemMove(object item, MAPIFolder moveTo)
        {
            bool cancel = false;
            if (BeforeItemMove != null)
            {
                BeforeItemMove(item, moveTo, ref cancel);
            }
            return cancel;
        }

        internal Folder Check()
        {
            if (Removed)
            {
                throw new COMException("The operation failed. An object could not be found.");
            }
            return this;
        }

        internal bool Removed;
        internal readonly List<OutlookItem> ItemList = new List<OutlookItem>();
        internal readonly Items _items;
        internal readonly Folders _folders;
    }

    public class PropertyAccessor
    {
        public dynamic GetProperty(string schemaName)
        {
            object value;
            if (!_values.TryGetValue(schemaName, out value))
            {
                throw new COMException(string.Format("The property \"{0}\" is unknown or cannot be found.", schemaName));
            }
            return value;
        }

        public void SetProperty(string schemaName, object value)
        {
            _values[schemaName] = value;
        }

        public void DeleteProperty(string schemaName)
        {
            _values.Remove(schemaName);
        }

        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
    }

    public class UserProperty
    {
        internal UserProperty(string name, OlUserPropertyType type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; private set; }
        public OlUserPropertyType Type { get; private set; }

        /// <summary>Stored in the property's type, as Outlook converts what it is given.</summary>
        public dynamic Value
        {
            get { return _value; }
            set
            {
                switch (Type)
                {
                    case OlUserPropertyType.olInteger: _value = value == null ? 0 : Convert.ToInt32(value); break;
                    case OlUserPropertyType.olDateTime: _value = Convert.ToDateTime(value); break;
                    case OlUserPropertyType.olText: _value = value == null ? "" : Convert.ToString(value); break;
                    default: _value = value; break;
                }
            }
        }

        private object _value;
    }

    public class UserProperties : IEnumerable
    {
        public int Count { get { return _list.Count; } }

        public UserProperty Find(string name, object custom = null)
        {
            // The custom argument is ignored in this stub, which searches only the properties
            // added to this collection.
            return _list.FirstOrDefault(p => p.Name == name);
        }

        public UserProperty Add(string name, OlUserPropertyType type, object addToFolderFields = null, object displayFormat = null)
        {
            // The folder-fields and display-format arguments are ignored in this stub, so nothing
            // is added to the folder's fields as Outlook does by default.
            var property = new UserProperty(name, type);
            property.Value = type == OlUserPropertyType.olDateTime ? new DateTime(4501, 1, 1) : (object)null;
            _list.Add(property);
            return property;
        }

        public IEnumerator GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        internal UserProperties Copy()
        {
            var copy = new UserProperties();
            foreach (var property in _list)
            {
                copy.Add(property.Name, property.Type).Value = property.Value;
            }
            return copy;
        }

        private readonly List<UserProperty> _list = new List<UserProperty>();
    }

    public class AddressEntry
    {
        public string Name { get; set; }
        public string Address { get; set; }
    }

    public class Recipient
    {
        public Recipient(string recipientName)
        {
            Name = recipientName;
            Address = recipientName;
        }

        public string Name { get; private set; }
        public string Address { get; private set; }
        public int Type { get; set; }
        public bool Resolved { get; private set; }

        public AddressEntry AddressEntry
        {
            get { return new AddressEntry { Name = Name, Address = Address }; }
        }

        /// <summary>Resolves "Name &lt;address&gt;" or a bare SMTP address, as Outlook's one-off addresses.</summary>
        public bool Resolve()
        {
            // Only one-off addresses resolve in this stub, whereas Outlook also looks names up in
            // the address books, where a plain display name can resolve.
            string text = Name.Trim();
            int open = text.LastIndexOf('<');
            if (open != -1 && text.EndsWith(">"))
            {
                Address = text.Substring(open + 1, text.Length - open - 2).Trim();
                string name = text.Substring(0, open).Trim(' ', '\u00A0', '"');
                Name = name.Length == 0 ? Address : name;
            }
            Resolved = Address.IndexOf('@') > 0 && Address.IndexOf(' ') == -1;
            return Resolved;
        }
    }

    public class Recipients : IEnumerable
    {
        public int Count { get { return _list.Count; } }

        public Recipient Add(string name)
        {
            var recipient = new Recipient(name) { Type = 1 };
            _list.Add(recipient);
            return recipient;
        }

        /// <summary>1-based, as every Outlook collection.</summary>
        public void Remove(int index)
        {
            _list.RemoveAt(index - 1);
        }

        public bool ResolveAll()
        {
            bool all = true;
            foreach (Recipient recipient in _list)
            {
                all &= recipient.Resolve();
            }
            return all;
        }

        public IEnumerator GetEnumerator()
        {
            return _list.ToList().GetEnumerator();
        }

        internal string Names(int type)
        {
            return string.Join("; ", _list.Where(r => r.Type == type).Select(r => r.Name));
        }

        private readonly List<Recipient> _list = new List<Recipient>();
    }
}
