/*
 * Builds a list of double values along a given linear run length.
 */
using System.Collections.Generic;

namespace BradeLia.Maths.Sequences
{
    public interface ISequenceBuilder
    {
        List<double> GetLinearSeries(double linearRun);
    }
}
