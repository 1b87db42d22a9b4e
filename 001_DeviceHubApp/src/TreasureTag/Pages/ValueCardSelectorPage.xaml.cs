using System;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;
using Common.Models;
using Common.TreasureTag;
using Common.Utils;
using DeviceHub.App.Common;

namespace DeviceHub.App.TreasureTag.Pages
{
    /// <summary>
    /// A page that provides a value card selector
    /// </summary>
    public sealed partial class ValueCardSelectorPage
    {
        /// <summary>
        /// Created once in the constructor and handed the page, so its load and save state events
        /// and the navigation overrides all go through this one instance.
        /// </summary>
        private readonly NavigationHelper navigationHelper;
        private readonly ObservableDictionary defaultViewModel = new ObservableDictionary();

        public ValueCardSelectorPage()
        {
            InitializeComponent();

            // The handler is attached before the supported cards and the initial selection are
            // set; if setting SelectedType raises SelectionChanged, the page would return at once
            // with that default.
            ValueCardSelector.SelectionChanged += Selector_SelectionChanged;
            // Only these two card types are offered, and TagFinder is the preselected one.
            ValueCardSelector.SupportedValueCards = new[] { ValueCardType.TagFinder, ValueCardType.TagReminder };
            ValueCardSelector.SelectedType = ValueCardType.TagFinder;

            this.navigationHelper = new NavigationHelper(this);
            this.navigationHelper.LoadState += this.NavigationHelper_LoadState;
            this.navigationHelper.SaveState += this.NavigationHelper_SaveState;
        }

        /// <summary>
        /// Gets the NavigationHelper used to aid in navigation and process lifetime management.
        /// </summary>
        public NavigationHelper NavigationHelper
        {
            get { return this.navigationHelper; }
        }

        /// <summary>
        /// Gets the view model for this <see cref="Page"/>.
        /// This can be changed to a strongly typed view model.
        /// </summary>
        public ObservableDictionary DefaultViewModel
        {
            get { return this.defaultViewModel; }
        }

        /// <summary>
        /// Any selection ends the page: the result goes into Helper.PageReturnValue for the caller
        /// and the page navigates back.
        /// </summary>
        private void Selector_SelectionChanged(object sender, EventArgs e)
        {
            // Detached first so that a second SelectionChanged raised before GoBack finishes
            // cannot overwrite the return value or call GoBack a second time.
            ValueCardSelector.SelectionChanged -= Selector_SelectionChanged;
            // ResultType is read after the handler is detached, so the caller sees the card chosen
            // in this event.
            Helper.PageReturnValue = ValueCardSelector.ResultType;
            Frame.GoBack();
        }

        #region NavigationHelper registration

        /// <summary>
        /// The methods provided in this section are simply used to allow
        /// NavigationHelper to respond to the page's navigation methods.
        /// <para>
        /// Page specific logic should be placed in event handlers for the  
        /// <see cref="NavigationHelper.LoadState"/>
        /// and <see cref="NavigationHelper.SaveState"/>.
        /// The navigation parameter is available in the LoadState method 
        /// in addition to page state preserved during an earlier session.
        /// </para>
        /// </summary>
        /// <param name="e">Provides data for navigation methods and event
        /// handlers that cannot cancel the navigation request.</param>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedTo(e);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedFrom(e);
        }

        /// <summary>
        /// No page state is restored; every visit starts from the selection set in the constructor.
        /// </summary>
        private void NavigationHelper_LoadState(object sender, LoadStateEventArgs e)
        {
        }

        private void NavigationHelper_SaveState(object sender, SaveStateEventArgs e)
        {
        }
        #endregion



    }
}
