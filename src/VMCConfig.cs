/*
 * Holds fixed limits and temperature ranges for the VMC, reports screen size from the primary
 * display and the stored GUI size, and checks whether a web updater is present. The web updater
 * check is cached in a private field, and the internet status query depends on that check. A
 * NumericUpDown subclass is also defined here; it shows single-digit values with a leading zero by
 * rewriting its own text box.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace galneTra
{
    internal class VMCConfig
    {
        #region public structure

        /// <summary>
        /// Same value as int.MaxValue.
        /// </summary>
        public const int IDx_MAX_VALUE = 2147483647;
        /// <summary>
        /// Same value as UInt16.MaxValue, although the constant is typed UInt32.
        /// </summary>
        public const UInt32 VMC_UNDEFINED_CREDIT = 65535;

        public const UInt16 SIZE_STORAGE_GUI_MB = 1000;

        public const byte NUM_MAX_PRODUCTS = 10;
        public const byte NUM_MAX_MIXER = 6;
        public const byte NUM_MAX_VALVEHOT = 6;
        public const byte NUM_MAX_VALVEC = 4;
        public const byte NUM_MAX_BAGBOX = 3;

        public const byte LEN_MAX_PRODUCT_NAME = 32;

        public const byte NUM_MAX_SELECTIONS = 64;
        public const byte NUM_MAX_ACCENSIONI = 13;


        public const byte NUM_MAX_PRICE_LISTS = 6;
        public const byte NUM_SHOWN_PRICE_PROG = 4;

        // Temperature soluble VMC
        public const byte TEMPERATURA_SOLUBILE_MIN_GRADI = 0;
        public const byte TEMPERATURA_SOLUBILE_MAX_GRADI = 95;

        public const byte TEMPERATURA_ESPRESSO_MIN_GRADI = 0;
        public const byte TEMPERATURA_ESPRESSO_MAX_GRADI = 110;

        public const byte TEMPERATURA_COFFEEROOM_MIN_GRADI = 0;
        public const byte TEMPERATURA_COFFEEROOM_MAX_GRADI = 40;

        public const byte TEMPERATURA_AIRBREAK_MIN_GRADI = 0;
        public const byte TEMPERATURA_AIRBREAK_MAX_GRADI = 40;

        public const byte TEMPERATURA_COLD_MIN_GRADI = 0;
        public const byte TEMPERATURA_COLD_MAX_GRADI = 35;

        // Varitherm temperature
        public const byte SELEZIONE_VARITHERM_TEMP_MIN_GRADI = 75;
        public const byte SELEZIONE_VARITHERM_TEMP_MAX_GRADI = 95;

        // Accensioni EVHot temperature set
        public const byte ACCENSIONE_EVHot_TEMP_MIN_GRADI = 75;
        public const byte ACCENSIONE_EVHot_TEMP_MAX_GRADI = 95;

        // Accensioni EEspresso decompression
        public const byte ACCENSIONE_ESPRESSO_DECOMPRESSIONE_MIN_VALUE = 00;
        public const byte ACCENSIONE_ESPRESSO_DECOMPRESSIONE_MAX_VALUE = 10;

        #endregion  //public structure

        #region private var

        /// <summary>
        /// Cache for hasWebUpdater: 0 means not checked yet, 1 means the config file was found, 2
        /// means it was not found.
        /// </summary>
        private static byte iWebUpdater = 0;

        #endregion

        #region public methods

        /// <summary>
        /// These public fields start at 0, and the getters below return them unchanged.
        /// </summary>
        public static int _guiShowPaymentPage = 0;
        public static int _guiW = 0;
        public static int _guiH = 0;

        public static int getGUIShowPaymentPage()
        {
            return _guiShowPaymentPage;
        }

        public static int getScreenW()
        {
            // Reads the primary screen's bounds on every call, so the result is the physical
            // display size, not _guiW or _guiH.
            return Screen.PrimaryScreen.Bounds.Width;
        }

        public static int getScreenH()
        {
            return Screen.PrimaryScreen.Bounds.Height;
        }

        public static int getGUIW()
        {
            return _guiW;
        }

        public static int getGUIH()
        {
            return _guiH;
        }

        public static int SCREEN_1050_PADDING_L = 12;
        public static int SCREEN_1050_PADDING_R = 35;

        public static bool isScreen_1050x1680()
        {
            // Both sides must match exactly, so a 1680x1050 display returns false here and true
            // from isScreen_1680x1050.
            return (((getScreenW() == 1050) && (getScreenH() == 1680)));
        }

        public static bool isScreen_1680x1050()
        {
            return (((getScreenW() == 1680) && (getScreenH() == 1050)));
        }

        public static bool isScreen_LCD43i()
        {
            return ((getScreenW() == 480) && (getScreenH() == 272));
        }

        public static bool hasWebUpdater(bool bForceCheck)
        {
            // Clearing the cache makes the next hasWebUpdater call check the file system again.
            iWebUpdater = 0;

            return hasWebUpdater();
        }

        public static bool hasWebUpdater()
        {
            // The file system is checked only when the cache is 0, so a config file created or
            // deleted later goes unnoticed until hasWebUpdater(bool) resets the cache.
            if (iWebUpdater == 0)
            {
                if (File.Exists(Globals.getDirectories().WebUpdater_NetworkConfigFileFullPath))
                    iWebUpdater = 1;
                else
                    iWebUpdater = 2;
            }

            return iWebUpdater == 1;
        }

        // internet serve solo al web updater
        public static eInternetConnectionStatus getInternetConnectionStatus()
        {
            // Without the web updater, Disabled is returned before any network query is made.
            if (!hasWebUpdater())
                return eInternetConnectionStatus.Disabled;
            try
            {
                // GetIsNetworkAvailable reports whether any network connection is available, not
                // whether the internet can actually be reached.
                return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable() ? eInternetConnectionStatus.Connected : eInternetConnectionStatus.NotConnected;
            }
            catch (Exception)
            {
                // Any exception from the network query is reported as Unknown instead of being
                // passed to the caller.
                return eInternetConnectionStatus.Unknown;
            }
        }
        #endregion // public methods
    }

    #region classes

    /// <summary>
    /// Displays values from 0 to 9 with a leading zero, for example "07" instead of "7".
    /// </summary>
    public class CustomNumericUpDown : NumericUpDown
    {
        protected override void OnTextBoxTextChanged(object source, System.EventArgs e)
        {
            TextBox ctb = source as TextBox;
            int value = 0;
            // Example: typing "7" parses to 7, and since "7" differs from "07" the text is set to
            // "07". That change raises this handler again, and now the text equals "07", so it
            // goes to the base. "0" becomes "00" the same way.
            if (int.TryParse(ctb.Text, out value) && value < 10 && ctb.Text != "0" + value.ToString())
                ctb.Text = "0" + value.ToString();  // the change this makes comes back here and goes on to the base
            else
                base.OnTextBoxTextChanged(source, e);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Standard dispose pattern: the container is released only on an explicit Dispose, not
            // from a finalizer, and the base is always disposed afterwards.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

        #endregion

    }
    #endregion // classes

}
