/*
 * Links a page to its frame's saved session state and to the hardware back button. A page's own
 * OnNavigatedTo and OnNavigatedFrom overrides must forward to the methods of the same name here.
 * On arrival the helper subscribes to the back button, picks a state slot by the frame's
 * back-stack depth and raises LoadState. On departure it raises SaveState, stores what the
 * handlers put in the dictionary and unsubscribes. The slots are the per-frame dictionaries that
 * SuspensionManager keeps, so state outlives the page object.
 */
using System;
using System.Collections.Generic;
using Windows.Phone.UI.Input;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace DeviceHub.App.Common
{
    public delegate void LoadStateEventHandler(object sender, LoadStateEventArgs e);

    public delegate void SaveStateEventHandler(object sender, SaveStateEventArgs e);

    /// <summary>
    /// The page helper every page uses: hands a page its navigation parameter and the state it saved
    /// when it was last left (LoadState/SaveState), and takes the hardware back button back through the
    /// page's frame while the page is shown.
    /// </summary>
    public class NavigationHelper
    {
        private readonly Page _page;
        /// <summary>
        /// Null until OnNavigatedTo has run, and OnNavigatedFrom stores nothing while it is null.
        /// </summary>
        private string _pageKey;

        public NavigationHelper(Page page)
        {
            _page = page;
        }

        public event LoadStateEventHandler LoadState;

        public event SaveStateEventHandler SaveState;

        public bool CanGoBack()
        {
            // A page that is not yet in a frame has a null Frame, which gives false here rather
            // than an exception.
            return _page.Frame != null && _page.Frame.CanGoBack;
        }

        public void GoBack()
        {
            if (CanGoBack())
            {
                _page.Frame.GoBack();
            }
        }

        private void OnBackPressed(object sender, BackPressedEventArgs e)
        {
            if (CanGoBack())
            {
                // Handled is set only when there is a page to go back to, so on the first page the
                // press stays unhandled and the platform's own back action applies.
                e.Handled = true;
                GoBack();
            }
        }

        /// <summary>
        /// A new navigation drops the state of the pages that were ahead of this one; going back
        /// gives the page the state it saved.
        /// </summary>
        public void OnNavigatedTo(NavigationEventArgs e)
        {
            // Each call adds one subscription, so it must be paired with the removal in
            // OnNavigatedFrom.
            HardwareButtons.BackPressed += OnBackPressed;

            var frameState = SuspensionManager.SessionStateForFrame(_page.Frame);
            // With two pages in the back stack the key is Page-2, and without a frame it is
            // Page-0.
            _pageKey = "Page-" + (_page.Frame == null ? 0 : _page.Frame.BackStackDepth);

            if (e.NavigationMode == NavigationMode.New)
            {
                var nextPageIndex = _page.Frame == null ? 0 : _page.Frame.BackStackDepth;
                // The slots from this depth up belonged to pages of a forward history that a new
                // navigation discards. Removal walks Page-2, Page-3 and so on, and stops at the
                // first key that is missing.
                while (frameState.Remove("Page-" + nextPageIndex))
                {
                    nextPageIndex++;
                }

                var handler = LoadState;
                if (handler != null)
                {
                    handler(this, new LoadStateEventArgs(e.Parameter, null));
                }
            }
            else
            {
                object pageState;
                frameState.TryGetValue(_pageKey, out pageState);
                var handler = LoadState;
                if (handler != null)
                {
                    // Without a slot for this depth, pageState stays null and the page gets no
                    // state.
                    handler(this, new LoadStateEventArgs(e.Parameter, (Dictionary<string, object>)pageState));
                }
            }
        }

        public void OnNavigatedFrom(NavigationEventArgs e)
        {
            HardwareButtons.BackPressed -= OnBackPressed;

            // Always a new dictionary, so what is stored replaces the state of the earlier visit
            // instead of adding to it.
            var pageState = new Dictionary<string, object>();
            var handler = SaveState;
            if (handler != null)
            {
                handler(this, new SaveStateEventArgs(pageState));
            }

            if (_pageKey != null)
            {
                // With a null Frame, SessionStateForFrame hands back a dictionary it does not
                // keep, so this state is lost.
                SuspensionManager.SessionStateForFrame(_page.Frame)[_pageKey] = pageState;
            }
        }
    }

    public class LoadStateEventArgs : EventArgs
    {
        public LoadStateEventArgs(object navigationParameter, Dictionary<string, object> pageState)
        {
            NavigationParameter = navigationParameter;
            PageState = pageState;
        }

        public object NavigationParameter { get; private set; }

        /// <summary>
        /// Null on a new navigation or when nothing was saved for this depth.
        /// </summary>
        public Dictionary<string, object> PageState { get; private set; }
    }

    public class SaveStateEventArgs : EventArgs
    {
        public SaveStateEventArgs(Dictionary<string, object> pageState)
        {
            PageState = pageState;
        }

        public Dictionary<string, object> PageState { get; private set; }
    }
}
