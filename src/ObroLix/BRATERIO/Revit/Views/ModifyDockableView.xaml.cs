/*
 * Hosts a WPF pane docked in Revit that shows and edits the current selection through a ModifyVM
 * view model. Selection changes arrive from the watcher. Assembly instances are expanded into
 * their members, and the resulting element list goes to the view model. Each button sets one
 * private flag, queues a request id on the shared handler and raises the external event.
 * RequestApplyPropertyChanges then runs the action for the first flag it finds set, inside Revit's
 * API context, and clears every flag afterwards. Key-down handlers on text boxes turn on the apply
 * buttons through view model properties.
 */
using System;

using System.Collections.Generic;

using System.Linq;



using System.Windows;

using System.Windows.Controls;

using System.Windows.Input;


using Autodesk.Revit;

using Autodesk.Revit.DB;

using Autodesk.Revit.UI;
using MelleVik.HELPERS.ViewModels;
using EvteRex.Extensions;
using System.Windows.Media;

using MelleVik.Commands;

using MelleVik.HELPERS.DockableViewHelpers;

using SydeNor.Converters;

namespace ObroLix.BRATERIO.Revit.Views

{
    /// <summary>

    /// Interaction logic for ModifyDockableView.xaml

    /// </summary>

    public partial class ModifyDockableView : System.Windows.Controls.UserControl, IDockablePaneProvider
    {

        /// <summary>
        /// Expression-bodied, so each read goes back to the embedded resource rather than caching
        /// the image in this control.
        /// </summary>
        public System.Windows.Media.ImageSource BraterioHangerWorksImage => EvteRex.Extensions.EmbeddedResource.BraterioHangerWorks.BitmapImage;
        public System.Windows.Media.ImageSource ToggleBraceImage => EvteRex.Extensions.EmbeddedResource.ToggleBrace_32.BitmapImage;
        public System.Windows.Media.ImageSource ToggleStrutImage => EvteRex.Extensions.EmbeddedResource.ToggleStrut_32.BitmapImage;
        public System.Windows.Media.ImageSource MergeTiersImage => EvteRex.Extensions.EmbeddedResource.MergeTiers_32.BitmapImage;
        public System.Windows.Media.ImageSource SplitTierImage => EvteRex.Extensions.EmbeddedResource.SplitTier_32.BitmapImage;
        
