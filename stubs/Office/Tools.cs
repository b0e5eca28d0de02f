// Stand-in for the VSTO runtime (Microsoft.Office.Tools, .Ribbon, .Outlook and
// Microsoft.VisualStudio.Tools.Applications.Runtime), Office's core types and the corner of Word
// that the add-in names. Not the real assemblies: only what the add-in calls, and what the host
// stand-in needs to load it as VSTO does (IEntryPoint) and to act on its ribbons.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
    /// <summary>Marks the class the runtime creates as the add-in's entry point.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class StartupObjectAttribute : Attribute
    {
        public StartupObjectAttribute(int order)
        {
        }
    }

    /// <summary>How the runtime drives an add-in through its life.</summary>
    public interface IEntryPoint
    {
        void Initialize(IServiceProvider hostContext);
        void InitializeDataBindings();
        void FinishInitialization();
        Microsoft.Office.Tools.Ribbon.IRibbonExtension[] CreateRibbonObjects();
        void OnShutdown();
    }
}

namespace Microsoft.Office.Core
{
    public enum RibbonControlSize { RibbonControlSizeRegular = 0, RibbonControlSizeLarge = 1 }
}

namespace Microsoft.Office.Interop.Word
{
    public class Document
    {
        public Range Content { get { return new Range(); } }
    }

    /// <summary>Word's editor is COM only; selection and the clipboard do nothing here.</summary>
    public class Range
    {
        public void Select()
        {
        }

        public void Copy()
        {
        }

        public void Paste()
        {
        }
    }
}

namespace Microsoft.Office.Tools
{
    public interface Factory
    {
        Ribbon.RibbonFactory GetRibbonFactory();
    }

    public abstract class AddInBase : Microsoft.VisualStudio.Tools.Applications.Runtime.IEntryPoint
    {
        protected AddInBase(Factory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier)
        {
            _factory = factory;
            _serviceProvider = serviceProvider;
        }

        public event EventHandler Startup;
        public event EventHandler Shutdown;

        protected virtual void Initialize()
        {
        }

        protected virtual void InitializeDataBindings()
        {
        }

        protected virtual void FinishInitialization()
        {
        }

        protected virtual void OnStartup()
        {
            if (Startup != null)
            {
                Startup(this, EventArgs.Empty);
            }
        }

