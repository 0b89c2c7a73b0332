/*
 * Shows a device's network settings in a modal form and, on OK, writes the edited values back into
 * the properties object it was given. The caller reads the result from that object, not from the
 * dialog. The constructor stores the DeviceManager before Translate runs, because every translated
 * text comes from it. OK sets DialogResult only after address, mask and gateway all parse;
 * otherwise an error box appears and the form stays open.
 */
using System;
using System.Net;
using System.Windows.Forms;
using Zallevia.FCT.PlugInImplementation.SBOX_M.Interfaces;

namespace Zallevia.FCT.PlugInImplementation.SBOX_M.Base
{
    // ----------------------------------------------------------------------
    // Summary:
    //     Dialog for a device's network settings
    //
    // Description:
    //     It shows the settings of the properties it was given; OK writes the
    //     edited values back into them, and only when address, mask and
    //     gateway parse. DisableAddressSetting locks the address settings.
    // ----------------------------------------------------------------------
    public class Device_ChangeNetworkSettings_Dlg : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label m_oLblAddress;
        private System.Windows.Forms.TextBox m_oTxtAddress;
        private System.Windows.Forms.Label m_oLblMask;
        private System.Windows.Forms.TextBox m_oTxtMask;
        private System.Windows.Forms.Label m_oLblGateway;
        private System.Windows.Forms.TextBox m_oTxtGateway;
        private System.Windows.Forms.Label m_oLblAddressSettings;
        private System.Windows.Forms.NumericUpDown m_oNumAddressSettings;
        private System.Windows.Forms.Label m_oLblHostName;
        private System.Windows.Forms.TextBox m_oTxtHostName;
        private System.Windows.Forms.Label m_oLblDomainName;
        private System.Windows.Forms.TextBox m_oTxtDomainName;
        private System.Windows.Forms.Label m_oLblDataPort;
        private System.Windows.Forms.NumericUpDown m_oNumDataPort;
        private System.Windows.Forms.Label m_oLblMessagePort;
        private System.Windows.Forms.NumericUpDown m_oNumMessagePort;
        private System.Windows.Forms.Label m_oLblSearchTTL;
        private System.Windows.Forms.NumericUpDown m_oNumSearchTTL;
        private System.Windows.Forms.Button m_oBtnOK;
        private System.Windows.Forms.Button m_oBtnCancel;
        /// <summary>
        /// The caller's object. OK changes it in place; Cancel leaves it untouched.
        /// </summary>
        private IDevice_NetworkProperties m_itfNetworkProperties;
        private DeviceManager m_oDeviceManager;

        public Device_ChangeNetworkSettings_Dlg(IDevice_NetworkProperties itfNetworkProperties, DeviceManager oDeviceManager)
        {
            m_itfNetworkProperties = itfNetworkProperties;
            m_oDeviceManager = oDeviceManager;
            InitializeComponent();
            // Must follow InitializeComponent, which creates the labels. It replaces their
            // designer texts.
            Translate();
            m_oTxtAddress.Text = itfNetworkProperties.DeviceNetwork_Address;
            m_oTxtMask.Text = itfNetworkProperties.DeviceNetwork_Mask;
            m_oTxtGateway.Text = itfNetworkProperties.DeviceNetwork_Gateway;
            // Setting a value outside a control's range would throw. The designer sets every
            // numeric range to the full int span, so any int from the properties fits.
            m_oNumAddressSettings.Value = itfNetworkProperties.DeviceNetwork_AddressSettings;
            m_oTxtHostName.Text = itfNetworkProperties.DeviceNetwork_HostName;
            m_oTxtDomainName.Text = itfNetworkProperties.DeviceNetwork_DomainName;
            m_oNumDataPort.Value = itfNetworkProperties.DeviceNetwork_DataPort;
            m_oNumMessagePort.Value = itfNetworkProperties.DeviceNetwork_MessagePort;
            m_oNumSearchTTL.Value = itfNetworkProperties.DeviceNetwork_Search_TTL;
        }

