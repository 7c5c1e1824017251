/*
 * Checks that settings written through Persistence.Settings read back with the types MainWindow
 * and PDFSettings cast them to, and that an empty registry yields the defaults. Each test first
 * deletes the program's key, so neither result depends on earlier runs or test order.
 */
using System.Data;
using Microsoft.Win32;
using FlashCardMaker.Classes;
using Xunit;

namespace FlashCardMaker.Tests
{
    /// <summary>
    /// Runs against the real current-user registry (kept in files under Mono), through
    /// Persistence.Settings as PDFSettings and MainWindow use it.
    /// </summary>
    public class PersistenceTests
    {
        [Fact]
        public void SavedSettingsAreReadBackWithTheirTypes()
        {
            // Passing false means a missing key is not an error, so this also works on a first
            // run.
            Registry.CurrentUser.DeleteSubKeyTree("Software\\FlashCardMaker", false);
            DataSet dsSettings = Persistence.Settings;
            DataRow r = dsSettings.Tables["T"].Rows[0];
            r["CardsPerPage"] = 6;
            r["FoldGuides"] = false;
            r["BorderQ"] = 2;
            Persistence.Settings = dsSettings;

            // The casts are the ones MainWindow and PDFSettings make.
            DataRow oSettings = Persistence.Settings.Tables["T"].Rows[0];
            Assert.Equal(6, (int)oSettings["CardsPerPage"]);
            Assert.False((bool)oSettings["FoldGuides"]);
            // CutGuides and BorderA were never set above, so these check that untouched columns
            // keep the defaults the other test asserts.
            Assert.True((bool)oSettings["CutGuides"]);
            Assert.Equal(2, (int)oSettings["BorderQ"]);
            Assert.Equal(1, (int)oSettings["BorderA"]);
        }

        [Fact]
        public void NothingStoredGivesTheDefaults()
        {
            Registry.CurrentUser.DeleteSubKeyTree("Software\\FlashCardMaker", false);

            DataRow oSettings = Persistence.Settings.Tables["T"].Rows[0];
            Assert.Equal(4, (int)oSettings["CardsPerPage"]);
            Assert.True((bool)oSettings["FoldGuides"]);
            Assert.True((bool)oSettings["CutGuides"]);
            Assert.Equal(1, (int)oSettings["BorderQ"]);
            Assert.Equal(1, (int)oSettings["BorderA"]);
        }
    }
}
