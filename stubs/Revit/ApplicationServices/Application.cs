// Stand-in for the host's API (Revit): the application session, its documents and the document events it raises.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.ApplicationServices
{
    /// <summary>
    /// The session. The host creates one (new Application()), opens a model file with OpenDocumentFile
    /// (which raises DocumentOpening and DocumentOpened), and a document's Close, Save, SaveAs and
    /// SynchronizeWithCentral raise the other document events.
    /// </summary>
    public class Application : IDisposable
    {
        readonly List<Document> documents = new List<Document>();
        public Application() { Create = new Autodesk.Revit.Creation.Application(this); }

        /// <summary>
        /// These version values are fixed in this stub, whereas Revit reports those of the release
        /// that is running.
        /// </summary>
        public string VersionNumber => "2024";
        public string VersionName => "Autodesk Revit 2024";
        public string VersionBuild => "24.0.0.0";
        public string SubVersionNumber => "2024.0";
        public string Username { get; set; } = Environment.UserName;
        public string LoginUserId => "";
        /// <summary>
        /// This is always true in this stub, whereas in Revit an object stops being valid once it
        /// is deleted or its document is closed.
        /// </summary>
        public bool IsValidObject => true;
        public double ShortCurveTolerance => 1.0 / 32 / 12;
        public double AngleTolerance => Math.PI / 180 / 100;
        public double VertexTolerance => 0.0005233832795;
        public Color BackgroundColor { get; set; } = new Color(255, 255, 255);
        public string SharedParametersFilename { get; set; } = "";
        /// <summary>
        /// This stub gives the system temp folder, whereas Revit gives the current user's Revit
        /// data folder.
        /// </summary>
        public string CurrentUsersDataFolderPath => System.IO.Path.GetTempPath();
        public Autodesk.Revit.Creation.Application Create { get; }
        public DocumentSet Documents { get { var s = new DocumentSet(); foreach (var d in documents) s.Insert(d); return s; } }

        public event EventHandler<DocumentOpeningEventArgs> DocumentOpening;
        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened;
        public event EventHandler<DocumentClosingEventArgs> DocumentClosing;
        public event EventHandler<DocumentClosedEventArgs> DocumentClosed;
        public event EventHandler<DocumentSavingEventArgs> DocumentSaving;
        public event EventHandler<DocumentSavedEventArgs> DocumentSaved;
        public event EventHandler<DocumentSavingAsEventArgs> DocumentSavingAs;
        public event EventHandler<DocumentSavedAsEventArgs> DocumentSavedAs;
        public event EventHandler<DocumentSynchronizingWithCentralEventArgs> DocumentSynchronizingWithCentral;
        public event EventHandler<DocumentSynchronizedWithCentralEventArgs> DocumentSynchronizedWithCentral;
        public event EventHandler<DocumentChangedEventArgs> DocumentChanged;
        public event EventHandler<FailuresProcessingEventArgs> FailuresProcessing;

        public static FailureDefinitionRegistry GetFailureDefinitionRegistry() => FailureDefinitionRegistry.Instance;

        /// <summary>Opens a model file (see ModelFile for its format); null when DocumentOpening is cancelled.</summary>
        public Document OpenDocumentFile(string fileName)
        {
            var opening = new DocumentOpeningEventArgs(fileName);
            DocumentOpening?.Invoke(this, opening);
            if (opening.IsCancelled()) return null;
            var doc = ModelFile.Read(this, fileName);
            documents.Add(doc);
            DocumentOpened?.Invoke(this, new DocumentOpenedEventArgs(doc));
            return doc;
        }
        public Document NewProjectDocument(UnitSystem unitSystem)
        {
            var doc = new Document(this, null);
            if (unitSystem == UnitSystem.Metric) { doc.loading = true; doc.SetUnits(new Units(UnitSystem.Metric)); doc.loading = false; }
            documents.Add(doc);
            return doc;
        }
        /// <summary>
        /// The template file is ignored and an imperial project is made, whereas Revit builds the
        /// new project from the named template.
        /// </summary>
        public Document NewProjectDocument(string templateFileName) => NewProjectDocument(UnitSystem.Imperial);
        public DefinitionFile OpenSharedParameterFile() => string.IsNullOrEmpty(SharedParametersFilename) ? null : DefinitionFile.Read(SharedParametersFilename);
        public void Dispose() { }

        internal void CloseDocument(Document doc)
        {
            var closing = new DocumentClosingEventArgs(doc);
            DocumentClosing?.Invoke(this, closing);
            documents.Remove(doc);
            DocumentClosed?.Invoke(this, new DocumentClosedEventArgs());
        }
        internal void RaiseSaved(Document doc, string originalPath = null)
        {
            if (originalPath == null) { DocumentSaving?.Invoke(this, new DocumentSavingEventArgs(doc)); DocumentSaved?.Invoke(this, new DocumentSavedEventArgs(doc)); }
            else { DocumentSavingAs?.Invoke(this, new DocumentSavingAsEventArgs(doc, doc.PathName)); DocumentSavedAs?.Invoke(this, new DocumentSavedAsEventArgs(doc, originalPath)); }
        }
        internal void RaiseSynchronize(Document doc)
        {
            DocumentSynchronizingWithCentral?.Invoke(this, new DocumentSynchronizingWithCentralEventArgs(doc));
            DocumentSynchronizedWithCentral?.Invoke(this, new DocumentSynchronizedWithCentralEventArgs(doc));
        }
        internal void RaiseDocumentChanged(DocumentChangedEventArgs e) { if (e.GetAddedElementIds().Count + e.GetModifiedElementIds().Count + e.GetDeletedElementIds().Count > 0) DocumentChanged?.Invoke(this, e); }
        internal void RaiseFailuresProcessing(FailuresAccessor a) => FailuresProcessing?.Invoke(this, new FailuresProcessingEventArgs(a));
    }

    /// <summary>The application as an add-in sees it at start-up: the same session and events.</summary>
    public class ControlledApplication
    {
        readonly Application app;
        public ControlledApplication(Application application) { app = application; }
        public string VersionNumber => app.VersionNumber;
        public string VersionName => app.VersionName;
        public string VersionBuild => app.VersionBuild;
        public string SubVersionNumber => app.SubVersionNumber;
        /// <summary>
        /// This is always false in this stub, whereas Revit gives true when the add-in is loaded
        /// after start-up.
        /// </summary>
        public bool IsLateAddinLoading => false;
        /// <summary>
        /// This stub gives the system temp folder, whereas Revit gives the current user's add-ins
        /// folder.
        /// </summary>
        public string CurrentUserAddinsLocation => System.IO.Path.GetTempPath();
        public string SharedParametersFilename { get => app.SharedParametersFilename; set => app.SharedParametersFilename = value; }
        public Autodesk.Revit.Creation.Application Create => app.Create;
        public event EventHandler<DocumentOpeningEventArgs> DocumentOpening { add => app.DocumentOpening += value; remove => app.DocumentOpening -= value; }
        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened { add => app.DocumentOpened += value; remove => app.DocumentOpened -= value; }
        public event EventHandler<DocumentClosingEventArgs> DocumentClosing { add => app.DocumentClosing += value; remove => app.DocumentClosing -= value; }
        public event EventHandler<DocumentClosedEventArgs> DocumentClosed { add => app.DocumentClosed += value; remove => app.DocumentClosed -= value; }
        public event EventHandler<DocumentSavingEventArgs> DocumentSaving { add => app.DocumentSaving += value; remove => app.DocumentSaving -= value; }
        public event EventHandler<DocumentSavedEventArgs> DocumentSaved { add => app.DocumentSaved += value; remove => app.DocumentSaved -= value; }
        public event EventHandler<DocumentSavingAsEventArgs> DocumentSavingAs { add => app.DocumentSavingAs += value; remove => app.DocumentSavingAs -= value; }
        public event EventHandler<DocumentSavedAsEventArgs> DocumentSavedAs { add => app.DocumentSavedAs += value; remove => app.DocumentSavedAs -= value; }
        public event EventHandler<DocumentSynchronizingWithCentralEventArgs> DocumentSynchronizingWithCentral { add => app.DocumentSynchronizingWithCentral += value; remove => app.DocumentSynchronizingWithCentral -= value; }
        public event EventHandler<DocumentSynchronizedWithCentralEventArgs> DocumentSynchronizedWithCentral { add => app.DocumentSynchronizedWithCentral += value; remove => app.DocumentSynchronizedWithCentral -= value; }
        public event EventHandler<DocumentChangedEventArgs> DocumentChanged { add => app.DocumentChanged += value; remove => app.DocumentChanged -= value; }
        public event EventHandler<FailuresProcessingEventArgs> FailuresProcessing { add => app.FailuresProcessing += value; remove => app.FailuresProcessing -= value; }
        public FailureDefinitionRegistry GetFailureDefinitionRegistry() => FailureDefinitionRegistry.Instance;
    }
}

namespace Autodesk.Revit.DB
{
    public class DocumentSet : System.Collections.IEnumerable
    {
        readonly List<Document> items = new List<Document>();
        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public bool Insert(Document d) { if (items.Contains(d)) return false; items.Add(d); return true; }
        public bool Contains(Document d) => items.Contains(d);
        public System.Collections.IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class TransactWithCentralOptions : APIObject { }
    public class SynchronizeWithCentralOptions : APIObject { public string Comment { get; set; } = ""; }

    public partial class Document
    {
        /// <summary>Raises the synchronizing and synchronized events; there is no central model here.</summary>
        public void SynchronizeWithCentral(TransactWithCentralOptions transactOptions, SynchronizeWithCentralOptions options) => Application?.RaiseSynchronize(this);
    }
}
