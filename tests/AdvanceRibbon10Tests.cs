/*
 * Tests AdvanceRibbon10's licence filtering. Helpers build AutoCAD-form command buttons, tabs that
 * each hold one panel, and a RibbonControl. Each test installs its own ribbon as
 * ComponentManager.Ribbon before or after InitializeAdvanceRibbon. The cases cover a ribbon
 * already present with three or more tabs, no ribbon until ItemInitialized, fewer than three tabs,
 * where filtering waits for a tab activation, and the count of "AC: " tabs.
 */
using Autodesk.AutoCAD.Ribbon;
using Autodesk.Windows;

using Xunit;

namespace Tests
{
    /// <summary>
    /// The ribbon and the plug-in's licence are static, so these tests stay in one class and run one
    /// after the other.
    /// </summary>
    public class AdvanceRibbon10Tests
    {
        private static AdvanceRibbon10.IAdvanceRibbon Plugin()
        {
            return new AdvanceRibbon10.AdvanceRibbon10();
        }

        private static RibbonCommandButton Button(string strMacro)
        {
            return new RibbonCommandButton { Macro = strMacro.Replace("^C", "\u0003") };
        }

        private static RibbonTab Tab(string strTitle, params RibbonItem[] items)
        {
            RibbonTab tab = new RibbonTab { Title = strTitle };
            tab.Panels.Add(new RibbonPanel());
            tab.Panels[0].Source.Items.AddRange(items);
            return tab;
        }

        private static RibbonControl Ribbon(params RibbonTab[] tabs)
        {
            RibbonControl ribbon = new RibbonControl();
            foreach (RibbonTab tab in tabs)
                ribbon.Tabs.Add(tab);
            return ribbon;
        }

        [Theory]
        [InlineData("PREMIUM", true, true, true)]
        [InlineData("PRO", true, false, true)]
        [InlineData("STANDARD", false, true, true)]
        [InlineData("VIEWER", false, true, false)]
        [InlineData("premium", true, true, true)]
        public void ThreeTabs_FiltersEachButtonByLicence(string strLicence, bool bBill, bool bGrste, bool bWall)
        {
            // Upper-case "GRTCBILL" is still disabled under STANDARD and VIEWER, so macro matching
            // ignores case, as the "premium" row shows for the licence.
            RibbonCommandButton bill = Button("^C^CGRTCBILL "), grste = Button("^C^Cgrste "), wall = Button("^C^Cgrtcwall ");
            // The empty macro ends up disabled under every licence, while the Home tab's button
            // stays enabled under all of them.
            RibbonCommandButton empty = Button(""), home = Button("^C^Cgrtcbill ");
            // grste sits inside a row panel and wall inside a list button, and both are still
            // filtered, so the plug-in reaches nested items.
            RibbonRowPanel row = new RibbonRowPanel();
            row.Items.Add(grste);
            RibbonListButton list = new RibbonListButton();
            list.Items.Add(wall);
            RibbonControl ribbon = Ribbon(Tab("Home", home), Tab("AC: Model", bill, row, list, empty), Tab("AC: Draft"), Tab("AC: Documents"));
            ribbon.ActiveTab = ribbon.Tabs[2];
            ComponentManager.Ribbon = ribbon;

            Plugin().InitializeAdvanceRibbon(24, strLicence);

            // For example, PRO yields bill and wall enabled but grste disabled, while VIEWER
            // leaves only grste and home enabled.
            Assert.Equal(new[] { bBill, bGrste, bWall, false, true },
                new[] { bill.IsEnabled, grste.IsEnabled, wall.IsEnabled, empty.IsEnabled, home.IsEnabled });
            // Initialising against a ribbon that already has enough tabs moves the active tab from
            // Tabs[2] to the first tab.
            Assert.Same(ribbon.Tabs[0], ribbon.ActiveTab);
        }

        [Fact]
        public void NoRibbon_FiltersOnceItemInitializedBringsOne()
        {
            ComponentManager.Ribbon = null;
            Plugin().InitializeAdvanceRibbon(24, "STANDARD");
            // Raising with no ribbon must neither fail nor use up the filtering pass.
            ComponentManager.RaiseItemInitialized();

            RibbonCommandButton bill = Button("^C^Cgrtcbill ");
            ComponentManager.Ribbon = Ribbon(Tab("AC: Model", bill), Tab("AC: Draft"), Tab("AC: Documents"));
            Assert.True(bill.IsEnabled);

            ComponentManager.RaiseItemInitialized();
            Assert.False(bill.IsEnabled);

            // Once the filter has run, further raises leave a re-enabled button alone.
            bill.IsEnabled = true;
            ComponentManager.RaiseItemInitialized();
            Assert.True(bill.IsEnabled);
        }

        [Fact]
        public void FewerThanThreeTabs_FiltersAnAddedTabWhenItIsActivated()
        {
            RibbonCommandButton bill = Button("^C^Cgrtcbill "), added = Button("^C^Cgrtcbill ");
            RibbonTab draft = Tab("AC: Draft", added);
            RibbonControl ribbon = Ribbon(Tab("Home"), Tab("AC: Model", bill));
            ComponentManager.Ribbon = ribbon;
            Plugin().InitializeAdvanceRibbon(24, "STANDARD");

            ribbon.Tabs.Add(draft);
            Assert.True(added.IsEnabled);

            // Activating the added tab filters the whole ribbon, including the earlier "AC: Model"
            // tab, and the active tab stays where it was set.
            ribbon.ActiveTab = draft;
            Assert.False(bill.IsEnabled);
            Assert.False(added.IsEnabled);
            Assert.Same(draft, ribbon.ActiveTab);
        }

        [Fact]
        public void FewerThanThreeTabs_AfterRemoveActivationFiltersNothingUntilTheNextAdd()
        {
            RibbonCommandButton bill = Button("^C^Cgrtcbill ");
            RibbonTab home = Tab("Home"), draft = Tab("AC: Draft"), documents = Tab("AC: Documents");
            RibbonControl ribbon = Ribbon(home, Tab("AC: Model", bill));
            ComponentManager.Ribbon = ribbon;
            Plugin().InitializeAdvanceRibbon(24, "STANDARD");

            ribbon.Tabs.Add(draft);
            // With the count back at two tabs, the next activation filters nothing; only a later
            // Add makes activation filter again.
            ribbon.Tabs.Remove(home);
            ribbon.ActiveTab = draft;
            Assert.True(bill.IsEnabled);

            ribbon.Tabs.Add(documents);
            ribbon.ActiveTab = documents;
            Assert.False(bill.IsEnabled);
        }

        [Fact]
        public void NrRibbonsAdvance_CountsTabsTitledAC()
        {
            // "AC:Draft" lacks the space and "Home" lacks the prefix, which leaves 2; the count
            // needs no prior initialisation.
            ComponentManager.Ribbon = Ribbon(Tab("Home"), Tab("AC: Model"), Tab("AC:Draft"), Tab("AC: Documents"));

            Assert.Equal(2, Plugin().nr_ribbons_advance());
        }
    }
}
