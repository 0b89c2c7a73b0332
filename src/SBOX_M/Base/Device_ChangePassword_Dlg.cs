/*
 * Collects an old password and a new one typed twice, and hands the texts to the caller through
 * OldPassword and NewPassword. The constructor builds the controls, then replaces their built-in
 * German texts through the DeviceManager's Translate. The OK button carries no DialogResult of its
 * own, so its click handler decides whether the form closes. The Cancel button closes the form
 * with DialogResult.Cancel and no check.
 */
using System;
using System.Windows.Forms;

namespace Zallevia.FCT.PlugInImplementation.SBOX_M.Base
{
    // ----------------------------------------------------------------------
    // Summary:
    //     Dialog for a device's password: the old one and the new one twice.
    //     OK closes it only when both entries of the new password agree.
    // ----------------------------------------------------------------------
    public class Device_ChangePassword_Dlg : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label m_oLblOld;
        private System.Windows.Forms.TextBox m_oTxtOld;
        private System.Windows.Forms.Label m_oLblNew;
        private System.Windows.Forms.TextBox m_oTxtNew;
        private System.Windows.Forms.Label m_oLblRepeat;
        private System.Windows.Forms.TextBox m_oTxtRepeat;
        private System.Windows.Forms.Button m_oBtnOK;
        private System.Windows.Forms.Button m_oBtnCancel;
        /// <summary>
        /// Source of all translated texts; it must be set before Translate runs.
        /// </summary>
        private DeviceManager m_oDeviceManager;

        public Device_ChangePassword_Dlg(DeviceManager oDeviceManager)
        {
            m_oDeviceManager = oDeviceManager;
            InitializeComponent();
            // Runs after InitializeComponent because it overwrites the Text values set there; the
            // OK button keeps its fixed text.
            Translate();
        }

        /// <summary>
        /// Raw text of the box, meant to be read by the caller after ShowDialog returns.
        /// </summary>
        public String OldPassword { get { return m_oTxtOld.Text; } }
        public String NewPassword { get { return m_oTxtNew.Text; } }

