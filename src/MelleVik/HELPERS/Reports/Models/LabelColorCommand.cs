/*
 * Command that lets a user pick a new label color for a container through a modal color picker
 * dialog.
 */
using ObroLix.BRATERIO.Revit.Views;
using MelleVik.HELPERS.ViewModels;
using System;
using System.Windows;
using System.Windows.Input;

namespace MelleVik.HELPERS.Reports.Models
{
    class LabelColorCommand : ICommand
    {
        private ILabelColorContainer _Container;
        private bool _CanExecute;

        public event EventHandler CanExecuteChanged;

        public LabelColorCommand(ILabelColorContainer labelColorContainer)
        {
            _Container = labelColorContainer;
            _CanExecute = true;
        }

        /// <summary>
        /// Always true, as nothing in this class changes the flag after construction.
        /// </summary>
        public bool CanExecute(Object parameter)
        {
            return _CanExecute;
        }

        /// <summary>
        /// Seeds the picker with the container's current color and writes the chosen color back
        /// only when the dialog returns true; cancel or close leaves LabelColor unchanged.
        /// </summary>
        public void Execute(Object parameter)
        {
            ColorPickerVM vm = new ColorPickerVM()
            {
                Color = _Container.LabelColor
            };

            ColorPicker colorPicker = new ColorPicker()
            {
                DataContext = vm,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            WindowOwnerHelper.SetOwnerToApplicationWindow(colorPicker);

            if (colorPicker.ShowDialog() == true)
            {
                _Container.LabelColor = vm.Color;
            }
        }
    }
}
