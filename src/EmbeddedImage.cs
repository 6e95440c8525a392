using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IXLANO.GALTAZO.Scanner
{
    /// <summary>
    /// An image embedded in this assembly under ResourceId.
    /// </summary>
    [ContentProperty(nameof(ResourceId))]
    public class EmbeddedImage : IMarkupExtension
    {
        public string ResourceId { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider) => ImageSource.FromResource(ResourceId, typeof(EmbeddedImage).Assembly);
    }
}
