/*
 * Previews the next slide's text in a full-window label. The label takes its font family and
 * colours from the given element and keeps a 24-point size; WriteEnd replaces the text with END.
 */
using System.Drawing;
using System.Windows.Forms;

namespace FXPresentation
{
	//  次のスライドの文章を表示する
	class NextWindow : Form {
		private Label label = new Label();

		public NextWindow() {
			Text = "Next";
			StartPosition = FormStartPosition.Manual;
			label.Dock = DockStyle.Fill;
			label.TextAlign = ContentAlignment.MiddleLeft;
			label.Font = new Font(FontFamily.GenericSansSerif, 24);
			Controls.Add(label);
		}
		public void Write(CSlideElement se, string text) {
			label.Font = new Font(se.fontName, 24);
			label.ForeColor = se.color;
			label.BackColor = se.bgcolor;
			label.Text = text;
		}
		public void WriteEnd() {
			label.Text = "END";
		}
	}
}
