using System.Collections.Generic;

namespace DeviceHub.App.Common
{
    /// <summary>
    /// A page's default view model: named values the page hands to its bindings.
    /// </summary>
    public class ObservableDictionary : Dictionary<string, object>
    {
    }
}
