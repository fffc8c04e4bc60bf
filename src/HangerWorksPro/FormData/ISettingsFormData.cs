/*
 * Settings form data: MEP content and service mapping lists, plus a read-only tab visibility flag.
 */
using System.Collections.Generic;

using HangerWorksPro.Settings;

namespace HangerWorksPro.FormData
{
    public interface ISettingsFormData
    {
        List<MEPContent_Settings> MEPContents { get; set; }

        List<ServiceMapping_Settings> ServiceMaps { get; set; }

        bool ShowMaterialAndServiceTabs { get; }
    }
}
