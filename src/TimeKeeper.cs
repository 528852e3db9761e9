/*
 * Counts down the allotted minutes from the moment Start is called. It shows the time left above
 * the current slide number and redraws once a second from a Windows Forms timer. SetMinutes and
 * RecSlideStart redraw at once, and until Start is called the full allotment is shown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FXPresentation
{
	//  タイムキーパー : 残り時間と到達したスライドを表示する
	class TimeKeeper : Form {
		private Label label = new Label();
		private Timer timer = new Timer();
		private int minutes = 5;
		private DateTime startTime;
		private bool bStarted = false;
		private int page = 0;
		private int maxPage = 0;

		public TimeKeeper() {
			Text = "TimeKeeper";
			StartPosition = FormStartPosition.Manual;
			label.Dock = DockStyle.Fill;
			label.TextAlign = ContentAlignment.MiddleCenter;
			label.Font = new Font(FontFamily.GenericSansSerif, 28);
			Controls.Add(label);
			timer.Interval = 1000;
			timer.Tick += new EventHandler(timer_Tick);
			ShowTime();
		}
		public void SetMinutes(int minutes) {
			this.minutes = minutes;
			ShowTime();
		}
		public void Start() {
			startTime = DateTime.Now;
			bStarted = true;
			timer.Start();
			ShowTime();
		}
		public bool isStarted() {
			return bStarted;
		}
		/// <summary>
		/// The allotment less the whole seconds elapsed, clamped at zero. With 3 minutes and 70 s
		/// gone this is 180 - 70 = 110; changing the minutes after Start moves the result at once.
		/// </summary>
		public int GetRemainSeconds() {
			int seconds = minutes * 60;
			if (bStarted) {
				seconds -= (int)(DateTime.Now - startTime).TotalSeconds;
			}
			return Math.Max(seconds, 0);
		}
		public void RecSlideStart(int page, int maxPage) {
			this.page = page;
			this.maxPage = maxPage;
			ShowTime();
		}
		private void timer_Tick(object sender, EventArgs e) {
			ShowTime();
		}
		private void ShowTime() {
			int seconds = GetRemainSeconds();
			// page is zero-based, so one is added. 110 seconds on page 2 of 10 shows 1:50 and then
			// 3/10.
			label.Text = (seconds / 60) + ":" + (seconds % 60).ToString("00") + "\n" + (page + 1) + "/" + maxPage;
		}
	}
}