        protected virtual void OnShutdown()
        {
            if (Shutdown != null)
            {
                Shutdown(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The cookie is ignored in this stub, and the host item is whatever the service provider
        /// returns for the type, while VSTO resolves the host item by the cookie.
        /// </summary>
        protected T GetHostItem<T>(Type type, string cookie)
        {
            return (T)_serviceProvider.GetService(type);
        }

        /// <summary>By default one object of every ribbon class of the add-in's assembly.</summary>
        protected virtual Ribbon.IRibbonExtension[] CreateRibbonObjects()
        {
            return GetType().Assembly.GetTypes()
                .Where(t => typeof(Ribbon.RibbonBase).IsAssignableFrom(t) && !t.IsAbstract)
                .Select(t => (Ribbon.IRibbonExtension)Activator.CreateInstance(t))
                .ToArray();
        }

        void Microsoft.VisualStudio.Tools.Applications.Runtime.IEntryPoint.Initialize(IServiceProvider hostContext)
        {
            Initialize();
        }

        void Microsoft.VisualStudio.Tools.Applications.Runtime.IEntryPoint.InitializeDataBindings()
        {
            InitializeDataBindings();
        }

        void Microsoft.VisualStudio.Tools.Applications.Runtime.IEntryPoint.FinishInitialization()
        {
            FinishInitialization();
        }

        Ribbon.IRibbonExtension[] Microsoft.VisualStudio.Tools.Applications.Runtime.IEntryPoint.CreateRibbonObjects()
        {
            return CreateRibbonObjects();
        }

        void Microsoft.VisualStudio.Tools.Applications.Runtime.IEntryPoint.OnShutdown()
        {
            OnShutdown();
        }

        private readonly Factory _factory;
        private readonly IServiceProvider _serviceProvider;
    }
}

namespace Microsoft.Office.Tools.Outlook
{
    public interface Factory : Microsoft.Office.Tools.Factory
    {
    }

    /// <summary>What the runtime hands to the add-in's constructor.</summary>
    public class OutlookFactory : Factory
    {
        public Ribbon.RibbonFactory GetRibbonFactory()
        {
            return _ribbonFactory;
        }

        private readonly Ribbon.RibbonFactory _ribbonFactory = new Ribbon.RibbonFactory();
    }

    public abstract class OutlookAddInBase : AddInBase
    {
        protected OutlookAddInBase(Factory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier)
            : base(factory, serviceProvider, primaryCookie, identifier)
        {
        }
    }

    public interface IFormRegion
    {
    }

    public abstract class FormRegionCollectionBase : List<IFormRegion>
    {
        protected FormRegionCollectionBase(IList<IFormRegion> list)
            : base(list)
        {
        }
    }
}

namespace Microsoft.Office.Tools.Ribbon
{
    public delegate void RibbonControlEventHandler(object sender, RibbonControlEventArgs e);

    public delegate void RibbonUIEventHandler(object sender, RibbonUIEventArgs e);

    public class RibbonControlEventArgs : EventArgs
    {
        public RibbonControlEventArgs(RibbonControl control)
        {
            Control = control;
        }

        public RibbonControl Control { get; private set; }
    }

    public class RibbonUIEventArgs : EventArgs
    {
    }

    public interface IRibbonExtension
    {
    }

    public class RibbonFactory
    {
        public RibbonTab CreateRibbonTab() { return new RibbonTab(); }
        public RibbonGroup CreateRibbonGroup() { return new RibbonGroup(); }
        public RibbonButton CreateRibbonButton() { return new RibbonButton(); }
        public RibbonToggleButton CreateRibbonToggleButton() { return new RibbonToggleButton(); }
        public RibbonLabel CreateRibbonLabel() { return new RibbonLabel(); }
        public RibbonDropDown CreateRibbonDropDown() { return new RibbonDropDown(); }
        public RibbonDropDownItem CreateRibbonDropDownItem() { return new RibbonDropDownItem(); }

        internal readonly List<RibbonBase> Ribbons = new List<RibbonBase>();
    }

    public abstract class RibbonBase : IRibbonExtension, IDisposable
    {
        protected RibbonBase(RibbonFactory factory)
        {
            Factory = factory;
            Tabs = new List<RibbonTab>();
            factory.Ribbons.Add(this);
        }

        public RibbonFactory Factory { get; private set; }
        public string Name { get; set; }
        public string RibbonType { get; set; }
        public IList<RibbonTab> Tabs { get; private set; }

        public event RibbonUIEventHandler Load;

        /// <summary>Office loads the ribbon's UI: the host raises this when its window shows.</summary>
        public void RaiseLoad()
        {
            if (Load != null)
            {
                Load(this, new RibbonUIEventArgs());
            }
        }

        public event EventHandler Close;

        /// <summary>The ribbon's window closes: the host raises this before it disposes the ribbon.</summary>
        public void RaiseClose()
        {
            if (Close != null)
            {
                Close(this, EventArgs.Empty);
            }
        }

        /// <summary>Every control on the ribbon's tabs, groups first.</summary>
        public IEnumerable<RibbonControl> Controls
        {
            get { return Tabs.SelectMany(t => t.Groups.Cast<RibbonControl>().Concat(t.Groups.SelectMany(g => g.Items))); }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            Factory.Ribbons.Remove(this);
        }
    }

    public abstract class RibbonCollectionBase
    {
        protected RibbonCollectionBase(RibbonFactory factory)
        {
            _factory = factory;
        }

        /// <summary>The newest ribbon of that class, the one of the front window.</summary>
        protected T GetRibbon<T>() where T : RibbonBase
        {
            return _factory.Ribbons.OfType<T>().LastOrDefault();
        }

        private readonly RibbonFactory _factory;
    }

    public abstract class RibbonComponent
    {
        public string Name { get; set; }
        public string Label { get; set; }

        public void SuspendLayout()
        {
        }

        public void ResumeLayout(bool performLayout)
        {
        }

        public void PerformLayout()
        {
        }
    }

    public class RibbonTab : RibbonComponent
    {
        public RibbonTab()
        {
            Groups = new List<RibbonGroup>();
        }

        public IList<RibbonGroup> Groups { get; private set; }
    }

    public abstract class RibbonControl : RibbonComponent
    {
        protected RibbonControl()
        {
            Enabled = true;
            Visible = true;
        }

        public bool Enabled { get; set; }
        public bool Visible { get; set; }
        public object Tag { get; set; }
        public string ScreenTip { get; set; }
    }

    public class RibbonGroup : RibbonControl
    {
        public RibbonGroup()
        {
            Items = new List<RibbonControl>();
        }

        public IList<RibbonControl> Items { get; private set; }
    }

    public class RibbonButton : RibbonControl
    {
        public Microsoft.Office.Core.RibbonControlSize ControlSize { get; set; }
        public Image Image { get; set; }
        public bool ShowImage { get; set; }

        public event RibbonControlEventHandler Click;

        /// <summary>The user clicks the button.</summary>
        public virtual void RaiseClick()
        {
            if (Enabled && Click != null)
            {
                Click(this, new RibbonControlEventArgs(this));
            }
        }
    }

    public class RibbonToggleButton : RibbonButton
    {
        public bool Checked { get; set; }

        /// <summary>The user clicks the toggle: it flips, then Click is raised.</summary>
        public override void RaiseClick()
        {
            if (Enabled)
            {
                Checked = !Checked;
                base.RaiseClick();
            }
        }
    }

    public class RibbonLabel : RibbonControl
    {
    }

    public class RibbonDropDownItem
    {
        public string Label { get; set; }
        public object Tag { get; set; }
    }

    public class RibbonDropDown : RibbonControl
    {
        public RibbonDropDown()
        {
            Items = new List<RibbonDropDownItem>();
        }

        public IList<RibbonDropDownItem> Items { get; private set; }
        public bool ShowLabel { get; set; }
        public string SizeString { get; set; }
        public int SelectedItemIndex { get; set; }
        /// <summary>
        /// This is read-only in this stub and is derived from SelectedItemIndex, while in VSTO
        /// SelectedItem can also be set.
        /// </summary>
        public RibbonDropDownItem SelectedItem
        {
            get { return SelectedItemIndex >= 0 && SelectedItemIndex < Items.Count ? Items[SelectedItemIndex] : null; }
        }

        public event RibbonControlEventHandler SelectionChanged;

        /// <summary>The user picks the item at index.</summary>
        public void Select(int index)
        {
            SelectedItemIndex = index;
            if (Enabled && SelectionChanged != null)
            {
                SelectionChanged(this, new RibbonControlEventArgs(this));
            }
        }
    }
}
