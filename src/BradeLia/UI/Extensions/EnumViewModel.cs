/*
 * Wraps one enum value for binding, with display text, tooltip and preview image built lazily and
 * a change-notified selection flag; GetValues builds one wrapper per value of an enum type.
 */
using BradeLia.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using BradeLia.Net.Extensions.Primitives;
using System.Windows.Media;

namespace BradeLia.UI.Extensions
{
    public partial class EnumViewModel : IViewModel
    {
        /// <summary>
        /// Each Lazy computes its value once, on the first read of the matching property, and
        /// returns the cached result afterwards.
        /// </summary>
        private readonly Lazy<ImageSource> _previewImage;
        private readonly Lazy<string> _toolTip;
        private readonly Lazy<string> _displayValue;
        
        public Enum EnumValue { get; }

        public string DisplayValue => _displayValue.Value;

        public string ToolTip => _toolTip.Value;

        public ImageSource PreviewImage => _previewImage.Value;

        public bool IsSelected 
        {
            get => Get<bool>();
            set => SetNotify(value); 
        }
                
        public static List<EnumViewModel> GetValues<T>()
            where T : Enum =>
            Enum.GetValues(typeof(T))
                .OfType<T>()
                .Select(x => new EnumViewModel(x, null))
                .ToList();            
    }    
}
