// Stand-in for the Xamarin.Forms Android resources provider (ISystemResourcesProvider, registered
// by Forms.Init on Android): the Device.Styles text styles, with the sizes of Android's text
// appearances.
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Stubs
{
    /// <summary>
    /// Builds a new resource dictionary on each call, mapping each Device.Styles key to a Label
    /// style that sets just the font size and no font attributes.
    /// </summary>
    internal sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            return new ResourceDictionary
            {
                { Device.Styles.TitleStyleKey, LabelStyle(22, FontAttributes.None) },
                { Device.Styles.SubtitleStyleKey, LabelStyle(18, FontAttributes.None) },
                { Device.Styles.BodyStyleKey, LabelStyle(14, FontAttributes.None) },
                { Device.Styles.CaptionStyleKey, LabelStyle(12, FontAttributes.None) },
                { Device.Styles.ListItemTextStyleKey, LabelStyle(18, FontAttributes.None) },
                { Device.Styles.ListItemDetailTextStyleKey, LabelStyle(14, FontAttributes.None) }
            };
        }

        private static Style LabelStyle(double fontSize, FontAttributes attributes)
        {
            return new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = fontSize },
                    new Setter { Property = Label.FontAttributesProperty, Value = attributes }
                }
            };
        }
    }
}
