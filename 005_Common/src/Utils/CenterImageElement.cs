/*
 * Names match TagIconType, but the numbers differ (Toy is 9 there, 12 here), so convert by name,
 * not by cast.
 */
namespace Common.Utils
{
    public enum CenterImageElement
    {
        None = 0,
        Default = 1,
        Star = 2,
        Heart = 3,
        Keys = 4,
        Wallet = 5,
        Suitcase = 6,
        Backpack = 7,
        Bag = 8,
        Umbrella = 9,
        Bicycle = 10,
        Car = 11,
        Toy = 12,
    }
}
