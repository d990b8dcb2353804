using System;
using System.ComponentModel;
using System.Windows.Forms;
using TdmProxy;

using PolicyType = TdmUtilC.StaticTool.PolicyType;

namespace TdmUserInterface
{
	/// <summary>
	/// The drive initialization wizard. Its steps come in this order: standby sleep (S3), whose
	/// choice the administrator step reads; the drive administrator, whose done initializes the
	/// drive; drive users; backup; policies. Next calls the step's done and moves on only when it
	/// returns true; Skip moves on without it, except on the administrator step. Finish, on the
	/// last step, sets the chosen policies on the drive and closes the wizard with OK.
	/// </summary>
	public class Wizard_Init : NiceOutputForm
	{
		private System.Windows.Forms.Label captionLabel;
		private System.Windows.Forms.Panel stepPanel;
		private System.Windows.Forms.Button skipButton;
		private System.Windows.Forms.Button nextButton;
		private Wizard_S3SupportStep wizard_S3SupportStep1;
		private Wizard_AdminStep wizard_AdminStep1;
		private Wizard_AddUserStep wizard_AddUserStep1;
		private Wizard_BackupStep wizard_BackupStep1;
		private Wizard_Policies wizard_Policies1;

		private TDriveCache contextDrive;
		private Wizard_Step[] steps;
		private int currentStep;

		public Wizard_Init(TDriveCache contextDrive)
		{
			this.contextDrive = contextDrive;
			InitializeComponent();
			TDrive drive = contextDrive.RealDrive;
			wizard_AdminStep1.setContextDrive(drive);
			wizard_AdminStep1.setS3SupportInfo(wizard_S3SupportStep1);
			wizard_AdminStep1.setPolicies(wizard_Policies1);
			wizard_AddUserStep1.setContextDrive(drive);
			wizard_AddUserStep1.connectWizardAdmin(wizard_AdminStep1);
			wizard_BackupStep1.connectContextDrive(drive);
			wizard_BackupStep1.connectWizardAdmin(wizard_AdminStep1);
			steps = new Wizard_Step[] { wizard_S3SupportStep1, wizard_AdminStep1, wizard_AddUserStep1, wizard_BackupStep1, wizard_Policies1 };
			skipButton.Text = Resource.strButtonCaptionSkip;
			showStep(0);
		}

		private bool IsLastStep
		{
			get { return currentStep == steps.Length - 1; }
		}

		private void showStep(int index)
		{
			currentStep = index;
			Wizard_Step step = steps[index];
			foreach (Wizard_Step s in steps)
			{
				s.Visible = (s == step);
			}
			captionLabel.Text = step.GetCaption();
			nextButton.Text = IsLastStep ? Resource.strButtonCaptionFinish : Resource.strButtonCaptionNext;
			skipButton.Enabled = (step != wizard_AdminStep1);
			IButtonControl accept = step.acceptButton();
			this.AcceptButton = (accept != null) ? accept : nextButton;
			step.load(getBoard());
			nextButton.Enabled = step.IsDataValid;
		}

		private void step_InputChanged(object sender, EventArgs e)
		{
			nextButton.Enabled = steps[currentStep].IsDataValid;
		}

		private void nextButton_Click(object sender, EventArgs e)
		{
			if (!steps[currentStep].done(getBoard()))
			{
				return;
			}
			if (!IsLastStep)
			{
				showStep(currentStep + 1);
				return;
			}
			TDrive drive = contextDrive.RealDrive;
			uint rc = drive.SetPolicy(wizard_AdminStep1.User, wizard_AdminStep1.Password, PolicyType.SSO, wizard_Policies1.SSO);
			if (0 == rc)
			{
				rc = drive.SetPolicy(wizard_AdminStep1.User, wizard_AdminStep1.Password, PolicyType.SYNCH, wizard_Policies1.WPS);
			}
			if (0 != rc)
			{
				OutputReturnCode(rc);
				return;
			}
			this.DialogResult = DialogResult.OK;
		}

		private void skipButton_Click(object sender, EventArgs e)
		{
			if (IsLastStep)
				this.DialogResult = DialogResult.OK;
			else
				showStep(currentStep + 1);
		}

		private void Wizard_Init_HelpButtonClicked(object sender, CancelEventArgs e)
		{
			ShowIcon = false;
			e.Cancel = true;
			Help help = new Help();
			help.ShowHelp(this, helpEnum.showHelpFile);
		}

