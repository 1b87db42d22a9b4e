using System;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;

namespace DeviceHub.App.UserControls.ValueCards
{
    /// <summary>
    /// The use-mode content of the Action card: a tap on it runs FindButtonClickedAction, as the
    /// Find card's button does.
    /// </summary>
    public sealed class Ifttt : UserControl
    {
        public Ifttt()
        {
            Tapped += OnTapped;
        }

        public Action FindButtonClickedAction { get; set; }

        private void OnTapped(object sender, TappedRoutedEventArgs e)
        {
            if (FindButtonClickedAction != null)
            {
                FindButtonClickedAction();
            }
        }
    }
}
