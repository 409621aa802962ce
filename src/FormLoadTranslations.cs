using System;
using System.IO;
using System.Windows.Forms;

namespace galneTra
{
	/// <summary>
	/// First window at start: imports ResetTranslations.json, Translations.json and Currencies.json (left next to the exe
	/// by the installer or an update) into the Translator, which keeps them as Language_NN.json in its own folder, then
	/// reloads the custom messages kept in bridaLor. DialogResult.OK when a language is available, Abort otherwise (the program quits).
	/// </summary>
	public partial class FormLoadTranslations : Form
	{
		const string LANGUAGES_FOLDER_NAME = "Languages";

		public FormLoadTranslations()
		{
			InitializeComponent();
		}

		private void FormLoadTranslations_Shown(object sender, EventArgs e)
		{
			// Imported languages are kept in a Languages folder next to Translations.json.
			string destinationJsonPath = Path.Combine(Path.GetDirectoryName(Utils.TranslationsFileName), LANGUAGES_FOLDER_NAME);

			// 1: reset of the languages already imported
			if (File.Exists(Utils.ResetTranslationsFileName))
			{
				showStep(1, Utils.ResetTranslationsFileName);
				Translator.Instance.Init(Utils.ResetTranslationsFileName, string.Empty, destinationJsonPath, true);
			}

			// 2: new translations and currencies, or the ones imported at a previous start
			bool bOK;
			showStep(2, Utils.TranslationsFileName);
			// With no new Translations.json, the languages imported at an earlier start are loaded
			// from the Languages folder.
			if (File.Exists(Utils.TranslationsFileName))
				bOK = Translator.Instance.Init(Utils.TranslationsFileName, Utils.CurrenciesFileName, destinationJsonPath, true);
			else
				bOK = Translator.Instance.Init(destinationJsonPath);
			var languages = Translator.Instance.GetAvailableLanguages();
			// A successful Init is not enough: at least one language must be available, otherwise
			// the result is Abort.
			bOK = bOK && (languages != null) && (languages.Count > 0);

			// 3: custom messages (copied in bridaLor by the Boot screen)
			showStep(3, Utils.LocalMsgFilePath);
			// Custom messages are loaded only on top of a usable language set, and only when an
			// XML file name is configured.
			if (bOK && Utils.LocalXmlFileName != string.Empty)
				Translator.Instance.InitCustomMessages(Utils.LoadRheaMessagesXML(Utils.LocalXmlFileName));

			this.DialogResult = bOK ? DialogResult.OK : DialogResult.Abort;
		}

		private void showStep(int step, string fileName)
		{
			lbFileName.Text = fileName;
			// progressBar.Maximum is 3, so steps 1 to 3 fill the bar in thirds.
			progressBar.Value = step;
			// All loading runs on the UI thread inside Shown. Refresh repaints now, because no
			// paint messages are processed until the handler returns.
			Refresh();
		}
	}
}
