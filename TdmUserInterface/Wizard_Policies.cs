/*
 * A wizard step with two check boxes, single sign-on and Windows password synchronization, whose
 * checked states are read through SSO and WPS.
 */
using System;
using System.Windows.Forms;

namespace TdmUserInterface
{
	public partial class Wizard_Policies : Wizard_Step
	{
		public Wizard_Policies()
		{
			InitializeComponent();

		}

		public override string GetCaption()
		{
			return "Single Sign On & Windows Password Synchronization.";
		}

		public bool WPS
		{
			get
			{
				return wpsCheckBox.Checked;
			}
		}

		public bool SSO
		{
			get
			{
				return ssoCheckBox.Checked;
			}
		}
	}
}
