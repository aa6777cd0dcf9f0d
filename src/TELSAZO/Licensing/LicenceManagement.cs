/*
 * Records and checks the user's acceptance of the EULA in the plug-in's settings under one key.
 * Acceptance is stored as JSON of EULAAcceptanceMetadata, a snapshot of user, machine, Rhino
 * licence and assembly details taken when the user agrees. An entry that exists and parses counts
 * as accepted. EnsureUserHasAcceptedEULA joins these steps: it returns at once when the metadata
 * reads back, and otherwise shows the EULA dialog, writing metadata only if the user agrees.
 */
using System;
using System.Linq;
using Rhino;
using System.Security.Cryptography;
using static System.Environment;
using Rhino.UI;
using System.Reflection;
using Eto.Forms;
using Newtonsoft.Json;
using Rhino.PlugIns;
using Rhino.UI.Controls;
using TELSAZO.Logging;
using TELSAZO.Grade.Views;

namespace TELSAZO.Licensing
{
    [Serializable]
    struct EULAAcceptanceMetadata
    {
        public string UserName { get; set; }
        public string MachineName { get; set; }
        public string UserDomainName { get; set; }
        public string OSVersion { get; set; }
        public string LicenseUserName{get; set;}
        public string LicenseUserOrganization { get; set; }
        public string EULAVersion { get; set; }
        public string AssemblyInfo { get; set; }
        public DateTime AcceptanceDate { get; set; }
        internal string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }
        /// <summary>
        /// A parse failure is logged and turned into null instead of thrown, so unreadable stored
        /// text counts as not accepted.
        /// </summary>
        internal static EULAAcceptanceMetadata? Deserialize(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<EULAAcceptanceMetadata>(json);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            return null;
        }
    }
    static class LicenceManagement
    {
        public static string EULA_ACCEPTANCE_KEY {  get { return "EULAAcceptanceMetadata";  } }
        #region PlugInSettings-Related
        internal static EULAAcceptanceMetadata? GetEULAAcceptanceMetadata(this PlugIn plugin)
        {
            // A missing key gives null without any attempt to parse.
            if (!plugin.Settings.Keys.Contains(EULA_ACCEPTANCE_KEY))
                return null;
            return EULAAcceptanceMetadata.Deserialize(plugin.Settings.GetString(EULA_ACCEPTANCE_KEY));
        }
        /// <summary>
        /// Any stored entry that parses counts; the EULAVersion inside it is not compared with
        /// anything.
        /// </summary>
        internal static bool GetUserHasAcceptedEULA(this PlugIn plugin)
        {
            return plugin.GetEULAAcceptanceMetadata() != null;
        }
        #endregion
        #region Write to PlugInSettings
        /// <summary>
        /// The values are captured at call time and overwrite any earlier entry under the same key.
        /// </summary>
        internal static void SetEULAAcceptanceMetadata(this PlugIn plugin, string eula_version)
        {
            EULAAcceptanceMetadata new_metadata = new EULAAcceptanceMetadata()
            {
                UserName = UserName,
                MachineName = MachineName,
                UserDomainName = UserDomainName,
                OSVersion = OSVersion.ToString(),
                LicenseUserName = RhinoApp.LicenseUserName,
                LicenseUserOrganization = RhinoApp.LicenseUserOrganization,
                EULAVersion = eula_version,
                AssemblyInfo = System.Reflection.Assembly.GetExecutingAssembly().GetName().ToString(),
                AcceptanceDate = DateTime.Now
            };
            plugin.Settings.SetString(EULA_ACCEPTANCE_KEY, new_metadata.Serialize());
            // Hiding the key keeps the acceptance record out of the plug-in's settings user
            // interface.
            plugin.Settings.HideSettingFromUserInterface(EULA_ACCEPTANCE_KEY);
        }

        internal static void ResetEULAAcceptanceMetadata(this PlugIn plugin)
        {
            plugin.Settings.DeleteItem(EULA_ACCEPTANCE_KEY);
            RhinoApp.WriteLine("EULA Reset");
        }

        #endregion
        #region User Interactions
        internal static bool EnsureUserHasAcceptedEULA(this PlugIn plugin)
        {
            // 1. Check if the user has accepted the EULA, if so return true.
            if (plugin.GetUserHasAcceptedEULA())
                return true;

            // 2. Display EULA Dialogue
            EtoEULA specificEula = new EtoEULA(RhinoDoc.ActiveDoc);
            specificEula.ShowModal(RhinoEtoApp.MainWindow); // "ShowModal" Method is Blocking

            // 3. Check if user has agreed to EULA; if so, return true
            if (specificEula.UserAgreedToTerms)
            {
                // The metadata is written first, so the value logged next is the one read back
                // from settings.
                plugin.SetEULAAcceptanceMetadata("1.0");
                Logger.LogInfo(plugin.GetEULAAcceptanceMetadata());
                return true;
            }
            // When the user closes or declines the dialog, nothing is stored, so the dialog
            // appears again on the next call.
            return false;
        }
        #endregion
    }
}
