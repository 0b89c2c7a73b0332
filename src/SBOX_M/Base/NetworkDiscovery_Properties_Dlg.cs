/*
 * Edits the three search settings held in a Preferences object: broadcast or unicast, the search
 * address and the TTL. The constructor builds and translates the controls, then copies the current
 * values into them. The OK click handler copies the values back into that same Preferences
 * instance, so the caller sees the change in its own object. Cancel closes the form without
 * writing anything.
 */
using System;
using System.Windows.Forms;

namespace Zallevia.FCT.PlugInImplementation.SBOX_M.Base
{
    // ----------------------------------------------------------------------
    // Summary:
    //     Dialog for the search settings: broadcast or unicast, address, TTL.
    //     OK writes them into the Preferences it was given.
    // ----------------------------------------------------------------------
    public class NetworkDiscovery_Properties_Dlg : System.Windows.Forms.Form
    {
        private System.Windows.Forms.RadioButton m_oRBBroadcast;
        private System.Windows.Forms.RadioButton m_oRBUnicast;
        private System.Windows.Forms.Label m_oLblAddress;
        private System.Windows.Forms.TextBox m_oTxtAddress;
        private System.Windows.Forms.Label m_oLblTTL;
        private System.Windows.Forms.NumericUpDown m_oNumTTL;
        private System.Windows.Forms.Button m_oBtnOK;
        private System.Windows.Forms.Button m_oBtnCancel;
        private Preferences m_oPreferences;
        /// <summary>
        /// Used only for the translated texts.
        /// </summary>
        private DeviceManager m_oDeviceManager;

        public NetworkDiscovery_Properties_Dlg(Preferences oPreferences, DeviceManager oDeviceManager)
        {
            m_oPreferences = oPreferences;
            m_oDeviceManager = oDeviceManager;
            InitializeComponent();
            Translate();
            m_oRBBroadcast.Checked = oPreferences.SearchBroadcast;
            // Both buttons are set from one flag, so exactly one starts checked.
            m_oRBUnicast.Checked = !oPreferences.SearchBroadcast;
            m_oTxtAddress.Text = oPreferences.SearchAddress;
            // Setting a NumericUpDown Value outside Minimum..Maximum throws, so the stored TTL is
            // clamped to 1..255 first; for example 0 becomes 1 and 300 becomes 255.
            m_oNumTTL.Value = Math.Max(m_oNumTTL.Minimum, Math.Min(m_oNumTTL.Maximum, oPreferences.SearchTTL));
        }

