/*
 * Holds the bindable state of one tag icon choice: an integer index picks a pair of packaged image
 * URIs, and a selection flag drives a background brush and an opacity. Setting Index fills both
 * image paths through GetTagIconPath, and setting IsSelected recomputes BackgroundColor and
 * Opacity, so callers normally set only those two and the rest follow. Every change is announced
 * through OnPropertyChanged from the base class so bound views refresh.
 */
using Windows.UI;
using Windows.UI.Xaml.Media;

namespace Common.TreasureTag
{
    public class TagIconData : global::Utils.NotifyPropertyChanged
    {
        /// <summary>
        /// Gray marks an unselected icon and LightGray a selected one; a new brush is built from
        /// these on each IsSelected assignment.
        /// </summary>
        readonly Color _unselectedBgColor = Colors.Gray;
        readonly Color _selectedBgColor = Colors.LightGray;

        /// <summary>
        /// The float literal 1.0f widens to exactly 1.0, so a selected icon is fully opaque.
        /// </summary>
        private const double _selectedOpacity = 1.0f;
        private const double _unselectedOpacity = 0.4;

        private int _index;
        private string _imagePath;
        private string _darkImagePath;
        private bool _isSelected;
        private SolidColorBrush _backgroundColor;
        private double _opacity;

        public int Index
        {
            get { return _index; }
            set
            {
                _index = value;
                // The index is cast to TagIconType without a range check; a number with no
                // matching case makes both image paths string.Empty rather than throwing.
                ImagePath = GetTagIconPath((TagIconType)value);
                DarkImagePath = GetTagIconPath((TagIconType)value, true);
                // Index notifies on every assignment, even with an unchanged value, unlike
                // ImagePath which notifies only on a real change.
                OnPropertyChanged(nameof(Index));
            }
        }

        public string ImagePath
        {
            get { return _imagePath; }
            set
            {
                if (_imagePath != value)
                {
                    _imagePath = value;
                    OnPropertyChanged(nameof(ImagePath));
                }
            }
        }

        public string DarkImagePath
        {
            get { return _darkImagePath; }
            set
            {
                // No equality check here, so every assignment raises a notification.
                _darkImagePath = value;
                OnPropertyChanged(nameof(DarkImagePath));
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                // A fresh brush is created each time, and SolidColorBrush compares by reference,
                // so BackgroundColor always sees a different instance and notifies even when the
                // selection state is unchanged.
                BackgroundColor = value ? new SolidColorBrush(_selectedBgColor) : new SolidColorBrush(_unselectedBgColor);
                // Selected gives 1.0 and unselected 0.4; the Opacity setter notifies only when
                // this value actually switches.
                Opacity = value ? _selectedOpacity : _unselectedOpacity;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public SolidColorBrush BackgroundColor
        {
            get { return _backgroundColor; }
            set
            {
                if (_backgroundColor != value)
                {
                    _backgroundColor = value;
                    OnPropertyChanged(nameof(BackgroundColor));
                }
            }
        }

        public double Opacity
        {
            get { return _opacity; }
            set
            {
                // Exact comparison is enough for the two constants IsSelected assigns.
                if (_opacity != value)
                {
                    _opacity = value;
                    OnPropertyChanged(nameof(Opacity));
                }
            }
        }

        /// <summary>
        /// isDark chooses the second URI of each pair; for example, Star with isDark true gives the
        /// UseFindConfigure image and with false the plain TreasureTag image.
        /// </summary>
        public static string GetTagIconPath(TagIconType tagIconType,bool isDark = false)
        {
            switch (tagIconType)
            {
                case TagIconType.Default:
                    return isDark ? "ms-appx:///Assets/VisualAssets/Ic_TreasureTagDefault.png" : "ms-appx:///Assets/VisualAssets/Ic_TreasureTag_Default.png";
                case TagIconType.Star:
                    return isDark ? "ms-appx:///Assets/VisualAssets/Ic_UseFindConfigure_TreasureTag_Star.png" : "ms-appx:///Assets/VisualAssets/Ic_TreasureTag_Star.png";
                case TagIconType.Heart:
                    return isDark ? "ms-appx:///Assets/VisualAssets/Ic_UseFindConfigure_TreasureTag_Heart.png" : "ms-appx:///Assets/VisualAssets/Ic_TreasureTag_Heart.png";
                case TagIconType.Keys:
                    return isDark ? "ms-appx:///Assets/VisualAssets/Ic_UseFindConfigure_TreasureTag_Keys.png" : "ms-appx:///Assets/VisualAssets/Ic_TreasureTag_Keys.png";
                case TagIconType.Wallet:
                    return isDark ? "ms-appx:///Assets/VisualAssets/Ic_UseFindConfigure_TreasureTag_Wallet.png" : "ms-appx:///Assets/VisualAssets/Ic_TreasureTag_Wallet.png";
                case TagIconType.Suitcase:
                    return isDark ? "ms-appx:///Assets/VisualAssets/Ic_UseFindConfigure_TreasureTag_Suitcase.png" : "ms-appx:///Assets/VisualAssets/Ic_TreasureTag_Suitcase.png";
                case TagIconType.Backpack:
                    return isDark ? "ms-appx:///Assets/VisualAssets/Ic_UseFindConfigure_TreasureTag_Backpack.png" : "ms-appx:///Assets/VisualAssets/Ic_TreasureTag_Backpack.png";
                case TagIconType.Bag:
                    return isDark ? "ms-appx:///Assets/VisualAssets/Ic_UseFindConfigure_TreasureTag_Bag.png" : "ms-appx:///Assets/VisualAssets/Ic_TreasureTag_Bag.png";
                case TagIconType.Umbrella:
                    return isDark ? "ms-appx:///Assets/VisualAssets/Ic_UseFindConfigure_TreasureTag_Umbrella.png" : "ms-appx:///Assets/VisualAssets/Ic_TreasureTag_Umbrella.png";
                case TagIconType.Toy:
                    return isDark ? "ms-appx:///Assets/VisualAssets/Ic_UseFindConfigure_TreasureTag_Toy.png" : "ms-appx:///Assets/VisualAssets/Ic_TreasureTag_Toy.png";
                case TagIconType.Car:
                    return isDark ? "ms-appx:///Assets/VisualAssets/Ic_UseFindConfigure_TreasureTag_Car.png" : "ms-appx:///Assets/VisualAssets/Ic_TreasureTag_Car.png";
                case TagIconType.Bicycle:
                    return isDark ? "ms-appx:///Assets/VisualAssets/Ic_UseFindConfigure_TreasureTag_Bicycle.png" : "ms-appx:///Assets/VisualAssets/Ic_TreasureTag_Bicycle.png";
            }
            // Reached for any TagIconType value without a case above, so callers receive an empty
            // path instead of an exception.
            return string.Empty;
        }
    }
}
