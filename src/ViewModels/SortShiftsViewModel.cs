/*
 * Holds the chosen sort key and page type for a shift-sorting chooser. Setting SortShiftsBy also
 * signals all three background colors so bound buttons recolor, and setting ShiftsPageType
 * refreshes whether location sorting shows.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using NorneLin.Models;

namespace NorneLin.ViewModels
{
    public partial class SortShiftsViewModel : BaseViewModel
    {
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(BackgroundColorSortByDate))]
        [NotifyPropertyChangedFor(nameof(BackgroundColorSortByJob))]
        [NotifyPropertyChangedFor(nameof(BackgroundColorSortByLocation))]
        SortShiftsBy sortShiftsBy;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(ShowSortByLocation))]
        ShiftsPageType shiftsPageType;

        public string CancelLabel => "Close";

        public string SortByDateLabel => "Date";
        public string SortByJobLabel => "Job name";
        public string SortByLocationLabel => "Location name";

        /// <summary>
        /// Location sorting is hidden only on the MyShifts page.
        /// </summary>
        public bool ShowSortByLocation => ShiftsPageType != ShiftsPageType.MyShifts;

        /// <summary>
        /// Both colors are read from application resources once, when the view model is built.
        /// </summary>
        Color SelectedColor = (Color)Application.Current.Resources["Primary"];
        Color UnselectedColor = (Color)Application.Current.Resources["Secondary"];

        /// <summary>
        /// Only the active key's property returns SelectedColor; with SortShiftsBy = Job, just the
        /// job button gets Primary.
        /// </summary>
        public Color BackgroundColorSortByDate => SortShiftsBy switch
        {
            SortShiftsBy.Date => SelectedColor,
            _ => UnselectedColor
        };

        public Color BackgroundColorSortByJob => SortShiftsBy switch
        {
            SortShiftsBy.Job => SelectedColor,
            _ => UnselectedColor
        };

        public Color BackgroundColorSortByLocation => SortShiftsBy switch
        {
            SortShiftsBy.Location => SelectedColor,
            _ => UnselectedColor
        };

        public SortShiftsViewModel()
        {
        }
    }
}