        private void InitializeComponent()
        {
            this.m_oRBBroadcast = new System.Windows.Forms.RadioButton();
            this.m_oRBUnicast = new System.Windows.Forms.RadioButton();
            this.m_oLblAddress = new System.Windows.Forms.Label();
            this.m_oTxtAddress = new System.Windows.Forms.TextBox();
            this.m_oLblTTL = new System.Windows.Forms.Label();
            this.m_oNumTTL = new System.Windows.Forms.NumericUpDown();
            this.m_oBtnOK = new System.Windows.Forms.Button();
            this.m_oBtnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.m_oNumTTL)).BeginInit();
            this.SuspendLayout();
            // 
            // m_oRBBroadcast
            // 
            this.m_oRBBroadcast.Location = new System.Drawing.Point(12, 12);
            this.m_oRBBroadcast.Name = "m_oRBBroadcast";
            this.m_oRBBroadcast.Size = new System.Drawing.Size(300, 20);
            this.m_oRBBroadcast.TabIndex = 0;
            this.m_oRBBroadcast.Text = "Broadcast (alle Geräte im Netzwerk)";
            // 
            // m_oRBUnicast
            // 
            this.m_oRBUnicast.Location = new System.Drawing.Point(12, 36);
            this.m_oRBUnicast.Name = "m_oRBUnicast";
            this.m_oRBUnicast.Size = new System.Drawing.Size(300, 20);
            this.m_oRBUnicast.TabIndex = 1;
            this.m_oRBUnicast.Text = "Unicast (nur die angegebene Adresse)";
            // 
            // m_oLblAddress
            // 
            this.m_oLblAddress.Location = new System.Drawing.Point(12, 68);
            this.m_oLblAddress.Name = "m_oLblAddress";
            this.m_oLblAddress.Size = new System.Drawing.Size(140, 20);
            this.m_oLblAddress.TabIndex = 2;
            this.m_oLblAddress.Text = "Suchadresse";
            // 
            // m_oTxtAddress
            // 
            this.m_oTxtAddress.Location = new System.Drawing.Point(160, 66);
            this.m_oTxtAddress.Name = "m_oTxtAddress";
            this.m_oTxtAddress.Size = new System.Drawing.Size(150, 20);
            this.m_oTxtAddress.TabIndex = 3;
            // 
            // m_oLblTTL
            // 
            this.m_oLblTTL.Location = new System.Drawing.Point(12, 96);
            this.m_oLblTTL.Name = "m_oLblTTL";
            this.m_oLblTTL.Size = new System.Drawing.Size(140, 20);
            this.m_oLblTTL.TabIndex = 4;
            this.m_oLblTTL.Text = "Time To Live (TTL)";
            // 
            // m_oNumTTL
            // 
            this.m_oNumTTL.Location = new System.Drawing.Point(160, 94);
            this.m_oNumTTL.Maximum = new decimal(255);
            this.m_oNumTTL.Minimum = new decimal(1);
            this.m_oNumTTL.Name = "m_oNumTTL";
            this.m_oNumTTL.Size = new System.Drawing.Size(60, 20);
            this.m_oNumTTL.TabIndex = 5;
            this.m_oNumTTL.Value = new decimal(1);
            // 
            // m_oBtnOK
            // 
            this.m_oBtnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_oBtnOK.Location = new System.Drawing.Point(12, 132);
            this.m_oBtnOK.Name = "m_oBtnOK";
            this.m_oBtnOK.Size = new System.Drawing.Size(104, 24);
            this.m_oBtnOK.TabIndex = 6;
            this.m_oBtnOK.Text = "OK";
            this.m_oBtnOK.Click += new System.EventHandler(this.m_oBtnOK_Click);
            // 
            // m_oBtnCancel
            // 
            this.m_oBtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_oBtnCancel.Location = new System.Drawing.Point(206, 132);
            this.m_oBtnCancel.Name = "m_oBtnCancel";
            this.m_oBtnCancel.Size = new System.Drawing.Size(104, 24);
            this.m_oBtnCancel.TabIndex = 7;
            this.m_oBtnCancel.Text = "Abbrechen";
            // 
            // NetworkDiscovery_Properties_Dlg
            // 
            this.AcceptButton = this.m_oBtnOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.m_oBtnCancel;
            this.ClientSize = new System.Drawing.Size(324, 168);
            this.Controls.Add(this.m_oRBBroadcast);
            this.Controls.Add(this.m_oRBUnicast);
            this.Controls.Add(this.m_oLblAddress);
            this.Controls.Add(this.m_oTxtAddress);
            this.Controls.Add(this.m_oLblTTL);
            this.Controls.Add(this.m_oNumTTL);
            this.Controls.Add(this.m_oBtnOK);
            this.Controls.Add(this.m_oBtnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NetworkDiscovery_Properties_Dlg";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Such-Einstellungen";
            ((System.ComponentModel.ISupportInitialize)(this.m_oNumTTL)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        protected void Translate()
        {
            this.Text = m_oDeviceManager.Translate("NetworkDiscovery_Dlg.Title", "Such-Einstellungen");
            m_oRBBroadcast.Text = m_oDeviceManager.Translate("NetworkDiscovery_Dlg.m_oRBBroadcast", "Broadcast (alle Geräte im Netzwerk)");
            m_oRBUnicast.Text = m_oDeviceManager.Translate("NetworkDiscovery_Dlg.m_oRBUnicast", "Unicast (nur die angegebene Adresse)");
            m_oLblAddress.Text = m_oDeviceManager.Translate("NetworkDiscovery_Dlg.m_oLblAddress", "Suchadresse");
            m_oBtnCancel.Text = m_oDeviceManager.Translate("CommonTitle.Cancel", "Abbrechen");
        }

        /// <summary>
        /// Runs before the form closes, because the button's DialogResult.OK takes effect only
        /// after its Click handlers.
        /// </summary>
        private void m_oBtnOK_Click(object sender, EventArgs e)
        {
            m_oPreferences.SearchBroadcast = m_oRBBroadcast.Checked;
            // Only trimmed, not otherwise checked; it is stored even when broadcast is chosen.
            m_oPreferences.SearchAddress = m_oTxtAddress.Text.Trim();
            // The control's range of 1..255 keeps this cast in range.
            m_oPreferences.SearchTTL = (int)m_oNumTTL.Value;
        }
    }
}
