/*
 * Maps an application's id, name and image to the JSON keys "id", "name" and "image"; a null value
 * is left out when written, and a missing key reads as null.
 */
using Newtonsoft.Json;

namespace Common.Models
{
    public class ApplicationItemSetting
    {
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, PropertyName = "image")]
        public string Image { get; set; }
    }
}
