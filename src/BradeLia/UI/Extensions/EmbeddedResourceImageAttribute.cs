/*
 * Links an enum value to a preview image. When the attribute is constructed, it turns the name of
 * a static EmbeddedResource property into that resource's name. GetPreviewImage later loads the
 * bitmap of the resource with that name.
 */
using BradeLia.Net.Extensions.Primitives;
using System;
using System.Reflection;
using System.Windows.Media;

namespace BradeLia.UI.Extensions
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class EmbeddedResourceImageAttribute : Attribute
    {
        public string PreviewImagePath { get; }
        public EmbeddedResourceImageAttribute(string propertyName)
        {
            // A name with no matching property leaves prop null, and construction throws.
            PropertyInfo prop = typeof(EmbeddedResource).GetProperty(propertyName);
            this.PreviewImagePath = (prop.GetValue(null) as EmbeddedResource).Name;
        }        
    }

    static class EmbeddedResourceImageAttributeExtensions
    {   
        public static ImageSource GetPreviewImage<T>(this T e)
            where T : IConvertible =>
            e.GetAttribute<EmbeddedResourceImageAttribute, ImageSource>(x =>
                EmbeddedResource.GetResourceByName(x.PreviewImagePath).BitmapImage);
    }
}
