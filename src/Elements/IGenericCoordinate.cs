/*
 * Three nullable coordinates, so any axis may be left unset.
 */
using System;

namespace Elements
{
    public interface IGenericCoordinate
    {
        Double? X { get; set; }
        Double? Y { get; set; }
        Double? Z { get; set; }

    }
}
