// Stand-in for Outlook as the add-in's host, and for the VSTO runtime's part in loading it: it
// creates the Outlook stand-in (stubs/Office) with an account, loads ThisAddIn as VSTO does
// (factory, Initialize, startup, ribbons), shows the Explorer window and compose windows with
// their ribbons' controls, and takes commands on standard input to act as the user; "help" lists
// them. Not Outlook: nothing here is rendered as Outlook renders it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using Microsoft.Win32;
using Application = Microsoft.Office.Interop.Outlook.Application;
using Exception = System.Exception;

namespace OutlookHost
{
    public class Host : IServiceProvider
    {
        public const string Help =
            "commands: click NAME | select NAME INDEX | ribbon | new-mail | new-appointment | close | recipients\n" +
            "  list FOLDER | add-contact FOLDER name;email;mobile | add-distlist FOLDER name\n" +
            "  edit-contact FOLDER name field=value | add-appointment FOLDER subject;start;end\n" +
            "  move-appointment FOLDER subject start | delete FOLDER name-or-subject\n" +
            "  dialog | set NAME text | press NAME-or-text | pick NAME INDEX[,INDEX] | sleep SECONDS | start-again | quit\n" +
            "  (start, end: yyyy-MM-dd HH:mm; FOLDER: a folder's name or the start of it)";

        public Host(string account, bool exchange)
        {
            Account = account;
            Outlook = new Application();
            Outlook.Session.AddAccount(account, OlAccountType.olImap);
            if (exchange)
            {
                Outlook.Session.AddAccount("exchange-" + account, OlAccountType.olExchange);
            }
            // 与 Outlook 一样，日历选项的键在安装时就有
            Registry.CurrentUser.CreateSubKey(string.Format(@"Software\Microsoft\Office\{0}\Outlook\Options\Calendar", Outlook.Version.Substring(0, 4))).Close();
            OutlookItem.Displayed += item => Print("displayed: " + Describe(item));
        }

        public string Account { get; private set; }
        public Application Outlook { get; private set; }
        public Form Explorer { get; private set; }

        /// <summary>The add-in object the host loaded.</summary>
        public object AddIn
        {
            get { return _addIn; }
        }

        /// <summary>Every line the host has printed.</summary>
        public string Transcript
        {
            get { lock (_transcript) { return _transcript.ToString(); } }
        }

        public object GetService(Type serviceType)
        {
            return serviceType == typeof(Application) ? Outlook : null;
        }

        /// <summary>On the UI thread: loads the add-in as VSTO does, then shows the Explorer with its ribbons.</summary>
        public void Load()
        {
            Explorer = new Form { Text = "Outlook - " + Account, ClientSize = new Size(720, 420) };
            // The add-in assembly is loaded into the host's own application domain here, whereas
            // the VSTO runtime loads each add-in into an application domain of its own; StartAgain
            // below is the only path that imitates that.
            Type startup = Assembly.Load("QuataVik").GetTypes().First(t => t.IsDefined(typeof(StartupObjectAttribute), false));
            try
            {
                _addIn = (IEntryPoint)Activator.CreateInstance(startup, new Microsoft.Office.Tools.Outlook.OutlookFactory(), this);
                _addIn.Initialize(this);
                _addIn.InitializeDataBindings();
                _addIn.FinishInitialization();
                _unloaded = _addIn.CreateRibbonObjects().OfType<RibbonBase>().ToList();
                _ribbonTypes = _unloaded.ToDictionary(r => r.GetType(), r => r.RibbonType.Split(',').Select(t => t.Trim()).ToArray());
                Print("add-in loaded: " + startup.FullName);
            }
            catch (Exception ex)
            {
                Print("add-in failed to start: " + ex);
            }
            Explorer.HandleCreated += (sender, e) => ShowRibbons(Explorer, "Microsoft.Outlook.Explorer");
            Explorer.FormClosing += (sender, e) => Shutdown();
            var timer = new System.Windows.Forms.Timer { Interval = 300, Enabled = true };
            timer.Tick += (sender, e) => RefreshWindows();
        }

