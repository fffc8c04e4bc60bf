/*
 * Form data exposing the service and material name lists used as filters.
 */
using System.Collections.Generic;

namespace HangerWorksPro.FormData
{
    public interface IFilterCriteriaFormData
    {
        List<string> Services { get; }

        List<string> Materials { get; }
    }
}