        public System.Windows.Media.ImageSource LogoImage => EvteRex.Extensions.EmbeddedResource.braterio_eng_alralor_logo_small.BitmapImage;
       /// <summary>
       /// Kept from construction because the pane itself can only be looked up once the control has
       /// loaded.
       /// </summary>
       UIControlledApplication _UIControlledApplication;
        /// <summary>
        /// A unique identification for the panel. Required.
        /// </summary>
        public static readonly Guid ModifyDockableViewGuid = new Guid("99fa4121-a97b-4f7d-b274-99de2b395dba");
        /// <summary>
        /// InitializeComponent runs after the converter has been published to ExternalConverters,
        /// so the converter is already in place while the XAML is being built.
        /// </summary>
        public ModifyDockableView(UIControlledApplication application, ExternalEvent exEvent, DockablePaneRequestHandler handler, SelectionChangedWatcher watcher)
        {
            _UIControlledApplication = application;

            // Starts with no document; Watcher_SelectionChanged hands it the current document on
            // each selection change.
            _feetAndInchesConverter = new FeetAndInchesConverter(null);
            ExternalConverters.FeetAndInchesConverter = _feetAndInchesConverter;
            InitializeComponent();
            _externalEvent = exEvent;
            _handler = handler;
            // From here on, selection changes reported by the watcher drive what the pane shows.
            watcher.SelectionChanged += Watcher_SelectionChanged;

            // The binding paths set below resolve against this DataContext.
            _ModifyViewModel = new ModifyVM();            
            this.DataContext = _ModifyViewModel;

            // The enabled state of these buttons follows the view model flags, which the key-down
            // handlers further down set to true.
            ButtonApplySystem.SetBinding(Button.IsEnabledProperty, new System.Windows.Data.Binding("ApplySystemEnabled"));
            ButtonApplyHanger.SetBinding(Button.IsEnabledProperty, new System.Windows.Data.Binding("ApplyHangerEnabled"));
            ButtonApplySeismicSupport.SetBinding(Button.IsEnabledProperty, new System.Windows.Data.Binding("ApplySeismicSupportEnabled"));

            // The dockable pane lookup is deferred to Loaded and not done here.
            Loaded += ModifyDockableView_Loaded;
        }
        /// <summary>
        /// Looks the pane up with the same static GUID Revit registered it under and gives it to
        /// the view model. WPF can raise Loaded more than once, and each time the same lookup is
        /// repeated.
        /// </summary>
        private void ModifyDockableView_Loaded(object sender, RoutedEventArgs e)
        {
            DockablePaneId id = new DockablePaneId(ModifyDockableViewGuid);

            _DockablePane = _UIControlledApplication.GetDockablePane(id);

            _ModifyViewModel._DockablePane = _DockablePane;
        }
        /// <summary>
        /// Revit calls this through IDockablePaneProvider when the pane is registered; the pane
        /// first appears docked on the right.
        /// </summary>
        public void SetupDockablePane(DockablePaneProviderData data)
        {
            data.FrameworkElement = this as System.Windows.FrameworkElement;
            data.InitialState = new DockablePaneState();
            data.InitialState.DockPosition = DockPosition.Right;
        }
        private FeetAndInchesConverter _feetAndInchesConverter;
        /// <summary>
        /// Forward away the selection event. Warning: this event forwarding mechanism can cause memory leak,
        /// we need to remember to unsubscribe event handler when the dockable pane closing.
        /// </summary>
        /// 
        private void Watcher_SelectionChanged(object sender, EventArgs e)
        {
            // If the sender is not a watcher, or it has no current document, the else branch
            // clears the view model with a null document and an empty list.
            SelectionChangedWatcher watcher = sender as SelectionChangedWatcher;
            if (watcher != null && watcher.CurrentDocument != null)
            {
                // The shared unit converters are re-pointed at the current document before the
                // view model refreshes.
                _feetAndInchesConverter.SetDocument(watcher.CurrentDocument);
                ExternalConverters.FeetAndInchesConverter = _feetAndInchesConverter;

                WeightConverter.Document = watcher.CurrentDocument;
                WeightPerLengthConverter.Document = watcher.CurrentDocument;
                List<Element> selectedElements = new List<Element>();
                // Builds a flat element list. For example, selecting one pipe plus an assembly
                // with three members yields four elements, and the assembly itself is not
                // included. Ids that resolve to null or invalid elements are skipped. Members are
                // added as they are, without further expansion, and there is no de-duplication.
                foreach (ElementId id in watcher.SelectedIds)
                {
                     Element selectedElement = watcher.CurrentDocument.GetElement(id);
                    if(selectedElement != null && selectedElement.IsValidObject)
                    {
                        if(selectedElement is AssemblyInstance)
                        {
                            foreach(ElementId id2 in (selectedElement as AssemblyInstance).GetMemberIds())
                            {
                                Element memberElement = watcher.CurrentDocument.GetElement(id2);
                                if(memberElement != null && memberElement.IsValidObject)
                                {
                                    selectedElements.Add(memberElement);
                                }
                            }
                        }
                        else
                        {
                            selectedElements.Add(selectedElement);
                        }
                    }
                }
                // The view model always receives the flattened member list, never the assembly
                // instances themselves.
                _ModifyViewModel.SelectionChanged(watcher.CurrentDocument, selectedElements);
            }
            else
                _ModifyViewModel.SelectionChanged(null, new List<Element>());
        }
        /// <summary>
        /// One of the per-button flags. A click handler sets it and RequestApplyPropertyChanges
        /// reads and clears it.
        /// </summary>
        private bool bApplyClicked;
        private DockablePane _DockablePane;
        private ModifyVM _ModifyViewModel;




