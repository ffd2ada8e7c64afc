// Stands in for the ExifLib library. The app imports the namespace ExifLib (SettingViewModel.cs,
// PictureViewer.xaml.cs) but calls none of its members; a namespace is visible to another assembly
// only through a type in it, so this one internal type is all there is.
namespace ExifLib
{
    internal static class ExifLibNamespace
    {
    }
}
