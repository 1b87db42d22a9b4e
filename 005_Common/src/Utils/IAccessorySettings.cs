/*
 * Settings shared by each accessory kind; through INotifyPropertyChanged, implementers can raise
 * PropertyChanged so listeners see changes to these values.
 */
using Common.Models;
using System.ComponentModel;

namespace Common.Utils
{
    public interface IAccessorySettings : INotifyPropertyChanged
    {
        string NickName { get; set; }
        bool IsPinned { get; set; }
        int BatteryLevel { get; set; }
        ValueCardType ValueCardType { get; set; }
        string Name { get; set; }
        bool IsUsingDefaultSettings { get; set; }
        string DeviceId { get; set; }
    }
}
