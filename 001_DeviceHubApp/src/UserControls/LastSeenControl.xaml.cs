/*
 * Shows where and when an accessory was last seen, built from a LastSeenInformation model that is
 * set through a dependency property. When that property changes, the change callback moves the
 * model's PropertyChanged subscription from the old model to the new one. It then fills NearText
 * from the address and the converted disconnect time, and AccessoryName from the name. Later
 * Address changes on the model rebuild NearText through the subscribed handler. Both text
 * properties notify through OnPropertyChanged, and Cleanup detaches the model handler when the
 * control is discarded.
 */
using System;
using System.Text;
using System.ComponentModel;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Common.Converters;
using Common.Models;
using Common.Utils;

namespace DeviceHub.App.UserControls
{
    public sealed partial class LastSeenControl : UserControl, INotifyPropertyChanged
    {
        #region fields
        string _nearText;
        string _accessoryName;
        /// <summary>
        /// A single converter instance serves every LastSeenControl, both from the static change
        /// callback and from the instance handler.
        /// </summary>
        static readonly LastSeenTimeConverter LastSeenTimeConverter = new LastSeenTimeConverter();

        #endregion

        #region DependentyPropeties

        public global::Common.Models.LastSeenInformation LastSeenInformation
        {
            get
            {
                return (global::Common.Models.LastSeenInformation)GetValue(LastSeenInformationProperty);
            }
            set
            {
                this.SetValue(LastSeenInformationProperty, value);
            }
        }


        /// <summary>
        /// The default is null, so the callback first does work when a non-null model is assigned.
        /// </summary>
        public static readonly DependencyProperty LastSeenInformationProperty = DependencyProperty.Register("LastSeenInformation", typeof(global::Common.Models.LastSeenInformation), 
            typeof(LastSeenControl), new PropertyMetadata(null, LastSeenInfoChanged));

        static void LastSeenInfoChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LastSeenControl control = d as LastSeenControl;
            global::Common.Models.LastSeenInformation lsi = e.NewValue as global::Common.Models.LastSeenInformation;

            if (control == null)
                return;

            // Unhooking the previous model first stops a replaced model from still rewriting this
            // control's NearText.
            global::Common.Models.LastSeenInformation oldLsi = e.OldValue as global::Common.Models.LastSeenInformation;
            if (oldLsi != null)
                oldLsi.PropertyChanged -= control.LastSeenInformation_PropertyChanged;

            if (lsi != null)
            {
                control.LastSeenInformation = lsi;
                control.Subscribe();

                // With no address, NearText is the time text alone; otherwise it is the address, a
                // comma and a space, then the time text.
                if (string.IsNullOrEmpty(lsi.Address))
                {
                    control.NearText = string.Format("{0}", LastSeenTimeConverter.Convert(lsi.DisconnectTimeStampUtc, typeof(string), null, "todo"));
                }
              
                else
                {
                    control.NearText = string.Format("{0}, {1}", lsi.Address, LastSeenTimeConverter.Convert(lsi.DisconnectTimeStampUtc, typeof(string), null, "todo"));
                }
                
                control.AccessoryName = lsi.Name;
            }
        }
    
        void Subscribe()
        {
            // Called only after LastSeenInformation holds the new non-null model, so the handler
            // is attached to that model.
            LastSeenInformation.PropertyChanged  += LastSeenInformation_PropertyChanged;
        }

        void LastSeenInformation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            global::Common.Models.LastSeenInformation lsi = sender as global::Common.Models.LastSeenInformation;

            // Only Address changes are handled here; changes to DisconnectTimeStampUtc or Name
            // leave NearText and AccessoryName as they were.
            if (e.PropertyName == "Address")
            {
                NearText = string.Format("{0}, {1}", lsi.Address, LastSeenTimeConverter.Convert(lsi.DisconnectTimeStampUtc, typeof(string), null, "todo"));
            }
        }
        
        #endregion

        #region properties

        public string AccessoryName
        {
            get
            {
                return _accessoryName;
            }
            set
            {
                _accessoryName = value;
                OnPropertyChanged(nameof(AccessoryName));
            }
        }

        #endregion

        #region lifetime

        public LastSeenControl()
        {
            this.InitializeComponent();
        }

        public void Cleanup()
        {
            // The model's event keeps a reference to this control until this handler is removed.
            if (LastSeenInformation != null)
                LastSeenInformation.PropertyChanged -= LastSeenInformation_PropertyChanged;
        }
        #endregion

        #region properties

        public string NearText
        {
            get
            {
                return _nearText;
            }
            set
            {
                _nearText = value;
                OnPropertyChanged(nameof(NearText));
            }
        }
        
        
        #endregion

        #region INotifyPropertyChanged

        private void OnPropertyChanged(
           [System.Runtime.CompilerServices.CallerMemberName]
           string propertyName = null)
        {
            // No notification is raised at all while running in a background task, so bound UI is
            // not updated from there.
            if (Helper.IsBackgroundTask)
                return;

            // Copying the delegate to a local means a subscriber removed between the null check
            // and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                Execute.OnUiThread(() => handler(this, new PropertyChangedEventArgs(propertyName)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
