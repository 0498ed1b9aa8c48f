/*
 * Code-behind for the add-in window. It builds the XAML content, makes the window a fixed-size,
 * content-sized tool window centred on screen and owned by Revit's main window, and closes it on
 * Escape.
 */
using Autodesk.Windows;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using Window = System.Windows.Window;
using zalrator.Revit.UI;

namespace zalrator.SuperDimension.Views
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : Window
    {
        /// <summary>
        /// MainView
        /// </summary>
        public MainView()
        {
            InitializeComponent();
            InitializeWindow();
            Icon = BitmapExtension.GetBitmapSource("Resources/zalrator.ico");
            // PreviewKeyDown tunnels down from the window first, so Escape closes it even when a
            // child control has focus.
            this.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.Escape)
                    this.Close();
            };
        }

        private void InitializeWindow()
        {
            this.SizeToContent = SizeToContent.WidthAndHeight;
            this.ShowInTaskbar = false;
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            var wih = new WindowInteropHelper(this);
            // Owning the window from Revit's main handle keeps it above Revit and hides it when
            // Revit is minimized.
            wih.Owner = ComponentManager.ApplicationWindow;
        }
    }
}
