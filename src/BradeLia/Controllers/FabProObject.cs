using System;
using System.Collections.Generic;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Geometry;
using Creation;
using Elements;

namespace BradeLia.Controllers
{
    /// <summary>
    /// An item (material, cut or joint) as it is uploaded to fabrication: what it is, the model
    /// element it stands for, and the descriptive data the Set methods work out for it. The
    /// host's form (FabProObject_Revit) reads that data from the model.
    /// </summary>
    public abstract class FabProObject : IFabProUploadable
    {
        public ObjectType ObjectType { get; set; }
        public FormType FormType { get; set; }
        public MepType MepType { get; set; }

        /// <summary> The model element the item stands for. </summary>
        public BIMProElement BimProElement { get; set; }

        /// <summary> For a joint, the element whose data the joint carries. </summary>
        public BIMProElement JointDataElement { get; set; }

        public List<ConnectorData> ConnectorDatas { get; set; } = new List<ConnectorData>();
        public string ElementId { get; set; }
        public string SourceName { get; set; }
        public string RevitFileName { get; set; }

        /// <summary> The element's UniqueId, its globally unique form and the fabrication part's GUID. </summary>
        public string UniqueId { get; set; }
        public string GloballyUniqueId { get; set; }
        public string PartGuid { get; set; }
        /// <summary> The add-in version that made the record. </summary>
        public string VersionNumber { get; set; }
        public int? CID { get; set; }
        public RevitElementType RevitElementType { get; set; }
        public string MaterialAbbrv { get; set; }
        public string ProductCode { get; set; }
        public string ServiceType { get; set; }
        public string Specification { get; set; }
        public string SpecificationAbbreviation { get; set; }
        public string Status { get; set; }

        public String Description { get; set; }
        public String DrawingName { get; set; }
        public String EndPrep1 { get; set; }
        public String EndPrep2 { get; set; }
        public String EndPrep3 { get; set; }
        public String EndPrep4 { get; set; }
        public double? HangerRodSize { get; set; }
        public double? HangerRodLength1 { get; set; }
        public double? HangerRodLength2 { get; set; }
        public String Insulation { get; set; }
        public double? Length { get; set; }
        public String MaterialName { get; set; }
        public String ServiceName { get; set; }
        public String Size { get; set; }
        public String TagNumber { get; set; }
        public double? Weight { get; set; }

        public abstract void SetDescription();
        public abstract void SetDuctEndPreps();
        public abstract void SetInsulation();
        public abstract void SetLength();
        public abstract void SetMaterial();
        public abstract void SetPipeEndPreps(ObjectPool<ITraversable> elementPool, Boolean useInterpretedEndPreps);
        public abstract void SetServiceName();
        public abstract void SetSize();
        public abstract void SetSpoolName();
        public abstract void SetWeight();
    }
}
