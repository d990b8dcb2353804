using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using Xunit;

namespace TdmUserInterface.Tests
{
	// A dialog's answer: the form it waits for and what its user does there.
	public class Answer
	{
		public string Name;
		public Func<Form, bool> Expects;
		public Action<Form> Act;
	}

	// Runs a job that opens dialogs and answers them in turn as its user would: a timer on the
	// job's own thread waits until the form an answer expects is on top, then fills and presses
	// after the tick has returned, so that a modal dialog the press opens runs its own loop.
	public abstract class DialogJob : DriveState
	{
		static readonly ResourceManager strings = new ResourceManager("TdmUserInterface.Resource", typeof(JScriptTunnel).Assembly);
		static readonly Type messageBox = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic);

		// The texts of the message boxes answered, in turn.
		protected readonly List<string> Messages = new List<string>();

		protected static string Text(string key)
		{
			return strings.GetString(key);
		}

		protected static Answer On<T>(Action<T> act) where T : Form
		{
			return On<T>(form => true, act);
		}

		protected static Answer On<T>(Func<T, bool> when, Action<T> act) where T : Form
		{
			return new Answer { Name = typeof(T).Name, Expects = form => form is T && when((T)form), Act = form => act((T)form) };
		}

		// The wizard on the step whose caption is given.
		protected static Answer Step(string caption, Action<Wizard_Init> act)
		{
			return On<Wizard_Init>(wizard => Find<Label>(wizard, "captionLabel").Text == caption, act);
		}

		// A message box, answered with the button given.
		protected Answer Message(DialogResult press)
		{
			return new Answer
			{
				Name = "message box",
				Expects = form => form.GetType() == messageBox,
				Act = form =>
				{
					Messages.Add(Describe(form));
					form.DialogResult = press;
				}
			};
		}

		protected static T Find<T>(Form form, string name) where T : Control
		{
			return form.Controls.Find(name, true).OfType<T>().First(control => control.Visible);
		}

		protected static void Fill(Form form, params string[] namesAndTexts)
		{
			for (int i = 0; i < namesAndTexts.Length; i += 2)
			{
				Find<Control>(form, namesAndTexts[i]).Text = namesAndTexts[i + 1];
			}
		}

		protected static void Press(Form form, string name)
		{
			Find<Button>(form, name).PerformClick();
		}

		// A click on a check box: it turns, then tells the form.
		protected static void Click(Form form, string name)
		{
			CheckBox box = Find<CheckBox>(form, name);
			Assert.True(box.Enabled, name + " is disabled");
			box.Checked = !box.Checked;
			typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0) });
		}

		// Selects the list's row of the user named, then presses the button.
		protected static void Press(Form form, string list, string user, string button)
		{
			ListView users = Find<ListView>(form, list);
			Assert.Contains(user, users.Items.Cast<ListViewItem>().Select(item => item.Text));
			foreach (ListViewItem item in users.Items)
			{
				item.Selected = item.Text == user;
			}
			Press(form, button);
		}

		// A message box's text, for a failure's report
		static string Describe(Form form)
		{
			return form.GetType() == messageBox ? (string)messageBox.GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form) : "";
		}

		// The modal form the user works in: the last one shown and enabled, none while a wait
		// window is up. Mono shows a form before its Load handlers have run; the user sees it
		// once they have.
		static readonly FieldInfo loaded = typeof(Form).GetField("is_loaded", BindingFlags.NonPublic | BindingFlags.Instance);

		static Form Top()
		{
			Form[] shown = Application.OpenForms.Cast<Form>().Where(form => form.Visible).ToArray();
			return shown.Any(form => form is ErasingPopupForm) ? null : shown.LastOrDefault(form => form.Enabled && (bool)loaded.GetValue(form));
		}

		protected void Run(Action job, params Answer[] answers)
		{
			int next = 0;
			string failure = null;
			DateTime since = DateTime.Now;
			HashSet<Form> busy = new HashSet<Form>();
			// Answers are posted through a control of their own, whose window no dialog recreates
			using (Control poster = new Control())
			using (Timer timer = new Timer())
			{
				poster.CreateControl();
				timer.Interval = 50;
				timer.Tick += delegate
				{
					// A job that failed or stopped is ended by closing its forms, the last first, disabled or not
					if (failure != null || (DateTime.Now - since).TotalSeconds > 60)
					{
						Form last = Application.OpenForms.Cast<Form>().LastOrDefault(form => form.Visible);
						if (last != null)
						{
							failure = failure ?? (next < answers.Length ? "waited for " + answers[next].Name + " over " : "no answer for ") + last.GetType().Name + " " + last.Text + " " + Describe(last);
							last.DialogResult = DialogResult.Cancel;
							last.Close();
						}
						return;
					}
					Form top = Top();
					if (top == null)
					{
						return;
					}
					// The job's own code may pump messages while it runs; the user answers only
					// the dialog it waits on.
					if (busy.Contains(top) || new StackTrace().GetFrames().Any(frame => frame.GetMethod().Name == "DoEvents"))
					{
						return;
					}
					if (next < answers.Length && answers[next].Expects(top))
					{
						Answer answer = answers[next++];
						since = DateTime.Now;
						busy.Add(top);
						poster.BeginInvoke((Action)delegate
						{
							try
							{
								answer.Act(top);
							}
							catch (Exception e)
							{
								failure = failure ?? answer.Name + ": " + e;
							}
							finally
							{
								busy.Remove(top);
							}
						});
					}
				};
				timer.Start();
				job();
			}
			Assert.True(failure == null, failure);
			Assert.Equal(answers.Length, next);
		}
	}
}
