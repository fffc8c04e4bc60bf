/*
 * Holds four string-keyed dictionaries: BIM column parameters and Fab column parameters, each
 * split into an item set and a drawing set, matching the two CustomColumnContext values.
 */
using System.Collections.Generic;

namespace EvteRex.DataModels.ColumnMapper
{   
    internal interface ICustomColumnMapper_FormData
    {
        Dictionary<string, BIMColumnParameter> BIMParameters_Items { get; set; }
        Dictionary<string, BIMColumnParameter> BIMParameters_Drawings { get; set; }
        Dictionary<string, FabColumnParameter> FabColumns_Items { get; set; }
        Dictionary<string, FabColumnParameter> FabColumns_Drawings { get; set; }
    }
}
