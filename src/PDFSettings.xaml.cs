/*
 * A dialog that shows the PDF layout settings as radio buttons and check boxes and stores the
 * user's choices. It loads the settings once when the window is created and sets the controls from
 * row 0 of table T when the window loads. On save it writes the controls back into that row,
 * stores the whole DataSet through Persistence.Settings and closes. Closing without saving leaves
 * the stored settings unchanged.
 */
using System.Windows;
using System.Windows.Controls;
using System.Data;
using FlashCardMaker.Classes;

namespace FlashCardMaker
{
    /// <summary>
    /// Interaction logic for PDFSettings.xaml
    /// </summary>
    public partial class PDFSettings : Window
    {
        /// <summary>
        /// Loaded once when the window is constructed; Window_Loaded and btnSave_Click both work on
        /// this copy.
        /// </summary>
        private DataSet dsSettings = Persistence.Settings;

        public PDFSettings()
        {
            InitializeComponent();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            DataRow r = dsSettings.Tables["T"].Rows[0];
            // Sheet Layout
            if (rdo6PerPage.IsChecked == true) r["CardsPerPage"] = 6;
            if (rdo4PerPage.IsChecked == true) r["CardsPerPage"] = 4;
            if (rdo2PerPage.IsChecked == true) r["CardsPerPage"] = 2;
            if (rdo1PerPage.IsChecked == true) r["CardsPerPage"] = 1;
            // Border
            if (rdoBorderQ2.IsChecked == true) r["BorderQ"] = 2;
            if (rdoBorderQ1.IsChecked == true) r["BorderQ"] = 1;
            if (rdoBorderQ0.IsChecked == true) r["BorderQ"] = 0;
            if (rdoBorderA2.IsChecked == true) r["BorderA"] = 2;
            if (rdoBorderA1.IsChecked == true) r["BorderA"] = 1;
            if (rdoBorderA0.IsChecked == true) r["BorderA"] = 0;
            // Misc
            r["FoldGuides"] = chkFoldGuides.IsChecked;
            r["CutGuides"] = chkCutGuides.IsChecked;

            // Writes the whole DataSet to the registry; MainWindow picks it up on its next PDF
            // save.
            Persistence.Settings = dsSettings;
            MessageBox.Show(FlashCardMaker.Properties.Resources.SETTINGS_SAVED, "Saved", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            DataRow r = dsSettings.Tables["T"].Rows[0];
            // Sheet Layout
            switch ((int)r["CardsPerPage"]){
                case 6: rdo6PerPage.IsChecked = true; break;
                case 4: rdo4PerPage.IsChecked = true; break;
                case 2: rdo2PerPage.IsChecked = true; break;
                default: rdo1PerPage.IsChecked = true; break;
            }
            // Misc
            chkCutGuides.IsChecked = (bool)r["CutGuides"];
            chkFoldGuides.IsChecked = (bool)r["FoldGuides"];

            // Border
            switch ((int)r["BorderQ"])
            {
                case 2: rdoBorderQ2.IsChecked = true; break;
                case 1: rdoBorderQ1.IsChecked = true; break;
                default: rdoBorderQ0.IsChecked = true; break;
            }
            switch ((int)r["BorderA"])
            {
                case 2: rdoBorderA2.IsChecked = true; break;
                case 1: rdoBorderA1.IsChecked = true; break;
                default: rdoBorderA0.IsChecked = true; break;
            }
        }
    }
}
