/*
 * Builds app lists for selection UI. The installed package list is read once from
 * InstallationManager.FindPackages and turned into ApplicationListItem entries keyed by
 * upper-cased product id. It is then kept in a static cache that every later call shares.
 * GetApplicationListItems hands that cached list out with its flags reset.
 * GetRecommendedApplications picks a fixed set of product ids for an accessory, then keeps only
 * those found in the cached list and takes their names from it. Each public method loads the cache
 * itself, so callers need no set-up order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Core;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using Common.Models;
using DeviceHub.ServiceWrapper;
using Windows.Phone.Management.Deployment;

namespace Common.Utils
{
    /// <summary>
    /// All members are static, so the cached list lives for the process and is never rebuilt;
    /// packages installed or removed after the first call do not appear.
    /// </summary>
    public class PackageManager
    {
        #region Private fields

        /// <summary>
        /// Product id for a synthetic "Phone" entry, added to the installed list only off Windows
        /// 10 and placed first in several recommendation lists.
        /// </summary>
        private static string _phonePackageId = "{5B04B775-356B-4AA0-AAF8-6491FFEA5611}";
        /// <summary>
        /// Null until the first GetInstalledApplications call; afterwards holds the sorted list
        /// whose item objects are shared with every caller.
        /// </summary>
        private static List<ApplicationListItem> _loadedApplicationList;

        #endregion

        #region Public methods

        /// <summary>
        /// Get list of installed applications
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<ApplicationListItem> GetInstalledApplications()
        {
            Tracer.Trace(">>>", TRACE_ZONE.ALL);

            // Only the first call enumerates packages; later calls return the same list instance,
            // so changes callers make to its items persist.
            if (_loadedApplicationList == null)
            {
                IEnumerable<Package> installedPackages = InstallationManager.FindPackages();
                var optionList = new List<ApplicationListItem>();

                foreach (Package package in installedPackages)
                {
                    // Reading Id properties can throw for one package; the catch logs it and moves
                    // on, so one bad entry does not abort the whole enumeration.
                    try
                    {
                        if (package.Id != null)
                        {
                            // ProductId is upper-cased so it matches the upper-case ids written in
                            // GetRecommendedApplications, which compares ids with ==.
                            optionList.Add(new ApplicationListItem(package.Id.ProductId.ToUpper(), package.Id.Name));
                        }
                        else
                        {
                            Tracer.Trace("Package.Id is null.", TRACE_ZONE.ALL);
                        }
                    }
                    catch (Exception ex)
                    {
                        var message = string.Format("Exception when getting package.Id properties.");
                        Tracer.Trace(message, TRACE_ZONE.EXCEPTION);
                        Tracer.Trace(ex.ToString(), TRACE_ZONE.EXCEPTION);
                    }
                }

                var config = new DeviceHubConfig();

                // The Phone entry is added only when not on Windows 10; on Windows 10 it is
                // absent, so recommendations drop phone unless an installed package has the same
                // id.
                if (!config.IsWin10())
                {
                    optionList.Add(new ApplicationListItem(_phonePackageId, "Phone"));
                }

                // Sorting happens after the Phone entry is added, so it takes its alphabetical
                // place among the real packages.
                _loadedApplicationList = optionList.OrderBy(a => a.Name).ToList();
            }

            Tracer.Trace("<<<", TRACE_ZONE.ALL);

            return _loadedApplicationList;
        }

        /// <summary>
        /// ToList copies the list but not the items, so these flag changes land on the cached
        /// objects; a call with multiSelect true followed by one with false leaves every cached
        /// item with IsMultiSelect false.
        /// </summary>
        public static List<ApplicationListItem> GetApplicationListItems(bool multiSelect = false)
        {
            var list = GetInstalledApplications().ToList();
            foreach (var listItem in list)
            {
                listItem.IsSelected = false;
                listItem.IsMultiSelect = multiSelect;
            }
            return list;
        }

        /// <summary>
        /// Items are created fresh with an empty Name on each call, so the names filled in below
        /// never touch the cache; the switch decides which ids are offered and in what order, and
        /// that order is kept in the result rather than sorted.
        /// </summary>
        public static List<ApplicationListItem> GetRecommendedApplications(AccessoryId accessoryId)
        {
            var phone = new ApplicationListItem(_phonePackageId, string.Empty);
            var recommended1 = new ApplicationListItem("{10F2995D-1F82-4203-B7FA-46DDBD07A6E6}", string.Empty);
            var recommended2 = new ApplicationListItem("{D2B6A184-DA39-4C9A-9E0A-8B589B03DEC0}", string.Empty);
            var recommended3 = new ApplicationListItem("{F5874252-1F04-4C3F-A335-4FA3B7B85329}", string.Empty);
            var recommended4 = new ApplicationListItem("{DE2DF279-485D-49BB-B53E-3F6A2A9401C1}", string.Empty);
            var bgMap2 = new ApplicationListItem("{3D051F9B-9E03-456F-B647-BEA34FE7031C}", string.Empty);
            var volume = new ApplicationListItem("{C9395C75-C20F-E011-9264-00237DE2DB9E}", string.Empty);
            var mapX2 = new ApplicationListItem("{7B7772C6-3FE6-4DC1-A6CF-B611777A9781}", string.Empty);
            var tiledCam = new ApplicationListItem("{218A0EBB-1585-4C7E-A9EC-054CF4569A79}", string.Empty);
            var measureBG = new ApplicationListItem("{15CAEB80-850A-4F24-B3E8-3F9547112EC4}", string.Empty);
            var cammu = new ApplicationListItem("{8F762C45-7A28-441F-88C5-420253F97CB3}", string.Empty);
            var rotor = new ApplicationListItem("{C1EB2CCF-AA06-410D-AAAF-2585B24C3C77}", string.Empty);
            var rotorX2 = new ApplicationListItem("{0CBF9478-57BB-4BE6-9F7F-B3E5E76536D2}", string.Empty);
            var measure = new ApplicationListItem("{D94D9FC0-BD5D-4D02-B1C3-DEDBCBC3B640}", string.Empty);
            var recommended5 = new ApplicationListItem("{C3F8E570-68B3-4D6A-BDBB-C0A3F4360A51}", string.Empty);
            var recommended6 = new ApplicationListItem("{40B6A721-15D2-4843-A746-774BD7B9BDA9}", string.Empty);
            var recommended7 = new ApplicationListItem("{41E199C6-FEC9-423B-A34E-09A96A46F882}", string.Empty);
            var recommended8 = new ApplicationListItem("{DCBB1AC6-A89A-DF11-A490-00237DE2DB9E}", string.Empty);
            var recommended9 = new ApplicationListItem("{F23DD239-3187-4AD1-9BB0-69C38F09EAD7}", string.Empty);
            var recommended10 = new ApplicationListItem("{7F7E3F68-BA3A-E011-854C-00237DE2DB9E}", string.Empty);
            var recommended11 = new ApplicationListItem("{9C62A9C7-FC4E-473E-9075-6C05A2CB4C12}", string.Empty);
            var dragDrop = new ApplicationListItem("{BDC813DD-C20B-41F8-8646-DE72FA0B365D}", string.Empty);
            var recommended12 = new ApplicationListItem("{FD5FCD19-0850-4A97-A7AA-8BC22D58FBF2}", string.Empty);
            var recommended13 = new ApplicationListItem("{88BE61AD-59FE-43B4-8D21-2D0384869374}", string.Empty);
            var recommended14 = new ApplicationListItem("{320E61DB-0CB7-48A7-889F-525FF197EB57}", string.Empty);
            var recommended15 = new ApplicationListItem("{31BBC68C-503E-4561-8D85-A294D54DF06F}", string.Empty);
            var recommended16 = new ApplicationListItem("{8ACE092E-7C45-41BB-8F3F-8C8725CF47E9}", string.Empty);
            var recommended17 = new ApplicationListItem("{42EB8343-F0BF-4208-BCC6-52F5E308E81B}", string.Empty);

            var builder = new List<ApplicationListItem>();

            switch (accessoryId)
            {
                #region Source
                
                // Ids sharing a case group get identical lists.
                case AccessoryId.TreasureTag: //Source
                case AccessoryId.TreasureTagMini: //Source with JHL socket
                case AccessoryId.Valora:
                    builder.Add(recommended6);
                    break;

                #endregion

                #region Booyah Patrol

                case AccessoryId.Bh907: // Patrol
                    builder.Add(phone);
                    builder.Add(recommended5);
                    builder.Add(bgMap2);
                    builder.Add(volume);
                    builder.Add(mapX2);
                    break;

                #endregion

                #region Booyah 4 Smart

                // Bh940 and Bh121 below receive the same nineteen entries in the same order.
                case AccessoryId.Bh940:
                    builder.Add(phone);
                    builder.Add(recommended5);
                    builder.Add(recommended2);
                    builder.Add(recommended1);
                    builder.Add(recommended4);
                    builder.Add(bgMap2);
                    builder.Add(recommended3);
                    builder.Add(measureBG);
                    builder.Add(rotor);
                    builder.Add(measure);
                    builder.Add(volume);
                    builder.Add(recommended7);
                    builder.Add(recommended8);
                    builder.Add(recommended9);
                    builder.Add(recommended10);
                    builder.Add(cammu);
                    builder.Add(rotorX2);
                    builder.Add(recommended11);
                    builder.Add(dragDrop);
                    break;

                #endregion

                #region Booyah Sport

                case AccessoryId.Bh222: // Sport
                    builder.Add(phone);
                    builder.Add(recommended5);
                    builder.Add(bgMap2);
                    builder.Add(volume);
                    builder.Add(tiledCam);
                    builder.Add(mapX2);
                    break;

                #endregion

                #region JBL charge

                case AccessoryId.Pisa: // Pisa
                case AccessoryId.Lulu:
                    builder.Add(recommended13);
                    builder.Add(recommended15);
                    builder.Add(recommended16);
                    builder.Add(recommended14);
                    builder.Add(recommended2);
                    break;

                #endregion

                #region JBL charge2

                // These three ids get sixteen entries with no phone entry; recommended12 is
                // offered only here.
                case AccessoryId.Md12:
                case AccessoryId.JblPlayUp:
                case AccessoryId.JblPowerUp:
                    builder.Add(recommended2);
                    builder.Add(recommended1);
                    builder.Add(recommended3);
                    builder.Add(recommended4);
                    builder.Add(measureBG);
                    builder.Add(rotor);
                    builder.Add(measure);
                    builder.Add(cammu);
                    builder.Add(recommended7);
                    builder.Add(recommended8);
                    builder.Add(recommended9);
                    builder.Add(recommended10);
                    builder.Add(rotorX2);
                    builder.Add(recommended11);
                    builder.Add(dragDrop);
                    builder.Add(recommended12);
                    break;

                #endregion

                #region Booyah 3

                case AccessoryId.Bh121: // Booyah 3
                    builder.Add(phone);
                    builder.Add(recommended5);
                    builder.Add(recommended2);
                    builder.Add(recommended1);
                    builder.Add(recommended4);
                    builder.Add(bgMap2);
                    builder.Add(recommended3);
                    builder.Add(measureBG);
                    builder.Add(rotor);
                    builder.Add(measure);
                    builder.Add(volume);
                    builder.Add(recommended7);
                    builder.Add(recommended8);
                    builder.Add(recommended9);
                    builder.Add(recommended10);
                    builder.Add(cammu);
                    builder.Add(rotorX2);
                    builder.Add(recommended11);
                    builder.Add(dragDrop);
                    break;

                #endregion

                #region Munchkin

                // Munchkin offers a single app, so the result is an empty list when that package
                // is not installed.
                case AccessoryId.Munchkin:
                    builder.Add(recommended17);
                    break;

                #endregion

                #region Other

                // Any accessory id not listed above falls here and gets the phone entry plus eight
                // general apps.
                default:
                    builder.Add(phone);
                    builder.Add(recommended5);
                    builder.Add(recommended2);
                    builder.Add(recommended1);
                    builder.Add(recommended3);
                    builder.Add(bgMap2);
                    builder.Add(volume);
                    builder.Add(tiledCam);
                    builder.Add(mapX2);
                    break;

                #endregion
            }

            // Check if there is an recommended app with name, get it from installed pkg

            var installPkg = GetInstalledApplications().ToList();
            // Walks backwards so RemoveAt(i) only shifts entries already visited; a forward loop
            // would skip the entry after each removal. For Bh907 on Windows 10 with only bgMap2
            // and volume installed: i=4 mapX2 removed, i=3 volume named, i=2 bgMap2 named, i=1
            // recommended5 removed, i=0 phone removed, leaving [bgMap2, volume].
            for (var i = builder.Count - 1; i >= 0; i--)
            {
                var recommendedApplication = builder[i];
                // All entries above are created with string.Empty, so each one goes through the
                // lookup.
                if (string.IsNullOrEmpty(recommendedApplication.Name))
                {
                    // The lookup uses the cached list, which includes the synthetic Phone entry
                    // when it was added, so phone survives exactly then and takes the name
                    // "Phone".
                    var installedPackage = installPkg.FirstOrDefault(a => a.Id == recommendedApplication.Id);
                    if (installedPackage == null)
                    {
                        builder.RemoveAt(i);
                    }
                    else
                    {
                        recommendedApplication.Name = installedPackage.Name;
                    }
                }
            }
            return builder;
        }
        #endregion
    }
}
