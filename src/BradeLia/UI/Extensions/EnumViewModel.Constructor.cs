using System;
using System.Windows.Media;
using BradeLia.Common.Attributes;
using BradeLia.Net.Extensions.Primitives;

namespace BradeLia.UI.Extensions
{
    public partial class EnumViewModel
    {
        /// <summary>
        /// Shows enumValue by its description, with its [ToolTip] and its preview image: the one
        /// previewImage gives, else the one its [EmbeddedResourceImage] names.
        /// </summary>
        public EnumViewModel(Enum enumValue, Func<Enum, ImageSource> previewImage)
        {
            EnumValue = enumValue;
            _displayValue = new Lazy<string>(() => enumValue.GetDescription());
            _toolTip = new Lazy<string>(() => enumValue.GetAttribute<ToolTipAttribute, string>(x => x.ToolTip));
            _previewImage = new Lazy<ImageSource>(() => previewImage != null ? previewImage(enumValue) : enumValue.GetPreviewImage());
        }
    }
}
