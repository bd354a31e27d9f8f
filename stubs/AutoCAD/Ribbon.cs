// Stand-in for AutoCAD's ribbon API: the members of Autodesk.Windows (AdWindows.dll) and
// Autodesk.AutoCAD.Ribbon (AcWindows.dll) that AdvanceRibbon10 uses, as plain classes, so that the
// plug-in builds and runs without AutoCAD. The host's side creates the ribbon by setting
// ComponentManager.Ribbon and raises ItemInitialized through ComponentManager.RaiseItemInitialized.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        /// <summary>
        /// Null until the host creates the ribbon.
        /// </summary>
        public static RibbonControl Ribbon { get; set; }

        public static event EventHandler<RibbonItemEventArgs> ItemInitialized;

        /// <summary>
        /// The host's side: a ribbon item has been initialised, whether the ribbon exists or not.
        /// </summary>
        public static void RaiseItemInitialized()
        {
            ItemInitialized?.Invoke(null, new RibbonItemEventArgs());
        }
    }

    public class RibbonControl
    {
        private RibbonTab m_activeTab;

        public RibbonTabCollection Tabs { get; } = new RibbonTabCollection();

        /// <summary>
        /// A tab that becomes the active one raises its Activated event.
        /// </summary>
        public RibbonTab ActiveTab
        {
            get { return m_activeTab; }
            set
            {
                if (m_activeTab == value)
                    return;
                m_activeTab = value;
                value?.OnActivated();
            }
        }
    }

    public class RibbonTabCollection : ObservableCollection<RibbonTab>
    {
    }

    public class RibbonTab
    {
        public string Title { get; set; }

        public List<RibbonPanel> Panels { get; } = new List<RibbonPanel>();

        public event EventHandler Activated;

        internal void OnActivated()
        {
            Activated?.Invoke(this, EventArgs.Empty);
        }
    }

    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; } = new RibbonPanelSource();
    }

    public class RibbonPanelSource
    {
        public List<RibbonItem> Items { get; } = new List<RibbonItem>();
    }

    public class RibbonItem
    {
    }

    public class RibbonButton : RibbonItem
    {
        public bool IsEnabled { get; set; } = true;
    }

    public class RibbonListButton : RibbonButton
    {
        public List<RibbonItem> Items { get; } = new List<RibbonItem>();
    }

    public class RibbonRowPanel : RibbonItem
    {
        public List<RibbonItem> Items { get; } = new List<RibbonItem>();
    }

    public class RibbonItemEventArgs : EventArgs
    {
    }
}

namespace Autodesk.AutoCAD.Ribbon
{
    using Autodesk.Windows;

    public class RibbonCommandButton : RibbonButton
    {
        /// <summary>
        /// The menu macro as AutoCAD holds it: each "^C" is already the control character \u0003.
        /// </summary>
        public string Macro { get; set; }
    }

    public static class RibbonServices
    {
        /// <summary>
        /// Null while there is no ribbon.
        /// </summary>
        public static RibbonPaletteSet RibbonPaletteSet
        {
            get { return ComponentManager.Ribbon == null ? null : new RibbonPaletteSet(); }
        }
    }

    public class RibbonPaletteSet
    {
        public RibbonControl RibbonControl
        {
            get { return ComponentManager.Ribbon; }
        }
    }
}
