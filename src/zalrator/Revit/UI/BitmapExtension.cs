/*
 * Loads an image that ships beside the add-in's assemblies, from its path relative to them.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace zalrator.Revit.UI
{
    /// <summary>
    /// BitmapExtension
    /// </summary>
    public static class BitmapExtension
    {
        /// <summary>GetBitmapSource</summary>
        public static BitmapSource GetBitmapSource(string path)
        {
            var location = Path.GetDirectoryName(typeof(BitmapExtension).Assembly.Location);
            return BitmapFrame.Create(new Uri(Path.Combine(location, path)));
        }
    }
}