        /// <summary>
        /// Each button handler follows the same three steps. It sets its flag before raising, so
        /// the flag is already set when the external event's callback runs.
        /// </summary>
        private void ButtonApplyClick(object sender, RoutedEventArgs e)
        {
            bApplyClicked = true;
            _handler.Request.Make(DockablePaneRequestId.ApplyPropertyChanges);
            _externalEvent.Raise();
        }
        /// <summary>
        /// Set by the update-weights button; the handler below re-reads Revit's selection when it
        /// acts on this.
        /// </summary>
        private bool bUpdateSystemsClicked;
        private void ButtonUpdateWeightsClick(object sender, RoutedEventArgs e)
        {
            bUpdateSystemsClicked = true;
            _handler.Request.Make(DockablePaneRequestId.UpdateSystems);
            _externalEvent.Raise();
           
           
        }

        /// <summary>
        /// There are five tiers for each toggle kind, and the tier number is fixed per button.
        /// RequestApplyPropertyChanges maps each flag to the matching number passed to the view
        /// model.
        /// </summary>
        private bool bToggleTransverseSupportSideClickedTier1;
        private void ButtonToggleTransverseSupportSideClickTier1(object sender, RoutedEventArgs e)
        {
            bToggleTransverseSupportSideClickedTier1 = true;
            _handler.Request.Make(DockablePaneRequestId.ToggleTransverseSupportSideTier1);
            _externalEvent.Raise();
        }

        private bool bToggleTransverseSupportSideClickedTier2;
        private void ButtonToggleTransverseSupportSideClickTier2(object sender, RoutedEventArgs e)
        {
            bToggleTransverseSupportSideClickedTier2 = true;
            _handler.Request.Make(DockablePaneRequestId.ToggleTransverseSupportSideTier2);
            _externalEvent.Raise();
        }

        private bool bToggleTransverseSupportSideClickedTier3;
        private void ButtonToggleTransverseSupportSideClickTier3(object sender, RoutedEventArgs e)
        {
            bToggleTransverseSupportSideClickedTier3 = true;
            _handler.Request.Make(DockablePaneRequestId.ToggleTransverseSupportSideTier3);
            _externalEvent.Raise();
        }

        private bool bToggleTransverseSupportSideClickedTier4;
        private void ButtonToggleTransverseSupportSideClickTier4(object sender, RoutedEventArgs e)
        {
            bToggleTransverseSupportSideClickedTier4 = true;
            _handler.Request.Make(DockablePaneRequestId.ToggleTransverseSupportSideTier4);
            _externalEvent.Raise();
        }

        private bool bToggleTransverseSupportSideClickedTier5;
        private void ButtonToggleTransverseSupportSideClickTier5(object sender, RoutedEventArgs e)
        {
            bToggleTransverseSupportSideClickedTier5 = true;
            _handler.Request.Make(DockablePaneRequestId.ToggleTransverseSupportSideTier5);
            _externalEvent.Raise();
        }

        private bool bToggleStrutOrientationClickedTier1;
        private void ButtonToggleStrutOrientationClickTier1(object sender, RoutedEventArgs e)
        {
            bToggleStrutOrientationClickedTier1 = true;
            _handler.Request.Make(DockablePaneRequestId.ToggleStrutOrientationTier1);
            _externalEvent.Raise();
        }

        private bool bToggleStrutOrientationClickedTier2;
        private void ButtonToggleStrutOrientationClickTier2(object sender, RoutedEventArgs e)
        {
            bToggleStrutOrientationClickedTier2 = true;
            _handler.Request.Make(DockablePaneRequestId.ToggleStrutOrientationTier2);
            _externalEvent.Raise();
        }

        private bool bToggleStrutOrientationClickedTier3;
        private void ButtonToggleStrutOrientationClickTier3(object sender, RoutedEventArgs e)
        {
            bToggleStrutOrientationClickedTier3 = true;
            _handler.Request.Make(DockablePaneRequestId.ToggleStrutOrientationTier3);
            _externalEvent.Raise();
        }

