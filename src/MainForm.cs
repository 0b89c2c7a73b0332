/*
 * Runs a Windows Forms window that searches the network for devices, lists them with a connection
 * status, and starts device services on the selected row. Those services are password change,
 * network settings, firmware change, backup and add-in download. FindAdd fills
 * m_oNetworkPropertyList from DeviceManager.DeviceFind. UpdateControls then rebuilds the list view
 * through UpdateLstbDeviceList, storing each properties object in its row's Tag, and sets which
 * toolbar buttons are enabled for the current selection. The toolbar handler takes the selected
 * row's Tag and calls the matching DeviceManager service, then usually searches again. When no row
 * is selected, the network button instead runs DoChangeNetworkSettings, which connects to a
 * rebooting device, edits two flash configuration blocks at fixed byte offsets and downloads them
 * back. The firmware, backup and add-in buttons pass an empty properties object instead.
 */
using System;
using System.Threading;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Zallevia.FCT.PlugInImplementation.SBOX_M.Base;
using Zallevia.FCT.PlugInImplementation.SBOX_M.Firmware;
using Zallevia.FCT.PlugInImplementation.SBOX_M.Interfaces;

namespace Zallevia.FCT.PlugInImplementation.SBOX_M.StandAloneDeviceManager
{
    // ----------------------------------------------------------------------
    // ----------------------------------------------------------------------
    // Summary:
    //     Dialog form for SBO-DeviceManager
    //
    // Description:
    //     This class provides a user dialog that offers several functions which are
    //     not provided by FCT.
    // <list type="bullet">
    //   <listheader>
    //     <term>Find device in Network (devices are displayed in list height)</term>
    //     <description>Device properties include all information ot the device,
    //     that is needed to display and connect a device in/through the network</description>
    //   </listheader>
    //   <item>
    //     <term>Define search options</term>
    //     <description>properties of search algorthm e.g. Time To Live (ttl), broadcast/unicast...</description>
    //   </item>
    //   <item>
    //     <term>Change Firmware of device</term>
    //     <description>Update or repair function</description>
    //   </item>
    //   <item>
    //     <term>Backup of firmware </term>
    //     <description>When FCT is not used to store a plant RAM or Flash can be saved on the host</description>
    //   </item>
    //   <item>
    //     <term>Change network settings</term>
    //     <description>Define network properties of devices</description>
    //   </item>
    //   <item>
    //     <term>Change password</term>
    //     <description>Define security password for network services of the device</description>
    //   </item>
    //   <item>
    //     <term>Use Add-In</term>
    //     <description>Enable/Disable licensed features of the Add-In</description>
    //     </item>
    // </list>
    public class MainForm : System.Windows.Forms.Form
    // ----------------------------------------------------------------------
    // ----------------------------------------------------------------------
    {
        /// <summary>
        /// Designer container; the toolbar ImageList is registered with it, and Dispose releases it
        /// only when disposing is true.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolBar m_oToolBar;
        /// <summary>
        /// Named toolbar buttons; the designer leaves their Name empty, so the constructor assigns
        /// the names after InitializeComponent.
        /// </summary>
        private ToolBarButton_Named m_oBtnChangePassword;
        private ToolBarButton_Named m_oBtnChangeNetwork;
        private ToolBarButton_Named m_oBtnChangeFirmware;
        private ToolBarButton_Named m_oBtnFindAddDevice;
        private ToolBarButton_Named m_oBtnFindAddDeviceProperties;
        private ToolBarButton_Named m_oBtnSeparator1;
        /// <summary>
        /// Created at field initialisation, before the constructor body runs, so PlugInModule,
        /// DeviceManager and Translate already work during construction.
        /// </summary>
        private PlugInModule_StandAloneDeviceManager m_oPlugInModule = new PlugInModule_StandAloneDeviceManager();

        private Label m_oLblInfo;
        /// <summary>
        /// When checked, rows for devices that are not connectable are also listed, and FindAdd
        /// suppresses the "no device found" message.
        /// </summary>
        private CheckBox m_oCBDisplayAll;
        private ColumnHeader m_oColStatus;
        private ColumnHeader m_oColApplicationVersion;
        private ColumnHeader m_oColApplicationTypeName;
        private ColumnHeader m_oColNetworkName;
        private ColumnHeader m_oColDeviceName;
        private ColumnHeader m_oColIP_Address;
        /// <summary>
        /// Single-select details view; each row's Tag holds the IDevice_NetworkProperties it shows,
        /// and every handler reads the device back from SelectedItems[0].Tag.
        /// </summary>
        private ListView m_oLstVNetworkList;
        private ImageList m_oImgListToolbar;
        private Panel m_oPnlNetworkList;

        private ContextMenu m_oContextMenu;
        private MenuItem m_oMnuItem_About;
        private MenuItem m_oMnuItem_Help;
        private ColumnHeader m_oColUniqueID;
        private ColumnHeader m_oColHardwareID;
        /// <summary>
        /// Plain ToolBarButton whose name comes from the designer; its Enabled state follows the
        /// same flag as the firmware button.
        /// </summary>
        private ToolBarButton m_oBtnBackupFirmware;
        /// <summary>
        /// Drop-down button: a click on the button body raises the toolbar ButtonClick event, and
        /// the arrow opens m_oDownloadLicenseDropDownMenu with the order-info item.
        /// </summary>
        private ToolBarButton m_oBtnDownloadLicense;
        private ContextMenu m_oDownloadLicenseDropDownMenu;
        private MenuItem m_oMnuItem_OrderInfo;
        /// <summary>
        /// Latest search result after duplicates are removed; UpdateLstbDeviceList builds the list
        /// view rows from this list only.
        /// </summary>
        private Device_NetworkPropertyList m_oNetworkPropertyList;
        /// <summary>
        /// Re-entry guard for UpdateLstbDeviceList; it is set for the length of one rebuild and
        /// cleared in its finally block.
        /// </summary>
        protected bool m_bUpdateLstb_InProgress;

        public MainForm()
        {
            // Created before InitializeComponent so that any list refresh started during setup
            // finds a non-null list to iterate.
            m_oNetworkPropertyList = new Device_NetworkPropertyList();
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // some tools and button message handling paths 
            // are connected by name of the object
            m_oBtnChangePassword.Name = "m_oBtnChangePassword";
            // Button names are restored here because InitializeComponent sets them to empty
            // strings.
            m_oBtnChangeNetwork.Name = "m_oBtnChangeNetwork";
            m_oBtnChangeFirmware.Name = "m_oBtnChangeFirmware";
            m_oBtnFindAddDevice.Name = "m_oBtnFindAddDevice";
            m_oBtnFindAddDeviceProperties.Name = "m_oBtnFindAddDeviceProperties";
            m_oBtnSeparator1.Name = "m_oBtnSeparator1";

            // Registers the form for help handling; Dispose undoes this with RemoveHelpSupport.
            DeviceManager.AddHelpSupport(this);
            // Texts are translated before the first UpdateControls call, so rows built there
            // already use translated status strings.
            Translate();
            // At this point the property list is empty and nothing is selected, so the password
            // and order-info items end up disabled and network/firmware enabled.
            UpdateControls(true);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        // ----------------------------------------------------------------------
        // Summary:~
        //     Unregistering Help support event
        //
        // Description:
        //     Unregistering Help support event
        //
        // Exceptions:
        //   System.Exception:  Base class excpetion 
        // ----------------------------------------------------------------------
        {
            // Help support is removed whatever the disposing flag is; if no device manager is
            // available, only a trace line is written.
            if (DeviceManager != null)
            {
                DeviceManager.RemoveHelpSupport(this);
            }
            else
            {
                System.Diagnostics.Trace.WriteLine("RemoveHelpSupport() failed in " + this.ToString());
            }
            // Designer components are released only on an explicit Dispose, not from a finalizer
            // path.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            // Base disposal runs last, after help support and the designer components are
            // released.
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.m_oLblInfo = new System.Windows.Forms.Label();
            this.m_oToolBar = new System.Windows.Forms.ToolBar();
            this.m_oBtnFindAddDevice = new Zallevia.FCT.PlugInImplementation.SBOX_M.Base.ToolBarButton_Named();
            this.m_oBtnFindAddDeviceProperties = new Zallevia.FCT.PlugInImplementation.SBOX_M.Base.ToolBarButton_Named();
            this.m_oBtnSeparator1 = new Zallevia.FCT.PlugInImplementation.SBOX_M.Base.ToolBarButton_Named();
            this.m_oBtnChangePassword = new Zallevia.FCT.PlugInImplementation.SBOX_M.Base.ToolBarButton_Named();
            this.m_oBtnChangeNetwork = new Zallevia.FCT.PlugInImplementation.SBOX_M.Base.ToolBarButton_Named();
            this.m_oBtnChangeFirmware = new Zallevia.FCT.PlugInImplementation.SBOX_M.Base.ToolBarButton_Named();
            this.m_oBtnBackupFirmware = new System.Windows.Forms.ToolBarButton();
            this.m_oBtnDownloadLicense = new System.Windows.Forms.ToolBarButton();
            this.m_oDownloadLicenseDropDownMenu = new System.Windows.Forms.ContextMenu();
            this.m_oMnuItem_OrderInfo = new System.Windows.Forms.MenuItem();
            this.m_oImgListToolbar = new System.Windows.Forms.ImageList(this.components);
            this.m_oLstVNetworkList = new System.Windows.Forms.ListView();
            this.m_oColDeviceName = new System.Windows.Forms.ColumnHeader();
            this.m_oColIP_Address = new System.Windows.Forms.ColumnHeader();
            this.m_oColStatus = new System.Windows.Forms.ColumnHeader();
            this.m_oColNetworkName = new System.Windows.Forms.ColumnHeader();
            this.m_oColApplicationTypeName = new System.Windows.Forms.ColumnHeader();
            this.m_oColApplicationVersion = new System.Windows.Forms.ColumnHeader();
            this.m_oColUniqueID = new System.Windows.Forms.ColumnHeader();
            this.m_oColHardwareID = new System.Windows.Forms.ColumnHeader();
            this.m_oPnlNetworkList = new System.Windows.Forms.Panel();
            this.m_oCBDisplayAll = new System.Windows.Forms.CheckBox();
            this.m_oContextMenu = new System.Windows.Forms.ContextMenu();
            this.m_oMnuItem_Help = new System.Windows.Forms.MenuItem();
            this.m_oMnuItem_About = new System.Windows.Forms.MenuItem();
            this.m_oPnlNetworkList.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_oLblInfo
            // 
            this.m_oLblInfo.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.m_oLblInfo.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_oLblInfo.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.m_oLblInfo.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.m_oLblInfo.Location = new System.Drawing.Point(0, 0);
            this.m_oLblInfo.Name = "m_oLblInfo";
            this.m_oLblInfo.Size = new System.Drawing.Size(928, 51);
            this.m_oLblInfo.TabIndex = 0;
            this.m_oLblInfo.Text = "Im SBO-DeviceManager können Sie Netzwerk- und Firmware nahe Eigenschaften des ausg" +
                "ewählten Gerätes ändern. Beachten Sie, dass Ihre Änderungen unter Umständen weit" +
                "reichende Auswirkungen haben.";
            this.m_oLblInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_oToolBar
            // 
            this.m_oToolBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
            this.m_oToolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.m_oBtnFindAddDevice,
            this.m_oBtnFindAddDeviceProperties,
            this.m_oBtnSeparator1,
            this.m_oBtnChangePassword,
            this.m_oBtnChangeNetwork,
            this.m_oBtnChangeFirmware,
            this.m_oBtnBackupFirmware,
            this.m_oBtnDownloadLicense});
            this.m_oToolBar.ButtonSize = new System.Drawing.Size(100, 45);
            this.m_oToolBar.Divider = false;
            this.m_oToolBar.DropDownArrows = true;
            this.m_oToolBar.ImageList = this.m_oImgListToolbar;
            this.m_oToolBar.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.m_oToolBar.Location = new System.Drawing.Point(0, 51);
            this.m_oToolBar.Name = "m_oToolBar";
            this.m_oToolBar.ShowToolTips = true;
            this.m_oToolBar.Size = new System.Drawing.Size(928, 57);
            this.m_oToolBar.TabIndex = 1;
            this.m_oToolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.m_oToolBar_ButtonClick);
            // 
            // m_oBtnFindAddDevice
            // 
            this.m_oBtnFindAddDevice.ImageIndex = 0;
            this.m_oBtnFindAddDevice.Name = "";
            this.m_oBtnFindAddDevice.Text = "Suchen";
            // 
            // m_oBtnFindAddDeviceProperties
            // 
            this.m_oBtnFindAddDeviceProperties.ImageIndex = 0;
            this.m_oBtnFindAddDeviceProperties.Name = "";
            this.m_oBtnFindAddDeviceProperties.Text = "Einstellungen";
            // 
            // m_oBtnSeparator1
            // 
            this.m_oBtnSeparator1.Name = "";
            this.m_oBtnSeparator1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // m_oBtnChangePassword
            // 
            this.m_oBtnChangePassword.ImageIndex = 3;
            this.m_oBtnChangePassword.Name = "";
            this.m_oBtnChangePassword.Text = "Passwort";
            // 
            // m_oBtnChangeNetwork
            // 
            this.m_oBtnChangeNetwork.ImageIndex = 4;
            this.m_oBtnChangeNetwork.Name = "";
            this.m_oBtnChangeNetwork.Text = "Netzwerk";
            // 
            // m_oBtnChangeFirmware
            // 
            this.m_oBtnChangeFirmware.ImageIndex = 5;
            this.m_oBtnChangeFirmware.Name = "";
            this.m_oBtnChangeFirmware.Text = "Firmware";
            // 
            // m_oBtnBackupFirmware
            // 
            this.m_oBtnBackupFirmware.ImageIndex = 6;
            this.m_oBtnBackupFirmware.Name = "m_oBtnBackupFirmware";
            this.m_oBtnBackupFirmware.Text = "Backup";
            this.m_oBtnBackupFirmware.ToolTipText = "Backup";
            // 
            // m_oBtnDownloadLicense
            // 
            this.m_oBtnDownloadLicense.DropDownMenu = this.m_oDownloadLicenseDropDownMenu;
            this.m_oBtnDownloadLicense.ImageIndex = 7;
            this.m_oBtnDownloadLicense.Name = "m_oBtnDownloadLicense";
            this.m_oBtnDownloadLicense.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
            this.m_oBtnDownloadLicense.Text = "Firmware Add-In";
            // 
            // m_oDownloadLicenseDropDownMenu
            // 
            this.m_oDownloadLicenseDropDownMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.m_oMnuItem_OrderInfo});
            // 
            // m_oMnuItem_OrderInfo
            // 
            this.m_oMnuItem_OrderInfo.Index = 0;
            this.m_oMnuItem_OrderInfo.Text = "Information für Bestellung Firmware Add-In als Text in Zwischenablage kopieren";
            this.m_oMnuItem_OrderInfo.Click += new System.EventHandler(this.m_oMnuItem_OrderInfo_Click);
            // 
            // m_oImgListToolbar
            // 
            this.m_oImgListToolbar.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("m_oImgListToolbar.ImageStream")));
            this.m_oImgListToolbar.TransparentColor = System.Drawing.Color.White;
            this.m_oImgListToolbar.Images.SetKeyName(0, "");
            this.m_oImgListToolbar.Images.SetKeyName(1, "");
            this.m_oImgListToolbar.Images.SetKeyName(2, "");
            this.m_oImgListToolbar.Images.SetKeyName(3, "");
            this.m_oImgListToolbar.Images.SetKeyName(4, "");
            this.m_oImgListToolbar.Images.SetKeyName(5, "");
            this.m_oImgListToolbar.Images.SetKeyName(6, "");
            this.m_oImgListToolbar.Images.SetKeyName(7, "");
            // 
            // m_oLstVNetworkList
            // 
            this.m_oLstVNetworkList.AllowColumnReorder = true;
            this.m_oLstVNetworkList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.m_oColDeviceName,
            this.m_oColIP_Address,
            this.m_oColStatus,
            this.m_oColNetworkName,
            this.m_oColApplicationTypeName,
            this.m_oColApplicationVersion,
            this.m_oColUniqueID,
            this.m_oColHardwareID});
            this.m_oLstVNetworkList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_oLstVNetworkList.FullRowSelect = true;
            this.m_oLstVNetworkList.GridLines = true;
            this.m_oLstVNetworkList.Location = new System.Drawing.Point(0, 32);
            this.m_oLstVNetworkList.MultiSelect = false;
            this.m_oLstVNetworkList.Name = "m_oLstVNetworkList";
            this.m_oLstVNetworkList.Size = new System.Drawing.Size(928, 345);
            this.m_oLstVNetworkList.TabIndex = 1;
            this.m_oLstVNetworkList.UseCompatibleStateImageBehavior = false;
            this.m_oLstVNetworkList.View = System.Windows.Forms.View.Details;
            this.m_oLstVNetworkList.SelectedIndexChanged += new System.EventHandler(this.m_oLstVNetworkList_SelectedIndexChanged);
            // 
            // m_oColDeviceName
            // 
            this.m_oColDeviceName.Text = "Gerätename";
            this.m_oColDeviceName.Width = 103;
            // 
            // m_oColIP_Address
            // 
            this.m_oColIP_Address.Text = "Netzwerkadresse";
            this.m_oColIP_Address.Width = 180;
            // 
            // m_oColStatus
            // 
            this.m_oColStatus.Text = "Status";
            this.m_oColStatus.Width = 160;
            // 
            // m_oColNetworkName
            // 
            this.m_oColNetworkName.Text = "Zugehörig zu Kamera-Netzwerk";
            this.m_oColNetworkName.Width = 163;
            // 
            // m_oColApplicationTypeName
            // 
            this.m_oColApplicationTypeName.Text = "Bezeichnung";
            this.m_oColApplicationTypeName.Width = 77;
            // 
            // m_oColApplicationVersion
            // 
            this.m_oColApplicationVersion.Text = "Firmware";
            this.m_oColApplicationVersion.Width = 80;
            // 
            // m_oColUniqueID
            // 
            this.m_oColUniqueID.Text = "Unique ID";
            this.m_oColUniqueID.Width = 100;
            // 
            // m_oColHardwareID
            // 
            this.m_oColHardwareID.Text = "Hardware Version";
            // 
            // m_oPnlNetworkList
            // 
            this.m_oPnlNetworkList.Controls.Add(this.m_oLstVNetworkList);
            this.m_oPnlNetworkList.Controls.Add(this.m_oCBDisplayAll);
            this.m_oPnlNetworkList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_oPnlNetworkList.Location = new System.Drawing.Point(0, 108);
            this.m_oPnlNetworkList.Name = "m_oPnlNetworkList";
            this.m_oPnlNetworkList.Size = new System.Drawing.Size(928, 377);
            this.m_oPnlNetworkList.TabIndex = 2;
            // 
            // m_oCBDisplayAll
            // 
            this.m_oCBDisplayAll.Checked = true;
            this.m_oCBDisplayAll.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_oCBDisplayAll.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_oCBDisplayAll.Location = new System.Drawing.Point(0, 0);
            this.m_oCBDisplayAll.Name = "m_oCBDisplayAll";
            this.m_oCBDisplayAll.Size = new System.Drawing.Size(928, 32);
            this.m_oCBDisplayAll.TabIndex = 0;
            this.m_oCBDisplayAll.Text = "Alle Geräte anzeigen (auch solche zu denen eine Verbindung besteht)";
            this.m_oCBDisplayAll.CheckedChanged += new System.EventHandler(this.m_oCBDisplayAll_CheckedChanged);
            // 
            // m_oContextMenu
            // 
            this.m_oContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.m_oMnuItem_Help,
            this.m_oMnuItem_About});
            this.m_oContextMenu.Popup += new System.EventHandler(this.m_oContextMenu_Popup);
            // 
            // m_oMnuItem_Help
            // 
            this.m_oMnuItem_Help.Index = 0;
            this.m_oMnuItem_Help.Text = "Hilfethemen";
            this.m_oMnuItem_Help.Click += new System.EventHandler(this.m_oMnuItem_Help_Click);
            // 
            // m_oMnuItem_About
            // 
            this.m_oMnuItem_About.Index = 1;
            this.m_oMnuItem_About.Text = "Über SBO-DeviceManager...";
            this.m_oMnuItem_About.Click += new System.EventHandler(this.m_oMnuItem_About_Click);
            // 
            // MainForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(928, 485);
            this.ContextMenu = this.m_oContextMenu;
            this.Controls.Add(this.m_oPnlNetworkList);
            this.Controls.Add(this.m_oToolBar);
            this.Controls.Add(this.m_oLblInfo);
            this.HelpButton = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SBO-DeviceManager";
            this.Load += new System.EventHandler(this.DeviceManager_Dlg_Load);
            this.m_oPnlNetworkList.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion Windows Form Designer generated code

        /// <summary>
        /// Resolved on each access through the plug-in module's active multi-sequence rather than
        /// cached, so it follows whatever sequence is active at the time.
        /// </summary>
        private Zallevia.FCT.PlugInImplementation.SBOX_M.Base.DeviceManager DeviceManager
        // ----------------------------------------------------------------------
        // Summary:~
        //     DeviceManger shortcut (readonly access )
        //
        // Description:
        //     This is a convenient way to access the device manager.
        // ----------------------------------------------------------------------
        {
            // Every DeviceManager call in this form, in handlers and in Dispose, goes through this
            // chain.
            get { return PlugInModule.ActiveMultiSequenz.DeviceManager; }
        }

        /// <summary>
        /// Exposes the field m_oPlugInModule through its interface type; translation, language and
        /// path lookups in this form use it.
        /// </summary>
        public Zallevia.FCT.PlugInImplementation.SBOX_M.Base.Interfaces.IDevicePlugInModule_SBOX_M PlugInModule
        // ----------------------------------------------------------------------
        // Summary:~
        //     Gets the SBO-DeviceManger plugin object instance
        //
        // Description:
        //     This provides the relationship between the forms and 
        //     the alls so called plugin provider
        // ----------------------------------------------------------------------
        {
            // Returns the instance created at field initialisation; nothing in this form reassigns
            // it.
            get { return this.m_oPlugInModule; }
        }

        /// <summary>
        /// Each Translate call takes a key and a German fallback text, so a missing key still
        /// leaves readable text on the control.
        /// </summary>
        protected void Translate()
        // ----------------------------------------------------------------------
        // Summary:~
        //     Translates all aplicable components
        //
        // Description:
        //     This function translates all components that have
        //     translateable content and therefore may have different language
        //     representation in dependence of an defined application language in FCT
        //     system
        // ----------------------------------------------------------------------
        {
            // The field is assigned once at construction, so this check passes in the normal path
            // and all texts are set.
            if (PlugInModule != null)
            {
                // Window title; the remaining lines cover the toolbar buttons, info label,
                // checkbox, column headers and menu items.
                this.Text = PlugInModule.Translate("DeviceManager_Dlg.Title", "SBO-DeviceManager");
                // buttons
                this.m_oBtnFindAddDevice.Text = PlugInModule.Translate("DeviceManager_Dlg.m_oBtnFindAddDevice", "Suchen");
                this.m_oBtnFindAddDeviceProperties.Text = PlugInModule.Translate("DeviceManager_Dlg.m_oBtnFindAddDeviceProperties", "Einstellungen");
                // labels
                this.m_oLblInfo.Text = PlugInModule.Translate("DeviceManager_Dlg.m_oLblInfo", "Im SBO-DeviceManager können Sie Netzwerk- und Firmware nahe Eigenschaften des ausgewählten Gerätes ändern. Beachten Sie, dass Ihre Änderungen unter Umständen weitreichende Auswirkungen haben.");
                this.m_oBtnChangePassword.Text = PlugInModule.Translate("DeviceManager_Dlg.m_oBtnChangePassword", "Passwort");
                this.m_oBtnChangeNetwork.Text = PlugInModule.Translate("DeviceManager_Dlg.m_oBtnChangeNetwork", "Netzwerk");
                this.m_oBtnChangeFirmware.Text = PlugInModule.Translate("DeviceManager_Dlg.m_oBtnChangeFirmware", "Firmware");
                this.m_oBtnBackupFirmware.Text = PlugInModule.Translate("DeviceManager_Dlg.m_oBtnBackupFirmware", "Backup");
                this.m_oBtnDownloadLicense.Text = PlugInModule.Translate("DeviceManager_Dlg.m_oBtnDownloadLicense", "Firmware Add-In");
                this.m_oCBDisplayAll.Text = PlugInModule.Translate("DeviceManager_Dlg.m_oCBDisplayAll", "Alle Geräte anzeigen (auch die, die bereits im Kamera-Netzwerk sind oder zu denen eine Verbindung besteht)");
                // Column headers use the shared "CommonTitle." keys, while dialog-specific texts
                // use "DeviceManager_Dlg." keys.
                this.m_oColStatus.Text = PlugInModule.Translate("CommonTitle.Status", "Status");
                this.m_oColApplicationTypeName.Text = PlugInModule.Translate("CommonTitle.ApplicationTypeName", "Bezeichnung");
                this.m_oColApplicationVersion.Text = PlugInModule.Translate("CommonTitle.ApplicationVersion", "Firmware");
                this.m_oColNetworkName.Text = PlugInModule.Translate("CommonTitle.NetworkName", "Zugehörig zu Kamera-Netzwerk");
                this.m_oColDeviceName.Text = PlugInModule.Translate("CommonTitle.DeviceName", "Gerätename");
                this.m_oColIP_Address.Text = PlugInModule.Translate("CommonTitle.Address", "Netzwerkadresse");
                this.m_oColUniqueID.Text = PlugInModule.Translate("CommonTitle.UniqueID", "Unique ID");
                this.m_oColHardwareID.Text = PlugInModule.Translate("CommonTitle.HardwareVersion", "Hardware Version");

                // popup menu
                this.m_oMnuItem_About.Text = PlugInModule.Translate("CommonTitle.About", "Über SBO-DeviceManager...");
                this.m_oMnuItem_Help.Text = PlugInModule.Translate("CommonTitle.HelpTopics", "Hilfethemen");
                // The order-info menu item is translated here as well, though it only becomes
                // enabled through UpdateControls.
                this.m_oMnuItem_OrderInfo.Text = PlugInModule.Translate("CommonTitle.OrderInfo", "Information für Bestellung Firmware Add-In als Text in Zwischenablage kopieren");
            }
        }

        /// <summary>
        /// The first search runs in the Load handler, so the list is filled before the form becomes
        /// visible to the user.
        /// </summary>
        private void DeviceManager_Dlg_Load(object sender, System.EventArgs e)
        // ----------------------------------------------------------------------
        // Summary:~
        //     This function is called, when the main dialog form is loaded and shown.
        //
        // Description:
        //     This is executed, as soon as the main dialog is shown
        //     so we start a device network discovery to get the list of
        //     located devices
        // ----------------------------------------------------------------------
        {
            // FindAdd ends with UpdateControls(true), so the list and button states are ready
            // after loading.
            FindAdd();
        }

        /// <summary>
        /// Starts device discovery on network.
        /// Fills device list.
        /// </summary>
        private void FindAdd()
        {
            // Darstellung liste der devices zum auswählen zu Befehlen
            Cursor cursor = System.Windows.Forms.Cursor.Current;
            // The previous cursor is saved and restored in the finally block, so an exception
            // during the search cannot leave the wait cursor in place.
            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
            // The outer try exists only for the cursor reset; the inner try turns search errors
            // into a message box.
            try
            {
                // Search and copy are inside this block, so a failure in either reports the same
                // "search error" message.
                try
                {
                    // A fresh list receives the search result, so the shared list is only touched
                    // after DeviceFind returns.
                    Device_NetworkPropertyList oList = new Device_NetworkPropertyList();
                    // A return value of 0 from DeviceFind triggers the "no device found" hint,
                    // unless the show-all checkbox is checked.
                    if (DeviceManager.DeviceFind(oList) == 0)
                    {
                        if (!m_oCBDisplayAll.Checked)
                        {
                            // Even after this message the code continues, clears the shared list
                            // and copies whatever oList holds.
                            MessageBox.Show(PlugInModule.Translate("DeviceManager.ConnectErr5", "Es wurde kein Gerät über Ethernet gefunden.\nPrüfen Sie die Geräte und gegebenenfalls die Such-Einstellungen."));
                        }
                    }
                    // The old result is discarded and replaced. Contains uses the properties
                    // type's own equality, so two search entries that compare equal produce one
                    // row. For example, entries A, B and A' with A' equal to A leave two items.
                    m_oNetworkPropertyList.Clear();
                    // Copying in search order keeps the first of any equal entries.
                    foreach (IDevice_NetworkProperties oNetworkProperties in oList)
                    {
                        if (!m_oNetworkPropertyList.Contains(oNetworkProperties))
                        {
                            m_oNetworkPropertyList.Add(oNetworkProperties);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // ex.Message is appended directly to the translated prefix. After a failure
                    // the shared list may be empty or only partly filled, depending on where the
                    // exception was raised.
                    System.Windows.Forms.MessageBox.Show(PlugInModule.Translate("DeviceManager_Dlg.FindAddErr1", "Fehler bei Gerätesuche") + ex.Message,
                        PlugInModule.Translate("DialogTitle.Error", "Fehler"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
            finally
            {
                // The cursor is restored before the list is rebuilt, so the rebuild runs with the
                // normal cursor.
                System.Windows.Forms.Cursor.Current = cursor;
            }
            // Runs outside the try blocks, so the list view and buttons are refreshed even after a
            // failed search.
            UpdateControls(true);
        }

        #region ToolBarClickHandler

        /// <summary>
        /// Buttons are identified by object reference, not by text or name. The device branches
        /// share one pattern: take the selected row's Tag, reject a device reporting not
        /// connectable, call the DeviceManager service, report errors, then search again.
        /// </summary>
        private void m_oToolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
        // ----------------------------------------------------------------------
        // Summary:~
        //     Toolbar button click handler
        //
        // Description:
        //     This function handles the tools bar buttons.
        //
        // Exceptions:
        //   System.Exception:  Base class excpetion 
        // ----------------------------------------------------------------------
        {
            // A plain search refreshes the list and button states.
            if (e.Button == m_oBtnFindAddDevice)
            {
                FindAdd();
            }
            else if (e.Button == m_oBtnFindAddDeviceProperties)
            {
                // A new search runs only when the search-properties dialog reports a change by
                // returning true.
                if (DeviceManager.NetworkDiscovery_ChangeProperties())
                {
                    FindAdd();
                }
            }
            else if (e.Button == m_oBtnChangePassword)
            {
                // Password change acts only when a row is selected; with no selection, this branch
                // does nothing.
                IDevice_NetworkProperties oNetworkProperties = null;
                // MultiSelect is off, so at most one item is selected and index 0 is the chosen
                // device.
                if (m_oLstVNetworkList.SelectedItems != null && m_oLstVNetworkList.SelectedItems.Count > 0)
                {
                    ListViewItem oItem = m_oLstVNetworkList.SelectedItems[0];
                    if (oItem != null && oItem.Tag != null &&
                        oItem.Tag is IDevice_NetworkProperties)
                    {
                        oNetworkProperties = (IDevice_NetworkProperties)oItem.Tag;
                        // Connectability is checked again at click time. A device reporting not
                        // connectable ends the handler with an error message, before any service
                        // call and without a new search.
                        if (oNetworkProperties.IsDeviceConnectable() == false)
                        {
                            System.Windows.Forms.MessageBox.Show(PlugInModule.Translate("DeviceManager_Dlg.DeviceInUseErr1",
                                "Dieses Gerät ist bereits belegt. Dieser Vorgang kann nur mit Geräten gemacht werden, die noch nicht belegt sind"), PlugInModule.Translate("DialogTitle.Error", "Fehler"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                            return;
                        }
                    }
                    // Success and failure of the service call are reported separately from
                    // exceptions it throws.
                    try
                    {
                        // A true result shows the success notice; false shows the "password not
                        // changed" error.
                        if (DeviceManager.DeviceService_ChangePassword(oNetworkProperties))
                        {
                            System.Windows.Forms.MessageBox.Show(PlugInModule.Translate("DeviceManager_Dlg.PasswdOK", "Das Passwort wurde erfolgreich geändert."), PlugInModule.Translate("DialogTitle.Info", "Hinweis"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                        }
                        else
                        {
                            System.Windows.Forms.MessageBox.Show(PlugInModule.Translate("DeviceManager_Dlg.PasswdErr1", "Das Passwort wurde nicht geändert."), PlugInModule.Translate("DialogTitle.Error", "Fehler"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // The message starts with the generic failure text and adds one line
                        // naming the device. That line explains either a rejected old password or
                        // a failed connection.
                        string sMsg = PlugInModule.Translate("DeviceManager_Dlg.PasswdErr1", "Das Passwort wurde nicht geändert.");
                        sMsg += "\r\n";
                        // A SecurityException from the interfaces namespace is taken as a rejected
                        // old password. Any other exception is reported as a connection failure.
                        if (ex is Zallevia.FCT.PlugInImplementation.SBOX_M.Interfaces.SecurityException)
                        {
                            // Only the security case writes a trace line.
                            Trace.Write("DeviceService_ChangePassword ungültiges Passwort" + ex.Message);
                            sMsg += "  - " + oNetworkProperties.GetDisplayName() + ": " + PlugInModule.Translate("Device_ChangePassword_Dlg.PwdErr5", "Das alte Passwort wurde nicht akzeptiert.");
                        }
                        else
                        {
                            sMsg += "  - " + oNetworkProperties.GetDisplayName() + ":" + PlugInModule.Translate("DeviceManager.ConnectErr2", " konnte nicht verbunden werden");
                        }
                        // This branch ends without FindAdd, so the list keeps its previous content
                        // after a password change.
                        System.Windows.Forms.MessageBox.Show(sMsg, PlugInModule.Translate("DialogTitle.Error", "Fehler"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    }
                }
            }

            else if (e.Button == m_oBtnChangeNetwork)
            {
                // Network settings have two paths: with a selected row, the DeviceManager service
                // handles it; without one, the device is caught during its reboot by
                // DoChangeNetworkSettings.
                IDevice_NetworkProperties oNetworkProperties = null;
                // A selected row takes the service path.
                if (m_oLstVNetworkList.SelectedItems != null && m_oLstVNetworkList.SelectedItems.Count > 0)
                    // use selected device
                {
                    ListViewItem oItem = m_oLstVNetworkList.SelectedItems[0];
                    if (oItem != null && oItem.Tag != null &&
                        oItem.Tag is IDevice_NetworkProperties)
                    {
                        oNetworkProperties = (IDevice_NetworkProperties)oItem.Tag;
                        if (oNetworkProperties.IsDeviceConnectable() == false)
                        {
                            System.Windows.Forms.MessageBox.Show(PlugInModule.Translate("DeviceManager_Dlg.DeviceInUseErr1",
                                "Dieses Gerät ist bereits belegt. Dieser Vorgang kann nur mit Geräten gemacht werden, die noch nicht belegt sind"), PlugInModule.Translate("DialogTitle.Error", "Fehler"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                            return;
                        }
                    }
                    try
                    {
                        // Exceptions from the service are written to the trace and shown as a
                        // generic failure; no result value is checked.
                        DeviceManager.DeviceService_ChangeNetworkSettings(oNetworkProperties);
                    }
                    catch (System.Exception ex)
                    {
                        System.Diagnostics.Trace.WriteLine(ex.ToString());
                        System.Windows.Forms.MessageBox.Show(PlugInModule.Translate("DeviceManager_Dlg.ChangeNetworkErr1",
                            "Die Netzwerkeinstellungen konnten nicht geändert werden"), PlugInModule.Translate("DialogTitle.Error", "Fehler"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    }
                }
                else
                    // use device recognition by boot
                {
                    // Cancel on the boot-detection question returns at once, with no connection
                    // attempt and no new search.
                    if (DialogResult.Cancel == System.Windows.Forms.MessageBox.Show(PlugInModule.Translate("DeviceManager_Dlg.DeviceBootDetectStr1",
                        "Es wurde kein Gerät aus der Liste ausgewählt.\r\nWollen Sie ein Gerät durch dessen Boot-Vorgang auswählen ?\r\nInfo:\r\nBeim Geräte-Neugestart (Boot-Vorgang) sendet ein Gerät Daten ins Netzwerk und kann damit identifiziert werden."),
                        PlugInModule.Translate("DialogTitle.Confirm", "Bestätigen"), System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Question))
                    {
                        return;
                    }

                    // DoChangeNetworkSettings returns true only when the download of the edited
                    // configuration blocks reported success.
                    if (DoChangeNetworkSettings())
                    {
                        string strInfo = PlugInModule.Translate("DeviceManager_Dlg.ChangeNetworkOK",
                            "Die Netzwerkeinstellungen wurde erfolgreich geändert");
                        // The reboot instruction is appended on success and on failure, looked up
                        // through DeviceManager.Translate with the same key in both cases.
                        strInfo = strInfo + "\r\n\r\n"
                            + DeviceManager.Translate("Device_ChangeFirmware_Dlg.FirmwareDownload_Abort",
                            "Das Gerät führt nun einen Neustart durch.\r\nSobald die LED 'A' am Gerät wieder "
                            + "grün leuchtet bzw. blinkt drücken Sie hier den OK Knopf.");
                        System.Windows.Forms.MessageBox.Show(strInfo, PlugInModule.Translate("DialogTitle.Info", "Hinweis"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                    }
                    else
                    {
                        // The failure text uses the same key as the selected-device error above,
                        // followed by the reboot instruction.
                        string strInfo = PlugInModule.Translate("DeviceManager_Dlg.ChangeNetworkErr1",
                            "Die Netzwerkeinstellungen konnten nicht geändert werden");
                        strInfo = strInfo + "\r\n"
                            + DeviceManager.Translate("Device_ChangeFirmware_Dlg.FirmwareDownload_Abort",
                            "Das Gerät führt nun einen Neustart durch.\r\nSobald die LED 'A' am Gerät wieder "
                            + "grün leuchtet bzw. blinkt drücken Sie hier den OK Knopf.");
                        System.Windows.Forms.MessageBox.Show(strInfo, PlugInModule.Translate("DialogTitle.Error", "Fehler"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    }
                }
                // Reached after both paths, so the list reflects any address the device now
                // reports.
                FindAdd();
            }

            else if (e.Button == m_oBtnChangeFirmware)
            {
                // Firmware change follows the same selection pattern as network settings. Without
                // a selection, the user is asked, and an empty properties object is passed on
                // instead of a connection being prepared here.
                IDevice_NetworkProperties oNetworkProperties = null;
                if (m_oLstVNetworkList.SelectedItems != null && m_oLstVNetworkList.SelectedItems.Count > 0)
                    // use selected device
                {
                    // The Tag taken from the selected row is the device passed to
                    // DeviceService_ChangeFirmware.
                    ListViewItem oItem = m_oLstVNetworkList.SelectedItems[0];
                    if (oItem != null && oItem.Tag != null &&
                        oItem.Tag is IDevice_NetworkProperties)
                    {
                        oNetworkProperties = (IDevice_NetworkProperties)oItem.Tag;
                        if (oNetworkProperties.IsDeviceConnectable() == false)
                        {
                            System.Windows.Forms.MessageBox.Show(PlugInModule.Translate("DeviceManager_Dlg.DeviceInUseErr1",
                                "Dieses Gerät ist bereits belegt. Dieser Vorgang kann nur mit Geräten gemacht werden, die noch nicht belegt sind"), PlugInModule.Translate("DialogTitle.Error", "Fehler"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                            return;
                        }
                    }
                }
                else
                    // use device recognition by boot
                {
                    // Cancel here leaves without calling the service and without refreshing the
                    // list.
                    if (DialogResult.Cancel == System.Windows.Forms.MessageBox.Show(PlugInModule.Translate("DeviceManager_Dlg.DeviceBootDetectStr1",
                        "Es wurde kein Gerät aus der Liste ausgewählt.\r\nWollen Sie ein Gerät durch dessen Boot-Vorgang auswählen ?\r\nInfo:\r\nBeim Geräte-Neugestart (Boot-Vorgang) sendet ein Gerät Daten ins Netzwerk und kann damit identifiziert werden."),
                        PlugInModule.Translate("DialogTitle.Confirm", "Bestätigen"), System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Question))
                    {
                        return;
                    }
                    // A newly constructed properties object stands for "no device chosen from the
                    // list" when passed to the firmware service.
                    oNetworkProperties = new Device_NetworkProperties();
                }

                try
                {
                    // Errors are logged with their full text and shown as one generic message; the
                    // list is refreshed afterwards in either case.
                    DeviceManager.DeviceService_ChangeFirmware(oNetworkProperties);
                }
                catch (System.Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex.ToString());
                    System.Windows.Forms.MessageBox.Show(PlugInModule.Translate("DeviceManager_Dlg.ChangeFirmwareErr1",
                        "Die Firmware konnten nicht geändert werden"), PlugInModule.Translate("DialogTitle.Error", "Fehler"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
                // The refresh runs after success and after a caught exception alike.
                FindAdd();
            }
            else if (e.Button == m_oBtnBackupFirmware)
            {
                // Backup uses the same selection, confirmation and empty-object pattern as the
                // firmware branch.
                IDevice_NetworkProperties oNetworkProperties = null;
                if (m_oLstVNetworkList.SelectedItems != null && m_oLstVNetworkList.SelectedItems.Count > 0)
                    // use selected device
                {
                    ListViewItem oItem = m_oLstVNetworkList.SelectedItems[0];
                    if (oItem != null && oItem.Tag != null &&
                        oItem.Tag is IDevice_NetworkProperties)
                    {
                        oNetworkProperties = (IDevice_NetworkProperties)oItem.Tag;
                        if (oNetworkProperties.IsDeviceConnectable() == false)
                        {
                            System.Windows.Forms.MessageBox.Show(PlugInModule.Translate("DeviceManager_Dlg.DeviceInUseErr1",
                                "Dieses Gerät ist bereits belegt. Dieser Vorgang kann nur mit Geräten gemacht werden, die noch nicht belegt sind"), PlugInModule.Translate("DialogTitle.Error", "Fehler"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                            return;
                        }
                    }
                }
                else
                    // use device recognition by boot
                {
                    if (DialogResult.Cancel == System.Windows.Forms.MessageBox.Show(PlugInModule.Translate("DeviceManager_Dlg.DeviceBootDetectStr1",
                        "Es wurde kein Gerät aus der Liste ausgewählt.\r\nWollen Sie ein Gerät durch dessen Boot-Vorgang auswählen ?\r\nInfo:\r\nBeim Geräte-Neugestart (Boot-Vorgang) sendet ein Gerät Daten ins Netzwerk und kann damit identifiziert werden."),
                        PlugInModule.Translate("DialogTitle.Confirm", "Bestätigen"), System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Question))
                    {
                        return;
                    }
                    oNetworkProperties = new Device_NetworkProperties();
                }

                try
                {
                    // Exceptions from the backup are traced and reported; a normal return is not
                    // checked for a result.
                    DeviceManager.DeviceService_BackupFirmware(oNetworkProperties);
                }
                catch (System.Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex.ToString());
                    System.Windows.Forms.MessageBox.Show(PlugInModule.Translate("DeviceManager_Dlg.ChangeBackupErr1",
                        "Das Backup konnte nicht erfolgreich durchgeführt werden"), PlugInModule.Translate("DialogTitle.Error", "Fehler"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
                // The list is searched again after the backup attempt.
                FindAdd();
            }
            else if (e.Button == m_oBtnDownloadLicense)
            {
                // Add-in download uses the same pattern; it is reached by clicking the body of the
                // drop-down button.
                IDevice_NetworkProperties oNetworkProperties = null;
                if (m_oLstVNetworkList.SelectedItems != null && m_oLstVNetworkList.SelectedItems.Count > 0)
                    // use selected device
                {
                    ListViewItem oItem = m_oLstVNetworkList.SelectedItems[0];
                    if (oItem != null && oItem.Tag != null &&
                        oItem.Tag is IDevice_NetworkProperties)
                    {
                        oNetworkProperties = (IDevice_NetworkProperties)oItem.Tag;
                        if (oNetworkProperties.IsDeviceConnectable() == false)
                        {
                            System.Windows.Forms.MessageBox.Show(PlugInModule.Translate("DeviceManager_Dlg.DeviceInUseErr1",
                                "Dieses Gerät ist bereits belegt. Dieser Vorgang kann nur mit Geräten gemacht werden, die noch nicht belegt sind"), PlugInModule.Translate("DialogTitle.Error", "Fehler"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                            return;
                        }
                    }
                }
                else
                    // use device recognition by boot
                {
                    if (DialogResult.Cancel == System.Windows.Forms.MessageBox.Show(PlugInModule.Translate("DeviceManager_Dlg.DeviceBootDetectStr1",
                        "Es wurde kein Gerät aus der Liste ausgewählt.\r\nWollen Sie ein Gerät durch dessen Boot-Vorgang auswählen ?\r\nInfo:\r\nBeim Geräte-Neugestart (Boot-Vorgang) sendet ein Gerät Daten ins Netzwerk und kann damit identifiziert werden."),
                        PlugInModule.Translate("DialogTitle.Confirm", "Bestätigen"), System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Question))
                    {
                        return;
                    }
                    oNetworkProperties = new Device_NetworkProperties();
                }
                try
                {
                    // The add-in service receives either the selected device or a new empty
                    // properties object.
                    DeviceManager.DeviceService_DownloadAddIn(oNetworkProperties);
                }
                catch (System.Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex.ToString());
                    // Any exception becomes the "add-in could not be transferred" message after
                    // being traced.
                    System.Windows.Forms.MessageBox.Show(PlugInModule.Translate("DeviceManager_Dlg.DownloadLicenseErr1",
                        "Das Firmware Add-In konnte nicht zum Geräte übertragen werden"), PlugInModule.Translate("DialogTitle.Error", "Fehler"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
                // Searching again refreshes status and version columns after the download attempt.
                FindAdd();
            }
        }

        #endregion ToolBarClickHandler

        /// <summary>
        /// Button states are computed into local flags first and applied together at the end, so
        /// all exits of the selection logic share one assignment path.
        /// </summary>
        public void UpdateControls(bool bUpdateList)
        // ----------------------------------------------------------------------
        // Summary:~
        //     Updateds activity of control buttons
        //
        // Description:
        //     This function enables/disables the visibility of the function
        //     buttons, which dependes on the current device selections.
        //     "bUpdateList" defines that the network list code is updated
        //     toffer a new selection. (Can be omitted if network list is not needed.)
        // ----------------------------------------------------------------------
        {
            // The rebuild clears the list view's selection, so after UpdateControls(true) no row
            // is selected and the default flags below apply.
            if (bUpdateList) UpdateLstbDeviceList();
            // Defaults without a single selected row: password and order info are off, while
            // network and firmware stay on because those branches can work without a selected
            // device.
            bool bButtonChangePasswordEnabled = false;
            bool bButtonChangeNetworkEnabled = true;
            bool bButtonChangeFirmwareEnabled = true;
            bool bMnuItemOrderInfoEnabled = false;
            // A selection count of exactly one is needed to change the defaults.
            if (m_oLstVNetworkList.SelectedItems != null && m_oLstVNetworkList.SelectedItems.Count == 1)
            {
                ListViewItem oItem = m_oLstVNetworkList.SelectedItems[0];
                if (oItem != null && oItem.Tag != null &&
                    oItem.Tag is IDevice_NetworkProperties)
                {
                    IDevice_NetworkProperties oNetworkProperties = (IDevice_NetworkProperties)oItem.Tag;
                    // A device reporting not connectable disables password, network and firmware,
                    // and therefore backup and add-in as well.
                    if (oNetworkProperties.IsDeviceConnectable() == false)
                    {
                        bButtonChangePasswordEnabled = false;
                        bButtonChangeNetworkEnabled = false;
                        bButtonChangeFirmwareEnabled = false;
                    }
                    else
                    {
                        // ApplicationTypeID 1 allows the password button. For this type, network
                        // and firmware also need a non-empty DeviceUniqueID. For example, type 1
                        // with an empty ID leaves only the password button, subject to the
                        // reachability test below.
                        if (oNetworkProperties.ApplicationTypeID == 1)
                        {
                            bButtonChangePasswordEnabled = true;
                            if (oNetworkProperties.DeviceUniqueID.Length > 0)
                            {
                                bButtonChangeNetworkEnabled = true;
                                bButtonChangeFirmwareEnabled = true;
                            }
                            else
                            {
                                bButtonChangeNetworkEnabled = false;
                                bButtonChangeFirmwareEnabled = false;
                            }
                        }
                        else
                        {
                            // For any other type, the password button is off, network and firmware
                            // are on, and the order-info menu item is enabled.
                            bButtonChangePasswordEnabled = false;
                            bButtonChangeNetworkEnabled = true;
                            bButtonChangeFirmwareEnabled = true;
                            bMnuItemOrderInfoEnabled = true;
                        }
                    }
                    // more disable rules 
                    // if we can esxpect that we have no connection to network adapter to a device we set it in windows disabled
                    if (bButtonChangePasswordEnabled == true)
                    {                                                 
                        // The password button also needs the device address to be reachable from
                        // this host. An empty gateway string becomes IPAddress.Any before the
                        // test, and any parse error disables the button.
                        try
                        {
                            System.Net.IPAddress oDeviceIpAddress = System.Net.IPAddress.Parse(oNetworkProperties.DeviceNetwork_Address);
                            System.Net.IPAddress oDeviceIpNetmask = System.Net.IPAddress.Parse(oNetworkProperties.DeviceNetwork_Mask);
                            System.Net.IPAddress oDeviceIpGateway = System.Net.IPAddress.Any;
                            if (oNetworkProperties.DeviceNetwork_Gateway.Length > 0)
                                oDeviceIpGateway = System.Net.IPAddress.Parse(oNetworkProperties.DeviceNetwork_Gateway);
                            // The same IsHostReachable test decides the "same network" part of the
                            // status column in UpdateLstbDeviceList.
                            if (NetworkUtils.IsHostReachable(oDeviceIpAddress, oDeviceIpNetmask, oDeviceIpGateway) == false)
                            {
                                bButtonChangePasswordEnabled = false;
                            }
                        }
                        catch
                        {
                            bButtonChangePasswordEnabled = false;
                        }
                    }
                }
            }
            // Local flags are copied onto the controls here.
            if (bButtonChangePasswordEnabled)
                this.m_oBtnChangePassword.Enabled = true;
            else
                this.m_oBtnChangePassword.Enabled = false;

            if (bButtonChangeNetworkEnabled)
                this.m_oBtnChangeNetwork.Enabled = true;
            else
                this.m_oBtnChangeNetwork.Enabled = false;

            // One flag drives three buttons: firmware change, backup and add-in download are
            // enabled or disabled together.
            if (bButtonChangeFirmwareEnabled)
            {
                this.m_oBtnChangeFirmware.Enabled = true;
                this.m_oBtnBackupFirmware.Enabled = true;
                this.m_oBtnDownloadLicense.Enabled = true;
            }
            else
            {
                this.m_oBtnChangeFirmware.Enabled = false;
                this.m_oBtnBackupFirmware.Enabled = false;
                this.m_oBtnDownloadLicense.Enabled = false;
            }

            // The order-info item is enabled only for a single selected connectable device whose
            // ApplicationTypeID is not 1.
            if (bMnuItemOrderInfoEnabled)
                this.m_oMnuItem_OrderInfo.Enabled = true;
            else
                this.m_oMnuItem_OrderInfo.Enabled = false;
        }

        /// <summary>
        /// Update network list
        /// </summary>
        public void UpdateLstbDeviceList()
        {
            // A call made while a rebuild is running returns at once instead of clearing the list
            // a second time.
            if (m_bUpdateLstb_InProgress) return;
            m_bUpdateLstb_InProgress = true;
            try
            {
                // Layout is suspended while rows are cleared and added, and resumed in the finally
                // block even after an exception.
                m_oLstVNetworkList.SuspendLayout();
                m_oLstVNetworkList.Items.Clear();
                // Clearing Items and the selection also means the existing-row lookup below can
                // only match a row added earlier in this same pass for the same object.
                m_oLstVNetworkList.SelectedItems.Clear();

                foreach (IDevice_NetworkProperties oNetworkProperties in m_oNetworkPropertyList)
                {
                    // All three flags start true, so a device whose checks throw early keeps the
                    // values not yet changed.
                    bool bIsDeviceConnectable = true;
                    bool bIsHostInTheSameNetwork = true;
                    bool bHasDeviceFirmware = true;
                    try
                    {
                        //handle the case the connected host is in the same network of the device
                        if (oNetworkProperties.IsDeviceConnectable() == false)
                        {
                            bIsDeviceConnectable = false;
                        }
                        // An empty DeviceUniqueID marks the device as having no firmware for the
                        // status column.
                        if (oNetworkProperties.DeviceUniqueID.Length == 0)
                        {
                            bHasDeviceFirmware = false;
                        }
                        // Set to false before parsing, so the flag becomes true only when
                        // IsHostReachable succeeds. A parse error lands in the catch, which sets
                        // it back to true.
                        bIsHostInTheSameNetwork = false;
                        System.Net.IPAddress oDeviceIpAddress = System.Net.IPAddress.Parse(oNetworkProperties.DeviceNetwork_Address);
                        System.Net.IPAddress oDeviceIpNetmask = System.Net.IPAddress.Parse(oNetworkProperties.DeviceNetwork_Mask);
                        System.Net.IPAddress oDeviceIpGateway = System.Net.IPAddress.Any;
                        // An empty gateway string leaves IPAddress.Any as the gateway passed to
                        // the reachability test.
                        if (oNetworkProperties.DeviceNetwork_Gateway.Length > 0)
                        {
                            oDeviceIpGateway = System.Net.IPAddress.Parse(oNetworkProperties.DeviceNetwork_Gateway);
                        }
                        if (NetworkUtils.IsHostReachable(oDeviceIpAddress, oDeviceIpNetmask, oDeviceIpGateway) == true)
                        {
                            bIsHostInTheSameNetwork = true;
                        }
                    }
                    catch
                    {
                        // Unparseable address data is treated as "same network" for display,
                        // whereas UpdateControls disables the password button in the same case.
                        bIsHostInTheSameNetwork = true;
                    }
                    // Connectable devices are always shown; others only when the show-all checkbox
                    // is checked, otherwise their row is removed below.
                    if (bIsDeviceConnectable || this.m_oCBDisplayAll.Checked)
                    {
                        bool bAddNewItem = true;
                        // look for existing item
                        ListViewItem oListViewItem = null;
                        foreach (ListViewItem oItem in m_oLstVNetworkList.Items)
                        {
                            // but it is the problem of the equals operator 
                            // which could create not a distinguished device affilication
                            if (oItem.Tag == oNetworkProperties)
                            {
                                bAddNewItem = false;
                                oListViewItem = oItem;
                            }
                        }
                        if (bAddNewItem)
                        {
                            // Sub-items are added in column order: name, display address, status,
                            // network name, type name, application version, unique ID, hardware
                            // version.
                            ListViewItem oListViewItemAdd = new ListViewItem(oNetworkProperties.DeviceName);
                            oListViewItemAdd.Tag = oNetworkProperties;
                            oListViewItemAdd.SubItems.Add(oNetworkProperties.GetDisplayAddress());
                            // Status for a connectable device comes from two flags. Both true
                            // gives green "connectable". Firmware without same network gives green
                            // "restricted, no password change". Same network without firmware
                            // gives green "password change only". Neither gives red "not
                            // connectable".
                            if (bIsDeviceConnectable == true)
                            {
                                // These combinations match UpdateControls, where the password
                                // button needs reachability and type-1 network/firmware actions
                                // need a unique ID.
                                if (bIsHostInTheSameNetwork == true && bHasDeviceFirmware == true)
                                {
                                    oListViewItemAdd.SubItems.Add(PlugInModule.Translate("Status.Connectable", "Verbindbar"));
                                    oListViewItemAdd.ForeColor = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.Green);
                                }
                                else if (bIsHostInTheSameNetwork == false && bHasDeviceFirmware == true)
                                {
                                    oListViewItemAdd.SubItems.Add(PlugInModule.Translate("DeviceManager_Dlg.Connectable_NoPassword", "Eingeschränkt verbindbar (nicht für Passwortänderung)"));
                                    oListViewItemAdd.ForeColor = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.Green);
                                }
                                else if (bIsHostInTheSameNetwork == true && bHasDeviceFirmware == false)
                                {
                                    oListViewItemAdd.SubItems.Add(PlugInModule.Translate("DeviceManager_Dlg.Connectable_OnlyPassword", "Eingeschränkt verbindbar (nur für Passwortänderung)"));
                                    oListViewItemAdd.ForeColor = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.Green);
                                }
                                else
                                {
                                    oListViewItemAdd.SubItems.Add(PlugInModule.Translate("DeviceManager_Dlg.NotConnectable_NetworkSettings", "Nicht verbindbar (keine passende oder gültige Netzwerkeinstellungen)")); 
                                    oListViewItemAdd.ForeColor = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.Red);
                                }
                            }
                            else
                            {
                                // A device reporting not connectable gets the red "in use by
                                // another user" status, whatever the other flags are.
                                oListViewItemAdd.SubItems.Add(PlugInModule.Translate("Status.NotConnectable_DeviceInUse", "Nicht verbindbar (Verbunden mit anderem Benutzer)"));
                                oListViewItemAdd.ForeColor = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.Red);
                            }
                            oListViewItemAdd.SubItems.Add(oNetworkProperties.NetworkName);
                            oListViewItemAdd.SubItems.Add(oNetworkProperties.ApplicationTypeName);
                            oListViewItemAdd.SubItems.Add(oNetworkProperties.GetApplicationVersion());
                            oListViewItemAdd.SubItems.Add(oNetworkProperties.DeviceUniqueID);
                            oListViewItemAdd.SubItems.Add(oNetworkProperties.HardwareVersion);
                            
                            // The new row's Tag is the properties object, which the toolbar
                            // handlers and the order-info handler read back.
                            m_oLstVNetworkList.Items.Add(oListViewItemAdd);
                        }
                        else if (!bAddNewItem && oListViewItem != null)
                        {
                            // oListViewItem is there and refresh only
                            oListViewItem.SubItems.Clear();
                            // The refresh path writes the same columns, but picks its status text
                            // only from connectability, not from the network and firmware flags.
                            oListViewItem.Text = oNetworkProperties.DeviceName;
                            oListViewItem.SubItems.Add(oNetworkProperties.GetDisplayAddress());
                            if (bIsDeviceConnectable == true)
                            {
                                oListViewItem.SubItems.Add(PlugInModule.Translate("Status.Connectable", "Verbindbar"));
                                oListViewItem.ForeColor = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.Green);
                            }
                            else
                            {
                                oListViewItem.SubItems.Add(PlugInModule.Translate("Status.NotConnectable_DeviceInUse", "Nicht verbindbar (Verbunden mit anderem Benutzer)"));
                                oListViewItem.ForeColor = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.Red);
                            }
                            oListViewItem.SubItems.Add(oNetworkProperties.NetworkName);
                            oListViewItem.SubItems.Add(oNetworkProperties.ApplicationTypeName);
                            oListViewItem.SubItems.Add(oNetworkProperties.GetApplicationVersion());
                            oListViewItem.SubItems.Add(oNetworkProperties.DeviceUniqueID);
                            oListViewItem.SubItems.Add(oNetworkProperties.HardwareVersion);
                        }
                    }
                    else
                    {
                        // clear not usable list entry
                        ListViewItem oListViewItem = null;
                        {
                            // Linear search stopping at the first row whose Tag is the same
                            // object.
                            int iCount = m_oLstVNetworkList.Items.Count;
                            for (int i = 0; i < iCount && oListViewItem == null; i++)
                            {
                                ListViewItem oItem = m_oLstVNetworkList.Items[i];
                                if (oItem != null && oItem.Tag == oNetworkProperties)
                                {
                                    oListViewItem = oItem;
                                }
                            }
                        }
                        // The Contains check guards Remove against a row no longer in the
                        // collection.
                        if (oListViewItem != null && m_oLstVNetworkList.Items.Contains(oListViewItem))
                        {
                            m_oLstVNetworkList.Items.Remove(oListViewItem);
                        }
                    }	// if
                }	// for
            }
            catch (System.Exception ex)
            {
                // An exception here ends the whole pass with only a trace line, leaving the rows
                // added so far.
                System.Diagnostics.Trace.WriteLine(ex.ToString());
            }
            finally
            {
                // Layout is resumed and the guard flag released even when the pass failed.
                m_oLstVNetworkList.ResumeLayout();
                m_bUpdateLstb_InProgress = false;
            }
        }

        #region focus and selection events

        /// <summary>
        /// Toggling show-all needs a full rebuild, since it changes which rows exist.
        /// </summary>
        private void m_oCBDisplayAll_CheckedChanged(object sender, System.EventArgs e)
        {
            UpdateControls(true);
        }

        private void m_oLstVNetworkList_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Selection changes only recompute button states; a rebuild here would clear the
            // selection that triggered the event.
            UpdateControls(false);
        }

        #endregion focus and selection events

        /// <summary>
        /// Flow: ask for a reboot, connect through the firmware list, read the two configuration
        /// blocks, decode fields at fixed offsets into a properties object, let the user edit them,
        /// encode them back into the same byte arrays, then download the blocks. Each early exit
        /// disconnects the device first.
        /// </summary>
        private bool DoChangeNetworkSettings()
        // ----------------------------------------------------------------------
        // Summary:~
        //     Change the network settings of a device in boot state
        //
        // Description:
        //     This function changes the network settings of a device which
        //     is in boot state. On boot normally the flash and ram is scanned for
        //     device properties. Two block are read to change e.g. the IP address
        //     of the device
        // 
        // Returns:
        //     True if succeed - false otherwise
        // ----------------------------------------------------------------------
        {
            // Unique ID 0 means no specific device. DoConnectDevice then never reuses an existing
            // connection and hands 0 to the connect worker.
            long lUniqueID = 0;
            // Create list of firmware items
            FirmwareList oFirmwareList = new FirmwareList(lUniqueID, PlugInModule);

            // The reboot notice has only an OK button; any other result ends the method before a
            // connection is attempted.
            if (DialogResult.OK != System.Windows.Forms.MessageBox.Show(
                DeviceManager.Translate("Device_ChangeFirmware_Dlg.RequestReboot",
                "Um diese Verbindung herzustellen, muss das Gerät neu gestartet werden.\r\n"
                + "Bestätigen Sie hierzu den Dialog mit 'OK' und führen danach einen Neustart des Gerät innerhalb 20sec. durch (Stromversorgung trennen und wieder verbinden)."),
                DeviceManager.Translate("DialogTitle.Info", "Hinweis"),
                System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Information))
                return false;

            // try to connect to a device
            if (DoConnectDevice(oFirmwareList, lUniqueID) == false)
            {
                // The device is disconnected before the error message is shown, so no connection
                // is left open on this path.
                oFirmwareList.DisconnectDevice();
                    System.Windows.Forms.MessageBox.Show(DeviceManager.Translate("Device_ChangeFirmware_Dlg.ConnectionFailed",
                    "Die Verbindung konnte nicht hergestellt werden.\r\nZ.B. weil die maximale Verbindungswartezeit von 20 Sekunden überschritten wurde.\r\nVersuchen Sie es gegebenenfalls erneut."),
                    DeviceManager.Translate("DialogTitle.Error", "Fehler"),
                    System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // appended to list of firmware items
            FirmwareItem oFirmwareItem = new FirmwareItem(oFirmwareList);
            // The firmware item is added to the list before its steps are created; the same item
            // later performs the download.
            oFirmwareList.Add(oFirmwareItem);

            // create steps
            FirmwareStep_FlashBlock oCfg0Block = new FirmwareStep_FlashBlock();
            // Two flash-block steps are created and added in order, config 0 then config 1. Their
            // names are checked again before write-back.
            FirmwareStep_FlashBlock oCfg1Block = new FirmwareStep_FlashBlock();
            oFirmwareItem.FirmwareStepList.Add(oCfg0Block);
            oFirmwareItem.FirmwareStepList.Add(oCfg1Block);
            oCfg0Block.Name = "Zallevia Config 0";
            oCfg1Block.Name = "Zallevia Config 1";


            // Both blocks take their data from the connected device and use the device manager's
            // RAMStartAddress.
            oCfg0Block.UseCurrentDevice_Data_ForCopy = true;
            oCfg0Block.CurrentDevice_Name = oCfg0Block.Name;
            oCfg0Block.RAMStartAddress = DeviceManager.RAMStartAddress;

            oCfg1Block.UseCurrentDevice_Data_ForCopy = true;
            oCfg1Block.CurrentDevice_Name = oCfg1Block.Name;
            oCfg1Block.RAMStartAddress = DeviceManager.RAMStartAddress;

            // read config 0 data from device
            if (false == oCfg0Block.ImportData_FromDevice(oFirmwareList, null))
            {
                // A failed read of config 0 disconnects and reports a communication error; config
                // 1 is not read.
                oFirmwareList.DisconnectDevice();
                    System.Windows.Forms.MessageBox.Show(DeviceManager.Translate("Device_ChangeFirmware_Dlg.CommunicationError",
                    "Daten konnten nicht korrekt vom Gerät empfangen werden.\r\nVerwenden Sie eine möglichst direkte Verbindung zum Gerät (z.B. nur über einen Switch).\r\n\r\nVersuchen Sie es gegebenenfalls erneut."),
                    DeviceManager.Translate("DialogTitle.Error", "Fehler"),
                    System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // read config 1 data from device
            if (false == oCfg1Block.ImportData_FromDevice(oFirmwareList, null))
            {
                // The same failure handling applies to config 1.
                oFirmwareList.DisconnectDevice();
                System.Windows.Forms.MessageBox.Show(DeviceManager.Translate("Device_ChangeFirmware_Dlg.CommunicationError",
                    "Daten konnten nicht korrekt vom Gerät empfangen werden.\r\nVerwenden Sie eine möglichst direkte Verbindung zum Gerät (z.B. nur über einen Switch).\r\n\r\nVersuchen Sie es gegebenenfalls erneut."),
                    DeviceManager.Translate("DialogTitle.Error", "Fehler"),
                    System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // Fields that the block checks below do not reach keep this new object's default
            // values.
            IDevice_NetworkProperties oDevice = new Device_NetworkProperties();

            // fill details to present
            if (oCfg0Block != null && oCfg0Block.Data != null && oCfg0Block.Data.Length >= 64)
            {
                // Config 0 is decoded only if it has at least 64 bytes, which covers the last
                // fixed field: 4 bytes at offset 60 end at 64.
                MemoryStream oStream = new MemoryStream(oCfg0Block.Data, 0, oCfg0Block.Data.Length);
                BinaryReader oReader = new BinaryReader(oStream);

                oReader.BaseStream.Position = 0x4;
                // The 16-byte text at offset 4 fits within the 64-byte minimum, since 4 + 16 = 20.
                int iReadPos = 0x4;			// fixed position for config indication string
                int iReadLen = 0x10;		// Strings with 16 bytes length
                byte[] bytesBufferString = new byte[iReadLen];
                if (oCfg0Block.Data.Length >= (iReadPos + iReadLen))
                    for (int j = 0; j < iReadLen; j++) bytesBufferString[j] = oCfg0Block.Data[j + iReadPos];
                else
                    for (int j = 0; j < iReadLen; j++) bytesBufferString[j] = 0;
                // The bytes are read as ASCII. NUL characters are removed, 0x7F bytes become
                // spaces, and the result is trimmed before the marker check.
                string sConfigIndication = System.Text.Encoding.ASCII.GetString(bytesBufferString);
                sConfigIndication = sConfigIndication.Replace("\0", "");
                sConfigIndication = sConfigIndication.Replace('\x7F', ' ');
                sConfigIndication = sConfigIndication.Trim();

                // The text at offset 4 must begin with this marker. When it does not, the device
                // is released and nothing is parsed or written back.
                if (sConfigIndication.IndexOf("RedBoot Config") != 0)
                {
                    oFirmwareList.DisconnectDevice();
                    System.Windows.Forms.MessageBox.Show(DeviceManager.Translate("Device_ChangeFirmware_Dlg.ConfigBlockError",
                        "Empfangene Daten sind nicht nicht korrekt\r\noder nicht kompatibel mit SBO-DeviceMananger\r\n\r\nVersuchen Sie es gegebenenfalls erneut."),
                        DeviceManager.Translate("DialogTitle.Error", "Fehler"),
                        System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                // Each address is a 32-bit value read little-endian and given to the
                // IPAddress(long) constructor. For example, the byte at offset 20 becomes the
                // first octet of the device address. The mask is at 24 and the gateway at 52.
                oReader.BaseStream.Position = 20;
                oDevice.DeviceNetwork_Address = new System.Net.IPAddress(oReader.ReadUInt32()).ToString();
                oReader.BaseStream.Position = 24;
                oDevice.DeviceNetwork_Mask = new System.Net.IPAddress(oReader.ReadUInt32()).ToString();
                oReader.BaseStream.Position = 52;
                oDevice.DeviceNetwork_Gateway = new System.Net.IPAddress(oReader.ReadUInt32()).ToString();

                oReader.BaseStream.Position = 60;
                // The address-settings value is a 32-bit integer at offset 60.
                oDevice.DeviceNetwork_AddressSettings = oReader.ReadInt32();

                // hostname
                if (oCfg0Block.Data.Length >= 580 + 2 + 255)
                {
                    // The host name is stored as a 16-bit length at 580 followed by up to 255
                    // ASCII bytes from 582. A length outside 0 to 255 leaves the host name unset.
                    oReader.BaseStream.Position = 580;
                    int iLength = oReader.ReadInt16();
                if (iLength >= 0 && iLength <= 255)
                    {
                        iReadPos = 582;
                        // A zero length yields an empty buffer and an empty host name.
                        iReadLen = iLength;
                        bytesBufferString = new byte[iReadLen];
                        if (oCfg0Block.Data.Length >= (iReadPos + iReadLen))
                            for (int j = 0; j < iReadLen; j++) bytesBufferString[j] = oCfg0Block.Data[j + iReadPos];
                        else
                            for (int j = 0; j < iReadLen; j++) bytesBufferString[j] = 0;
                        string sValue = System.Text.Encoding.ASCII.GetString(bytesBufferString);
                        sValue = sValue.Replace("\0", "");
                        sValue = sValue.Replace('\x7F', ' ');
                        sValue = sValue.Trim();
                        // The stored string gets the same cleanup as the marker text: NULs
                        // removed, 0x7F to space, trimmed.
                        oDevice.DeviceNetwork_HostName = sValue;
                    }
                }
                // domainname
                if (oCfg0Block.Data.Length >= (582 + 2 + 255 + 2 + 255))
                {
                    // The domain name follows the host-name slot: its length is at 580 + 2 + 255 =
                    // 837 and its bytes start at 839, again at most 255.
                    oReader.BaseStream.Position = (580 + 2 + 255);
                    int iLength = oReader.ReadInt16();
                    if (iLength >= 0 && iLength <= 255)
                    {
                        iReadPos = (582 + 2 + 255);
                        iReadLen = iLength;
                        bytesBufferString = new byte[iReadLen];
                        if (oCfg0Block.Data.Length >= (iReadPos + iReadLen))
                            for (int j = 0; j < iReadLen; j++) bytesBufferString[j] = oCfg0Block.Data[j + iReadPos];
                        else
                            for (int j = 0; j < iReadLen; j++) bytesBufferString[j] = 0;
                        string sValue = System.Text.Encoding.ASCII.GetString(bytesBufferString); // Encoding ohne ASCII .UTF8);
                        sValue = sValue.Replace("\0", "");
                        sValue = sValue.Replace('\x7F', ' ');
                        sValue = sValue.Trim();
                        // Stored after the same cleanup as the host name.
                        oDevice.DeviceNetwork_DomainName = sValue;
                    }
                }
                // Bootloader version

                if (oCfg0Block.Data.Length >= (1024+580+2+255+2+255+12+4*4))
                {
                    // The four 32-bit bootloader version parts start at 1024 + 580 + 2 + 255 + 2 +
                    // 255 + 12 = 2130. This is why at least 2146 bytes are required.
                    oReader.BaseStream.Position = (1024+580+2+255+2+255+12);
                    int iMajor = oReader.ReadInt32();
                    int iMinor = oReader.ReadInt32();
                    int iBuild = oReader.ReadInt32();
                    int iRevision = oReader.ReadInt32();
                    if (iMajor == -1 && iMinor == -1 && iBuild == -1 && iRevision == -1)
                    {
                        iMajor = 0;
                        iMinor = 0;
                        iBuild = 0;
                        iRevision = 0;
                    }
                    oDevice.BootloaderVersion = new Version(iMajor, iMinor, iBuild, iRevision);
                }

                // Reader and stream are closed once config 0 is decoded; the byte array stays in
                // oCfg0Block.Data for the write-back.
                oReader.Close();
                oStream.Close();
            }

            // fill details to present
            if (oCfg1Block != null && oCfg1Block.Data != null && oCfg1Block.Data.Length >= 296)
            {
                // Config 1 needs 296 bytes, because its last field is 4 bytes at offset 292.
                MemoryStream oStream = new MemoryStream(oCfg1Block.Data, 0, oCfg1Block.Data.Length);
                BinaryReader oReader = new BinaryReader(oStream);

                oReader.BaseStream.Position = 0;
                // The data port is at offset 0, the message port at 4 and the search TTL at 292,
                // all 32-bit integers.
                oDevice.DeviceNetwork_DataPort = oReader.ReadInt32();
                oReader.BaseStream.Position = 4;
                oDevice.DeviceNetwork_MessagePort = oReader.ReadInt32();

                oReader.BaseStream.Position = 292;
                oDevice.DeviceNetwork_Search_TTL = oReader.ReadInt32();

                oReader.Close();
                oStream.Close();
            }
            
            // open dialog form
            Device_ChangeNetworkSettings_Dlg oNetworkPropertiesChangeForm = new Device_ChangeNetworkSettings_Dlg(
                oDevice, PlugInModule.ActiveDeviceManager);
            // Address settings are locked in this dialog, so DeviceNetwork_AddressSettings is
            // written back exactly as read.
            oNetworkPropertiesChangeForm.DisableAddressSetting = true;
            // The dialog edits oDevice in place; the decoded values are only written back after
            // OK.
            DialogResult eResult = oNetworkPropertiesChangeForm.ShowDialog();
            oNetworkPropertiesChangeForm.Dispose();
            // Any result other than OK disconnects and returns false without changing the blocks.
            if (eResult != DialogResult.OK)
            {
                oFirmwareList.DisconnectDevice();
                return false;
            }

            // assign values
            if (oCfg0Block != null && oCfg0Block.Name.Equals("Zallevia Config 0") && oCfg0Block.Data != null && oCfg0Block.Data.Length >= 64)
            {
                // Write-back happens inside the same byte array that was read, so bytes outside
                // the written fields keep the device's original content.
                MemoryStream oStream = new MemoryStream(oCfg0Block.Data, 0, oCfg0Block.Data.Length);
                BinaryWriter oWriter = new BinaryWriter(oStream);

                oWriter.BaseStream.Position = 20;
                // Each address string is parsed again and written as a 32-bit value at the offset
                // it was read from.
                oWriter.Write((uint)Utils.IPV4AddressToLong(System.Net.IPAddress.Parse(oDevice.DeviceNetwork_Address)));
                oWriter.BaseStream.Position = 24;
                oWriter.Write((uint)Utils.IPV4AddressToLong(System.Net.IPAddress.Parse(oDevice.DeviceNetwork_Mask)));
                oWriter.BaseStream.Position = 52;
                oWriter.Write((uint)Utils.IPV4AddressToLong(System.Net.IPAddress.Parse(oDevice.DeviceNetwork_Gateway)));

                oWriter.BaseStream.Position = 60;
                // The address-settings value goes back to offset 60 unchanged, since the dialog
                // had address settings disabled.
                oWriter.Write(oDevice.DeviceNetwork_AddressSettings);

                // hostname
                if (oCfg0Block.Data.Length >= (580 + 2 + 255))
                {
                    // A host name of 1 to 254 characters is written as length plus ASCII bytes. An
                    // empty or longer name writes a zero length, so it reads back as empty.
                    if (oDevice.DeviceNetwork_HostName.Length > 0 && oDevice.DeviceNetwork_HostName.Length < 255)
                    {
                    oWriter.BaseStream.Position = 580;
                        oWriter.Write((Int16)oDevice.DeviceNetwork_HostName.Length);
                        oWriter.Write(System.Text.Encoding.ASCII.GetBytes(oDevice.DeviceNetwork_HostName));
                }
                    else
                    {
                        oWriter.BaseStream.Position = 580;
                        oWriter.Write((Int16)0);
                        oWriter.Write(System.Text.Encoding.ASCII.GetBytes(""));
                    }

                }
                // domainname
                if (oCfg0Block.Data.Length >= (582 + 2 + 255 + 2 + 255))
                {
                    // The domain name uses the same rule at offset 837: 1 to 254 characters are
                    // stored, anything else becomes length 0.
                    if (oDevice.DeviceNetwork_DomainName.Length > 0 && oDevice.DeviceNetwork_DomainName.Length < 255)
                    {
                    oWriter.BaseStream.Position = (580 + 2 + 255);
                        oWriter.Write((Int16)oDevice.DeviceNetwork_DomainName.Length);
                        oWriter.Write(System.Text.Encoding.ASCII.GetBytes(oDevice.DeviceNetwork_DomainName));
                }
                    else
                    {
                        oWriter.BaseStream.Position = (580 + 2 + 255);
                        oWriter.Write((Int16)0);
                        oWriter.Write(System.Text.Encoding.ASCII.GetBytes(""));
                    }

                }
                // bootloader version
                if (oCfg0Block.Data.Length >= (1024 + 580 + 2 + 255 + 2 + 255 + 12 + 4 * 4))
                {
                    // The bootloader version parts are written back at offset 2130. An all -1
                    // version is stored as zeros, matching how it was decoded.
                    int iMajor = oDevice.BootloaderVersion.Major;
                    int iMinor = oDevice.BootloaderVersion.Minor;
                    int iBuild = oDevice.BootloaderVersion.Build;
                    int iRevision = oDevice.BootloaderVersion.Revision;
                    if (iMajor == -1 && iMinor == -1 && iBuild == -1 && iRevision == -1)
                    {
                        iMajor = 0;
                        iMinor = 0;
                        iBuild = 0;
                        iRevision = 0;
                    }
                    oWriter.BaseStream.Position = 1024+(580 + 2 + 255 + 2 + 255+12);
                    oWriter.Write(iMajor);
                    oWriter.Write(iMinor);
                    oWriter.Write(iBuild);
                    oWriter.Write(iRevision);
                }

                // Only the byte arrays are changed here; nothing reaches the device until the
                // download step below.
                oWriter.Close();
                oStream.Close();
            }

            // assign values
            if (oCfg1Block != null && oCfg1Block.Name.Equals("Zallevia Config 1") && oCfg1Block.Data != null && oCfg1Block.Data.Length >= 296)
            {
                // Config 1 write-back mirrors its decoding: ports at 0 and 4, TTL at 292.
                MemoryStream oStream = new MemoryStream(oCfg1Block.Data, 0, oCfg1Block.Data.Length);
                BinaryWriter oWriter = new BinaryWriter(oStream);

                oWriter.BaseStream.Position = 0;
                oWriter.Write(oDevice.DeviceNetwork_DataPort);
                oWriter.BaseStream.Position = 4;
                oWriter.Write(oDevice.DeviceNetwork_MessagePort);

                oWriter.BaseStream.Position = 292;
                oWriter.Write(oDevice.DeviceNetwork_Search_TTL);
                
                oWriter.Close();
                oStream.Close();
            }
            
            // The download runs through a progress window whose worker calls
            // oFirmwareItem.Download. Abort is disabled, and no process data is passed.
            ProgressWindow oProgressWindow = new ProgressWindow(null, null);
            oProgressWindow.Text = DeviceManager.Translate("Device_ChangeNetworkSettings_Dlg.Title", "Netzwerkeinstellungen des Gerätes ändern");
            oProgressWindow.AllowAbort = false;
            oProgressWindow.ProcessData = null;
            oProgressWindow.StartThread_DoWork(new DelegateProgressWindowThread(oFirmwareItem.Download), System.Threading.ThreadPriority.Normal, "oFirmwareItem.Download");
            oProgressWindow.Dispose();

            // Only a boxed true in ProcessResult counts as success; a null or other result returns
            // false.
            if (oProgressWindow.ProcessResult is bool && (bool)oProgressWindow.ProcessResult == true)
            {
                // Both outcomes disconnect before returning, so the connection opened for this
                // change is released.
                oFirmwareList.DisconnectDevice();
                return true;
            }
            else
            {
                oFirmwareList.DisconnectDevice();
                return false;
            }
        }

        /// <summary>
        /// Returns true only if the firmware list is connected to the requested device when it
        /// finishes.
        /// </summary>
        private bool DoConnectDevice(FirmwareList oFirmwareList, long lUniqueID)
        {
            // A null firmware list is reported as a failed connection.
            if (oFirmwareList == null)
                return false;

            if (oFirmwareList.State == Zallevia.FCT.PlugInImplementation.SBOX_M.Firmware.EShell.eState.Connected)
            {
                // An existing connection is reused only when its unique ID matches a non-zero
                // requested ID. Any other connected state is dropped first, for example with ID 0
                // from DoChangeNetworkSettings.
                if (lUniqueID == oFirmwareList.ConnectedDevice_UniqueID && lUniqueID != 0)
                {
                    return true;
                }
                else
                {
                    oFirmwareList.DisconnectDevice();
                }
            }
            // The connection is made by ConnectDevice_Worker in a progress window, with the
            // requested unique ID handed over as ProcessData and abort disabled.
            ProgressWindow oProgress = new ProgressWindow(null, null);
            oProgress.Text = DeviceManager.Translate("Device_ChangeFirmware_Dlg.ConnectDevice", "Verbindung herstellen");
            oProgress.AllowAbort = false;
            oProgress.ProcessData = lUniqueID;
            oProgress.StartThread_DoWork(new DelegateProgressWindowThread(oFirmwareList.ConnectDevice_Worker), ThreadPriority.Normal, "oFirmwareList.ConnectDevice_Worker");
            oProgress.Dispose();

            // As with the download, success requires ProcessResult to be a boxed true.
            if (oProgress.ProcessResult is bool && (bool)oProgress.ProcessResult == true)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// STAThread is required for Windows Forms, and the clipboard call in the order-info
        /// handler depends on it.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            // Runs the message loop with this form as the main window; closing it ends the
            // application.
            Application.Run(new MainForm());
        }

        #region handle popup menu events

        private void m_oMnuItem_About_Click(object sender, System.EventArgs e)
        {
            // The about dialog receives the plug-in module and is shown modally.
            ODlg_About oAbout = new ODlg_About(m_oPlugInModule);
            oAbout.ShowDialog();
        }

        private void m_oMnuItem_Help_Click(object sender, System.EventArgs e)
        {
            // Opens the manual by its file association; any failure, such as a missing file, is
            // only written to the trace.
            System.Diagnostics.Process myProcess = new System.Diagnostics.Process();

            try
            {
                // The manual is looked up in the program's folder, as the translation table is.
                string path = m_oPlugInModule.FamilyPath;
                // The language code "DE" selects the German PDF; any other language selects the
                // English one. The path is joined without a separator, so FamilyPath must already
                // end with one.
                if (PlugInModule.Language == "DE")
                    myProcess.StartInfo.FileName = path + "SBO-DeviceManager_DE.pdf";
                else
                    myProcess.StartInfo.FileName = path + "SBO-DeviceManager_EN.pdf";
                // The "Open" verb leaves the choice of program to the file association.
                myProcess.StartInfo.Verb = "Open";
                myProcess.Start();
            }
            catch (System.Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
            }
        }

        private void m_oContextMenu_Popup(object sender, System.EventArgs e)
        {
        }

        #endregion handle popup menu events

        private void m_oMnuItem_OrderInfo_Click(object sender, EventArgs e)
        {
            // Nothing is copied when no row is selected or the row's Tag is not a properties
            // object.
            IDevice_NetworkProperties oNetworkProperties = null;
            if (m_oLstVNetworkList.SelectedItems != null && m_oLstVNetworkList.SelectedItems.Count > 0)     // use selected device
            {
                ListViewItem oItem = m_oLstVNetworkList.SelectedItems[0];
                if (oItem != null && oItem.Tag != null &&
                    oItem.Tag is IDevice_NetworkProperties)
                {
                    oNetworkProperties = (IDevice_NetworkProperties)oItem.Tag;

                    // The clipboard text is the unique ID, two blank lines, then type name,
                    // application version and hardware version, each on its own line. For example:
                    // "ID", "", "", "Name", "Version", "Hardware".
                    String sText = oNetworkProperties.DeviceUniqueID;
                    sText += "\r\n";
                    sText += "\r\n";
                    sText += "\r\n";
                    sText += oNetworkProperties.ApplicationTypeName;
                    sText += "\r\n";
                    sText += oNetworkProperties.GetApplicationVersion();
                    sText += "\r\n";
                    sText += oNetworkProperties.HardwareVersion;
                    // The string is placed on the clipboard as a data object; this menu item is
                    // enabled only in the case UpdateControls allows.
                    Clipboard.SetDataObject(sText);
                }
            }
        }
    }
}
