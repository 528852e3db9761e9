/*
 * Lists one row per slide and reports the row the user picks through pageCallBack. The row index
 * is passed on as the page number, so rows must be added with AddData in page order after Clear.
 * SetPage follows the current slide without calling back.
 */
using System;
using System.Windows.Forms;

namespace FXPresentation
{
	//  ジャンプウィンドウ : 全スライドの一覧から選んだスライドへ移る
	class JumpWin : Form {
		public delegate void PageCallback(int page);
		public PageCallback pageCallBack;
		private ListBox listBox = new ListBox();
		/// <summary>
		/// Set only while SetPage changes the selection, so the change event this raises is not
		/// reported as a user choice.
		/// </summary>
		private bool bSetPage = false;

		public JumpWin() {
			Text = "Jump";
			StartPosition = FormStartPosition.Manual;
			listBox.Dock = DockStyle.Fill;
			listBox.IntegralHeight = false;
			listBox.SelectedIndexChanged += new EventHandler(listBox_SelectedIndexChanged);
			Controls.Add(listBox);
		}
		public void Clear() {
			listBox.Items.Clear();
		}
		public void AddData(CSlideElement se, int no) {
			// The two-character \n escape in slide text is shown as a space, so each row stays on
			// one line.
			listBox.Items.Add(no + " [" + se.label + "] " + se.text.Replace("\\n", " "));
		}
		public void SetPage(int page) {
			if (page < 0 || page >= listBox.Items.Count) {
				return;
			}
			bSetPage = true;
			listBox.SelectedIndex = page;
			bSetPage = false;
		}
		private void listBox_SelectedIndexChanged(object sender, EventArgs e) {
			if (bSetPage || pageCallBack == null || listBox.SelectedIndex == -1) {
				return;
			}
			pageCallBack(listBox.SelectedIndex);
		}
	}
}