        private bool bToggleStrutOrientationClickedTier4;
        private void ButtonToggleStrutOrientationClickTier4(object sender, RoutedEventArgs e)
        {
            bToggleStrutOrientationClickedTier4 = true;
            _handler.Request.Make(DockablePaneRequestId.ToggleStrutOrientationTier4);
            _externalEvent.Raise();
        }

        private bool bToggleStrutOrientationClickedTier5;
        private void ButtonToggleStrutOrientationClickTier5(object sender, RoutedEventArgs e)
        {
            bToggleStrutOrientationClickedTier5 = true;
            _handler.Request.Make(DockablePaneRequestId.ToggleStrutOrientationTier5);
            _externalEvent.Raise();
        }

        /// <summary>
        /// Merge buttons exist only for tiers 1 to 4, because tier n is merged with tier n+1.
        /// </summary>
        private bool bMergeTier1 = false;
        private void ButtonMergeTier1_Click(object sender, RoutedEventArgs e)
        {

            bMergeTier1 = true;
            _handler.Request.Make(DockablePaneRequestId.MergeTier1);
            _externalEvent.Raise();
        }
        /// <summary>
        /// Split buttons also cover tiers 1 to 4 only.
        /// </summary>
        private bool bSplitTier1 = false;
        private void ButtonSplitTier1_Click(object sender, RoutedEventArgs e)
        {
            bSplitTier1 = true;
            _handler.Request.Make(DockablePaneRequestId.SplitTier1);
            _externalEvent.Raise();
        }
        private bool bMergeTier2 = false;
        private void ButtonMergeTier2_Click(object sender, RoutedEventArgs e)
        {
           
            bMergeTier2 = true;
            _handler.Request.Make(DockablePaneRequestId.MergeTier2);
            _externalEvent.Raise();
        }

        private bool bSplitTier2 = false;
        private void ButtonSplitTier2_Click(object sender, RoutedEventArgs e)
        {

            bSplitTier2 = true;
            _handler.Request.Make(DockablePaneRequestId.SplitTier2);
            _externalEvent.Raise();
        }

        private bool bMergeTier3 = false;
        private void ButtonMergeTier3_Click(object sender, RoutedEventArgs e)
        {
           
            bMergeTier3 = true;
            _handler.Request.Make(DockablePaneRequestId.MergeTier3);
            _externalEvent.Raise();
        }

        private bool bSplitTier3 = false;
        private void ButtonSplitTier3_Click(object sender, RoutedEventArgs e)
        {
    
            bSplitTier3 = true;
            _handler.Request.Make(DockablePaneRequestId.SplitTier3);
            _externalEvent.Raise();
        }

        private bool bMergeTier4 = false;
        private void ButtonMergeTier4_Click(object sender, RoutedEventArgs e)
        {
           
            bMergeTier4 = true;
            _handler.Request.Make(DockablePaneRequestId.MergeTier4);
            _externalEvent.Raise();
        }

        private bool bSplitTier4 = false;
        private void ButtonSplitTier4_Click(object sender, RoutedEventArgs e)
        {
           
            bSplitTier4 = true;
            _handler.Request.Make(DockablePaneRequestId.SplitTier4);
            _externalEvent.Raise();
        }

        /// <summary>
        /// Triggers ResizeHanger on the view model. Unlike the tier actions, it takes no tier
        /// argument.
        /// </summary>
        private bool bResizeHanger = false;
        private void ButtonResizeHanger_Click(object sender, RoutedEventArgs e)
        {
           
            bResizeHanger = true;
            _handler.Request.Make(DockablePaneRequestId.ResizeHanger);
            _externalEvent.Raise();
        }

