/*
 * A card control that shows one kind of value card. It picks its header text and background image
 * from CardType and Mode, and in Use mode it fills UseGrid with a matching child control. Callers
 * pass delegates in through dependency properties. The change callbacks copy them into plain
 * Action properties, which the tap and button handlers invoke and which the child controls built
 * by ValueCardTypeChanged receive. Those children take ActionButtonClickedAction and
 * CompletedAction at the moment the card type changes, so the delegates and Mode must be set
 * before ValueCardTypeProperty for the children to get them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Windows.Foundation;
using Windows.UI.Xaml.Controls;
using Common.Models;
using Windows.UI.Xaml.Media.Imaging;
using System.Runtime.CompilerServices;
using Common;
using Windows.UI.Xaml;
using Common.Utils;
using Windows.UI.Xaml.Media;
using Windows.Storage;
using Windows.UI.Xaml.Input;
using DeviceHub.App.UserControls.ValueCards;

namespace DeviceHub.App.UserControls.ValueCards
{
    public sealed partial class ValueCard : UserControl
    {
        /// <summary>
        /// Registered under the name RightButtonClickedAction. Its change callback writes the new
        /// value back through the RightButtonClickedAction wrapper, which stores it in this same
        /// property; setting an equal value does not raise the callback again.
        /// </summary>
        public static readonly DependencyProperty RightButtonClicked =
            DependencyProperty.Register("RightButtonClickedAction", typeof(Action), typeof(ValueCard),
                new PropertyMetadata(null, RightButtonChanged));

        /// <summary>
        /// Copies the delegate set through ActionProperty into ActionButtonClickedAction.
        /// UIElement_OnTapped invokes that plain property, and ValueCardTypeChanged hands it to
        /// Find and Ifttt children. d is cast without a null check, so the owner is taken to be a
        /// ValueCard.
        /// </summary>
        private static void ActionButtonChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var card = d as ValueCard;
            card.ActionButtonClickedAction = (Action)e.NewValue;
        }

        public static readonly DependencyProperty ActionProperty =
            DependencyProperty.Register("ActionButtonProperty", typeof(Action), typeof(ValueCard),
                new PropertyMetadata(null, ActionButtonChanged));

        /// <summary>
        /// Mirrors Completed into CompletedAction, which reaches only a Find child created after
        /// this callback runs.
        /// </summary>
        private static void CompletedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var card = d as ValueCard;
            card.CompletedAction = (Action)e.NewValue;
        }

        public static readonly DependencyProperty CompletedProperty =
            DependencyProperty.Register("Completed", typeof(Action), typeof(ValueCard),
                new PropertyMetadata(null, CompletedPropertyChanged));

        /// <summary>
        /// Defaults to Visible; the callback assigns the new value back to the wrapper only when
        /// the two differ.
        /// </summary>
        public static readonly DependencyProperty ButtonVisibilityProperty =
            DependencyProperty.Register("ButtonVisibility", typeof(Visibility), typeof(ValueCard),
                new PropertyMetadata(Visibility.Visible, ButtonVisibilityPropertyChanged));

        /// <summary>
        /// The default is default(ValueCardType); setting the property to that same value fires no
        /// callback, so no child control is built for it.
        /// </summary>
        public static readonly DependencyProperty ValueCardTypePropertyProperty =
            DependencyProperty.Register("ValueCardTypeProperty", typeof(ValueCardType), typeof(ValueCard),
                new PropertyMetadata(default(ValueCardType), ValueCardTypeChanged));

        /// <summary>
        /// Defaults to Select, so a card shows configuration text and builds no child control until
        /// Mode is set to Use.
        /// </summary>
        public static readonly DependencyProperty ModeProperty = DependencyProperty.Register("Mode", typeof(CardMode),
            typeof(InviteToCharge), new PropertyMetadata(CardMode.Select));

        /// <summary>
        /// Shared by all ValueCard instances; Geofence, Action and None reuse the same
        /// customization image. BackgroundImage indexes this directly, so a card type with no entry
        /// throws KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<ValueCardType, BitmapImage> BackgroundImages =
            new Dictionary<ValueCardType, BitmapImage>
            {
                { ValueCardType.Charge, new BitmapImage(new Uri(@"ms-appx:///../CommonUserControls/Assets/invite1.png")) },
                {
                    ValueCardType.CheckIn,
                    new BitmapImage(new Uri(@"ms-appx:///../CommonUserControls/Assets/stay_in_touch1.png"))
                },
                { ValueCardType.FindMyStuff, new BitmapImage(new Uri(@"ms-appx:///../CommonUserControls/Assets/find1.png")) },
                {
                    ValueCardType.Geofence,
                    new BitmapImage(new Uri(@"ms-appx:///../CommonUserControls/Assets/ValueCard_Customization.png"))
                },
                {
                    ValueCardType.Action,
                    new BitmapImage(new Uri(@"ms-appx:///../CommonUserControls/Assets/ValueCard_Customization.png"))
                },
                {
                    ValueCardType.None,
                    new BitmapImage(new Uri(@"ms-appx:///../CommonUserControls/Assets/ValueCard_Customization.png"))
                }
            };

        public Action ActionButtonClickedAction { get; set; }

        public Action CompletedAction { get; set; }

        public Action RightButtonClickedAction
        {
            get { return (Action)GetValue(RightButtonClicked); }
            set { SetValue(RightButtonClicked, value); }
        }

        public Action ActionButtonProperty
        {
            get { return (Action)GetValue(ActionProperty); }
            set { SetValue(ActionProperty, value); }
        }

        public Action Completed
        {
            get { return (Action)GetValue(CompletedProperty); }
            set { SetValue(CompletedProperty, value); }
        }

        public Visibility ButtonVisibility
        {
            get { return (Visibility)GetValue(ButtonVisibilityProperty); }
            set { SetValue(ButtonVisibilityProperty, value); }
        }

        private static void ButtonVisibilityPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var card = d as ValueCard;
            if (card == null) return;
            if (card.ButtonVisibility != (Visibility)e.NewValue)
            {
                card.ButtonVisibility = (Visibility)e.NewValue;
            }
        }

        private static void RightButtonChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var card = d as ValueCard;
            card.RightButtonClickedAction = (Action)e.NewValue;
        }

        /// <summary>
        /// Records the new type in CardType. In Use mode it then clears UseGrid and adds one child
        /// for Charge, FindMyStuff or Action, while CheckIn, Geofence and None leave the grid
        /// empty. In Select mode the grid is left untouched, and switching Mode later does not
        /// build the child by itself.
        /// </summary>
        private static void ValueCardTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var card = d as ValueCard;
            card.CardType = (ValueCardType)e.NewValue;
            if (card.Mode == CardMode.Use)
            {
                card.UseGrid.Children.Clear();
                switch (card.CardType)
                {
                    case ValueCardType.Charge:
                        InviteToCharge inviteToCharge = new InviteToCharge();
                        card.UseGrid.Children.Add(inviteToCharge);
                        break;

                    case ValueCardType.FindMyStuff:
                        // Find receives the delegates that are current at this moment; assigning
                        // new ones to the card afterwards does not reach this child.
                        Find findStuffCard = new Find
                        {
                            FindButtonClickedAction = card.ActionButtonClickedAction,
                            CompletedAction = card.CompletedAction
                        };

                        card.UseGrid.Children.Add(findStuffCard);
                        break;

                    case ValueCardType.Action:
                        Ifttt triggerCard = new Ifttt
                        {
                            FindButtonClickedAction = card.ActionButtonClickedAction
                        };

                        card.UseGrid.Children.Add(triggerCard);
                        break;
                }
            }
        }

        /// <summary>
        /// The setter also writes CardType directly, because the change callback does not fire when
        /// the value equals the current one. Bindings set the dependency property through SetValue
        /// and bypass this setter, so for them only the callback updates CardType.
        /// </summary>
        public ValueCardType ValueCardTypeProperty
        {
            get { return (ValueCardType)GetValue(ValueCardTypePropertyProperty); }
            set
            {
                SetValue(ValueCardTypePropertyProperty, value);
                CardType = value;
            }
        }

        public CardMode Mode
        {
            get { return (CardMode)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }

        public ValueCard()
        {
            this.InitializeComponent();
        }

        private void OnLeftButtonClick(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
        }

        /// <summary>
        /// With no delegate assigned the click does nothing.
        /// </summary>
        private void OnRightButtonClick(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            Action action = RightButtonClickedAction;
            if (action != null) RightButtonClickedAction();
        }

        /// <summary>
        /// A plain property, not a dependency property: HeaderText and BackgroundImage read it on
        /// every get, and nothing raises a change notification when it changes.
        /// </summary>
        public ValueCardType CardType { get; set; }

        public bool IsUseMode
        {
            get { return Mode == CardMode.Use; }
        }

        public bool IsSelectMode
        {
            get { return Mode == CardMode.Select; }
        }

        /// <summary>
        /// Picks a string from CardType and Mode. For example, FindMyStuff in Use mode returns the
        /// localized connected text. Types not listed, such as None, return an empty string.
        /// </summary>
        public string HeaderText
        {
            get
            {
                switch (CardType)
                {
                    case ValueCardType.Charge:
                        return IsUseMode ? "Your phone is being charged." : "The charger shows you a breathing light when it’s time to charge your phone.";
                        
                    case ValueCardType.CheckIn:
                        return IsUseMode ? "There are new notifications from your friends." : "Stay In Touch with People.";
                        
                    case ValueCardType.FindMyStuff:
                        return IsUseMode
                            ? LocalizationManager.GetString("NLNokiaDeviceHubValueCardFindMyStuffConnectedText")
                            : LocalizationManager.GetString("NLNokiaDeviceHubValueCardFindMyStuffConfigureText");

                    case ValueCardType.Action:
                        return IsUseMode ? "I trigger Ifttt when you press me." : "I trigger IFTTT when you press my button.";

                    case ValueCardType.Geofence:
                        return IsUseMode ? "There are notifications from your VIP contacts" : "I blink based on your custom settings below.";
                        
                    default: return "";
                }
            }
        }

        public ImageSource BackgroundImage
        {
            get
            {
                return BackgroundImages[CardType];
            }
        }

        public string RightButtonText
        {
            get
            {
                // Returns the enum member name of Mode, so CardMode.Select yields "Select" and
                // CardMode.Use yields "Use".
                return Enum.GetName(typeof(CardMode), Mode);
            }
        }

        /// <summary>
        /// Tap handler that invokes ActionButtonClickedAction, filled by ActionButtonChanged, when
        /// one is set.
        /// </summary>
        private void UIElement_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            Action action = ActionButtonClickedAction;
            if (action != null) ActionButtonClickedAction();
        }
    }
}
