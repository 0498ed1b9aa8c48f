/*
 * View model behind the dimension window; a static ViewModel field holds a shared instance. Show
 * builds a window when none is open, binds it to this object and loads the document's dimension
 * types into DimensionItems, sorted by name, with the first one selected. The horizontal and
 * vertical commands pass the chosen type to RevitTaskDimension and then run the placement, closing
 * the window when it reports false. The window field is cleared on close, which is how Show knows
 * to build a new window next time.
 */
using zalrator.SuperDimension.Controllers;
using zalrator.Revit.Mvvm;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Window = System.Windows.Window;
using zalrator.Revit.Async;
using System.Collections.ObjectModel;
using zalrator.SuperDimension.Models;
using zalrator.Revit.UI;
using zalrator.SuperDimension.Views;
using System.Windows.Media.Imaging;

namespace zalrator.SuperDimension.ViewModels
{
    /// <summary>
    /// Class MainViewModel
    /// </summary>
    public class MainViewModel : ObservableObject
    {
        #region Variables
        /// <summary>
        /// Set to the first loaded item by Initialize; DimensionSelected exposes it read-only.
        /// </summary>
        private DimensionTypeModel DimensionTypeModelSelected;
        #endregion

        /// <summary>
        /// Property DimensionSelected
        /// </summary>
        public DimensionTypeModel DimensionSelected { get => DimensionTypeModelSelected; }
        /// <summary>
        /// Command Vertical
        /// </summary>
        public IAsyncRelayCommand CommandVertical => new AsyncRelayCommand<DimensionTypeModel>(ExecuteVertical);
        /// <summary>
        /// Command Horizontal
        /// </summary>
        public IAsyncRelayCommand CommandHorizontal => new AsyncRelayCommand<DimensionTypeModel>(ExecuteHorizontal);
        /// <summary>
        /// Property Icon
        /// </summary>
        public BitmapSource IconHorizontal { get; } = BitmapExtension.GetBitmapSource("Resources/Icons/dimension-horizontal.tiff");
        /// <summary>
        /// Property Icon
        /// </summary>
        public BitmapSource IconVertical { get; } = BitmapExtension.GetBitmapSource("Resources/Icons/dimension-vertical.tiff");
        /// <summary>
        /// Property DimensionItems
        /// </summary>
        public ObservableCollection<DimensionTypeModel> DimensionItems { get; }
        = new ObservableCollection<DimensionTypeModel>();
        /// <summary>
        /// Store WindowLocation
        /// </summary>
        WindowLocation WindowLocation = new WindowLocation();

        #region Title
        /// <summary>
        /// Read once, when the view model is constructed.
        /// </summary>
        private string _Title = Api.AppVersion;
        /// <summary>
        /// Property Title
        /// </summary>
        public string Title => _Title;
        #endregion

        #region Window
        private MainView _Window;
        /// <summary>
        /// Property Window
        /// </summary>
        public MainView Window => _Window;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor MainViewModel
        /// </summary>
        public MainViewModel()
        {
        }
        #endregion

        #region ShowWindow
        /// <summary>
        /// ShowWindow
        /// </summary>
        public void Show()
        {
            try
            {
                // Only one window exists at a time; a second Show just brings the open one
                // forward.
                if (_Window == null)
                {
                    _Window = new MainView();
                    // Hooked before the window is shown, and WindowLocation belongs to this view
                    // model, so the position remembered from the last close is applied on this
                    // opening.
                    this.WindowLocation.Record(_Window);
                    _Window.DataContext = this;
                    _Window.Closed += (s, e) =>
                    {
                        _Window = null;
                    };
                    // Not awaited: the window shows at once and DimensionItems fills when the type
                    // query completes.
                    Initialize();
                }
            }
            catch(Exception ex)
            {
                System.Console.WriteLine(ex);
            }
            // Null-conditional calls make these a no-op when construction failed before _Window
            // was assigned.
            _Window?.Show();
            _Window?.Activate();
        }

        /// <summary>
        /// Close the window
        /// </summary>
        public void Close()
        {
            _Window?.Close();
        }
        #endregion

        private async void Window_SourceInitialized(object sender, EventArgs e)
        {
            await Initialize();
        }

        /// <summary>
        /// Initialize
        /// </summary>
        public async Task Initialize()
        {
            // With no window there is nothing to fill, so the call returns early.
            if (_Window == null)
                return;

            var dimensionTypes = await RevitTaskDimension.SelectDimensionTypes();

            // Clearing first keeps repeated calls from duplicating entries.
            DimensionItems.Clear();
            foreach (var dimension in dimensionTypes)
            {
                DimensionItems.Add(new DimensionTypeModel(dimension));
            }
            // Resolves to MvvmExtension.OrderBy, whose ObservableCollection parameter is more
            // specific than LINQ's IEnumerable one, so the list is reordered in place. Example:
            // types named "B" then "A" end up as A, B, making A the default selection.
            DimensionItems.OrderBy(dimension => dimension.Name);
            DimensionTypeModelSelected = DimensionItems.FirstOrDefault();

            // With no dimension types there is nothing to pick, so the window closes.
            if(DimensionItems.Count == 0)
            {
                Close();
            }
        }

        private async Task ExecuteHorizontal(DimensionTypeModel dimensionTypeModel)
        {
            await Task.Delay(5);
            RevitTaskDimension.SetDimensionType(dimensionTypeModel);
            // A false result from the placement closes the window; true leaves it open for another
            // dimension.
            if (!await RevitTaskDimension.ExecuteHorizontal())
            {
                this.Window?.Close();
            }
        }

        private async Task ExecuteVertical(DimensionTypeModel dimensionTypeModel)
        {
            await Task.Delay(5);
            RevitTaskDimension.SetDimensionType(dimensionTypeModel);
            // Same order as the horizontal path, but for vertical placement.
            if (!await RevitTaskDimension.ExecuteVertical())
            {
                this.Window?.Close();
            }
        }

        /// <summary>
        /// Store ViewModel 
        /// </summary>
        public static MainViewModel ViewModel = new MainViewModel();
    }
}
