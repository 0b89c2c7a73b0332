using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SboDeviceStub;
using Xunit;
using Zallevia.FCT.PlugInImplementation.SBOX_M.Base;
using Zallevia.FCT.PlugInImplementation.SBOX_M.StandAloneDeviceManager;

// The stand-in's ports and the plug-in's registry key are shared.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SboDeviceManager.Tests
{
    internal static class TestSupport
    {
        public static readonly String BinFolder = Path.GetDirectoryName(typeof(MainForm).Assembly.Location);

        // No test searches with the default (broadcast) settings.
        public static PlugInModule_StandAloneDeviceManager PointSearchAtThisMachine()
        {
            PlugInModule_StandAloneDeviceManager oPlugIn = new PlugInModule_StandAloneDeviceManager();
            oPlugIn.RegistryWrite("SearchBroadcast", "0");
            oPlugIn.RegistryWrite("SearchAddress", "127.0.0.1");
            oPlugIn.RegistryWrite("SearchTTL", "1");
            return oPlugIn;
        }

        // A private field, declared by the object's class or a base class.
        public static T Field<T>(object oObject, String strName)
        {
            for (Type oType = oObject.GetType(); ; oType = oType.BaseType)
            {
                FieldInfo oField = oType.GetField(strName, BindingFlags.NonPublic | BindingFlags.Instance);
                if (oField != null)
                    return (T)oField.GetValue(oObject);
            }
        }

        public static object Call(object oObject, String strName, params object[] oArgs)
        {
            return oObject.GetType().GetMethod(strName, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(oObject, oArgs);
        }

        // A shown main window, searched once on Load as the program does.
        public static MainForm OpenMainForm()
        {
            PointSearchAtThisMachine();
            MainForm oForm = new MainForm();
            oForm.Show();
            Application.DoEvents();
            return oForm;
        }

        // Clicks a toolbar button of the main window as a user does.
        public static void ClickToolBar(MainForm oForm, String strButton)
        {
            Call(oForm, "m_oToolBar_ButtonClick", Field<ToolBar>(oForm, "m_oToolBar"),
                new ToolBarButtonClickEventArgs(Field<ToolBarButton>(oForm, strButton)));
        }

        public static ListViewItem Row(MainForm oForm, String strDeviceName)
        {
            return Field<ListView>(oForm, "m_oLstVNetworkList").Items.Cast<ListViewItem>().SingleOrDefault(i => i.Text == strDeviceName);
        }

        // ------------------------------------------------------------
        // Runs oJob on this thread and hands the topmost modal form that it
        // opens (progress windows aside) to the next answer, each time another
        // one comes on top.
        //
        public static void AnswerModals(Action oJob, params Action<Form>[] oAnswers)
        {
            int iNext = 0;
            List<String> oFailures = new List<String>();
            Form oLastAnswered = null;
            using (Timer oTimer = new Timer())
            {
                oTimer.Interval = 100;
                oTimer.Tick += (s, e) =>
                {
                    Form oTop = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && !(f is ProgressWindow));
                    if (oTop == null || oTop == oLastAnswered)
                        return;
                    oLastAnswered = oTop;
                    if (iNext < oAnswers.Length)
                    {
                        // Answered after the tick, so that a form which the answer opens gets ticks too.
                        Action<Form> oAnswer = oAnswers[iNext++];
                        oTop.BeginInvoke(new MethodInvoker(() =>
                        {
                            try
                            {
                                oAnswer(oTop);
                            }
                            catch (Exception ex)
                            {
                                oFailures.Add(ex.Message);
                                oTop.DialogResult = DialogResult.Cancel;
                            }
                        }));
                    }
                    else
                    {
                        oFailures.Add(oTop.GetType().Name + ": " + MessageText(oTop));
                        oTop.DialogResult = DialogResult.Cancel;
                    }
                };
                oTimer.Start();
                oJob();
            }
            Assert.Empty(oFailures);
            Assert.Equal(oAnswers.Length, iNext);
        }

        // An answer to a file dialog (Mono's form keeps its dialog in owner): picks strPath.
        public static Action<Form> ChooseFile(String strPath)
        {
            return (oForm) =>
            {
                object oDialog = oForm.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(oForm);
                Assert.IsAssignableFrom<FileDialog>(oDialog);
                Field<ComboBox>(oDialog, "fileNameComboBox").Text = strPath;
                Field<Button>(oDialog, "openSaveButton").PerformClick();
            };
        }

        // The text of a message box (Mono's MessageBoxForm keeps it in msgbox_text).
        public static String MessageText(Form oForm)
        {
            FieldInfo oField = oForm.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            return oField == null ? oForm.Text : (String)oField.GetValue(oForm);
        }

        // An answer that checks a message box's text and closes it with eResult.
        public static Action<Form> Message(String strExpectedPart, DialogResult eResult = DialogResult.OK, Action oThen = null)
        {
            return (oForm) =>
            {
                Assert.Contains(strExpectedPart, MessageText(oForm));
                if (oThen != null) oThen();
                oForm.DialogResult = eResult;
            };
        }
    }

    // ----------------------------------------------------------------------
    // The device stand-in on a fresh copy of the sample devices
    // ----------------------------------------------------------------------
    public class StandIn : IDisposable
    {
        public readonly String StateFolder = Path.Combine(Path.GetTempPath(), "sbo-state-" + Guid.NewGuid().ToString("N"));
        public readonly DeviceStub Stub;
        private readonly DateTime m_oStarted = DateTime.Now;

        public StandIn()
        {
            String strSamples = Path.Combine(TestSupport.BinFolder, "..", "..", "..", "..", "..", "stubs", "devices");
            foreach (String strDevice in Directory.GetDirectories(strSamples))
            {
                String strTarget = Path.Combine(StateFolder, Path.GetFileName(strDevice));
                Directory.CreateDirectory(strTarget);
                File.Copy(Path.Combine(strDevice, "device.ini"), Path.Combine(strTarget, "device.ini"));
            }
            Stub = new DeviceStub(StateFolder);
            Stub.Start();
        }

        public Device Device(String strName)
        {
            return Stub.Devices.Single(d => d.Name == strName);
        }

        // Power-cycles one device: it is in its boot state for a few seconds.
        public void Reboot(String strName)
        {
            Device(strName).PowerDown();
            Device(strName).PowerUp();
        }

        // Waits until no device is in the boot state of its first power-up.
        public void WaitUntilBooted()
        {
            TimeSpan oLeft = m_oStarted.AddMilliseconds(SboDeviceStub.Device.BootWindow_ms + 500) - DateTime.Now;
            if (oLeft > TimeSpan.Zero)
                System.Threading.Thread.Sleep(oLeft);
        }

        public void Dispose()
        {
            Stub.Stop();
            Directory.Delete(StateFolder, true);
        }
    }
}
