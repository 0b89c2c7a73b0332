using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

namespace Zallevia.FCT.PlugInImplementation.SBOX_M.StandAloneDeviceManager
{
	/// <summary>
	/// Zusammenfassung für ODlg_About.
	/// </summary>
	public class ODlg_About : System.Windows.Forms.Form
	{
		/// <summary>
		/// This button is both AcceptButton and CancelButton and returns DialogResult.Cancel, so
		/// clicking it or pressing Enter or Escape closes the dialog with Cancel.
		/// </summary>
		private System.Windows.Forms.Button m_oBtnOK;
		private System.Windows.Forms.PictureBox m_oLogo;
		private System.Windows.Forms.Label m_oLblApplicationTitle;
		private System.Windows.Forms.Label m_oLblApplicationVersion;
		private System.Windows.Forms.Label m_oLblLiability;
		private System.Windows.Forms.Label m_oLblCopyRight;
		private System.Windows.Forms.PictureBox m_oLogo_Belretor;
		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Supplies the translations. It may be null, and then the designer texts stay unchanged.
		/// </summary>
		private PlugInModule_StandAloneDeviceManager m_oPlugInModule;
		public ODlg_About(PlugInModule_StandAloneDeviceManager oPlugInModule)
		{
			// The module is stored first and the controls are built next, because Translate needs
			// both.
			m_oPlugInModule = oPlugInModule;
			InitializeComponent();
			Translate();

		}
		public PlugInModule_StandAloneDeviceManager PlugInModule
		{
			get
			{
				return m_oPlugInModule;
			}
		}
		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Vom Windows Form-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ODlg_About));
			this.m_oBtnOK = new System.Windows.Forms.Button();
			this.m_oLblApplicationTitle = new System.Windows.Forms.Label();
			this.m_oLogo = new System.Windows.Forms.PictureBox();
			this.m_oLblApplicationVersion = new System.Windows.Forms.Label();
			this.m_oLblLiability = new System.Windows.Forms.Label();
			this.m_oLblCopyRight = new System.Windows.Forms.Label();
			this.m_oLogo_Belretor = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.m_oLogo)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_oLogo_Belretor)).BeginInit();
			this.SuspendLayout();
			// 
			// m_oBtnOK
			// 
			this.m_oBtnOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_oBtnOK.Location = new System.Drawing.Point(16, 312);
			this.m_oBtnOK.Name = "m_oBtnOK";
			this.m_oBtnOK.Size = new System.Drawing.Size(104, 24);
			this.m_oBtnOK.TabIndex = 0;
			this.m_oBtnOK.Text = "OK";
			// 
			// m_oLblApplicationTitle
			// 
			this.m_oLblApplicationTitle.Location = new System.Drawing.Point(16, 120);
			this.m_oLblApplicationTitle.Name = "m_oLblApplicationTitle";
			this.m_oLblApplicationTitle.Size = new System.Drawing.Size(256, 16);
			this.m_oLblApplicationTitle.TabIndex = 1;
			this.m_oLblApplicationTitle.Text = "SBO-DeviceManager";
			// 
			// m_oLogo
			// 
			this.m_oLogo.BackColor = System.Drawing.SystemColors.ControlLight;
			this.m_oLogo.Image = ((System.Drawing.Image)(resources.GetObject("m_oLogo.Image")));
			this.m_oLogo.Location = new System.Drawing.Point(200, 64);
			this.m_oLogo.Name = "m_oLogo";
			this.m_oLogo.Size = new System.Drawing.Size(88, 16);
			this.m_oLogo.TabIndex = 2;
			this.m_oLogo.TabStop = false;
			this.m_oLogo.Click += new System.EventHandler(this.m_oLogo_Click);
			// 
			// m_oLblApplicationVersion
			// 
			this.m_oLblApplicationVersion.Location = new System.Drawing.Point(16, 144);
			this.m_oLblApplicationVersion.Name = "m_oLblApplicationVersion";
			this.m_oLblApplicationVersion.Size = new System.Drawing.Size(256, 16);
			this.m_oLblApplicationVersion.TabIndex = 1;
			this.m_oLblApplicationVersion.Text = "Version: 1.3 Rel. 01";
			// 
			// m_oLblLiability
			// 
			this.m_oLblLiability.Location = new System.Drawing.Point(16, 216);
			this.m_oLblLiability.Name = "m_oLblLiability";
			this.m_oLblLiability.Size = new System.Drawing.Size(256, 88);
			this.m_oLblLiability.TabIndex = 1;
			this.m_oLblLiability.Text = resources.GetString("m_oLblLiability.Text");
			// 
			// m_oLblCopyRight
			// 
			this.m_oLblCopyRight.Location = new System.Drawing.Point(16, 184);
			this.m_oLblCopyRight.Name = "m_oLblCopyRight";
			this.m_oLblCopyRight.Size = new System.Drawing.Size(256, 24);
			this.m_oLblCopyRight.TabIndex = 3;
			this.m_oLblCopyRight.Text = "Copyright ©2011 Zallevia AG && Co. KG";
			// 
			// m_oLogo_Belretor
			// 
			this.m_oLogo_Belretor.BackColor = System.Drawing.SystemColors.ControlLight;
			this.m_oLogo_Belretor.Image = ((System.Drawing.Image)(resources.GetObject("m_oLogo_Belretor.Image")));
			this.m_oLogo_Belretor.Location = new System.Drawing.Point(80, 8);
			this.m_oLogo_Belretor.Name = "m_oLogo_Belretor";
			this.m_oLogo_Belretor.Size = new System.Drawing.Size(209, 80);
			this.m_oLogo_Belretor.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.m_oLogo_Belretor.TabIndex = 2;
			this.m_oLogo_Belretor.TabStop = false;
			// 
			// ODlg_About
			// 
			this.AcceptButton = this.m_oBtnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.m_oBtnOK;
			this.ClientSize = new System.Drawing.Size(292, 341);
			this.Controls.Add(this.m_oLblCopyRight);
			this.Controls.Add(this.m_oLogo);
			this.Controls.Add(this.m_oLblApplicationTitle);
			this.Controls.Add(this.m_oBtnOK);
			this.Controls.Add(this.m_oLblApplicationVersion);
			this.Controls.Add(this.m_oLblLiability);
			this.Controls.Add(this.m_oLogo_Belretor);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ODlg_About";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Info über SBO-DeviceManager";
			this.Load += new System.EventHandler(this.ODlg_About_Load);
			((System.ComponentModel.ISupportInitialize)(this.m_oLogo)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_oLogo_Belretor)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		/// <summary>
		/// Translates the control's texts
		/// </summary>
		protected void Translate()
		{
			// Each call passes a lookup key and the German designer text as a fallback. The
			// version label is never translated.
			if (this.PlugInModule != null)
			{
				m_oLblApplicationTitle.Text	= this.PlugInModule.Translate ("DeviceManager_Dlg.Title","SBO-DeviceManager");
				m_oLblCopyRight.Text		= this.PlugInModule.Translate ("About_Dlg.CopyRight","Copyright ©2011 Zallevia AG && Co. KG");
				this.Text					= this.PlugInModule.Translate ("About_Dlg.Title","Info über SBO-DeviceManager");
				m_oLblLiability.Text		= this.PlugInModule.Translate ("About_Dlg.Liability","Haftungsausschluß: Schadensersatzansprüche des Lizenz-Nehmers und insbesondere eine Haftung für Folgeschäden sind, gleichgültig aus welchem Rechtsgrund, ausgeschlossen; das gilt für alle Ansprüche aus Unmöglichkeit, Nichterfüllung, positiver Vertragsverletzung, unerlaubter Handlung und Verzug.");
			}
		}

		private void m_oLogo_Click(object sender, System.EventArgs e)
		{
		}

		private void ODlg_About_Load(object sender, System.EventArgs e)
		{
			// Load runs before the form is first shown, so only m_oLogo appears and the
			// m_oLogo_Belretor picture stays hidden.
			m_oLogo.Visible			= true;
			m_oLogo_Belretor.Visible	= false;
			return;
		}
	}
}
