/*
 * Subclasses SpoolMergerViewModel and passes the assembly names to the base constructor.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Spooling;

namespace EvteRex.Utilities
{
    class MergeSpools_ViewModel : SpoolMergerViewModel
    {
        public MergeSpools_ViewModel(List<String> assemblyNames) : base(assemblyNames)
        {

        }

        /// <summary>
        /// Both overrides here only show a message box naming the operation and change no state.
        /// </summary>
        public override void MergeSpools(string primaryAssemblyName)
        {
            MessageBox.Show("Merge spools is called.");
        }

        public override void SelectAdditionalSpools()
        {
            MessageBox.Show("Select additional spools is called.");
        }


    } // End of class
}