		private void Wizard_Init_FormClosed(object sender, FormClosedEventArgs e)
		{
			NonLocalizedTextBoxHelper.AllowLocale();
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Wizard_Init));
			this.captionLabel = new System.Windows.Forms.Label();
			this.stepPanel = new System.Windows.Forms.Panel();
			this.wizard_S3SupportStep1 = new TdmUserInterface.Wizard_S3SupportStep();
			this.wizard_AdminStep1 = new TdmUserInterface.Wizard_AdminStep();
			this.wizard_AddUserStep1 = new TdmUserInterface.Wizard_AddUserStep();
			this.wizard_BackupStep1 = new TdmUserInterface.Wizard_BackupStep();
			this.wizard_Policies1 = new TdmUserInterface.Wizard_Policies();
			this.skipButton = new System.Windows.Forms.Button();
			this.nextButton = new System.Windows.Forms.Button();
			this.stepPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// captionLabel
			// 
			resources.ApplyResources(this.captionLabel, "captionLabel");
			this.captionLabel.Font = new System.Drawing.Font(this.Font, System.Drawing.FontStyle.Bold);
			this.captionLabel.Name = "captionLabel";
			// 
			// stepPanel
			// 
			resources.ApplyResources(this.stepPanel, "stepPanel");
			this.stepPanel.Controls.Add(this.wizard_S3SupportStep1);
			this.stepPanel.Controls.Add(this.wizard_AdminStep1);
			this.stepPanel.Controls.Add(this.wizard_AddUserStep1);
			this.stepPanel.Controls.Add(this.wizard_BackupStep1);
			this.stepPanel.Controls.Add(this.wizard_Policies1);
			this.stepPanel.Name = "stepPanel";
			// 
			// wizard_S3SupportStep1
			// 
			resources.ApplyResources(this.wizard_S3SupportStep1, "wizard_S3SupportStep1");
			this.wizard_S3SupportStep1.Name = "wizard_S3SupportStep1";
			this.wizard_S3SupportStep1.InputChanged += new System.EventHandler(this.step_InputChanged);
			// 
			// wizard_AdminStep1
			// 
			resources.ApplyResources(this.wizard_AdminStep1, "wizard_AdminStep1");
			this.wizard_AdminStep1.Name = "wizard_AdminStep1";
			this.wizard_AdminStep1.InputChanged += new System.EventHandler(this.step_InputChanged);
			// 
			// wizard_AddUserStep1
			// 
			resources.ApplyResources(this.wizard_AddUserStep1, "wizard_AddUserStep1");
			this.wizard_AddUserStep1.Name = "wizard_AddUserStep1";
			this.wizard_AddUserStep1.InputChanged += new System.EventHandler(this.step_InputChanged);
			// 
			// wizard_BackupStep1
			// 
			resources.ApplyResources(this.wizard_BackupStep1, "wizard_BackupStep1");
			this.wizard_BackupStep1.Name = "wizard_BackupStep1";
			this.wizard_BackupStep1.InputChanged += new System.EventHandler(this.step_InputChanged);
			// 
			// wizard_Policies1
			// 
			resources.ApplyResources(this.wizard_Policies1, "wizard_Policies1");
			this.wizard_Policies1.Name = "wizard_Policies1";
			this.wizard_Policies1.InputChanged += new System.EventHandler(this.step_InputChanged);
			// 
			// skipButton
			// 
			resources.ApplyResources(this.skipButton, "skipButton");
			this.skipButton.Name = "skipButton";
			this.skipButton.UseVisualStyleBackColor = true;
			this.skipButton.Click += new System.EventHandler(this.skipButton_Click);
			// 
			// nextButton
			// 
			resources.ApplyResources(this.nextButton, "nextButton");
			this.nextButton.Name = "nextButton";
			this.nextButton.UseVisualStyleBackColor = true;
			this.nextButton.Click += new System.EventHandler(this.nextButton_Click);
			// 
			// Wizard_Init
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(this.nextButton);
			this.Controls.Add(this.skipButton);
			this.Controls.Add(this.stepPanel);
			this.Controls.Add(this.captionLabel);
			this.Name = "Wizard_Init";
			this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.Wizard_Init_HelpButtonClicked);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Wizard_Init_FormClosed);
			this.stepPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
