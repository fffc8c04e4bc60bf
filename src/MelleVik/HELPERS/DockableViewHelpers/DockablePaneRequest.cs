/*
 * Holds one pending request as an int that is swapped atomically, and hands it to a Revit external
 * event handler that turns it into a posted command. Make stores a request id.
 * DockablePaneRequestHandler.Execute calls Take, which returns the id and resets the slot to None
 * in one step, so each request is acted on once. When a request is present, the handler reads a
 * client id from an .addin manifest under ProgramData and posts it through Revit's command lookup.
 * Separately, SelectionChangedWatcher checks the active selection on every Idling event and raises
 * SelectionChanged when it differs from its stored list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;


namespace MelleVik.HELPERS.DockableViewHelpers
{
    public class DockablePaneRequest
    {
        /// <summary>
        /// Stored as an int because Interlocked.Exchange has no overload for enums; the slot starts
        /// at 0.
        /// </summary>
        private int m_request = 0;

        /// <summary>
        /// Reads the pending request and writes None in one atomic step, so two callers can never
        /// both get the same request; further calls return None until Make runs again.
        /// </summary>
        public DockablePaneRequestId Take()
        {
            return (DockablePaneRequestId)System.Threading.Interlocked.Exchange(
                ref m_request, (int)DockablePaneRequestId.None);
        }

        /// <summary>
        /// Overwrites whatever is pending, so if Make runs twice before a Take, only the later
        /// request is seen.
        /// </summary>
        public void Make(DockablePaneRequestId request)
        {
            System.Threading.Interlocked.Exchange(
                ref m_request, (int)request);
        }
    }

    public class SelectionChangedWatcher
    {
        #region Fields

        #region Private
        #endregion
        #region Public
        /// <summary>
        /// Updated on each idle that has an active UI document; otherwise it keeps the last
        /// document seen.
        /// </summary>
        public Document CurrentDocument;
        #endregion
        #endregion

        #region Events

        public event EventHandler SelectionChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Refilled in place when the selection changes, so code holding this list sees the new
        /// ids; a list assigned through the setter is the one mutated from then on.
        /// </summary>
        List<ElementId> _SelectedIds = new List<ElementId>();

        public List<ElementId> SelectedIds
        {
            get
            {
                return _SelectedIds;
            }
            set
            {
                _SelectedIds = value;
            }
        }
        #endregion

        #region public functions
        /// <summary>
        /// Subscribes at construction; call Unregister with the same application to detach, which
        /// works with a new delegate because delegate equality compares target and method.
        /// </summary>
        public SelectionChangedWatcher(Autodesk.Revit.UI.UIControlledApplication a)
        {
            a.Idling += new EventHandler<Autodesk.Revit.UI.Events.IdlingEventArgs>(OnIdling);
        }

        public void Unregister(Autodesk.Revit.UI.UIControlledApplication a)
        {
            a.Idling -= new EventHandler<Autodesk.Revit.UI.Events.IdlingEventArgs>(OnIdling);
        }
        #endregion

        #region Private functions

        /// <summary>
        /// The sender is cast to UIApplication; if the cast fails or no document is active, nothing
        /// is updated and no event is raised.
        /// </summary>
        private void OnIdling(object sender, Autodesk.Revit.UI.Events.IdlingEventArgs e)
        {
            var uiapp = sender as UIApplication;
            if (uiapp != null && uiapp.ActiveUIDocument != null)
            {
                CurrentDocument = uiapp.ActiveUIDocument.Document;

                var selIds = uiapp.ActiveUIDocument.Selection.GetElementIds();

                if( selIds.Count == 0 && _SelectedIds.Count == 0)
                    return;

                // A different count is enough to count as a change; the list is refilled before
                // the event fires, so handlers read the new selection.
                if (selIds.Count != _SelectedIds.Count )
                {
                    _SelectedIds.Clear();
                    _SelectedIds.AddRange(selIds);
                    Call_SelectionChanged();
                    return;
                }

                // With equal counts, every current id must already be stored; for example stored
                // {1,2} and current {2,3} fails on 3 and counts as a change.
                bool matched = true;

                foreach (var id in selIds)
                {
                    if (!_SelectedIds.Contains(id))
                    {
                        matched = false;
                        break;
                    }
                }

                if (!matched)
                {
                    _SelectedIds.Clear();
                    _SelectedIds.AddRange(selIds);
                    Call_SelectionChanged();
                    return;
                }
            }
            return;
        }   // OnIdling()

        private void Call_SelectionChanged()
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(this, new EventArgs());
            }
        }

        #endregion
    }


    public class DockablePaneRequestHandler : IExternalEventHandler
    {

        #region Fields

        #region Private
        private DockablePaneRequest m_request = new DockablePaneRequest();
        #endregion
        #region Public
        #endregion
        #endregion

        #region Properties

        public DockablePaneRequest Request
        {
            get { return m_request; }
        }
        #endregion

        #region public functions

        public string GetName()
        {
            return "BRATERIO HangerWorks Dockable Pane Request Handler";
        }

        /// <summary>
        /// Builds the manifest path from the Revit version and add-in name, then takes the ClientId
        /// text under an AddIn element that is the second AddIn child of its parent. A missing file
        /// or missing node throws inside the try, is logged, and yields null.
        /// </summary>
        private string GetClientID()
        {
            var xmlDocument = new System.Xml.XmlDocument();
            var revitVersion = ObroLix.HELPERS.Application.FabPro1.RevitVersionNumber;
            var addInName = BradeLia.Common.Products.BradeLiaProducts.ApplicationProduct.AddinName;
            var filePath = @"C:\ProgramData\Autodesk\Revit\Addins\" + revitVersion + @"\" + addInName;

            try
            {
                xmlDocument.Load(filePath);
                return xmlDocument.SelectSingleNode("//AddIn[2]/ClientId").InnerText;
            }
            catch (Exception e)
            {
                BradeLia.Logging.Log.Instance.Error(e, "Error retrieving .addin file for GetClienID()");
                return null;
            }
        }

        /// <summary>
        /// Any request other than None leads to the same action; the specific id is not used beyond
        /// that check.
        /// </summary>
        public void Execute(UIApplication uiapp)
        {
            DockablePaneRequestId request = Request.Take();
            if (request != DockablePaneRequestId.None)
            {
                PostCommand(uiapp, GetClientID());
            }
        }   // Execute()

        #endregion

        #region Private functions

        /// <summary>
        /// Each guard returns silently: a null application or id (as when GetClientID fails), no
        /// active document, or an id that LookupCommandId does not recognise after lowercasing.
        /// </summary>
        private void PostCommand(UIApplication uiapp, string sCommandId)
        {
            if (null == uiapp || null == sCommandId)
                return;

            if (null == uiapp.ActiveUIDocument)
                return;

            RevitCommandId id
               = RevitCommandId.LookupCommandId(sCommandId.ToLower());

            if (null == id)
                return;

            try
            {
                // PostCommand queues the command for Revit to run once the current API context
                // ends, rather than running it here.
                uiapp.PostCommand(id);
            } catch (Exception e)
            {
                BradeLia.Logging.Log.Instance.Error(e);
                BradeLia.Logging.Log.Instance.Error(e, "Error posting command");
            }
        }   // PostCommand()

        #endregion
    }
}
