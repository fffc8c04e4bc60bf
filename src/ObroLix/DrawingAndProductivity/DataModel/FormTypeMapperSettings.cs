using System.Collections.Generic;
using BradeLia.ViewModels;
using BradeLia.XMLSettings;
using Elements;

namespace ObroLix.DrawingAndProductivity.DataModel
{
    /// <summary> The form types users gave fabrication parts (by item custom id and family) and families (by category, family and type). </summary>
    public class FormTypeMapperSettings : ISettingsXML
    {
        public List<FabPartView> FabParts { get; set; } = new List<FabPartView>();
        public List<FamilyView> Families { get; set; } = new List<FamilyView>();
        public BRADELIA_Version SettingsVersion { get; set; }
    }

    /// <summary> A fabrication part row: its calculated form type group and the one the user maps it to. </summary>
    public class FabPartView : IViewModel
    {
        public string ItemCustomID { get => Get<string>(); set => SetNotify(value); }
        public string FamilyName { get => Get<string>(); set => SetNotify(value); }
        public FormTypeGroup CalculatedFormType { get => Get<FormTypeGroup>(); set => SetNotify(value); }
        public FormTypeGroup FormTypeOverride { get => Get<FormTypeGroup>(); set => SetNotify(value); }

        public FabPartView CloneFabPartView() => CloneFields<FabPartView>();
    }

    /// <summary> A family type row: its calculated form type group and the one the user maps it to. </summary>
    public class FamilyView : IViewModel
    {
        public string Category { get => Get<string>(); set => SetNotify(value); }
        public string FamilyName { get => Get<string>(); set => SetNotify(value); }
        public string Type { get => Get<string>(); set => SetNotify(value); }
        public FormTypeGroup CalculatedFormType { get => Get<FormTypeGroup>(); set => SetNotify(value); }
        public FormTypeGroup FormTypeOverride { get => Get<FormTypeGroup>(); set => SetNotify(value); }

        public FamilyView CloneFamilyView() => CloneFields<FamilyView>();
    }
}
