/*
 * Exposes typed application settings stored under the "ApplicationSettings" name through the base
 * class's Get and Set, pairing each property with a string key and a default. The bool getters
 * cast the stored object and read null as their default value. Location usage and the production
 * repository therefore read as true when null, while the service location flag and the
 * auto-removed flag read as false.
 */
namespace Common.Utils
{
  public class ApplicationSettings : ObservableSettings
  {
    const string _applicationSettingsName = "ApplicationSettings";
    const string _locationUsageKey = "LocationUsageAllowed";
    const string _locationUsageEnabledInServiceKey = "LocationUsageEnabledInService";
    const string _treasureTagApplicationAutoRemovedKey = "TreasureTagApplicationAutoRemovedKey";
    const string _useProductionSoftwareRepositoryKey = "UseProductionSoftwareRepository";
    const string _firmwareVersionsAvailableKey = "FirmwareVersionsAvailable";

    const bool _locationUsageDefaultValue = true;
    const bool _locationUsageEnabledInServiceDefaultValue = false;
    const bool _treasureTagApplicationAutoRemovedDefaultValue = false;
    const bool _useProductionSoftwareRepositoryDefaultValue = true;


    public ApplicationSettings()
      : base(_applicationSettingsName)
    {
    }

    public bool IsLocationUsageAllowed
    {
      get
      {
        // A null result falls back to true, matching the default, instead of failing on the
        // unboxing cast.
        object obj = Get(_locationUsageKey, _locationUsageDefaultValue);
        return (obj == null || (bool)obj);
      }

      set
      {
        Set(_locationUsageKey, value);
      }
    }

    public bool IsLocationUsageEnabledInService
    {
      get
      {
        object obj = Get(_locationUsageEnabledInServiceKey, _locationUsageEnabledInServiceDefaultValue);
        return (obj != null && (bool)obj);
      }

      set
      {
        Set(_locationUsageEnabledInServiceKey, value);
      }
    }

    public bool IsTreasureTagApplicationAutoRemoved
    {
      get
      {
        object obj = Get(_treasureTagApplicationAutoRemovedKey, _treasureTagApplicationAutoRemovedDefaultValue);
        return (obj != null && (bool)obj);
      }

      set
      {
        Set(_treasureTagApplicationAutoRemovedKey, value);
      }
    }

    public bool UseProductionSoftwareRepository
    {
      get
      {
        object obj = Get(_useProductionSoftwareRepositoryKey, _useProductionSoftwareRepositoryDefaultValue);
        return obj == null || (bool)obj;
      }

      set
      {
        Set(_useProductionSoftwareRepositoryKey, value);
      }
    }

    public string FirmwareVersionsAvailable
    {
      get
      {
        // The as cast yields null rather than an exception when the stored value is not a string,
        // so callers may get null as well as an empty string.
        return Get(_firmwareVersionsAvailableKey, string.Empty) as string;
      }

      set
      {
        Set(_firmwareVersionsAvailableKey, value);
      }
    }
  }
}