        private void InitializeComponent()
        {
            this.m_oLblOld = new System.Windows.Forms.Label();
            this.m_oTxtOld = new System.Windows.Forms.TextBox();
            this.m_oLblNew = new System.Windows.Forms.Label();
            this.m_oTxtNew = new System.Windows.Forms.TextBox();
            this.m_oLblRepeat = new System.Windows.Forms.Label();
            this.m_oTxtRepeat = new System.Windows.Forms.TextBox();
            this.m_oBtnOK = new System.Windows.Forms.Button();
            this.m_oBtnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // m_oLblOld
            // 
            this.m_oLblOld.Location = new System.Drawing.Point(12, 14);
            this.m_oLblOld.Name = "m_oLblOld";
            this.m_oLblOld.Size = new System.Drawing.Size(150, 20);
            this.m_oLblOld.TabIndex = 0;
            this.m_oLblOld.Text = "Altes Passwort";
            // 
            // m_oTxtOld
            // 
            this.m_oTxtOld.Location = new System.Drawing.Point(170, 12);
            this.m_oTxtOld.Name = "m_oTxtOld";
            this.m_oTxtOld.PasswordChar = '*';
            this.m_oTxtOld.Size = new System.Drawing.Size(150, 20);
            this.m_oTxtOld.TabIndex = 1;
            // 
            // m_oLblNew
            // 
            this.m_oLblNew.Location = new System.Drawing.Point(12, 42);
            this.m_oLblNew.Name = "m_oLblNew";
            this.m_oLblNew.Size = new System.Drawing.Size(150, 20);
            this.m_oLblNew.TabIndex = 2;
            this.m_oLblNew.Text = "Neues Passwort";
            // 
            // m_oTxtNew
            // 
            this.m_oTxtNew.Location = new System.Drawing.Point(170, 40);
            this.m_oTxtNew.Name = "m_oTxtNew";
            this.m_oTxtNew.PasswordChar = '*';
            this.m_oTxtNew.Size = new System.Drawing.Size(150, 20);
            this.m_oTxtNew.TabIndex = 3;
            // 
            // m_oLblRepeat
            // 
            this.m_oLblRepeat.Location = new System.Drawing.Point(12, 70);
            this.m_oLblRepeat.Name = "m_oLblRepeat";
            this.m_oLblRepeat.Size = new System.Drawing.Size(150, 20);
            this.m_oLblRepeat.TabIndex = 4;
            this.m_oLblRepeat.Text = "Neues Passwort wiederholen";
            // 
            // m_oTxtRepeat
            // 
            this.m_oTxtRepeat.Location = new System.Drawing.Point(170, 68);
            this.m_oTxtRepeat.Name = "m_oTxtRepeat";
            this.m_oTxtRepeat.PasswordChar = '*';
            this.m_oTxtRepeat.Size = new System.Drawing.Size(150, 20);
            this.m_oTxtRepeat.TabIndex = 5;
            // 
            // m_oBtnOK
            // 
            this.m_oBtnOK.Location = new System.Drawing.Point(12, 104);
            this.m_oBtnOK.Name = "m_oBtnOK";
            this.m_oBtnOK.Size = new System.Drawing.Size(104, 24);
            this.m_oBtnOK.TabIndex = 6;
            this.m_oBtnOK.Text = "OK";
            this.m_oBtnOK.Click += new System.EventHandler(this.m_oBtnOK_Click);
            // 
            // m_oBtnCancel
            // 
            this.m_oBtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_oBtnCancel.Location = new System.Drawing.Point(216, 104);
            this.m_oBtnCancel.Name = "m_oBtnCancel";
            this.m_oBtnCancel.Size = new System.Drawing.Size(104, 24);
            this.m_oBtnCancel.TabIndex = 7;
            this.m_oBtnCancel.Text = "Abbrechen";
            // 
            // Device_ChangePassword_Dlg
            // 
            this.AcceptButton = this.m_oBtnOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.m_oBtnCancel;
            this.ClientSize = new System.Drawing.Size(334, 140);
            this.Controls.Add(this.m_oLblOld);
            this.Controls.Add(this.m_oTxtOld);
            this.Controls.Add(this.m_oLblNew);
            this.Controls.Add(this.m_oTxtNew);
            this.Controls.Add(this.m_oLblRepeat);
            this.Controls.Add(this.m_oTxtRepeat);
            this.Controls.Add(this.m_oBtnOK);
            this.Controls.Add(this.m_oBtnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Device_ChangePassword_Dlg";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Passwort des Gerätes ändern";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        protected void Translate()
        {
            this.Text = m_oDeviceManager.Translate("Device_ChangePassword_Dlg.Title", "Passwort des Gerätes ändern");
            m_oLblOld.Text = m_oDeviceManager.Translate("Device_ChangePassword_Dlg.m_oLblOld", "Altes Passwort");
            m_oLblNew.Text = m_oDeviceManager.Translate("Device_ChangePassword_Dlg.m_oLblNew", "Neues Passwort");
            m_oLblRepeat.Text = m_oDeviceManager.Translate("Device_ChangePassword_Dlg.m_oLblRepeat", "Neues Passwort wiederholen");
            m_oBtnCancel.Text = m_oDeviceManager.Translate("CommonTitle.Cancel", "Abbrechen");
        }

        private void m_oBtnOK_Click(object sender, EventArgs e)
        {
            // String != is an ordinal, case-sensitive comparison, so "abc" and "ABC" differ, while
            // two empty entries count as equal and pass.
            if (m_oTxtNew.Text != m_oTxtRepeat.Text)
            {
                MessageBox.Show(m_oDeviceManager.Translate("Device_ChangePassword_Dlg.PwdErr1", "Die beiden Eingaben des neuen Passworts stimmen nicht überein."),
                    m_oDeviceManager.Translate("DialogTitle.Error", "Fehler"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Returning without setting DialogResult keeps the modal form open so the user can
                // retype.
                return;
            }
            // Setting DialogResult on a modal form closes it; Enter also reaches this handler
            // because OK is the AcceptButton.
            this.DialogResult = DialogResult.OK;
        }
    }
}