        /// <summary>From any thread: runs a command on the UI thread and returns what it printed, or
        /// what printed before a dialog it opened showed up.</summary>
        public string Run(string command)
        {
            command = command.Trim();
            if (command.StartsWith("sleep "))
            {
                Thread.Sleep((int)(double.Parse(command.Substring(6), CultureInfo.InvariantCulture) * 1000));
                return "";
            }
            int start = Transcript.Length;
            var done = new ManualResetEvent(false);
            Form[] before = (Form[])Explorer.Invoke(new Func<Form[]>(Dialogs));
            Explorer.BeginInvoke(new Action(() =>
            {
                try
                {
                    Execute(command);
                }
                catch (Exception ex)
                {
                    Print(command + ": " + ex.Message);
                }
                done.Set();
            }));
            while (!done.WaitOne(50))
            {
                Form dialog = null;
                try
                {
                    dialog = ((Form[])Explorer.Invoke(new Func<Form[]>(Dialogs))).Except(before).FirstOrDefault();
                }
                catch (ObjectDisposedException)
                {
                }
                if (dialog != null)
                {
                    Print("dialog opened: " + dialog.Text);
                    break;
                }
            }
            return Transcript.Substring(start);
        }

        public void Print(string line)
        {
            lock (_transcript)
            {
                _transcript.AppendLine(line);
                Console.WriteLine(line);
            }
        }

        private void Execute(string line)
        {
            string command = line.Split(' ')[0];
            string argument = line.Substring(command.Length).Trim();
            switch (command)
            {
                case "click":
                    Click(argument);
                    return;
                case "select":
                    {
                        string[] parts = argument.Split(' ');
                        ((RibbonDropDown)Control(parts[0])).Select(int.Parse(parts[1]));
                        Print("selected " + argument);
                        return;
                    }
                case "ribbon":
                    foreach (RibbonControl control in _windows[Front()].SelectMany(r => r.Controls).OfType<RibbonControl>().Where(c => !(c is RibbonGroup)))
                    {
                        Print(DescribeControl(control));
                    }
                    return;
                case "new-mail":
                    Compose(Outlook.CreateItem(OlItemType.olMailItem), "Microsoft.Outlook.Mail.Compose");
                    return;
                case "new-appointment":
                    Compose(Outlook.CreateItem(OlItemType.olAppointmentItem), "Microsoft.Outlook.Appointment");
                    return;
                case "close":
                    if (Front() != Explorer)
                    {
                        Front().Close();
                    }
                    return;
                case "recipients":
                    PrintRecipients(Outlook.ActiveInspector().CurrentItem);
                    return;
                case "dialog":
                    PrintDialog();
                    return;
                case "set":
                    {
                        string name = argument.Split(' ')[0];
                        DialogControl(name).Text = argument.Substring(name.Length).TrimStart(' ');
                        Print("set " + name);
                        return;
                    }
                case "press":
                    {
                        Form dialog = TopDialog();
                        var button = AllControls(dialog).OfType<Button>().First(b => b.Name == argument || b.Text.Replace("&", "") == argument);
                        Print("pressed " + argument);
                        button.PerformClick();
                        return;
                    }
                case "pick":
                    {
                        string name = argument.Split(' ')[0];
                        var indexes = argument.Substring(name.Length).Trim().Split(',').Select(int.Parse).ToList();
                        var control = DialogControl(name);
                        var list = control as ListView;
                        if (list != null)
                        {
                            foreach (ListViewItem row in list.Items)
                            {
                                row.Selected = indexes.Contains(row.Index);
                            }
                        }
                        else
                        {
                            ((ComboBox)control).SelectedIndex = indexes[0];
                        }
                        Print("picked " + argument);
                        return;
                    }
                case "quit":
                    Explorer.Close();
                    return;
                case "start-again":
                    StartAgain();
                    return;
                case "help":
                    Print(Help);
                    return;
            }
            Folder folder = FindFolder(argument.Split(' ')[0]);
            argument = argument.Substring(argument.Split(' ')[0].Length).Trim();
            string[] fields = argument.Split(';');
            switch (command)
            {
                case "list":
                    Print(string.Format("{0}: {1} item(s)", folder.Name, folder.Items.Count));
                    foreach (object item in folder.Items)
                    {
                        Print("  " + Describe(item));
                    }
                    return;
                case "add-contact":
                    {
                        ContactItem contact = folder.Items.Add(OlItemType.olContactItem);
                        contact.FullName = fields[0];
                        contact.Email1Address = fields.Length > 1 ? fields[1] : null;
                        contact.MobileTelephoneNumber = fields.Length > 2 ? fields[2] : null;
                        contact.Save();
                        Print("added " + Describe(contact));
                        return;
                    }
                case "add-distlist":
                    {
                        DistListItem list = folder.Items.Add(OlItemType.olDistributionListItem);
                        list.DLName = argument;
                        list.Save();
                        Print("added " + Describe(list));
                        return;
                    }
                case "edit-contact":
                    {
                        string[] edit = argument.Substring(argument.LastIndexOf(' ') + 1).Split(new[] { '=' }, 2);
                        string name = argument.Substring(0, argument.LastIndexOf(' '));
                        ContactItem contact = folder.Items.OfType<ContactItem>().First(c => c.FullName == name);
                        typeof(ContactItem).GetProperty(edit[0]).SetValue(contact, edit[1]);
                        contact.Save();
                        Print("edited " + Describe(contact));
                        return;
                    }
                case "add-appointment":
                    {
                        AppointmentItem appointment = folder.Items.Add(OlItemType.olAppointmentItem);
                        appointment.Subject = fields[0];
                        appointment.Start = DateTime.Parse(fields[1], CultureInfo.InvariantCulture);
                        appointment.End = DateTime.Parse(fields[2], CultureInfo.InvariantCulture);
                        appointment.Save();
                        Print("added " + Describe(appointment));
                        return;
                    }
                case "move-appointment":
                    {
                        // The new start is the last two words, the subject what comes before.
                        string[] words = argument.Split(' ');
                        string subject = string.Join(" ", words.Take(words.Length - 2));
                        DateTime start = DateTime.Parse(words[words.Length - 2] + " " + words[words.Length - 1], CultureInfo.InvariantCulture);
                        AppointmentItem appointment = folder.Items.OfType<AppointmentItem>().First(a => a.Subject == subject);
                        if (folder.RaiseBeforeItemMove(appointment, folder))
                        {
                            Print("move cancelled by the add-in: " + subject);
                            return;
                        }
                        TimeSpan length = appointment.End - appointment.Start;
                        appointment.Start = start;
                        appointment.End = start + length;
                        appointment.Save();
                        Print("moved " + Describe(appointment));
                        return;
                    }
                case "delete":
                    {
                        object item = folder.Items.Cast<object>().First(i => Name(i) == argument);
                        ((OutlookItem)item).Delete();
                        Print("deleted " + argument);
                        return;
                    }
            }
            Print("unknown command: " + line + "\n" + Help);
        }