        /// <summary>
        /// Only the address-settings number is locked; the address, mask and gateway boxes stay
        /// editable.
        /// </summary>
        public bool DisableAddressSetting
        {
            get { return !m_oNumAddressSettings.Enabled; }
            set { m_oNumAddressSettings.Enabled = !value; }
        }

        /// <summary>
        /// The OK button has no DialogResult, so m_oBtnOK_Click decides whether the form closes.
        /// Cancel closes with DialogResult.Cancel, and the form's AcceptButton and CancelButton map
        /// Enter and Escape to the two buttons.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_oLblAddress = new System.Windows.Forms.Label();
            this.m_oTxtAddress = new System.Windows.Forms.TextBox();
            this.m_oLblMask = new System.Windows.Forms.Label();
            this.m_oTxtMask = new System.Windows.Forms.TextBox();
            this.m_oLblGateway = new System.Windows.Forms.Label();
            this.m_oTxtGateway = new System.Windows.Forms.TextBox();
            this.m_oLblAddressSettings = new System.Windows.Forms.Label();
            this.m_oNumAddressSettings = new System.Windows.Forms.NumericUpDown();
            this.m_oLblHostName = new System.Windows.Forms.Label();
            this.m_oTxtHostName = new System.Windows.Forms.TextBox();
            this.m_oLblDomainName = new System.Windows.Forms.Label();
            this.m_oTxtDomainName = new System.Windows.Forms.TextBox();
            this.m_oLblDataPort = new System.Windows.Forms.Label();
            this.m_oNumDataPort = new System.Windows.Forms.NumericUpDown();
            this.m_oLblMessagePort = new System.Windows.Forms.Label();
            this.m_oNumMessagePort = new System.Windows.Forms.NumericUpDown();
            this.m_oLblSearchTTL = new System.Windows.Forms.Label();
            this.m_oNumSearchTTL = new System.Windows.Forms.NumericUpDown();
            this.m_oBtnOK = new System.Windows.Forms.Button();
            this.m_oBtnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.m_oNumAddressSettings)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_oNumDataPort)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_oNumMessagePort)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_oNumSearchTTL)).BeginInit();
            this.SuspendLayout();
            // 
            // m_oLblAddress
            // 
            this.m_oLblAddress.Location = new System.Drawing.Point(12, 14);
            this.m_oLblAddress.Name = "m_oLblAddress";
            this.m_oLblAddress.Size = new System.Drawing.Size(150, 20);
            this.m_oLblAddress.TabIndex = 0;
            this.m_oLblAddress.Text = "IP-Adresse";
            // 
            // m_oTxtAddress
            // 
            this.m_oTxtAddress.Location = new System.Drawing.Point(170, 12);
            this.m_oTxtAddress.Name = "m_oTxtAddress";
            this.m_oTxtAddress.Size = new System.Drawing.Size(150, 20);
            this.m_oTxtAddress.TabIndex = 1;
            // 
            // m_oLblMask
            // 
            this.m_oLblMask.Location = new System.Drawing.Point(12, 42);
            this.m_oLblMask.Name = "m_oLblMask";
            this.m_oLblMask.Size = new System.Drawing.Size(150, 20);
            this.m_oLblMask.TabIndex = 2;
            this.m_oLblMask.Text = "Subnetzmaske";
            // 
            // m_oTxtMask
            // 
            this.m_oTxtMask.Location = new System.Drawing.Point(170, 40);
            this.m_oTxtMask.Name = "m_oTxtMask";
            this.m_oTxtMask.Size = new System.Drawing.Size(150, 20);
            this.m_oTxtMask.TabIndex = 3;
            // 
            // m_oLblGateway
            // 
            this.m_oLblGateway.Location = new System.Drawing.Point(12, 70);
            this.m_oLblGateway.Name = "m_oLblGateway";
            this.m_oLblGateway.Size = new System.Drawing.Size(150, 20);
            this.m_oLblGateway.TabIndex = 4;
            this.m_oLblGateway.Text = "Gateway";
            // 
            // m_oTxtGateway
            // 
            this.m_oTxtGateway.Location = new System.Drawing.Point(170, 68);
            this.m_oTxtGateway.Name = "m_oTxtGateway";
            this.m_oTxtGateway.Size = new System.Drawing.Size(150, 20);
            this.m_oTxtGateway.TabIndex = 5;
            // 
            // m_oLblAddressSettings
            // 
            this.m_oLblAddressSettings.Location = new System.Drawing.Point(12, 98);
            this.m_oLblAddressSettings.Name = "m_oLblAddressSettings";
            this.m_oLblAddressSettings.Size = new System.Drawing.Size(150, 20);
            this.m_oLblAddressSettings.TabIndex = 6;
            this.m_oLblAddressSettings.Text = "Adresseinstellungen";
            // 
            // m_oNumAddressSettings
            // 
            this.m_oNumAddressSettings.Location = new System.Drawing.Point(170, 96);
            this.m_oNumAddressSettings.Maximum = new decimal(int.MaxValue);
            this.m_oNumAddressSettings.Minimum = new decimal(int.MinValue);
            this.m_oNumAddressSettings.Name = "m_oNumAddressSettings";
            this.m_oNumAddressSettings.Size = new System.Drawing.Size(150, 20);
            this.m_oNumAddressSettings.TabIndex = 7;
            // 
            // m_oLblHostName
            // 
            this.m_oLblHostName.Location = new System.Drawing.Point(12, 126);
            this.m_oLblHostName.Name = "m_oLblHostName";
            this.m_oLblHostName.Size = new System.Drawing.Size(150, 20);
            this.m_oLblHostName.TabIndex = 8;
            this.m_oLblHostName.Text = "Hostname";
            // 
            // m_oTxtHostName
            // 
            this.m_oTxtHostName.Location = new System.Drawing.Point(170, 124);
            this.m_oTxtHostName.Name = "m_oTxtHostName";
            this.m_oTxtHostName.Size = new System.Drawing.Size(150, 20);
            this.m_oTxtHostName.TabIndex = 9;
            // 
            // m_oLblDomainName
            // 
            this.m_oLblDomainName.Location = new System.Drawing.Point(12, 154);
            this.m_oLblDomainName.Name = "m_oLblDomainName";
            this.m_oLblDomainName.Size = new System.Drawing.Size(150, 20);
            this.m_oLblDomainName.TabIndex = 10;
            this.m_oLblDomainName.Text = "Domänenname";
            // 
            // m_oTxtDomainName
            // 
            this.m_oTxtDomainName.Location = new System.Drawing.Point(170, 152);
            this.m_oTxtDomainName.Name = "m_oTxtDomainName";
            this.m_oTxtDomainName.Size = new System.Drawing.Size(150, 20);
            this.m_oTxtDomainName.TabIndex = 11;
            // 
            // m_oLblDataPort
            // 
            this.m_oLblDataPort.Location = new System.Drawing.Point(12, 182);
            this.m_oLblDataPort.Name = "m_oLblDataPort";
            this.m_oLblDataPort.Size = new System.Drawing.Size(150, 20);
            this.m_oLblDataPort.TabIndex = 12;
            this.m_oLblDataPort.Text = "Datenport";
            // 
            // m_oNumDataPort
            // 
            this.m_oNumDataPort.Location = new System.Drawing.Point(170, 180);
            this.m_oNumDataPort.Maximum = new decimal(int.MaxValue);
            this.m_oNumDataPort.Minimum = new decimal(int.MinValue);
            this.m_oNumDataPort.Name = "m_oNumDataPort";
            this.m_oNumDataPort.Size = new System.Drawing.Size(150, 20);
            this.m_oNumDataPort.TabIndex = 13;
            // 
            // m_oLblMessagePort
            // 
            this.m_oLblMessagePort.Location = new System.Drawing.Point(12, 210);
            this.m_oLblMessagePort.Name = "m_oLblMessagePort";
            this.m_oLblMessagePort.Size = new System.Drawing.Size(150, 20);
            this.m_oLblMessagePort.TabIndex = 14;
            this.m_oLblMessagePort.Text = "Nachrichtenport";
            // 
            // m_oNumMessagePort
            // 
            this.m_oNumMessagePort.Location = new System.Drawing.Point(170, 208);
            this.m_oNumMessagePort.Maximum = new decimal(int.MaxValue);
            this.m_oNumMessagePort.Minimum = new decimal(int.MinValue);
            this.m_oNumMessagePort.Name = "m_oNumMessagePort";
            this.m_oNumMessagePort.Size = new System.Drawing.Size(150, 20);
            this.m_oNumMessagePort.TabIndex = 15;
            // 
            // m_oLblSearchTTL
            // 
            this.m_oLblSearchTTL.Location = new System.Drawing.Point(12, 238);
            this.m_oLblSearchTTL.Name = "m_oLblSearchTTL";
            this.m_oLblSearchTTL.Size = new System.Drawing.Size(150, 20);
            this.m_oLblSearchTTL.TabIndex = 16;
            this.m_oLblSearchTTL.Text = "Such-TTL";
            // 
            // m_oNumSearchTTL
            // 
            this.m_oNumSearchTTL.Location = new System.Drawing.Point(170, 236);
            this.m_oNumSearchTTL.Maximum = new decimal(int.MaxValue);
            this.m_oNumSearchTTL.Minimum = new decimal(int.MinValue);
            this.m_oNumSearchTTL.Name = "m_oNumSearchTTL";
            this.m_oNumSearchTTL.Size = new System.Drawing.Size(150, 20);
            this.m_oNumSearchTTL.TabIndex = 17;
            // 
            // m_oBtnOK
            // 
            this.m_oBtnOK.Location = new System.Drawing.Point(12, 272);
            this.m_oBtnOK.Name = "m_oBtnOK";
            this.m_oBtnOK.Size = new System.Drawing.Size(104, 24);
            this.m_oBtnOK.TabIndex = 18;
            this.m_oBtnOK.Text = "OK";
            this.m_oBtnOK.Click += new System.EventHandler(this.m_oBtnOK_Click);
            // 
            // m_oBtnCancel
            // 
            this.m_oBtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_oBtnCancel.Location = new System.Drawing.Point(216, 272);
            this.m_oBtnCancel.Name = "m_oBtnCancel";
            this.m_oBtnCancel.Size = new System.Drawing.Size(104, 24);
            this.m_oBtnCancel.TabIndex = 19;
            this.m_oBtnCancel.Text = "Abbrechen";
            // 
            // Device_ChangeNetworkSettings_Dlg
            // 
            this.AcceptButton = this.m_oBtnOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.m_oBtnCancel;
            this.ClientSize = new System.Drawing.Size(334, 308);
            this.Controls.Add(this.m_oLblAddress);
            this.Controls.Add(this.m_oTxtAddress);
            this.Controls.Add(this.m_oLblMask);
            this.Controls.Add(this.m_oTxtMask);
            this.Controls.Add(this.m_oLblGateway);
            this.Controls.Add(this.m_oTxtGateway);
            this.Controls.Add(this.m_oLblAddressSettings);
            this.Controls.Add(this.m_oNumAddressSettings);
            this.Controls.Add(this.m_oLblHostName);
            this.Controls.Add(this.m_oTxtHostName);
            this.Controls.Add(this.m_oLblDomainName);
            this.Controls.Add(this.m_oTxtDomainName);
            this.Controls.Add(this.m_oLblDataPort);
            this.Controls.Add(this.m_oNumDataPort);
            this.Controls.Add(this.m_oLblMessagePort);
            this.Controls.Add(this.m_oNumMessagePort);
            this.Controls.Add(this.m_oLblSearchTTL);
            this.Controls.Add(this.m_oNumSearchTTL);
            this.Controls.Add(this.m_oBtnOK);
            this.Controls.Add(this.m_oBtnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Device_ChangeNetworkSettings_Dlg";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Netzwerkeinstellungen des Gerätes ändern";
            ((System.ComponentModel.ISupportInitialize)(this.m_oNumAddressSettings)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_oNumDataPort)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_oNumMessagePort)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_oNumSearchTTL)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        protected void Translate()
        {
            // The gateway label and the OK button keep the texts set in InitializeComponent.
            this.Text = m_oDeviceManager.Translate("Device_ChangeNetworkSettings_Dlg.Title", "Netzwerkeinstellungen des Gerätes ändern");
            m_oLblAddress.Text = m_oDeviceManager.Translate("Device_ChangeNetworkSettings_Dlg.m_oLblAddress", "IP-Adresse");
            m_oLblMask.Text = m_oDeviceManager.Translate("Device_ChangeNetworkSettings_Dlg.m_oLblMask", "Subnetzmaske");
            m_oLblAddressSettings.Text = m_oDeviceManager.Translate("Device_ChangeNetworkSettings_Dlg.m_oLblAddressSettings", "Adresseinstellungen");
            m_oLblHostName.Text = m_oDeviceManager.Translate("Device_ChangeNetworkSettings_Dlg.m_oLblHostName", "Hostname");
            m_oLblDomainName.Text = m_oDeviceManager.Translate("Device_ChangeNetworkSettings_Dlg.m_oLblDomainName", "Domänenname");
            m_oLblDataPort.Text = m_oDeviceManager.Translate("Device_ChangeNetworkSettings_Dlg.m_oLblDataPort", "Datenport");
            m_oLblMessagePort.Text = m_oDeviceManager.Translate("Device_ChangeNetworkSettings_Dlg.m_oLblMessagePort", "Nachrichtenport");
            m_oLblSearchTTL.Text = m_oDeviceManager.Translate("Device_ChangeNetworkSettings_Dlg.m_oLblSearchTTL", "Such-TTL");
            m_oBtnCancel.Text = m_oDeviceManager.Translate("CommonTitle.Cancel", "Abbrechen");
        }

        private void m_oBtnOK_Click(object sender, EventArgs e)
        {
            IPAddress oAddress;
            // Each text is trimmed and only checked here. oAddress is overwritten by each parse
            // and not used afterwards; the values stored below are the trimmed strings.
            if (!IPAddress.TryParse(m_oTxtAddress.Text.Trim(), out oAddress)
                || !IPAddress.TryParse(m_oTxtMask.Text.Trim(), out oAddress)
                || !IPAddress.TryParse(m_oTxtGateway.Text.Trim(), out oAddress))
            {
                MessageBox.Show(m_oDeviceManager.Translate("Device_ChangeNetworkSettings_Dlg.AddressErr1", "Adresse, Subnetzmaske und Gateway müssen gültige IP-Adressen sein."),
                    m_oDeviceManager.Translate("DialogTitle.Error", "Fehler"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Returning without setting DialogResult keeps the modal dialog open so the user
                // can correct the entry.
                return;
            }
            m_itfNetworkProperties.DeviceNetwork_Address = m_oTxtAddress.Text.Trim();
            m_itfNetworkProperties.DeviceNetwork_Mask = m_oTxtMask.Text.Trim();
            m_itfNetworkProperties.DeviceNetwork_Gateway = m_oTxtGateway.Text.Trim();
            // The casts from decimal can't overflow, because each control's range is the int
            // range.
            m_itfNetworkProperties.DeviceNetwork_AddressSettings = (int)m_oNumAddressSettings.Value;
            m_itfNetworkProperties.DeviceNetwork_HostName = m_oTxtHostName.Text.Trim();
            m_itfNetworkProperties.DeviceNetwork_DomainName = m_oTxtDomainName.Text.Trim();
            m_itfNetworkProperties.DeviceNetwork_DataPort = (int)m_oNumDataPort.Value;
            m_itfNetworkProperties.DeviceNetwork_MessagePort = (int)m_oNumMessagePort.Value;
            m_itfNetworkProperties.DeviceNetwork_Search_TTL = (int)m_oNumSearchTTL.Value;
            // Setting DialogResult closes the modal form. All values have been written before
            // this, so ShowDialog returns OK with the object already updated.
            this.DialogResult = DialogResult.OK;
        }
    }
}
