using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using BradeLia.Maths.Units;

namespace BradeLia.Maths.Sequences
{
    /// <summary> Points laid along a run, and their distances from its start. </summary>
    public class SequenceResult
    {
        public SequenceResult(List<double> series, List<Vector3> distribution)
        {
            Series = series;
            Distribution = distribution;
        }

        /// <summary> Distances from the start of the run (in the rule's unit, decimal feet for lengths). </summary>
        public List<double> Series { get; }

        public List<Vector3> Distribution { get; }
    }

    /// <summary>
    /// Points along a run: one at OffsetStart from its start, one at OffsetEnd from its end, and
    /// between them no farther apart than Spacing, laid out as Type says: MaxedSpacing, every
    /// Spacing from the first with a shorter last gap; LastEqual, the same but the last two gaps
    /// shared equally; Even, all gaps equal. A zero Spacing gives only the two end points.
    /// </summary>
    public class OffsetAndSpacingRule<T> : IOffsetAndSpacingRule, ISequenceBuilder where T : Measurement
    {
        public OffsetAndSpacingRule(T offsetStart, T offsetEnd, T spacing, SequenceType type)
        {
            OffsetStartMeasure = offsetStart;
            OffsetEndMeasure = offsetEnd;
            SpacingMeasure = spacing;
            Type = type;
        }

        public T OffsetStartMeasure { get; }
        public T OffsetEndMeasure { get; }
        public T SpacingMeasure { get; }

        public double OffsetStart => OffsetStartMeasure?.Value ?? 0;
        public double OffsetEnd => OffsetEndMeasure?.Value ?? 0;
        public double Spacing => SpacingMeasure?.Value ?? 0;

        public SequenceType Type { get; }

        public List<double> GetLinearSeries(double linearRun)
        {
            double first = OffsetStart, last = linearRun - OffsetEnd, available = last - first;
            const double tolerance = Constants.DoublePrecision;
            if (available < -tolerance)
                return new List<double>();
            if (available <= tolerance)
                return new List<double> { first };
            if (Spacing <= tolerance)
                return new List<double> { first, last };

            int gaps = (int)Math.Ceiling(available / Spacing - tolerance);
            var series = new List<double>();
            switch (Type)
            {
                case SequenceType.Even:
                    for (int i = 0; i <= gaps; i++)
                        series.Add(first + available * i / gaps);
                    break;
                case SequenceType.LastEqual:
                    for (int i = 0; i < gaps - 1; i++)
                        series.Add(first + Spacing * i);
                    if (gaps > 1)
                        series.Add((series.Last() + last) / 2);
                    series.Add(last);
                    break;
                default:
                    for (int i = 0; i < gaps; i++)
                        series.Add(first + Spacing * i);
                    series.Add(last);
                    break;
            }
            return series;
        }

        /// <summary> The points of a run of lineLength starting at origin going in direction. </summary>
        public SequenceResult GetSequence(Length lineLength, Vector3 origin, Vector3 direction)
        {
            List<double> series = GetLinearSeries(lineLength?.Value ?? 0);
            Vector3 unit = direction.LengthSquared() == 0 ? Vector3.Zero : Vector3.Normalize(direction);
            return new SequenceResult(series, series.Select(x => origin + (float)x * unit).ToList());
        }
    }
}