        /// <summary>
        /// Loads the add-in once more while it runs, in an application domain of its own as VSTO
        /// loads add-ins, with an Outlook of its own, and tells whether that copy started.
        /// </summary>
        private void StartAgain()
        {
            AppDomain domain = AppDomain.CreateDomain("second start", null, new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(typeof(Host).Assembly.Location) });
            domain.SetData("account", Account);
            domain.DoCallBack(LoadInDomain);
            Print((string)domain.GetData("result"));
            AppDomain.Unload(domain);
        }

        private static void LoadInDomain()
        {
            var host = new Host((string)AppDomain.CurrentDomain.GetData("account"), false);
            host.Load();
            object dataModel = host._addIn == null ? null : host._addIn.GetType().GetProperty("GlobalData").GetValue(host._addIn);
            AppDomain.CurrentDomain.SetData("result", dataModel == null ? "second start: the add-in started nothing" : "second start: the add-in started again");
        }

        /// <summary>Outlook's shutdown: compose windows close, then the add-in's Shutdown runs.</summary>
        private void Shutdown()
        {
            foreach (Form window in _windows.Keys.Where(w => w != Explorer).ToList())
            {
                window.Close();
            }
            if (_addIn != null)
            {
                try
                {
                    // This stub always calls the add-in's shutdown when the Explorer closes,
                    // whereas Outlook 2010 and later by default do not raise an add-in's Shutdown
                    // event when Outlook exits.
                    _addIn.OnShutdown();
                    Print("add-in shut down");
                }
                catch (Exception ex)
                {
                    Print("add-in failed to shut down: " + ex);
                }
                _addIn = null;
            }
        }

