/*
 * Tests the main window and its plug-in module. Window tests open the form through OpenMainForm,
 * read its private controls by field name with Field, and click context-menu items. The module
 * tests create PlugInModule_StandAloneDeviceManager directly to check language switching,
 * translation lookup and registry access. Several tests change shared state (files in BinFolder,
 * the current directory, the global Trace listeners) and undo the change in finally, so that later
 * tests start from the same setup.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Xunit;
using Zallevia.FCT.PlugInImplementation.SBOX_M.Base;
using Zallevia.FCT.PlugInImplementation.SBOX_M.StandAloneDeviceManager;
using static SboDeviceManager.Tests.TestSupport;

namespace SboDeviceManager.Tests
{
    // The window's own jobs: start, language, About, Help, and the plug-in module's calls.
    public class WindowTests
    {
        [Fact]
        public void Start_OpensWindowWithEnglishTextsAndToolbarImages()
        {
            using (MainForm oForm = OpenMainForm())
            {
                Assert.Equal("Search", Field<ToolBarButton_Named>(oForm, "m_oBtnFindAddDevice").Text);
                Assert.Equal("Device name", Field<ColumnHeader>(oForm, "m_oColDeviceName").Text);
                // The toolbar image list must hold exactly eight images after start.
                Assert.Equal(8, Field<ImageList>(oForm, "m_oImgListToolbar").Images.Count);
                Assert.Equal("EN", oForm.PlugInModule.Language);
            }
        }

        [Fact]
        public void Start_WithGermanLanguageFile_ShowsGermanTexts()
        {
            String strGerman = Path.Combine(BinFolder, "german.lng");
            // The file is written empty, yet the test expects DE, so German is chosen because the
            // file exists, not because of what it contains.
            File.WriteAllText(strGerman, "");
            try
            {
                using (MainForm oForm = OpenMainForm())
                {
                    Assert.Equal("DE", oForm.PlugInModule.Language);
                    Assert.Equal("Suchen", Field<ToolBarButton_Named>(oForm, "m_oBtnFindAddDevice").Text);
                    Assert.Equal("Gerätename", Field<ColumnHeader>(oForm, "m_oColDeviceName").Text);
                }
            }
            finally
            {
                // Deleted in finally, so that a failed assert does not leave later tests starting
                // in German.
                File.Delete(strGerman);
            }
        }

        [Fact]
        public void About_FromContextMenu_ShowsTranslatedTextsAndLogo_AndOkCloses()
        {
            using (MainForm oForm = OpenMainForm())
            {
                // Menu item 1 opens a modal dialog, and the callback receives it; pressing OK
                // inside the callback closes the dialog so the click can return.
                AnswerModals(() => oForm.ContextMenu.MenuItems[1].PerformClick(), (oDialog) =>
                {
                    ODlg_About oAbout = Assert.IsType<ODlg_About>(oDialog);
                    Assert.Equal("About SBO-DeviceManager", oAbout.Text);
                    Assert.StartsWith("Disclaimer:", Field<Label>(oAbout, "m_oLblLiability").Text);
                    Assert.NotNull(Field<PictureBox>(oAbout, "m_oLogo").Image);
                    Field<Button>(oAbout, "m_oBtnOK").PerformClick();
                });
            }
        }

        [Fact]
        public void HelpTopics_OpensManualFromTheProgramsFolder_OrTracesTheFailure()
        {
            String strOldDirectory = Environment.CurrentDirectory;
            StringWriter oTrace = new StringWriter();
            TextWriterTraceListener oListener = new TextWriterTraceListener(oTrace);
            Trace.Listeners.Add(oListener);
            try
            {
                // Environment.CurrentDirectory is process-wide, so it is set to BinFolder only for
                // this test and restored in finally.
                Environment.CurrentDirectory = BinFolder;
                using (MainForm oForm = OpenMainForm())
                {
                    oForm.ContextMenu.MenuItems[0].PerformClick();
                }
                // Flushed before the StringWriter is read, so that any traced failure is already
                // in its text.
                Trace.Flush();
                Assert.True(File.Exists(Path.Combine(BinFolder, "SBO-DeviceManager_EN.pdf")));
                // Passes only when the English manual sits in BinFolder and no FileNotFound text
                // was traced while opening it.
                Assert.DoesNotContain("FileNotFound", oTrace.ToString());
            }
            finally
            {
                // Trace.Listeners is global; a listener left behind would keep collecting output
                // from later tests.
                Trace.Listeners.Remove(oListener);
                Environment.CurrentDirectory = strOldDirectory;
            }
        }

        [Fact]
        public void Translate_FollowsTheRulesOfThePlugInModule()
        {
            PlugInModule_StandAloneDeviceManager oPlugIn = new PlugInModule_StandAloneDeviceManager();
            int iChanged = 0;
            oPlugIn.LanguageChanged += (s, e) => iChanged++;

            // An unknown language keeps the previous one and raises no event.
            oPlugIn.Language = "XX";
            Assert.Equal("EN", oPlugIn.Language);
            Assert.Equal(0, iChanged);
            // With English active, the table entry wins over the German default passed as the
            // argument.
            Assert.Equal("Search", oPlugIn.Translate("DeviceManager_Dlg.m_oBtnFindAddDevice", "Suchen"));
            // A null or unknown ID gives the default.
            Assert.Equal("Suchen", oPlugIn.Translate(null, "Suchen"));
            Assert.Equal("Suchen", oPlugIn.Translate("No.Such.ID", "Suchen"));
            // German lists no texts: the code's German defaults stand.
            oPlugIn.Language = "DE";
            // Switching to a known language raises LanguageChanged exactly once, so the counter
            // goes from 0 to 1.
            Assert.Equal(1, iChanged);
            Assert.Equal("Suchen", oPlugIn.Translate("DeviceManager_Dlg.m_oBtnFindAddDevice", "Suchen"));

            // No table: every ID gives its default, the one-argument form "".
            String strTable = Path.Combine(BinFolder, "TranslationTable.xml");
            // The table is renamed rather than deleted so that finally can put it back; a module
            // created after the rename finds no table.
            File.Move(strTable, strTable + ".away");
            try
            {
                PlugInModule_StandAloneDeviceManager oNoTable = new PlugInModule_StandAloneDeviceManager();
                Assert.Equal("Suchen", oNoTable.Translate("DeviceManager_Dlg.m_oBtnFindAddDevice", "Suchen"));
                Assert.Equal("", oNoTable.Translate("DeviceManager_Dlg.m_oBtnFindAddDevice"));
                // Without a table the language stays at EN.
                Assert.Equal("EN", oNoTable.Language);
            }
            finally
            {
                File.Move(strTable + ".away", strTable);
            }
        }

        [Fact]
        public void Registry_ValueWrittenUnderAnyCase_IsReadCountedAndDeletedByTheSameName()
        {
            PlugInModule_StandAloneDeviceManager oPlugIn = new PlugInModule_StandAloneDeviceManager();
            // The test uses its own subkey, and deleting its tree first clears values left over
            // from an earlier failed run.
            oPlugIn.RegistrySubKey = @"Software\Zallevia\SBO-DeviceManager-Test";
            oPlugIn.RegistryDeleteSubKeyTree();
            Assert.Null(oPlugIn.RegistryRead("Name"));
            Assert.Equal(0, oPlugIn.RegistryValueCount());

            Assert.True(oPlugIn.RegistryWrite("Name", "value"));
            // Reading "nAME" returns the value written as "Name", so value names match regardless
            // of case.
            Assert.Equal("value", oPlugIn.RegistryRead("nAME"));
            Assert.Equal(1, oPlugIn.RegistryValueCount());
            Assert.Equal(0, oPlugIn.RegistrySubKeyCount());

            Assert.True(oPlugIn.RegistryDeleteKey("Name"));
            Assert.Null(oPlugIn.RegistryRead("Name"));
            // A second delete of the same name returns false because the value is already gone.
            Assert.False(oPlugIn.RegistryDeleteKey("Name"));

            // Deleting the whole subkey tree reports true and leaves zero values.
            Assert.True(oPlugIn.RegistryDeleteSubKeyTree());
            Assert.Equal(0, oPlugIn.RegistryValueCount());
        }
    }
}
