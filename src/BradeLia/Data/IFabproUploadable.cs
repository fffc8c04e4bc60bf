/*
 * Contract for an item whose upload fields (description, drawing, end preps, hanger rod size and
 * lengths, insulation, length, material, service, size, tag, weight) are filled by its Set
 * methods. The kind values ObjectType, FormType and MepType are read-only while the fields are
 * settable; numeric fields are nullable doubles, so an absent value stays null rather than zero.
 */
using System;
using BradeLia.Common.Enumerations;
using Creation;

namespace BradeLia.Data
{
    interface IFabProUploadable
    {
        ObjectType ObjectType { get; }
        FormType FormType { get;}
        MepType MepType { get; }

        String Description { get; set; }
        String DrawingName { get; set; }
        String EndPrep1 { get; set; }
        String EndPrep2 { get; set; }
        String EndPrep3 { get; set; }
        String EndPrep4 { get; set; }
        double? HangerRodSize { get; set; }
        double? HangerRodLength1 { get; set; }
        double? HangerRodLength2 { get; set; }
        String Insulation { get; set; }
        double? Length { get; set; }
        String MaterialName { get; set; }
        String ServiceName { get; set; }
        String Size { get; set; }
        String TagNumber { get; set; }
        double? Weight { get; set; }
        
        void SetDescription();
        void SetDuctEndPreps();
        void SetInsulation();
        void SetLength();
        void SetMaterial();
        /// <summary>
        /// Alone among the setters it takes inputs: a pool of traversable elements and a flag
        /// choosing interpreted end preps.
        /// </summary>
        void SetPipeEndPreps(ObjectPool<ITraversable> elementPool, Boolean useInterpretedEndPreps);
        void SetServiceName();
        void SetSize();
        void SetSpoolName();
        void SetWeight();
    }
}