        private void Compose(object item, string ribbonType)
        {
            var window = new Form { Text = "Untitled - " + (item is MailItem ? "Message" : "Appointment"), ClientSize = new Size(620, 320) };
            var inspector = new Inspector(item);
            Outlook.Inspectors.Add(inspector);
            window.Tag = inspector;
            var recipients = new TextBox { Name = "item", Multiline = true, ReadOnly = true, Dock = DockStyle.Fill };
            window.Controls.Add(recipients);
            window.FormClosed += (sender, e) =>
            {
                Outlook.Inspectors.Remove(inspector);
                foreach (RibbonBase ribbon in _windows[window])
                {
                    ribbon.RaiseClose();
                    ribbon.Dispose();
                }
                _windows.Remove(window);
            };
            window.HandleCreated += (sender, e) => ShowRibbons(window, ribbonType);
            window.Show();
            Print("opened " + window.Text);
        }

        /// <summary>Puts the ribbons of that type on the window and raises their Load, as Office does.</summary>
        private void ShowRibbons(Form window, string ribbonType)
        {
            var ribbons = new List<RibbonBase>();
            foreach (var pair in _ribbonTypes.Where(p => p.Value.Contains(ribbonType)))
            {
                RibbonBase ribbon = _unloaded.FirstOrDefault(r => r.GetType() == pair.Key) ?? (RibbonBase)Activator.CreateInstance(pair.Key);
                _unloaded.Remove(ribbon);
                ribbons.Add(ribbon);
            }
            _windows[window] = ribbons;
            var bar = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 64, BackColor = Color.FromArgb(230, 236, 245) };
            foreach (RibbonControl control in ribbons.SelectMany(r => r.Controls).Where(c => !(c is RibbonGroup)))
            {
                bar.Controls.Add(CreateControl(control));
            }
            window.Controls.Add(bar);
            foreach (RibbonBase ribbon in ribbons)
            {
                try
                {
                    ribbon.RaiseLoad();
                }
                catch (Exception ex)
                {
                    Print(ribbon.Name + " failed to load: " + ex.Message);
                }
            }
            RefreshWindows();
        }

        private System.Windows.Forms.Control CreateControl(RibbonControl ribbonControl)
        {
            System.Windows.Forms.Control control;
            if (ribbonControl is RibbonToggleButton)
            {
                var check = new CheckBox { Appearance = Appearance.Button, AutoCheck = false, Height = 48 };
                check.Click += (sender, e) => Act(() => Click(ribbonControl.Name));
                control = check;
            }
            else if (ribbonControl is RibbonButton)
            {
                var button = new Button { Height = 48 };
                button.Click += (sender, e) => Act(() => Click(ribbonControl.Name));
                control = button;
            }
            else if (ribbonControl is RibbonDropDown)
            {
                var combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 180 };
                combo.SelectionChangeCommitted += (sender, e) => Act(() => ((RibbonDropDown)ribbonControl).Select(combo.SelectedIndex));
                control = combo;
            }
            else
            {
                control = new Label { AutoSize = true, Padding = new Padding(0, 16, 0, 0) };
            }
            control.Tag = ribbonControl;
            control.MinimumSize = new Size(90, 0);
            return control;
        }

        private void Act(System.Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Print(ex.Message);
            }
        }

        /// <summary>The windows show what the ribbon controls hold now.</summary>
        private void RefreshWindows()
        {
            // What else shows on the desktop, such as the add-in's tray notices.
            foreach (Form other in System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f.Visible && !f.Modal && !_windows.ContainsKey(f)).ToList())
            {
                if (_shown.Add(other))
                {
                    Print("notice: " + other.Text);
                }
            }
            _shown.RemoveWhere(f => !f.Visible);
            foreach (Form window in _windows.Keys)
            {
                foreach (System.Windows.Forms.Control control in AllControls(window).Where(c => c.Tag is RibbonControl))
                {
                    var ribbonControl = (RibbonControl)control.Tag;
                    control.Text = ribbonControl.Label;
                    control.Enabled = ribbonControl.Enabled;
                    control.Visible = ribbonControl.Visible;
                    if (control is CheckBox)
                    {
                        ((CheckBox)control).Checked = ((RibbonToggleButton)ribbonControl).Checked;
                    }
                    var combo = control as ComboBox;
                    if (combo != null && !combo.DroppedDown)
                    {
                        var dropDown = (RibbonDropDown)ribbonControl;
                        if (!combo.Items.Cast<string>().SequenceEqual(dropDown.Items.Select(i => i.Label)))
                        {
                            combo.Items.Clear();
                            combo.Items.AddRange(dropDown.Items.Select(i => (object)i.Label).ToArray());
                        }
                        combo.SelectedIndex = dropDown.SelectedItemIndex < combo.Items.Count ? dropDown.SelectedItemIndex : -1;
                    }
                }
                var inspector = window.Tag as Inspector;
                if (inspector != null)
                {
                    window.Controls["item"].Text = RecipientsText(inspector.CurrentItem).Replace("\n", Environment.NewLine);
                }
            }
        }

        private void Click(string name)
        {
            var button = (RibbonButton)Control(name);
            if (!button.Enabled || !button.Visible)
            {
                Print(name + " is disabled");
                return;
            }
            Print("clicked " + name);
            button.RaiseClick();
        }

        private RibbonControl Control(string name)
        {
            return _windows[Front()].SelectMany(r => r.Controls).First(c => c.Name == name);
        }

        private Form Front()
        {
            return _windows.Keys.LastOrDefault(w => w != Explorer && w.Visible) ?? Explorer;
        }

        private static string DescribeControl(RibbonControl control)
        {
            var text = new StringBuilder(string.Format("{0} \"{1}\"{2}{3}", control.Name, control.Label, control.Enabled ? "" : " disabled", control.Visible ? "" : " hidden"));
            if (control is RibbonToggleButton)
            {
                text.Append(((RibbonToggleButton)control).Checked ? " on" : " off");
            }
            var dropDown = control as RibbonDropDown;
            if (dropDown != null)
            {
                text.AppendFormat(" [{0}] selected {1}", string.Join(", ", dropDown.Items.Select(i => i.Label)), dropDown.SelectedItemIndex);
            }
            return text.ToString();
        }

        private void PrintRecipients(object item)
        {
            foreach (string line in RecipientsText(item).Split('\n'))
            {
                Print(line);
            }
        }

        private static string RecipientsText(object item)
        {
            var text = new StringBuilder();
            var mail = item as MailItem;
            Recipients recipients = mail != null ? mail.Recipients : ((AppointmentItem)item).Recipients;
            string[] types = mail != null ? new[] { "To", "Cc", "Bcc" } : new[] { "Required", "Optional", "Resource" };
            for (int type = 1; type <= 3; type++)
            {
                text.AppendFormat("{0}: {1}\n", types[type - 1], string.Join("; ", recipients.Cast<Recipient>().Where(r => r.Type == type)
                    .Select(r => string.Format("{0} <{1}>{2}", r.Name, r.Address, r.Resolved ? "" : " (unresolved)"))));
            }
            if (mail != null)
            {
                string header;
                try
                {
                    header = mail.PropertyAccessor.GetProperty(RealFromHeader);
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                    header = "(none)";
                }
                text.AppendFormat("Sender: {0}\nSentOnBehalfOfName: {1}\nHeader: {2}", mail.Sender == null ? "" : mail.Sender.Address, mail.SentOnBehalfOfName, header);
            }
            return text.ToString().TrimEnd('\n');
        }

        // The internet header the sender drop-down sets, as Outlook names it.
        private const string RealFromHeader = "http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/x-aliyun-realfrom";

        private Folder FindFolder(string name)
        {
            var all = new List<Folder>();
            var pending = new Queue<Folder>(Outlook.Session.Folders.Cast<Folder>());
            while (pending.Count != 0)
            {
                Folder folder = pending.Dequeue();
                all.Add(folder);
                foreach (Folder child in folder.Folders)
                {
                    pending.Enqueue(child);
                }
            }
            return all.FirstOrDefault(f => f.Name == name) ?? all.FirstOrDefault(f => f.Name.StartsWith(name))
                ?? throw new ArgumentException("no folder " + name + " among: " + string.Join(", ", all.Select(f => f.Name)));
        }

        private static string Name(object item)
        {
            if (item is ContactItem) return ((ContactItem)item).FullName;
            if (item is AppointmentItem) return ((AppointmentItem)item).Subject;
            if (item is DistListItem) return ((DistListItem)item).DLName;
            return ((MailItem)item).Subject;
        }

        private static string Describe(object item)
        {
            var text = new StringBuilder();
            var contact = item as ContactItem;
            var appointment = item as AppointmentItem;
            if (contact != null)
            {
                text.AppendFormat("contact {0} | {1} | {2}", contact.FullName, contact.Email1Address, contact.MobileTelephoneNumber);
                foreach (PropertyInfo property in typeof(ContactItem).GetProperties())
                {
                    object value = property.GetValue(contact);
                    if (!new[] { "FullName", "Email1Address", "MobileTelephoneNumber", "EntryID" }.Contains(property.Name)
                        && ((value is string && ((string)value).Length != 0) || (value is DateTime && ((DateTime)value).Year != 4501 && property.DeclaringType == typeof(ContactItem))))
                    {
                        text.AppendFormat(" | {0}={1}", property.Name, value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd") : value);
                    }
                }
            }
            else if (appointment != null)
            {
                text.AppendFormat("appointment {0} | {1:yyyy-MM-dd HH:mm} | {2:yyyy-MM-dd HH:mm} | {3}", appointment.Subject, appointment.Start, appointment.End, appointment.Location);
            }
            else
            {
                text.Append((item is DistListItem ? "distlist " : "mail ") + Name(item));
            }
            foreach (UserProperty property in ((OutlookItem)item).UserProperties)
            {
                if (property.Name != "modify")
                {
                    text.AppendFormat(" | {0}={1}", property.Name, property.Value);
                }
            }
            return text.ToString();
        }

        private Form[] Dialogs()
        {
            return System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.Modal && f != Explorer && !_windows.ContainsKey(f)).ToArray();
        }

        private Form TopDialog()
        {
            return Dialogs().LastOrDefault() ?? throw new InvalidOperationException("no dialog is open");
        }

        private System.Windows.Forms.Control DialogControl(string name)
        {
            return AllControls(TopDialog()).First(c => c.Name == name);
        }

        private static IEnumerable<System.Windows.Forms.Control> AllControls(System.Windows.Forms.Control parent)
        {
            foreach (System.Windows.Forms.Control control in parent.Controls)
            {
                yield return control;
                foreach (System.Windows.Forms.Control child in AllControls(control))
                {
                    yield return child;
                }
            }
        }

        /// <summary>The top dialog as the user sees it: its title, text and controls.</summary>
        private void PrintDialog()
        {
            Form dialog = TopDialog();
            Print(string.Format("dialog \"{0}\" ({1})", dialog.Text, dialog.GetType().Name));
            // A message box draws its text itself.
            foreach (FieldInfo field in dialog.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(string) && f.Name.Contains("text")))
            {
                Print("  text: " + field.GetValue(dialog));
            }
            foreach (System.Windows.Forms.Control control in AllControls(dialog))
            {
                string value = control.Text;
                var list = control as ListView;
                if (list != null)
                {
                    value = string.Join(" / ", list.Items.Cast<ListViewItem>().Select(r => r.Index + ": " + string.Join(", ", r.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))));
                }
                var picture = control as PictureBox;
                if (picture != null)
                {
                    value = picture.Image == null ? "no image" : string.Format("image {0}x{1}", picture.Image.Width, picture.Image.Height);
                }
                Print(string.Format("  {0} {1}: {2}{3}{4}", control.GetType().Name, control.Name, value, control.Visible ? "" : " (hidden)", control.Enabled ? "" : " (disabled)"));
            }
        }

        private IEntryPoint _addIn;
        private List<RibbonBase> _unloaded = new List<RibbonBase>();
        private Dictionary<Type, string[]> _ribbonTypes = new Dictionary<Type, string[]>();
        private readonly Dictionary<Form, List<RibbonBase>> _windows = new Dictionary<Form, List<RibbonBase>>();
        private readonly StringBuilder _transcript = new StringBuilder();
        private readonly HashSet<Form> _shown = new HashSet<Form>();
    }

    public static class Program
    {
        /// <summary>OutlookHost.exe ACCOUNT [--exchange]: Outlook with that account, and the add-in in it.</summary>
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("usage: OutlookHost.exe ACCOUNT [--exchange]\n" + Host.Help);
                return 2;
            }
            var host = new Host(args[0], args.Contains("--exchange"));
            host.Load();
            var reader = new Thread(() =>
            {
                host.Explorer.Invoke(new System.Action(() => { }));
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    if (line.Trim().Length != 0)
                    {
                        host.Run(line);
                    }
                    if (line.Trim() == "quit")
                    {
                        break;
                    }
                }
            }) { IsBackground = true };
            host.Explorer.Shown += (sender, e) => reader.Start();
            System.Windows.Forms.Application.Run(host.Explorer);
            return 0;
        }
    }
}
