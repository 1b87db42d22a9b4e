/*
 * Holds one selectable value card's kind, selection flag, mode and selection callback. Only
 * CardType and IsSelected raise change notification, and they raise it on every assignment, even
 * when the value is unchanged.
 */
using Common.Models;
using System;
using Utils;

namespace DeviceHub.App.UserControls.ValueCards
{
    public class ValueCardModel : NotifyPropertyChanged
    {
        private ValueCardType _cardType;
        private bool _isSelected;

        public ValueCardType CardType
        {
            get
            {
                return this._cardType;
            }
            set
            {
                this._cardType = value;
                this.OnPropertyChanged("CardType");
            }
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                this.OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Not invoked here; ValueCardSelectorControl fills it with a lambda that sets its
        /// ResultType.
        /// </summary>
        public Action SelectedAction { get; set; }

        public CardMode Mode { get; set; }
    }
}
