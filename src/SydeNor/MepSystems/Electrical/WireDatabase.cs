using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using SydeNor.MepSystems.Model;
using BradeLia.Logging;
using SydeNor.MepSystems.FeederSchedule;

namespace SydeNor.MepSystems.Electrical
{
    /// <summary>
    /// Provides information from wire database Excel files, such as the "WireDatabase.xlsx" resource Excel file.
    /// </summary>
    public class WireDatabase
    {
        /// <summary>
        /// Hard coded name for the HWPro built in wire database to allow user to distinguish it from other dynamically loaded wire databases.
        /// </summary>
        public static readonly string WireWorksDatabaseName = "WireWorks";

        /// <summary>
        /// Globally accessible HWPro wire databases.
        /// </summary>
        private static List<WireDatabase> _GlobalWireDatabases = null;

        /// <summary>
        /// Writes the wire database template resource to a new file.
        /// </summary>
        /// <param name="sFileName">The path of the file to create.</param>
        public static void CreateNewWireDatabaseFile(string sFileName)
        {
            // FileMode.Create overwrites an existing file of the same name.
            using (Stream output = new FileStream(sFileName, FileMode.Create))
            {
                Assembly assembly = Assembly.GetExecutingAssembly();

                if (output != null)
                {
                    // GetManifestResourceStream returns null for a missing resource name, and
                    // CopyTo on that null throws inside the using block.
                    Stream resource = assembly.GetManifestResourceStream("MepSystems.Electrical.WireDatabaseTemplate.xlsx");
                    resource.CopyTo(output);
                }
                else
                {
                    Log.Instance.Debug("Failed to load resource: " + sFileName);
                }
            }
        }

        /// <summary>
        /// Clears the globally accessible list of WireDatabases.
        /// </summary>
        public static void ResetGlobalWireDatabases()
        {
            // The next read of GlobalWireDatabases creates a fresh empty list, so every database,
            // WireWorks included, must be added again.
            WireDatabase._GlobalWireDatabases = null;
        }

        /// <summary>
        /// Provides a globally accessible list of WireDatabases.  By default the list will be empty until WireDatabases are loaded into it.
        /// </summary>
        public static List<WireDatabase> GlobalWireDatabases
        {
            get
            {
                if (WireDatabase._GlobalWireDatabases == null)
                {
                    WireDatabase._GlobalWireDatabases = new List<WireDatabase>();
                }
                return WireDatabase._GlobalWireDatabases;
            }
        }


        /// <summary>
        /// Adds the built in WireWorks database to the global databases unless it is already there.
        /// </summary>
        public static void AddWireWorksDefaultDatabaseToGlobalDatabases()
        {
            foreach (var wd in WireDatabase.GlobalWireDatabases)
            {
                if (wd.Name == WireDatabase.WireWorksDatabaseName)
                {
                    return;
                }
            }
            // The empty file path forces loading from the embedded resource. The name check above
            // keeps the built-in database from being listed twice.
            WireDatabase.GlobalWireDatabases.Add(new WireDatabase(WireDatabase.WireWorksDatabaseName, "", "MepSystems.Electrical.WireDatabase.xlsx"));
        }

