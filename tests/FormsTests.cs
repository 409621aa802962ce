/*
 * Covers three small forms and a custom control. The translation loader imports shipped JSON files
 * into a fresh directory and reloads them on the next start. The PIN form accepts the right code
 * and forces a quit after three wrong ones. The progress bar clamps its value and fills its width
 * in proportion. xUnit creates one instance per test and calls Dispose after it, which removes the
 * temporary directory and clears the data-file global the PIN tests set.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using galneTra.CustomControls;
using galneTra.Prog;
using Xunit;
using static galneTra.Tests.TestMachine;

namespace galneTra.Tests
{
    public class FormsTests : IDisposable
    {
        /// <summary>
        /// The folder of the assembly that holds FormLoadTranslations; the shipped JSON files are
        /// copied from there.
        /// </summary>
        static readonly string exeDir = Path.GetDirectoryName(typeof(FormLoadTranslations).Assembly.Location);
        /// <summary>
        /// Stays null for tests that never call NewExeDir, so Dispose deletes nothing for them.
        /// </summary>
        string dir;

        public void Dispose()
        {
            SetGlobal("vmcDataFile", null);
            if (dir != null)
                Directory.Delete(dir, true);
        }

        /// <summary>
        /// Points every Utils file path at a new empty directory, so the loader neither reads nor
        /// writes the real files.
        /// </summary>
        string NewExeDir()
        {
            dir = Path.Combine(Path.GetTempPath(), "galneTraForms_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Utils.TranslationsFileName = Path.Combine(dir, "Translations.json");
            Utils.ResetTranslationsFileName = Path.Combine(dir, "ResetTranslations.json");
            Utils.CurrenciesFileName = Path.Combine(dir, "Currencies.json");
            Utils.LocalMsgFilePath = Path.Combine(dir, "bridaLor");
            return dir;
        }

        /// <summary>
        /// Runs the loader as a modal dialog and disposes it once it closes.
        /// </summary>
        static DialogResult ShowLoadTranslations()
        {
            using (FormLoadTranslations f = new FormLoadTranslations())
                return f.ShowDialog();
        }

        [Fact]
        public void LoadTranslations_ImportsShippedFiles_ThenReloadsThemAtNextStart()
        {
            NewExeDir();
            foreach (string name in new[] { "Translations.json", "ResetTranslations.json", "Currencies.json" })
                File.Copy(Path.Combine(exeDir, name), Path.Combine(dir, name));

            Assert.Equal(DialogResult.OK, ShowLoadTranslations());
            // The first run leaves no Translations.json behind.
            Assert.False(File.Exists(Utils.TranslationsFileName));
            // The second start must still succeed without that file, loading from what the first
            // run left.
            Assert.Equal(DialogResult.OK, ShowLoadTranslations());

            Assert.True(Translator.Instance.SetLanguage((int)eLangCode.Italian));
            Assert.Equal("Codice PIN errato, riprovare", Translator.Instance.Translate(eMsgProg.PinCodeWrong));
            Assert.True(Translator.Instance.SetLanguage((int)eLangCode.English));
            Assert.Equal("Wrong PIN code, try again", Translator.Instance.Translate(eMsgProg.PinCodeWrong));
            // Only two languages are available after loading.
            Assert.Equal(2, Translator.Instance.GetAvailableLanguages().Count);
        }

        [Fact]
        public void LoadTranslations_NothingToLoad_Quits()
        {
            NewExeDir();
            // With an empty directory there is nothing to load, and the dialog must not return OK.
            Assert.NotEqual(DialogResult.OK, ShowLoadTranslations());
        }

        /// <summary>
        /// Installs a data file holding only VMCAdv.PinCode, which is all the PIN form is given
        /// here.
        /// </summary>
        static FormProg00PinCode ShowPinForm(int pinCode)
        {
            VMCdataFile df = new VMCdataFile();
            df.VMCAdv = new VMCdataFile.VMCAdvType();
            df.VMCAdv.PinCode = pinCode;
            SetGlobal("vmcDataFile", df);
            FormProg00PinCode f = new FormProg00PinCode();
            f.Show();
            return f;
        }

        static void EnterPin(Form f, string pin)
        {
            f.Controls["tbPinCode"].Text = pin;
            ((Button)f.Controls["btnEnter"]).PerformClick();
        }

        [Fact]
        public void PinCode_WrongPinRefused_RightPinAccepted()
        {
            FormProg00PinCode f = ShowPinForm(1234);
            EnterPin(f, "4321");
            Assert.True(f.Visible);
            EnterPin(f, "1234");
            Assert.False(f.Visible);
            Assert.Equal(eFormRetCode.NONE, f.getRetCode());
        }

        [Fact]
        public void PinCode_ThreeWrongPins_ForceQuit()
        {
            // The first two wrong entries leave the return code at NONE. The third wrong entry
            // sets FORCE_QUIT and disables the Enter button.
            FormProg00PinCode f = ShowPinForm(1234);
            EnterPin(f, "1");
            EnterPin(f, "12");
            Assert.Equal(eFormRetCode.NONE, f.getRetCode());
            EnterPin(f, "123");
            Assert.Equal(eFormRetCode.FORCE_QUIT, f.getRetCode());
            Assert.False(f.Controls["btnEnter"].Enabled);
            f.Dispose();
        }

        [Fact]
        public void CuteProgressBar_ClampsValue_AndFillsUpToIt()
        {
            // Values above Maximum or below Minimum are clamped to the bounds.
            cuteProgressBar bar = new cuteProgressBar();
            bar.Maximum = 6;
            bar.Minimum = 0;
            bar.Value = 9;
            Assert.Equal(6, bar.Value);
            bar.Value = -1;
            Assert.Equal(0, bar.Value);

            // A value of 3 out of 0 to 6 on a 100 px wide bar fills up to x = 50. So the pixel at
            // 25 must have the fore colour and the one at 75 the back colour.
            bar.Size = new Size(100, 20);
            bar.Value = 3;
            using (Bitmap bmp = new Bitmap(100, 20))
            {
                bar.DrawToBitmap(bmp, new Rectangle(0, 0, 100, 20));
                Assert.Equal(bar.ForeColor.ToArgb(), bmp.GetPixel(25, 10).ToArgb());
                Assert.Equal(bar.BackColor.ToArgb(), bmp.GetPixel(75, 10).ToArgb());
            }
        }
    }
}
