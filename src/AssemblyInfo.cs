using Xamarin.Forms;

[assembly: ExportFont("fa-solid-900.ttf", Alias = "FA-S")]