        /// <summary>
        /// Method that searches the GlogalWireDatabases for a specific WireRecord based on certain specified data.
        /// </summary>
        /// <param name="database">Specified database name to search in.</param>
        /// <param name="material">Specified Material string of a specific wire.</param>
        /// <param name="gauge">Specified Gauge string of a specific wire.</param>
        /// <param name="insulation">Specified Insultation string of a specific wire.</param>
        /// <returns></returns>
        public static WireRecord GetRecordByWireData(string database, string material, string gauge, string insulation)
        {
            // This early return means the empty-database branch in the loop below can never match;
            // a caller cannot fall back to WireWorks by passing no database name.
            if (string.IsNullOrEmpty(database) || string.IsNullOrEmpty(material) || string.IsNullOrEmpty(gauge) ||
                string.IsNullOrEmpty(insulation))
            {
                return null;
            }
            foreach (var wd in GlobalWireDatabases)
            {
                // The first matching record in list order wins across databases that share a name.
                // Fields are trimmed on both sides, but the comparison is case-sensitive.
                if ((string.IsNullOrEmpty(database) && wd.Name == WireWorksDatabaseName) || wd.Name == database)
                {
                    foreach (var wr in wd.WireRecords)
                    {
                        if (wr.Material.Trim() == material.Trim() &&
                            wr.Gauge.Trim() == gauge.Trim() &&
                            wr.Insulation.Trim() == insulation.Trim())
                        {
                            return wr;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// This instance holds the list of wire records from the wire database xlsx file.
        /// </summary>
        private List<WireRecord> _WireRecords = new List<WireRecord>();
        
        /// <summary>
        /// Constructor for a WireDatabase
        /// </summary>
        /// <param name="sDatabaseName">The name of the database served as the first human readable description of its overall purpose.</param>
        /// <param name="sFilePath">The filepath of the Excel file holding the database.</param>
        /// <param name="sResourceName">The name of an Excel file included in the application using the WireDatabase class.</param>
        public WireDatabase(string sDatabaseName, string sFilePath, string sResourceName = "")
        {
            Name = sDatabaseName;

            Stream s = null;
            // If a file path is specified, assume the desired wire database is a file outside of the application, otherwise assume the provided
            // resource name is a file inside the application.
            if (!String.IsNullOrEmpty(sFilePath))
            {
                s = GetExcelFileStreamFromFilePath(sFilePath);
            }
            else if (!String.IsNullOrEmpty(sResourceName))
            {
                s = GetExcelFileStream(sResourceName);
            }
            // If a valid database file is found:
            if (s != null)
            {
                try
                {
                    // The stream is closed without reading any rows, so WireRecords stays empty
                    // for every database built by this constructor.
                    s.Close();
                }
                catch (Exception e)
                {
                    Log.Instance.Error(e);
                    s.Close();
                    // "throw e" resets the stack trace to this frame.
                    throw e;
                }
            }
        }

        /// <summary>
        /// Returns a Stream for use in a SpreadsheetGear object.
        /// </summary>
        /// <param name="sFilePath">The file path the Excel file is located at.</param>
        /// <returns></returns>
        private Stream GetExcelFileStreamFromFilePath(string sFilePath)
        {
            try
            {
                // If the file exists:
                if (File.Exists(sFilePath))
                {
                    // Open the Excel database file in the form of a FileStream.
                    return new FileStream(sFilePath, FileMode.Open);
                }
            }
            catch (Exception e)
            {
                Log.Instance.Error(e);
            }
            return null;
        }

        /// <summary>
        /// Provides the Excel file as a Stream object for the WireDatabase constructor to use.
        /// </summary>
        /// <param name="sResourcePath">The resource name of the Excel file to open.</param>
        /// <returns></returns>
        private Stream GetExcelFileStream(string sResourcePath)
        {
            try
            {
                Assembly assembly = GetType().Assembly;
                // A missing resource name gives null rather than an exception, so the caller's
                // null check covers both failure paths.
                return assembly.GetManifestResourceStream(sResourcePath);
            }
            catch (Exception e)
            {
                Log.Instance.Error(e);
            }
            return null;
        }

        /// <summary>
        /// The Database name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// A list of WireRecord in the database.
        /// </summary>
        public List<WireRecord> WireRecords
        {
            get { return _WireRecords; }
        }

        /// <summary>
        /// Unimplemented Feature.
        /// </summary>
        /// <param name="databaseName"></param>
        /// <param name="wireID"></param>
        /// <returns></returns>
        public static WireRecord GetRecordByDatabaseAndID(string databaseName, string wireID)
        {
            foreach (var wd in GlobalWireDatabases)
            {
                if (wd.Name == databaseName)
                {
                    WireRecord wr = wd.GetRecordByID(wireID);
                    if (wr != null)
                    {
                        return wr;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Unimplemented Feature.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public WireRecord GetRecordByID(string id)
        {
            foreach (WireRecord wr in WireRecords)
            {
                if (wr.ID == id)
                {
                    return wr;
                }
            }
            return null;
        }

        /// <summary>
        /// Unimplemented Feature.
        /// </summary>
        /// <param name="material"></param>
        /// <param name="gauge"></param>
        /// <param name="insulation"></param>
        /// <returns></returns>
        public WireRecord GetRecordByWireData(string material, string gauge, string insulation)
        {
            foreach (WireRecord wr in WireRecords)
            {
                // Unlike the static lookup, this match is exact with no trimming, so padded cells
                // do not match here.
                if (wr.Material == material && 
                    wr.Gauge == gauge && 
                    wr.Insulation == insulation)
                {
                    return wr;
                }
            }
            return null;
        }

    }

    /// <summary>
    /// Holds a row record from the xlsx file WireDatabase.  
    /// </summary>
    public class WireRecord
    {
        /// <summary>
        /// Default constructor allowing most fields to be empty if needed.
        /// </summary>
        public WireRecord()
        {
            Database = "";
            ID = "";
            Material = "";
            Gauge = "";
            Insulation = "";
            Diameter = 0.0;
            WeightPerFoot = 0.0;
            TensileStrength = 0.0;
            SidewallStrength = 0.0;
        }

        /// <summary>
        /// Unimplemented Feature.
        /// </summary>
        /// <returns></returns>
        public string OutputText()
        {
            return "\nWIRE:  ID=" + ID + "  Material=" + Material + "  Gauge=" + Gauge + "  Insulation=" + Insulation + "  Diameter=" + Diameter.ToString("F3") + " in   WeightPerFoot=" + WeightPerFoot.ToString("F2") + " lbs/ft  TensileStrength=" + TensileStrength.ToString("F0") + " lbs  SidewallStrength=" + SidewallStrength.ToString("F0") + " lbs/ft";
        }

        /// <summary>
        /// The Database accessed - for HWPro it is "WireWorks"
        /// </summary>
        public string Database { get; set; }
        /// <summary>
        /// The WireID - for HWPro is is auto-generated in a custom manner.
        /// </summary>
        public string ID { get; set; }
        /// <summary>
        /// The wire material, copper or aluminum.
        /// </summary>
        public string Material { get; set; }
        /// <summary>
        /// The gauge of the wire, an abstract label used to identify the wire by it's size.
        /// </summary>
        public string Gauge { get; set; }
        /// <summary>
        /// The wire insulation or type, such as THWN-2.
        /// </summary>
        public string Insulation { get; set; }
        /// <summary>
        /// The diameter of the wire when insulated with the specified insulation.
        /// </summary>
        public double Diameter { get; set; }
        /// <summary>
        /// The weight per foot of the wire, depending on the material and insulation.
        /// </summary>
        public double WeightPerFoot { get; set; }
        /// <summary>
        /// The tensile strength of the wire for cable pulling.
        /// </summary>
        public double TensileStrength { get; set; }
        /// <summary>
        /// The sidewall strength of the wire for cable pulling.
        /// </summary>
        public double SidewallStrength { get; set; }

        /// <summary>
        /// Unimplemented Feature.
        /// </summary>
        public WireType WireType { get; set; }

    }

}
