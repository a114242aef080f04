// Stand-in for the VSTO runtime (Microsoft.Office.Tools, Microsoft.Office.Tools.Word,
// Microsoft.Office.Tools.Ribbon, Microsoft.VisualStudio.Tools.Applications.Runtime): only the
// members MsLily calls, and the lifecycle the host runs. Not Microsoft's code.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class StartupObjectAttribute : Attribute
    {
        public StartupObjectAttribute(int order) { }
    }
}

namespace Microsoft.Office.Tools
{
    public interface ICachedDataProvider
    {
        bool IsCacheInitialized { get; }
        void FillCachedData(object host);
        void StartCaching(object host, string member);
        void StopCaching(object host, string member);
        bool IsCached(object host, string member);
        bool NeedsFill(object host, string member);
    }

    /// <summary>The add-in base class: the host runs its lifecycle through Load and Unload.</summary>
    public abstract class AddInBase : IDisposable
    {
        private readonly Microsoft.Office.Tools.Word.ApplicationFactory factory;

        /// <summary>
        /// The service provider, cookie and identifier are dropped, unlike in VSTO. Only the
        /// factory is kept, for GetHostItem.
        /// </summary>
        protected AddInBase(Microsoft.Office.Tools.Word.ApplicationFactory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier)
        {
            this.factory = factory;
        }

        public event EventHandler Startup;
        public event EventHandler Shutdown;

        /// <summary>No cached data in this host.</summary>
        protected object DataHost => null;

        protected virtual void Initialize() { }
        protected virtual void InitializeDataBindings() { }
        protected virtual void FinishInitialization() { }
        protected virtual void OnStartup() { Startup?.Invoke(this, EventArgs.Empty); }
        protected virtual void OnShutdown() { Shutdown?.Invoke(this, EventArgs.Empty); }
        protected virtual object RequestComAddInAutomationService() { return null; }
        protected virtual Microsoft.Office.Core.IRibbonExtensibility CreateRibbonExtensibilityObject() { return null; }
        protected void BeginInit() { }
        protected void EndInit() { }

        protected T GetHostItem<T>(Type type, string cookie)
        {
            // Type and cookie are ignored, where VSTO looks the host item up through its runtime.
            // Any T gets the factory's Word Application, and a T that Application cannot be cast
            // to throws InvalidCastException.
            return (T)(object)factory.Application;
        }

        /// <summary>Runs the load sequence as VSTO does; returns the ribbon object.</summary>
        internal Microsoft.Office.Core.IRibbonExtensibility Load(out object automation)
        {
            Initialize();
            InitializeDataBindings();
            Microsoft.Office.Core.IRibbonExtensibility ribbon = CreateRibbonExtensibilityObject();
            FinishInitialization();
            automation = RequestComAddInAutomationService();
            return ribbon;
        }

        internal void Unload() { OnShutdown(); }

        public void Dispose() { }
    }

    public class CustomTaskPane : IDisposable
    {
        private bool visible;
        internal CustomTaskPane(UserControl control, string title, object window)
        {
            Control = control; Window = window;
        }
        public UserControl Control { get; }
        public object Window { get; internal set; }
        public int Height => Control.Height;
        public bool Visible
        {
            get => visible;
            set { visible = value; VisibleChanged?.Invoke(this, EventArgs.Empty); }
        }
        public event EventHandler VisibleChanged;
        public void Dispose() { Control.Dispose(); }
    }

    public class CustomTaskPaneCollection : IDisposable
    {
        private readonly List<CustomTaskPane> panes = new List<CustomTaskPane>();
        internal event EventHandler<CustomTaskPane> Added;
        internal event EventHandler<CustomTaskPane> Removed;

        public CustomTaskPane Add(UserControl control, string title, object window)
        {
            CustomTaskPane pane = new CustomTaskPane(control, title, window);
            panes.Add(pane);
            Added?.Invoke(this, pane);
            return pane;
        }
        public bool Remove(CustomTaskPane pane)
        {
            bool removed = panes.Remove(pane);
            if (removed) Removed?.Invoke(this, pane);
            return removed;
        }
        public int Count => panes.Count;
        public CustomTaskPane this[int i] => panes[i];
        internal IEnumerable<CustomTaskPane> ForWindow(object window) => panes.FindAll(p => p.Window == window);
        public void BeginInit() { }
        public void EndInit() { }
        public void Dispose() { panes.Clear(); }
    }

    public class SmartTagCollection : IDisposable
    {
        public void BeginInit() { }
        public void EndInit() { }
        public void Dispose() { }
    }
}

namespace Microsoft.Office.Tools.Ribbon
{
    public class RibbonFactory { }

    public abstract class RibbonCollectionBase
    {
        protected RibbonCollectionBase(RibbonFactory factory) { }
    }
}

namespace Microsoft.Office.Tools.Word
{
    /// <summary>What the host hands the add-in: its Application and the VSTO object factories.</summary>
    public class ApplicationFactory
    {
        public ApplicationFactory(Microsoft.Office.Interop.Word.Application application) { Application = application; }
        internal Microsoft.Office.Interop.Word.Application Application { get; }
        internal Microsoft.Office.Tools.CustomTaskPaneCollection TaskPanes { get; private set; }

        public Microsoft.Office.Tools.Ribbon.RibbonFactory GetRibbonFactory() => new Microsoft.Office.Tools.Ribbon.RibbonFactory();

        public Microsoft.Office.Tools.CustomTaskPaneCollection CreateCustomTaskPaneCollection(IServiceProvider sp, object host, string cookie, string name, object owner)
        {
            TaskPanes = new Microsoft.Office.Tools.CustomTaskPaneCollection();
            return TaskPanes;
        }

        public Microsoft.Office.Tools.SmartTagCollection CreateSmartTagCollection(IServiceProvider sp, object host, string cookie, string name, object owner)
            => new Microsoft.Office.Tools.SmartTagCollection();
    }
}
