/*
 * Filters the buttons on AutoCAD ribbon tabs whose titles start with "AC: ", enabling or disabling
 * each one according to a licence level. InitializeAdvanceRibbon stores the AutoCAD version and
 * licence in static fields and picks one of three paths: wait for the ribbon to be created, wait
 * for tabs to be added, or filter at once. All paths end in AdvanceRibbonParser, which walks every
 * matching tab, panel and button. For each button, RibbonButtonParser strips the macro with
 * CleanCommandString and asks IsCommandValidForLicence. The static flags bIsActive and
 * bIsDuringCollectionChanged are shared by the event handlers that pass control between these
 * steps.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using System.Collections.Specialized;


namespace AdvanceRibbon10
{
    /// <summary>
    /// The Guid attribute gives this class a fixed identity when it is exposed through COM, so that
    /// hosts can create it by that identifier.
    /// </summary>
    [Guid("16B9F8D8-69CC-40ef-BE2E-D1318757288B")]
    public class AdvanceRibbon10 : IAdvanceRibbon
    {

        #region Private members
        /// <summary>
        /// Static, so every instance shares the version and licence passed in the most recent
        /// InitializeAdvanceRibbon call.
        /// </summary>
        private static int m_nAcadVer;
        /// <summary>
        /// Compared against "PREMIUM", "PRO", "STANDARD" and "VIEWER" by an exact, case-sensitive
        /// switch. Any other value, including null, enables every command.
        /// </summary>
        private static string m_strLicence;

        private string[] strAllRibbonsIds = new string[0];

        /// <summary>
        /// Read by TabActivated and set to false in TabCollectionChanged.
        /// </summary>
        private static bool bIsActive = false;
        /// <summary>
        /// Set to true on a Remove notification and cleared on an Add. While it is true,
        /// TabActivated returns without filtering.
        /// </summary>
        private static bool bIsDuringCollectionChanged = false;

        //***added december 2020 special commands for view modell active tab
        List<string> m_listViewerActiveCommands = new List<string> { "grtcucs ", "grtcliveupdateautocheck ", "grtcliveupdatedisplay ", "grtcconfigqnew ",
                                                            "grtcdblclkmodel ", "grtcponsel ", "grtcbrowser ", "grtcabout ", "grtchelp ", "grtcselftraining "
                                                            ,"grtcdisptype ", "grtcsetucs ", "grtcstylepage ", "grtcxxx ", "grtcdebugpolygon ", "grtcloadas "
                                                            ,"grtcliveupdate ", "grtcbactiv ", "grtcbview ", "grtcsactive ", "grtcsvis ", "grtcsnext "
                                                            ,"grtcsprev ", "grtcsproperties ", "grtcelproperties ", "grtcpproperties ", "grtcweb ", "grtcsupport "
                                                            ,"grtccontact ", "grtcadvantage ", "grtcbproperties ", "grtcdactive ", "grtcdproperties ", "grtcdblclkdraft "
                                                            ,"grtcdocviewcontextmenu ", "grtcplactive ", "grtcplproperties ", "grtcdblclkdoc ", "grtcplrefresh ", "grtcregen "
                                                            ,"grtcoeload ", "grtcresupd ", "grtcdumplog ", "grtcsymproperties ", "grtcsymtransf ", "grtcannotman "
                                                            ,"grtcsymbolman ", "grtcrebarproperties ", "grtcrepartproperties ", "grtcreparttest ", "grtcmeshproperties "
                                                            ,"grtcrepartmeshproperties ", "grtcrdimproperties ", "grtcrdimtest ", "grtcrdimold ", "grtcbentmeshproperties ", "grtcrepartbentmeshproperties "
                                                            ,"grtcmeshcutproperties ", "grtcmeshcutregen ", "grtcdimtransf ", "grtcdimtest ", "grtclistproperties ", "grste " , "grtcdynamicreinforcementproperties ", "grtcroofproperties "};

        //***added december 2020 special commands for standard ribbon 
        List<string> m_listStdDisabledCommands = new List<string> { "grtcbill ", "grtclayerstandard ", "grtcimportost ", "grtcexportost ", "grtcexportddc ", "grtcexportstr ", "grtcexportstc ",
        "grtcexportstra ", "grtcexportstca ", "grtcexportkp1 ", "grtcexportto3ddwg ", "grtcstairs ", "grtcprecaststairpbm ", "grtcprecaststairsb ", "grtcelconv ", "grtcexparche ", "grtcelsolid "
        , "grtcsyncost ", "grtcsyncostapply ", "grtcbindacistostructural ", "grtcunbindacisfromstructural ", "grtcconverttostructural ", "grtciso ", "grtcimparchedxf ",
        "grtccreatedrawingset ", "grtcrepartmesh ", "grtcrepartmeshupdate ", "grtcrepartmeshaddhole ", "grtcrepartmeshmodify ", "grtcrepartmeshdelhole ", "grtcdefineview ",
        "grtcrebar3dviewer ", "grtcmeshscraps ", "grtcmeshscrapsoptimize ", "grtcmaterialsmanager ", "grtcrebarweightestimate ", "grtcsketchtranslate ",
        "grtcsketchintersect ", "grtcsketchintersectplane ", "grtcsketchonline ", "grtcsketchangle ", "grtcsketchdistance ", "grtcsketchfactor ", "grtcsketchvector ", "grtcsketchline ",
        "grtcsketchplane ", "grtcsketchcolorlegend ", "grtcsketchrestoreall ", "grtcinsertdynamicreinforcement ", "grtccopydynamicreinforcement ", "grtcdefinedynamicreinforcement ",
        "grtcsavedynamicreinforcement ", "grtcclosedynamicreinforcement ", "grtcrenumbersolutionsreference ", "grtcsolutionvisibilityproperties ",
        "grtcsolutionmultiplicationfactor ", "grtccomposingdynamicreinforcement ", "grtcrebarnewelevation ", "grtcrebarnewsection ", "grtcrebarnewneisometry ",
        "grtcrebarnewnwisometry ", "grtcrebarnewseisometry ", "grtcrebarnewswisometry ", "grtcroof ", "grtcbindstructural ", "grtcramp ", "grtcfusesurface "
        , "grtcdbcreate ", "grtcdbcreatefromdwg ", "grtcdbconnect ", "grtcdbcheckin ", "grtcdbcheckout ", "grtcdbupdate ", "grtcdbrefresh ", "grtcdbhighlight ",
        "grtcrebardetailing _g ", "grtcrebardetailing _c ", "grtcmaterialmanager ", "grtcrebarclashcheck ", "grtccomposingdynamicreinforcement "};


        //***added december 2020 special commands for pro ribbon 
        List<string> m_listProDisabledCommands = new List<string> { "grtclayerstandard ", "grtcimportost ", "grtcexportost ", "grtcexportddc ", "grtcexportstr ", "grtcexportstc ",
        "grtcexportstra ", "grtcexportstca ", "grtcexportkp1 ", "grtcexparche ", "grtcsyncost ", "grtcsyncostapply ", "grtcimparchedxf ",
        "grtccreatedrawingset ","grtcmaterialsmanager ", "grste ", "grtcsketchtranslate ",
        "grtcsketchintersect ", "grtcsketchintersectplane ", "grtcsketchonline ", "grtcsketchangle ", "grtcsketchdistance ", "grtcsketchfactor ", "grtcsketchvector ", "grtcsketchline ",
        "grtcsketchplane ", "grtcsketchcolorlegend ", "grtcsketchrestoreall ",
        "grtcdefinedynamicreinforcement ","grtcsavedynamicreinforcement ", "grtcclosedynamicreinforcement "
        , "grtcdbcreate ", "grtcdbcreatefromdwg ", "grtcdbconnect ", "grtcdbcheckin ", "grtcdbcheckout ", "grtcdbupdate ", "grtcdbrefresh ", "grtcdbhighlight ",
        "grtcmaterialmanager ", "grtcrebarweightestimate ", "grtccomposingdynamicreinforcement " };

        #endregion

        /// <summary>
        /// Does no work, because all setup happens in InitializeAdvanceRibbon, which the host must
        /// call after construction.
        /// </summary>
        public AdvanceRibbon10()
        {
           
        }

        //************************
        public void LogEvent(string strMessage)
        {
            // Output goes only to whatever trace listeners the process has configured, so nothing
            // appears when none are attached.
            System.Diagnostics.Trace.WriteLine(strMessage);
        }

        public void InitializeAdvanceRibbon(int nACAD_Ver, string strLicence)
        {
            try
            {
                m_nAcadVer = nACAD_Ver;
                m_strLicence = strLicence;
                // Resetting here means a leftover Remove notification from an earlier session
                // cannot block TabActivated after a new initialisation.
                bIsDuringCollectionChanged = false;

                DateTime dtNow = System.DateTime.Now;
                // Fields are not zero-padded, so 9:05:03 is written as "9:5:3".
                LogEvent("\n" + dtNow.Hour + ":" + dtNow.Minute + ":" + dtNow.Second);
                LogEvent("Entered in AdvanceRibbon, licence: " + strLicence);

                // If the ribbon does not exist yet, nothing can be filtered now, so the work is
                // deferred to the ItemInitialized handler.
                if (Autodesk.Windows.ComponentManager.Ribbon == null)
                {
                    Autodesk.Windows.ComponentManager.ItemInitialized += ItemRibbonInitialized;
                    LogEvent("Ribbon not initialised, waiting for Autodesk.Windows.ComponentManager.ItemInitialized");
                }
                else
                {
                    // In ACAD 2016 the ribbon fires the ItemInitialized event-handler too early, there are no tabs yet
                    if (nr_ribbons_advance() < 3)
                    {
                        // With fewer than three "AC: " tabs present, filtering is deferred until
                        // tabs arrive. AdvanceRibbonParser later removes this handler.
                        Autodesk.Windows.ComponentManager.Ribbon.Tabs.CollectionChanged += TabCollectionChanged;
                        LogEvent("Ribbon initialized, WELVIDEX tabs are not loaded, waiting for them to be added");
                    }
                    else
                        AdvanceRibbonParser();
                }
            }
            catch (SystemException e)
            {
                LogEvent("Exception in InitializeAdvanceRibbon!!\n" + e.ToString());
            }
        }

        /// <summary>
        /// Can fire many times before the ribbon exists. It unsubscribes only after a run in which
        /// the ribbon was found, so the parser runs on the first such event.
        /// </summary>
        private void ItemRibbonInitialized(object sender, Autodesk.Windows.RibbonItemEventArgs ev)
        {
            try
            {
                if (Autodesk.Windows.ComponentManager.Ribbon != null)
                {
                    LogEvent("Ribbon is Instantiated");

                    AdvanceRibbonParser();

                    // Removed after parsing, so an exception thrown by AdvanceRibbonParser itself
                    // is caught there and does not keep this handler attached.
                    Autodesk.Windows.ComponentManager.ItemInitialized -= ItemRibbonInitialized;
                }
            }
            catch (SystemException strEx)
            {
                LogEvent("Exception in ItemRibbonInitialised!!\n" + strEx.ToString());
            }
        }

        /// <summary>
        /// Handles tab insertions and removals on the ribbon. It does not filter anything itself;
        /// it arms TabActivated on new "AC: " tabs and manages the shared flags.
        /// </summary>
        private void TabCollectionChanged(object sender, NotifyCollectionChangedEventArgs ev)
        {
            LogEvent("TabCollectionChanged fired for: " + ev.Action.ToString());

            try
            {
                // Remove action notification is fired on ribbon Deactivate. Disable Activated event while this action is active,
                // because we don't know yet the Tab that is due to be activated from the Removed items
                if (ev.Action == NotifyCollectionChangedAction.Remove)
                    bIsDuringCollectionChanged = true;

                if (ev.Action == NotifyCollectionChangedAction.Add)
                {
                    bIsDuringCollectionChanged = false;

                    // Only the first new item is inspected. If several tabs arrive in one Add
                    // notification, the others get no Activated handler. A non-tab item makes the
                    // cast throw, which the catch below logs.
                    Autodesk.Windows.RibbonTab newRibbonTab = (Autodesk.Windows.RibbonTab)ev.NewItems[0];
                    if (newRibbonTab == null)
                        return;

                    if (newRibbonTab.Title.StartsWith("AC: "))
                    {
                        LogEvent("Added TabActivated event for Tab " + newRibbonTab.Title);
                        // Subscribing here defers filtering until the user first activates one of
                        // these tabs, and TabActivated removes this subscription again.
                        newRibbonTab.Activated += TabActivated;
                    }

                    // Clearing the flag lets the next TabActivated run the parser.
                    bIsActive = false;
                }
            }
            catch (SystemException strEx)
            {
                LogEvent("Exception in TabCollectionChanged!!\n " + strEx.ToString());
            }
        }

        /// <summary>
        /// Runs once per subscribed tab, because it detaches itself first. It then filters every
        /// "AC: " tab and makes the activated tab current again.
        /// </summary>
        private void TabActivated(object sender, EventArgs ev)
        {

            try
            {
                Autodesk.Windows.RibbonTab ribbonTab = (Autodesk.Windows.RibbonTab)sender;
                if (ribbonTab == null)
                    return;

                // Unbind the method to stop firing when the active ribbon is not ours
                ribbonTab.Activated -= TabActivated;

                LogEvent("TabActivated fired for Tab " + ribbonTab.Title);

                // A Remove notification is still pending, so filtering is skipped. The handler has
                // already been detached, so this tab is not filtered on later activations unless
                // TabCollectionChanged subscribes it again.
                if (bIsDuringCollectionChanged)
                {
                    LogEvent("Filtering on CollectionChanged/Remove is a no-no, return");
                    return;
                }    

                // bIsActive is static and is never set to true, so this branch
                // always runs the parser and the return is never reached.
                if (!bIsActive)
                    AdvanceRibbonParser();
                else
                    return;

                // AdvanceRibbonParser finishes by selecting Tabs[0], so this line brings back the
                // tab the user actually clicked.
                Autodesk.Windows.ComponentManager.Ribbon.ActiveTab = ribbonTab;
            }
            catch (SystemException strEx)
            {
                LogEvent("Exception in TabActivated!!\n" + strEx.ToString());
            }
        }

        /// <summary>
        /// Each matching tab is made active before its panels are read, so the user may see tabs
        /// switch during filtering. Any exception ends the whole pass: the remaining tabs are
        /// skipped and the CollectionChanged handler stays attached.
        /// </summary>
        private void AdvanceRibbonParser()
        {
            LogEvent("Viewer Commands - " + m_listViewerActiveCommands.Count.ToString() + "\nStandard Commands - " + m_listStdDisabledCommands.Count.ToString() + "\nPro Commands - " + m_listProDisabledCommands.Count.ToString());

            try
            {
                foreach (Autodesk.Windows.RibbonTab ribbonTab in Autodesk.Windows.ComponentManager.Ribbon.Tabs)
                {
                    if (ribbonTab.Title.StartsWith("AC: "))
                    {
                        LogEvent("\n" + ribbonTab.Title);
                        Autodesk.Windows.ComponentManager.Ribbon.ActiveTab = ribbonTab;

                        foreach (Autodesk.Windows.RibbonPanel ribbonPanel in ribbonTab.Panels)
                        {
                            // Panel.Source.Items is read rather than the panel's display
                            // collection. Only buttons directly in the panel and buttons one level
                            // inside a row panel are visited; deeper nesting is not searched.
                            foreach (Autodesk.Windows.RibbonItem itemActive in ribbonPanel.Source.Items)
                            {
                                if (itemActive is Autodesk.Windows.RibbonButton)
                                    RibbonButtonParser(itemActive);

                                if (itemActive is Autodesk.Windows.RibbonRowPanel)
                                {
                                    foreach (Autodesk.Windows.RibbonItem itemIn in ((Autodesk.Windows.RibbonRowPanel)itemActive).Items)
                                    {
                                        if (itemIn is Autodesk.Windows.RibbonButton)
                                            RibbonButtonParser(itemIn);
                                    }
                                }
                            }
                        }
                    }
                }

                // Filtering is complete, so tab additions no longer need to trigger it. Removing a
                // handler that was never added has no effect.
                Autodesk.Windows.ComponentManager.Ribbon.Tabs.CollectionChanged -= TabCollectionChanged;

                // Throws if the ribbon has no tabs. That is caught below, but it skips the final
                // log line.
                Autodesk.Windows.ComponentManager.Ribbon.ActiveTab = Autodesk.Windows.ComponentManager.Ribbon.Tabs[0];

                LogEvent("FILTER DONE!!!!! I love this line.");
            }
            catch (SystemException e)
            {
                LogEvent("Exception in FilterAdvanceRibbon!!\n" + e.ToString());
            }
        }

        /// <summary>
        /// Every button must be a RibbonCommandButton. Any other RibbonButton makes the cast throw
        /// InvalidCastException, which the catch logs, leaving that button's enabled state
        /// unchanged.
        /// </summary>
        private void RibbonButtonParser(Autodesk.Windows.RibbonItem itemActive)
        {
            try
            {
                Autodesk.Windows.RibbonButton btnActive = (Autodesk.Windows.RibbonButton)itemActive;

                // RibbonListButton is tested first because it is itself a RibbonButton. For a list
                // button, only its child buttons are filtered, not the list button.
                if (btnActive is Autodesk.Windows.RibbonListButton)
                {
                    foreach (Autodesk.Windows.RibbonItem ribbonItem in ((Autodesk.Windows.RibbonListButton)btnActive).Items)
                        if (ribbonItem is Autodesk.Windows.RibbonButton)
                        {
                            Autodesk.Windows.RibbonButton btnCmd = (Autodesk.Windows.RibbonButton)ribbonItem;
                            // The loop is inside the try, so an exception on one child ends
                            // processing of the remaining children of this list button.
                            string strCommand = ((Autodesk.AutoCAD.Ribbon.RibbonCommandButton)btnCmd).Macro;
                            strCommand = CleanCommandString(strCommand);
                            // An unusable macro becomes null in CleanCommandString, and
                            // IsCommandValidForLicence returns false for null. Such a button is
                            // therefore disabled and logged rather than skipped.
                            if (IsCommandValidForLicence(strCommand))
                                btnCmd.IsEnabled = true;
                            else
                            {
                                // Disable the menu item! 
                                btnCmd.IsEnabled = false;
                                LogEvent("Invalid command: " + strCommand);
                            }
                        }
                }
                else
                {
                    string strCommand = ((Autodesk.AutoCAD.Ribbon.RibbonCommandButton)btnActive).Macro;
                    strCommand = CleanCommandString(strCommand);
                    if (IsCommandValidForLicence(strCommand))
                        btnActive.IsEnabled = true;
                    else
                    {
                        //Disable the menu item
                        btnActive.IsEnabled = false;
                        LogEvent("Invalid command: " + strCommand);
                    }
                }
            }
            catch (SystemException e)
            {
                LogEvent("Exception in RibbonItemsParser!!\n" + e.ToString());
            }
        }

        /// <summary>
        /// VIEWER uses an allow-list, while PRO and STANDARD use deny-lists. PREMIUM and any
        /// unrecognised licence allow everything. For example, under "STANDARD", "GRTCBILL "
        /// lowercases to "grtcbill ", which is in the deny-list, so the method returns false.
        /// </summary>
        private bool IsCommandValidForLicence(string strCommand)
        {
            try
            {
                // Only the command is lowercased; the list entries are already lowercase. Matching
                // is otherwise exact, including the trailing space each entry carries, so
                // "grtcbill" without the space would not match.
                strCommand = strCommand.ToLower();
                switch (m_strLicence)
                {
                    case "PREMIUM":
                        return true;

                    case "PRO":
                        if (!m_listProDisabledCommands.Contains(strCommand))
                            return true;
                        else
                            return false;

                    case "STANDARD":
                        if (!m_listStdDisabledCommands.Contains(strCommand))
                            return true;
                        else
                            return false;
                    case "VIEWER":
                        if (m_listViewerActiveCommands.Contains(strCommand))
                            return true;
                        else
                            return false;
                }

                // Reached only when m_strLicence matches none of the cases, so an unknown or null
                // licence leaves every command enabled.
                return true;
            }
            catch (Exception e)
            {
                LogEvent("Exception in IsCommandValidForLicence!!\n" + e.ToString());
                // A null command makes ToLower throw NullReferenceException, and this branch turns
                // it into a disable.
                return false;
            }
        }

        /// <summary>
        /// Drops the first two characters of a macro, so "xygrtcbill " becomes "grtcbill ". The
        /// trailing space is kept, which the lists depend on. A null or empty macro returns null. A
        /// one-character macro makes Remove throw, which is caught here and also returns null.
        /// </summary>
        private string CleanCommandString(string strCommand)
        {
            try
            {
                if (string.IsNullOrEmpty(strCommand))
                    return null;
                else
                    return strCommand.Remove(0, 2);
            }
            catch (Exception ex)
            {
                LogEvent("Exception in CleanCommandString!!\n" + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Counts the "AC: " tabs using RibbonServices.RibbonPaletteSet.RibbonControl rather than
        /// ComponentManager.Ribbon. The result is compared with 3 in InitializeAdvanceRibbon. If
        /// the palette set is not available, the exception reaches InitializeAdvanceRibbon's catch.
        /// </summary>
        public int nr_ribbons_advance()
        {
            Autodesk.Windows.RibbonControl ribbon = Autodesk.AutoCAD.Ribbon.RibbonServices.RibbonPaletteSet.RibbonControl;
            int nr = 0;

            foreach (Autodesk.Windows.RibbonTab ribbonTab in ribbon.Tabs)
            {
                if (ribbonTab.Title.StartsWith("AC: "))
                {
                    nr++;
                }
            }
            return nr;
        }
    }

    /// <summary>
    /// The COM-facing contract. It exposes the initialisation entry point and the tab count, while
    /// LogEvent stays reachable only through the class.
    /// </summary>
    [Guid("57FC8A02-1AD8-4b6e-ACE9-BB2CACC1A987")]
    public interface IAdvanceRibbon
    {
        void InitializeAdvanceRibbon(int nACAD_Ver, string strLicence);
        int nr_ribbons_advance();
    }
}
