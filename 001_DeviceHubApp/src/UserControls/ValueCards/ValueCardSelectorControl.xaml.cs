/*
 * Offers a list of value cards to choose from and reports the choice. The constructor builds one
 * template model per card kind, and each model's SelectedAction sets ResultType, which in turn
 * raises SelectionChanged. SupportedValueCards copies the matching templates into the observable
 * ValueCards collection. SelectedType then flags the model of one kind as selected, so ValueCards
 * must be filled first for it to have any effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Storage;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Common.Models;
using Common.Utils;
using Windows.UI.Xaml.Navigation;
using System.Collections.ObjectModel;

namespace DeviceHub.App.UserControls.ValueCards
{
    public sealed partial class ValueCardSelectorControl : UserControl
    {
        private ValueCardType _resultType;
        private IList<ValueCardType> _supportedValueCards;
        private ValueCardType _selectedType;

        /// <summary>
        /// The collections are created before InitializeComponent, so markup that reads ValueCards
        /// while loading finds a non-null collection.
        /// </summary>
        public ValueCardSelectorControl()
        {
            this.ValueCards = new ObservableCollection<ValueCardModel>();
            this.ExistingValueCards = new List<ValueCardModel>
            {
                new ValueCardModel
                {
                    CardType = ValueCardType.Charge,
                    Mode = CardMode.Select,
                    SelectedAction = () => ResultType = ValueCardType.Charge
                },
                new ValueCardModel
                {
                    CardType = ValueCardType.CheckIn,
                    Mode = CardMode.Select,
                    SelectedAction = () => ResultType = ValueCardType.CheckIn
                },
                new ValueCardModel
                {
                    CardType = ValueCardType.FindMyStuff,
                    Mode = CardMode.Select,
                    SelectedAction = () => ResultType = ValueCardType.FindMyStuff
                },
                new ValueCardModel
                {
                    CardType = ValueCardType.Action,
                    Mode = CardMode.Select,
                    SelectedAction = () => ResultType = ValueCardType.Action
                },
                new ValueCardModel
                {
                    CardType = ValueCardType.Geofence,
                    Mode = CardMode.Select,
                    SelectedAction = () => ResultType = ValueCardType.Geofence
                },
            };
            
            this.InitializeComponent();
        }

        public ValueCardType SelectedType
        {
            get
            {
                return this._selectedType;
            }
            set
            {
                _selectedType = value;
                // Only models currently in ValueCards are updated. For example, with Charge and
                // Action listed, setting Action clears Charge's flag and sets Action's.
                foreach (var vm in this.ValueCards)
                {
                    vm.IsSelected = vm.CardType == value;
                }
            }
        }

        public ValueCardType ResultType
        {
            get
            {
                return this._resultType;
            }
            set
            {
                // SelectionChanged fires on every assignment, even when the type is unchanged, and
                // carries no data; handlers read ResultType.
                this._resultType = value;
                if (SelectionChanged != null)
                {
                    this.SelectionChanged(this, new EventArgs());
                }
            }
        }

        public IList<ValueCardType> SupportedValueCards
        {
            get
            {
                return _supportedValueCards;
            }
            set
            {
                _supportedValueCards = value;
                // The collection is cleared before the new list is walked, so a null list throws
                // on enumeration after the old cards are already gone. The order of value sets the
                // display order.
                this.ValueCards.Clear();
                foreach (ValueCardType valueCardType in value)
                {
                    try
                    {
                        // FirstOrDefault gives null for a type with no template, such as None, and
                        // that null is skipped; a repeated type adds the same model
                        // twice.
                        var card = ExistingValueCards.FirstOrDefault(i => i.CardType == valueCardType);
                        if (card != null)
                        {
                            this.ValueCards.Add(card);
                        }
                    }
                    catch (Exception exp)
                    {
                        Tracer.Trace("Failed to add valuecard", global::Common.Utils.TRACE_ZONE.User);
                    }
                }
            }
        }

        /// <summary>
        /// The same template instances are reused on every reload, so an IsSelected flag set
        /// earlier persists when they are added again.
        /// </summary>
        private IList<ValueCardModel> ExistingValueCards { get; set; }

        public ObservableCollection<ValueCardModel> ValueCards { get; set; }

        public event EventHandler SelectionChanged;
    }
}
