/*
 * Form data holding hanger settings and two separate hanger support lists, application and
 * BradeLia.
 */
using System.Collections.Generic;
using HangerWorksPro.Settings;

namespace HangerWorksPro.FormData
{
    public interface IHangerFormData
    {
        List<Hanger_Settings> Hangers { get; set; }

        List<HangerSupport_Settings> ApplicationHangerSupports { get; set; }

        List<HangerSupport_Settings> BradeLiaHangerSupports { get; set; }
    }
}