        /// <summary>
        /// The event to modify the window.
        /// </summary>
        /// 
        DockablePaneRequestHandler _handler;
        /// <summary>
        /// Raise only queues the request; Revit invokes the external event handler later, when API
        /// calls are allowed.
        /// </summary>
        ExternalEvent _externalEvent;
        /// <summary>
        /// Method called from Revit event handler to update the host.
        /// </summary>
        /// <param name="uiapp"></param>
        /// 
        public void RequestApplyPropertyChanges(UIApplication uiapp)
        {
            // Any exception from the view model or the weight update is logged and swallowed.
            // Control then falls through to the flag reset, so a failed request does not leave its
            // flag set for the next raise.
            try
            {
                // Only the first set flag in this chain is acted on. If two buttons are clicked
                // before Revit processes the event, for example Apply and then Resize, only
                // SaveChanges runs, and both flags are cleared at the end.
                if (bApplyClicked)
                {
                    // The hanger name is read directly from the text box and passed to SaveChanges
                    // as an argument.
                    _ModifyViewModel.SaveChanges(this.TextBoxHangerName.Text);
                }
                else if(bUpdateSystemsClicked)
                {
                    // Weights are only updated for a project (non-family) document with a
                    // selection available; otherwise this request does nothing.
                    if(uiapp != null 
                        && uiapp.ActiveUIDocument != null
                        && uiapp.ActiveUIDocument.Document != null
                        && uiapp.ActiveUIDocument.Document.IsFamilyDocument == false
                        && uiapp.ActiveUIDocument.Selection != null)
                    {
                        // Uses Revit's live selection here, not the watcher's list. Assembly
                        // instances are therefore not expanded into members on this path, unlike
                        // in Watcher_SelectionChanged.
                        ICollection<Autodesk.Revit.DB.ElementId> SelectionSetIds = uiapp.ActiveUIDocument.Selection.GetElementIds();
                        // An empty selection skips both the update and the view model refresh.
                        if (SelectionSetIds.Count > 0)
                        {
                            Autodesk.Revit.DB.Document document = uiapp.ActiveUIDocument.Document;
                            UpdateWeight updateWeightCommand = new UpdateWeight();
                            // The first argument is passed as null; the document and ids are
                            // supplied directly.
                            updateWeightCommand.ExecuteInternal(null, document, SelectionSetIds);
                            List<Element> selectedElements = new List<Element>();
                            foreach (ElementId id in SelectionSetIds)
                            {
                                Element selectedElement = document.GetElement(id);
                                if (selectedElement != null && selectedElement.IsValidObject)
                                {
                                    selectedElements.Add(selectedElement);
                                }
                            }
                            // Refreshes the view model from the same ids after the update, so the
                            // pane reflects the newly written values.
                            _ModifyViewModel.SelectionChanged(document, selectedElements);
                        }
                    }
                }
                else if(bToggleTransverseSupportSideClickedTier1)
                {
                    // Tier numbers 1 to 5 correspond one-to-one with the button that set the flag.
                    _ModifyViewModel.ToggleTransverseSupportSide(1);
                }
                else if(bToggleTransverseSupportSideClickedTier2)
                {
                    _ModifyViewModel.ToggleTransverseSupportSide(2);
                }
                else if (bToggleTransverseSupportSideClickedTier3)
                {
                    _ModifyViewModel.ToggleTransverseSupportSide(3);
                }
                else if (bToggleTransverseSupportSideClickedTier4)
                {
                    _ModifyViewModel.ToggleTransverseSupportSide(4);
                }
                else if (bToggleTransverseSupportSideClickedTier5)
                {
                    _ModifyViewModel.ToggleTransverseSupportSide(5);
                }
                else if (bToggleStrutOrientationClickedTier1)
                {
                    _ModifyViewModel.ToggleStrutOrientation(1);
                }
                else if (bToggleStrutOrientationClickedTier2)
                {
                    _ModifyViewModel.ToggleStrutOrientation(2);
                }
                else if (bToggleStrutOrientationClickedTier3)
                {
                    _ModifyViewModel.ToggleStrutOrientation(3);
                }
                else if (bToggleStrutOrientationClickedTier4)
                {
                    _ModifyViewModel.ToggleStrutOrientation(4);
                }
                else if (bToggleStrutOrientationClickedTier5)
                {
                    _ModifyViewModel.ToggleStrutOrientation(5);
                }
                else if (bMergeTier1)
                {
                    // Each merge pairs a tier with the next one: 1+2, 2+3, 3+4 and 4+5.
                    _ModifyViewModel.MergeTiers(1, 2);
                }
                else if (bMergeTier2)
                {
                    _ModifyViewModel.MergeTiers(2, 3);
                }
                else if (bMergeTier3)
                {
                    _ModifyViewModel.MergeTiers(3, 4);
                }
                else if (bMergeTier4)
                {
                    _ModifyViewModel.MergeTiers(4, 5);
                }
                else if (bSplitTier1)
                {
                    // Split takes the single tier number, 1 to 4.
                    _ModifyViewModel.SplitTier(1);
                }
                else if (bSplitTier2)
                {
                    _ModifyViewModel.SplitTier(2);
                }
                else if (bSplitTier3)
                {
                    _ModifyViewModel.SplitTier(3);
                }
                else if (bSplitTier4)
                {
                    _ModifyViewModel.SplitTier(4);
                }
                else if (bResizeHanger)
                {
                    _ModifyViewModel.ResizeHanger();
                }
            }
            catch (Exception ex)
            {
                BradeLia.Logging.Log.Instance.Error(ex);
            }
           
            // Runs whether or not the try block threw. Every flag returns to false, so the next
            // raised event starts with only the flag its click sets.
            bApplyClicked = false;
            bUpdateSystemsClicked = false;
            bToggleTransverseSupportSideClickedTier1 = false;
            bToggleTransverseSupportSideClickedTier2 = false;
            bToggleTransverseSupportSideClickedTier3 = false;
            bToggleTransverseSupportSideClickedTier4 = false;
            bToggleTransverseSupportSideClickedTier5 = false;
            bToggleStrutOrientationClickedTier1 = false;
            bToggleStrutOrientationClickedTier2 = false;
            bToggleStrutOrientationClickedTier3 = false;
            bToggleStrutOrientationClickedTier4 = false;
            bToggleStrutOrientationClickedTier5 = false;
            bMergeTier1 = false;
            bMergeTier2 = false;
            bMergeTier3 = false;
            bMergeTier4 = false;
            bSplitTier1 = false;
            bSplitTier2 = false;
            bSplitTier3 = false;
            bSplitTier4 = false;
            bResizeHanger = false;
        }
        /// <summary>
        /// KeyDown fires for any key, including non-editing keys such as arrows, and fires before
        /// the text changes. The system apply button is only enabled when the matching override is
        /// on.
        /// </summary>
        private void TextBoxPartWeightKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (_ModifyViewModel.PartWeightOverride)
            {
                _ModifyViewModel.ApplySystemEnabled = true;
            }
         
        }

        private void TextBoxInsulationWeightKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (_ModifyViewModel.InsulationWeightOverride)
            {
                _ModifyViewModel.ApplySystemEnabled = true;
            }
           
        }

        private void TextBoxLiningWeightKeyDown(object sender, KeyEventArgs e)
        {
            if (_ModifyViewModel.LiningWeightOverride)
            {
                _ModifyViewModel.ApplySystemEnabled = true;
            }
           
        }

        private void TextBoxFillWeightKeyDown(object sender, KeyEventArgs e)
        {
            if (_ModifyViewModel.FillWeightOverride)
            {
                _ModifyViewModel.ApplySystemEnabled = true;
            }
        }

        /// <summary>
        /// Checks the same FillWeightOverride flag as the fill weight box above.
        /// </summary>
        private void TextBoxFillWeightPerLengthKeyDown(object sender, KeyEventArgs e)
        {
            if (_ModifyViewModel.FillWeightOverride)
            {
                _ModifyViewModel.ApplySystemEnabled = true;
            }
           
        }

        /// <summary>
        /// Unlike the weight boxes, any key press here enables the hanger apply button
        /// unconditionally.
        /// </summary>
        private void TextBoxHangerNameKeyDown(object sender, KeyEventArgs e)
        {
           
            _ModifyViewModel.ApplyHangerEnabled = true;
        }

        /// <summary>
        /// Static, so its value is shared by all instances of this view. Despite the name, it
        /// tracks whether the mouse pointer is over the control, not keyboard focus.
        /// </summary>
        public static bool HasFocus { get; set; }

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            HasFocus = true;
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            HasFocus = false;
        }
    }
}
