/*
 * Two empty subclasses, both marked obsolete, keep the old control names usable while adding
 * nothing to MeasurementTextBox.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ObroLix.BRADELIA.WPF.Controls
{
    [Obsolete("Use MeasurementTextBox")]
    public class AngleTextBox : MeasurementTextBox
    {
    }

    [Obsolete("Use MeasurementTextBox")]
    public class LengthTextBox : MeasurementTextBox
    {
    }
}
