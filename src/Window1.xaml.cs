/*
 * Runs a full-window slide presenter. A deck file is loaded into a CSlide, and SetPage renders one
 * page on demand: it builds a Card for the page's element (glyph-by-glyph beveled text, an image,
 * a video or a web frame), paints the background and refreshes the helper windows. The timekeeper,
 * next-slide preview and jump list are Windows Forms windows created once in WindowLoaded and
 * hidden instead of closed, so their placement and visibility can be saved on exit. Key and mouse
 * handlers change currentPage before calling SetPage, because SetPage reads it for the title bar
 * and previews. Page changes can also write a preview bitmap for an external side-show program.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Resources;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Drawing;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media.Effects;
using System.Diagnostics;
using System.Windows.Navigation;
using System.Windows.Markup;
using System.Windows.Interop;
using System.Drawing.Imaging;
using System.Globalization;
using System.Media;
using System.IO;

namespace FXPresentation
{
	public partial class Window1 : System.Windows.Window
	{
		/// <summary>
		/// Full path of the deck most recently opened by DoOpen. DoReload reopens it, and
		/// SetTitleBar shows the part after the last backslash.
		/// </summary>
		private string lastOpenedFileName = "";
		/// <summary>
		/// The loaded deck. Pages are read by index through GetSlideElement, and GetMaxPage is the
		/// page count.
		/// </summary>
		private CSlide theSlide = new CSlide();
		private myCanvas theCanvas = new myCanvas();
		/// <summary>
		/// Client size used to lay out each page. It starts at 800x600 and SizeChangedEventHandler
		/// keeps it current.
		/// </summary>
		private int currentWinWidth = 800;
		private int currentWinHeight = 600;
		private taldeviaIni theIni = new taldeviaIni();
		private TimeKeeper timeKeeper;
		private JumpWin jumpWin;
		private NextWindow nextWindow;
		private DispatcherTimer frameTimer;
		private double currentPenSize = 5;
		private string exePath;
		private string curPath;
		/// <summary>
		/// Zero-based index of the page on screen. Callers set it before calling SetPage.
		/// </summary>
		private int currentPage;
		private SoundPlayer soundPlayer = new SoundPlayer();
		private System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
		/// <summary>
		/// (-1,-1) means no click has been recorded yet. The left-button handlers compare the press
		/// and release points to tell a click from a drag.
		/// </summary>
		private System.Windows.Point lastClickPoint = new System.Windows.Point(-1, -1);
		private System.Windows.Point lastPenPoint = new System.Windows.Point(-1, -1);
		private bool bJumpWin = false;
		private bool bNextWindow = false;
		private bool bTimeKeeper = false;
		/// <summary>
		/// True while the window is borderless and maximized. DoSwitchFullScreen toggles it.
		/// </summary>
		private bool _bScreenMode = false;
		private bool bMirrorTool = false;
		/// <summary>
		/// Canvas built by the last SetPage for a text, image or video page. Pen strokes are added
		/// to it, so each SetPage call discards earlier ink.
		/// </summary>
		System.Windows.Controls.Canvas baseCanvas;
		/// <summary>
		/// Pen brush and size are taken from each page's element in SetPage.
		/// </summary>
		System.Windows.Media.SolidColorBrush currentPen;
		System.Drawing.Rectangle mainFormRect;
		System.Drawing.Rectangle mirrorFormRect;
		System.Drawing.Rectangle timeKeeperRect;
		System.Drawing.Rectangle nextWindowRect;
		System.Drawing.Rectangle jumpWinRect;
		bool mirror_IsFullScreenMode;
		/// <summary>
		/// When true (toggled with Tab), SetPage shows only the page background and clears the
		/// content.
		/// </summary>
		bool bBgOnly = false;
		private MouseModes mouseMode;
		/// <summary>
		/// WriteToSideShow does nothing once this is false. It is cleared when launching the
		/// side-show program throws.
		/// </summary>
		bool bSideShow = true;
		/// <summary>
		/// Folder under the executable's directory that receives the preview bitmap.
		/// makeDirForSideShow sets it during WindowLoaded, before any page is drawn.
		/// </summary>
		string SideShowDirectory = "";
		private Process pSideShow;
		private const string SideShowDirectoryBase = "DXP_SIDESHOW_TMP";
		/// <summary>
		/// Placeholder content set in WindowLoaded. Its OnRender fills the whole area with lime
		/// green inside a 10-pixel blue border, and it shows until SetPage replaces the window
		/// content.
		/// </summary>
		private class myCanvas : System.Windows.Controls.Canvas
		{
			protected override void OnRender(DrawingContext dc)
			{
				System.Windows.Media.SolidColorBrush brush = new System.Windows.Media.SolidColorBrush();
				brush.Color = System.Windows.Media.Colors.LimeGreen;

				System.Windows.Media.Pen pen = new System.Windows.Media.Pen(System.Windows.Media.Brushes.Blue, 10);
				Rect rect = new Rect(0.0, 0.0, this.ActualWidth, this.ActualHeight);
				dc.DrawRectangle(brush, pen, rect);
			}
		}
		/// <summary>
		/// Builds the visual for a single slide element. Create fills exactly one of canvas (text),
		/// image, frame (web) or mediaElement (video), depending on the element type, and SetPage
		/// adds that one to the window.
		/// </summary>
		class Card
		{
			/// <summary>
			/// Per-character style from the inline markup: either a fill color, or an image file
			/// used as the glyph fill.
			/// </summary>
			public struct Attr {
				public System.Windows.Media.Color col;
				public string imageFileName;
			}
			public System.Windows.Controls.Image image;
			public System.Windows.Controls.Canvas canvas;
			public System.Windows.Controls.Frame frame;
			public System.Windows.Controls.MediaElement mediaElement;
			/// <summary>
			/// attrTexts and attrs hold one entry for each character of the string extractMoji
			/// returns, so the text loop in Create can index attrs with the same position it uses
			/// for the text.
			/// </summary>
			ArrayList attrTexts;
			ArrayList attrs;
			public Card()
			{
				image = new System.Windows.Controls.Image();
				attrs = new ArrayList();
				attrTexts = new ArrayList();
				canvas = new System.Windows.Controls.Canvas();
				frame = null;
				mediaElement = null;
			}
			/// <summary>
			/// Strips inline markup of the form [[attr text]] and records the attribute for each
			/// character kept. Worked example: "a[[red xy]]b" returns "axyb" with attribute texts
			/// "", "red", "red", "". A lone "[" or "]" is copied through and adds two entries,
			/// which keeps the two lists in step. A "[" left pending at the end of the text is
			/// dropped.
			/// </summary>
			string extractMoji(string text, System.Windows.Media.Color baseColor)
			{
				string ret = "";
				string attrText = "";
				// States: 0 plain text, 1 after one "[", 2 reading the attribute name up to a
				// space, 3 inside styled text, 4 after one "]" in styled text.
				int state = 0;
				attrTexts.Clear();
				for (int i = 0; i < text.Length; i++) {
					string n = text.Substring(i, 1);
					switch (state) {
						case 0:
							if (n == "[") {
								state = 1;
							} else {
								ret += n;
								attrTexts.Add("");
							}
							break;
						case 1:
							if (n == "[") {
								state = 2;
								attrText = "";
							} else {
								ret = ret + "[" + n;
								attrTexts.Add(attrText);
								attrTexts.Add(attrText);
								state = 0;
							}
							break;
						case 2:
							if (n == " ") {
								state = 3;
							} else {
								attrText += n;
							}
							break;
						case 3:
							if (n == "]") {
								state = 4;
							} else {
								ret += n;
								attrTexts.Add(attrText);
							}
							break;
						case 4:
							if (n == "]") {
								state = 0;
								attrText = "";
							} else {
								ret = ret + "]" + n;
								attrTexts.Add(attrText);
								attrTexts.Add(attrText);
								state = 3;
							}
							break;
					}
				}
				// Turns each attribute text into an Attr. An empty attribute uses baseColor. An
				// attribute containing a dot is treated as an image file name, with gray as its
				// color. Anything else goes through CSlide.color2color.
				attrs.Clear();
				for (int i = 0; i < attrTexts.Count; i++) {
					Attr a = new Attr();
					a.col = new System.Windows.Media.Color();
					string at = (string)attrTexts[i];
					if (at == "") {
						a.col = baseColor;
						a.imageFileName = "";
					} else if (at.IndexOf(".") != -1) {
						a.col = System.Windows.Media.Colors.Gray;
						a.imageFileName = at;
					} else {
						System.Drawing.Color c = CSlide.color2color((string)attrTexts[i]);
						a.col.A = c.A;
						a.col.R = c.R;
						a.col.G = c.G;
						a.col.B = c.B;
						a.imageFileName = "";
					}
					attrs.Add(a);
				}
				return ret;
			}
			/// <summary>
			/// Lays out the element within width x height less a 30-pixel margin on each side. It
			/// always returns true. Image and video sizes come from the full size before the margin
			/// is taken off.
			/// </summary>
			public bool Create(double xoffset, CSlideElement se, bool bFadeOut, string path, int width, int height)
			{
				int marginSize = 30;

				int mediaWidth = width - 16;
				int mediaHeight = height - 35;

				width -= marginSize * 2;
				height -= marginSize * 2;

				double fontH = (double)se.textHeight;

				System.Windows.Media.Color col = new System.Windows.Media.Color();
				col.R = se.color.R;
				col.G = se.color.G;
				col.B = se.color.B;
				col.A = se.color.A;
				// Literal backslash-n sequences in the element text become real line breaks before
				// the markup is parsed.
				string text = extractMoji(se.text.Replace("\\n", "\n"), col);

				System.Windows.Media.SolidColorBrush brush = new System.Windows.Media.SolidColorBrush(col);
				if (bFadeOut) {
					ColorAnimation anim = new ColorAnimation(col, System.Windows.Media.Colors.Transparent, new Duration(TimeSpan.FromSeconds(0.5)));
				} else {
					ColorAnimation anim = new ColorAnimation(System.Windows.Media.Colors.Transparent, col, new Duration(TimeSpan.FromSeconds(0.5)));
				}

				// Text is laid out in two passes. The first measures every character at a 64-unit
				// reference size to get the widest line (maxx) and the total height (y). The
				// second redraws every glyph at a size scaled so the whole block fits and is
				// centered.
				if (se.type == CSlideElement.TYPE.TYPE_TEXT) {
					double x = 0, y = 0;
					double maxx = 0;
					double pagesize = 64;
					double linesize = pagesize * fontH;
					for (int i = 0; i < text.Length; i++) {
						string c = text.Substring(i, 1);
						// In this pass a half-width space adds half a size unit and a full-width
						// space adds a whole one. Every character, spaces and newlines included,
						// then also adds its measured width plus one.
						if (c == " ") {
							x += pagesize / 2.0;
						} else if (c == "　") {
							x += pagesize;
						} else if (c == "\n") {
							x = 0;
							y += linesize;
						}
						FormattedText formattedText = new FormattedText(
							c,
							new CultureInfo("en-US"),
							FlowDirection.LeftToRight,
							new System.Windows.Media.Typeface(se.fontName),
							pagesize,
							System.Windows.Media.Brushes.Black
							);
						x += formattedText.Width + 1;
						linesize = formattedText.Height * fontH;
						if (y == 0) {
							y = linesize;
						}
						if (maxx < x) {
							maxx = x;
						}
					}
					// The smaller of the two ratios wins, so the block fits both ways. Example:
					// for an 800x600 window the area is 740x540. If maxx is 370 and y is 90,
					// pageratio is 6 and harfratio is 2, so glyphs are drawn at 128 and the block
					// measures 740x180.
					double pageratio = (double)height / y;
					double harfratio = (double)width / maxx;
					double textheight = pagesize;
					double ncy = y;
					double ncx = maxx;
					if (harfratio < pageratio) {
						textheight = pagesize * harfratio;
						ncx *= harfratio;
						ncy *= harfratio;
					} else {
						textheight = pagesize * pageratio;
						ncx *= pageratio;
						ncy *= pageratio;
					}
					// Centers the scaled block. Continuing the example, leftmargin is 0 and
					// upmargin is 270 - 90 = 180. width and height are ints, so width / 2 uses
					// integer division.
					double leftmargin = width / 2 - ncx / 2.0;
					double upmargin = height / 2 - ncy / 2.0;
					double nx = leftmargin;
					System.Windows.Media.Color baseColor = new System.Windows.Media.Color();
					baseColor = System.Windows.Media.Color.FromArgb(se.bgcolor.A, se.bgcolor.R, se.bgcolor.G, se.bgcolor.B);
					for (int i = 0; i < text.Length; i++) {
						string c = text.Substring(i, 1);
						if (c == " ") {
							nx += textheight / 2.0;
						} else if (c == "　") {
							nx += textheight;
						} else if (c == "\n") {
							nx = leftmargin;
							upmargin += textheight * fontH;
						} else {
							// attrs is indexed by the position in the stripped text, which
							// extractMoji fills one entry per character.
							Attr a = (Attr)attrs[i];
							FormattedText formattedText = new FormattedText(
								c,
								new CultureInfo("en-US"),
								FlowDirection.LeftToRight,
								new System.Windows.Media.Typeface(se.fontName),
								textheight,
								System.Windows.Media.Brushes.Black
								);
							Geometry geometry = formattedText.BuildGeometry(new System.Windows.Point(0, 0));
							Drawing geoDrawing;
							// A color attribute fills the glyph with a radial gradient, from its
							// color toward that color moved 30% of the way to the page background
							// color. An image attribute fills it with the image loaded from the
							// deck folder. If the image fails to load the brush is null and the
							// glyph has no fill.
							if (a.imageFileName == "") {
								System.Windows.Media.Color color0 = a.col;
								System.Windows.Media.Color color1 = taldeviaLibFx.ColorLerp(color0, baseColor, 0.3);
								RadialGradientBrush gradientBrush = new RadialGradientBrush(color0, color1);
								System.Windows.Media.Pen pen = null;
								geoDrawing = new GeometryDrawing(gradientBrush, pen, geometry);
							} else {

								ImageBrush matBrush;
								try {
									matBrush = new ImageBrush(new BitmapImage(new Uri(path + "\\" + a.imageFileName)));
								} catch {
									matBrush = null;
								}

								System.Windows.Media.Pen pen = null;
								geoDrawing = new GeometryDrawing(matBrush, pen, geometry);
							}

							DrawingImage img = new DrawingImage(geoDrawing);
							BitmapEffectGroup beg = new BitmapEffectGroup();
							// Only fully opaque glyph colors get the bevel, and its width grows
							// with the glyph size. Bit 0x8000 of se.effect adds a drop shadow.
							if (a.col.A == 255) {
								BevelBitmapEffect bbe = new BevelBitmapEffect();
								bbe.BevelWidth = textheight / 72;
								bbe.EdgeProfile = EdgeProfile.CurvedOut;
								bbe.Smoothness = 0.5;
								bbe.Relief = 0.2;
								beg.Children.Add(bbe);
							}
							if ((se.effect & 0x8000) != 0) {
								DropShadowBitmapEffect dsbe = new DropShadowBitmapEffect();
								dsbe.ShadowDepth = 10.0;
								dsbe.Softness = 0.5;
								dsbe.Color = Colors.Black;
								beg.Children.Add(dsbe);
							}
							// Each glyph sits on its own white-backed canvas, positioned at its
							// geometry bounds. Hit testing is turned off so mouse events reach the
							// window for the page and pen handlers.
							System.Windows.Controls.Image plateImage = new System.Windows.Controls.Image();
							plateImage.BitmapEffect = beg;
							plateImage.Source = img;
							System.Windows.Controls.Canvas ca = new System.Windows.Controls.Canvas();
							ca.Children.Add(plateImage);
							ca.Background = System.Windows.Media.Brushes.White;
							System.Windows.Controls.Canvas.SetTop(ca, upmargin + geometry.Bounds.Top);
							System.Windows.Controls.Canvas.SetLeft(ca, nx + geometry.Bounds.Left);
							nx += formattedText.Width;
							ca.IsHitTestVisible = false;
							canvas.Children.Add(ca);
						}
					}
					canvas.Height = height;
					canvas.Width = width;
					canvas.Margin = new System.Windows.Thickness(marginSize);
				} else if (se.type == CSlideElement.TYPE.TYPE_IMAGE) {
					if ((se.effect & 0x8000) != 0) {
						DropShadowBitmapEffect dsbe = new DropShadowBitmapEffect();
						dsbe.ShadowDepth = 10.0;
                        dsbe.Softness = 5.0;
						image.BitmapEffect = dsbe;
					}
					// Image paths are always taken relative to the deck folder passed in as path.
					Uri uri = new Uri(path + "\\" + se.text);
					BitmapImage bitmap = new BitmapImage(uri);
					image.Source = bitmap;
					image.Stretch = System.Windows.Media.Stretch.Uniform;
					image.Margin = new System.Windows.Thickness(0);
					image.Width = mediaWidth;
					image.Height = mediaHeight;
					image.IsHitTestVisible = false;
				} else if (se.type == CSlideElement.TYPE.TYPE_WEB) {
					// The web page is loaded into a Frame, and any navigation failure is handled
					// here and goes no further.
					frame = new System.Windows.Controls.Frame();
					frame.NavigationFailed += new NavigationFailedEventHandler(frame_NavigationFailed);
					frame.Source = new Uri(se.text);
					frame.IsHitTestVisible = false;
				} else if (se.type == CSlideElement.TYPE.TYPE_VIDEO) {
					mediaElement = new System.Windows.Controls.MediaElement();
					// A source containing ':' is used as an absolute path or URI. Anything else is
					// resolved under the deck folder. Playback is started manually by SetPage.
					mediaElement.Source = new Uri(se.text.IndexOf(':') == -1 ? path + "\\" + se.text : se.text);
					mediaElement.LoadedBehavior = System.Windows.Controls.MediaState.Manual;
					mediaElement.UnloadedBehavior = System.Windows.Controls.MediaState.Pause;
					mediaElement.IsHitTestVisible = false;
					mediaElement.Height = mediaHeight;
					mediaElement.Width = mediaWidth;
					mediaElement.Stretch = System.Windows.Media.Stretch.Uniform;
					mediaElement.Margin = new System.Windows.Thickness(0);
				}

				return true;
			}

			/// <summary>
			/// Marks the failure as handled, so WPF does not raise it as an exception.
			/// </summary>
			private void frame_NavigationFailed(object sender, System.Windows.Navigation.NavigationFailedEventArgs e) {
				e.Handled = true;
			}
		}
		public Window1()
		{
			InitializeComponent();
		}

		//window loaded.
		private void WindowLoaded(object sender, System.EventArgs e)
		{
			// args[0] is the program path and gives exePath, which locates the side-show folder
			// and executable. An optional args[1] names the deck to open.
			string[] args = System.Environment.GetCommandLineArgs();
			string fn = null;
			try {
				fn = System.IO.Path.GetFullPath(args[0]);
			} catch {
				fn = args[0];
			}
			exePath = System.IO.Path.GetDirectoryName(fn);
			curPath = Directory.GetCurrentDirectory();

			// Settings and the side-show folder have to exist before any page is drawn, because
			// DoOpen calls SetPage, which uses them.
			LoadSettings();
			makeDirForSideShow();

			this.Top = mainFormRect.Top;
			this.Height = mainFormRect.Height;
			this.Left = mainFormRect.Left;
			this.Width = mainFormRect.Width;
			this.Visibility = Visibility.Visible;
			this.Content = theCanvas;

			frameTimer = new DispatcherTimer();
			frameTimer.Tick += new EventHandler(frameTimer_Tick);
			frameTimer.Interval = TimeSpan.FromSeconds(1.0 / 60.0);

			currentPage = 0;

			// The three helper windows are created before the first DoOpen, because DoOpen and
			// SetPage call into the timekeeper, the jump list and the next-slide window.
			timeKeeper = new TimeKeeper();
			timeKeeper.FormClosing += new System.Windows.Forms.FormClosingEventHandler(timeKeeper_FormClosing);
			timeKeeper.SetMinutes(theSlide.GetTimekeeperMinutes());
			timeKeeper.Location = timeKeeperRect.Location;
			if (bTimeKeeper) {
				timeKeeper.Show();
			}
			nextWindow = new NextWindow();
			nextWindow.FormClosing += new System.Windows.Forms.FormClosingEventHandler(nextWindow_FormClosing);
			nextWindow.Location = nextWindowRect.Location;
			nextWindow.Size = nextWindowRect.Size;
			if (bNextWindow) {
				nextWindow.Show();
			}
			jumpWin = new JumpWin();
			jumpWin.FormClosing += new System.Windows.Forms.FormClosingEventHandler(jumpWin_FormClosing);
			jumpWin.pageCallBack += new JumpWin.PageCallback(jumpWin_PageChange);
			jumpWin.Location = jumpWinRect.Location;
			jumpWin.Size = jumpWinRect.Size;
			if (bJumpWin) {
				jumpWin.Show();
			}

			bool ret = false;
			if (args.Length >= 2) {
                string fullPathFileName = null;
                try
                {
                    fullPathFileName = System.IO.Path.GetFullPath(args[1]);
                }
                catch
                {
                    fullPathFileName = null;
                }
				if (fullPathFileName == null) {
					ret = DoOpen(args[1], false);
				} else {
					ret = DoOpen(fullPathFileName, false);
				}
			} else {
				// With no argument the deck is startup.txt in the current directory.
				ret = DoOpen(curPath + "\\startup.txt", false);
			}
			// If the deck cannot be opened the window closes. The Closing handler has not been
			// attached yet, so settings are not saved in that case.
			if (ret == false) {
				this.Close();
				return;
			}
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Window1_Closing);
			this.Focus();
		}
		/// <summary>
		/// The title shows the file name, the element's source line, the page as one-based
		/// current/total, the label, and the element text (or, for text pages, the BGM file name).
		/// A non-empty note replaces all of this with the note and the line.
		/// </summary>
		void SetTitleBar() {
			CSlideElement se = null;
			if (theSlide != null && theSlide.GetSlideElement(currentPage, ref se)) {
				int index = lastOpenedFileName.LastIndexOf("\\");
				string fn;
				if (index != -1) {
					fn = lastOpenedFileName.Substring(index + 1);
				} else {
					fn = lastOpenedFileName;
				}
				if (se.note == "") {
					if (se.type != CSlideElement.TYPE.TYPE_TEXT) {
						Title = fn + ":" + se.line + " (" + (currentPage + 1) + "/" + theSlide.GetMaxPage() + ") [" + se.label + "] " + se.text + "- FXPresentation";
					} else {
						Title = fn + ":" + se.line + " (" + (currentPage + 1) + "/" + theSlide.GetMaxPage() + ") [" + se.label + "] " + se.bgmFileName + "- FXPresentation";
					}
				} else {
					Title = se.note + " :" + se.line;
				}
			}
		}
		/// <summary>
		/// Rebuilds the jump list from every page of the deck and numbers the entries from 1.
		/// </summary>
		void DoReopenJumpWindow() {
			jumpWin.Clear();
			for (int i = 0; i < theSlide.GetMaxPage(); i++) {
				CSlideElement se = null;
				theSlide.GetSlideElement(i, ref se);
				jumpWin.AddData(se, i + 1);
			}
			jumpWin.SetPage(currentPage);
		}
		void Window1_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			SaveSettings();
		}
		/// <summary>
		/// Called when a page is picked in the jump list. currentPage is set first, as SetPage
		/// requires.
		/// </summary>
		void jumpWin_PageChange(int page) {
			currentPage = page;
			SetPage(currentPage);
		}
		/// <summary>
		/// These three handlers cancel the close and hide the window instead, so each window is
		/// created once and can be shown again with its Ctrl shortcut.
		/// </summary>
		private void jumpWin_FormClosing(Object sender, System.Windows.Forms.FormClosingEventArgs e) {
			e.Cancel = true;
			jumpWin.Hide();
		}
		private void nextWindow_FormClosing(Object sender, System.Windows.Forms.FormClosingEventArgs e) {
			e.Cancel = true;
			nextWindow.Hide();
		}
		private void timeKeeper_FormClosing(Object sender, System.Windows.Forms.FormClosingEventArgs e) {
			e.Cancel = true;
			timeKeeper.Hide();
		}
		/// <summary>
		/// Opens a deck. The process current directory is changed to the deck's folder, so relative
		/// sound, LOAD and side-show image paths resolve there. The name is passed by ref to
		/// DoLoad, and the possibly changed value is what gets stored. If the file is missing it
		/// shows a message box and returns false.
		/// </summary>
		bool DoOpen(string name, bool bFullScreenControl) {
			if (System.IO.File.Exists(name)) {
				string pathname = System.IO.Path.GetDirectoryName(name);
				System.IO.Directory.SetCurrentDirectory(pathname);
				curPath = pathname;
				theSlide.DoLoad(ref name);
				timeKeeper.SetMinutes(theSlide.GetTimekeeperMinutes());
				currentPage = 0;
				lastOpenedFileName = name;
				DoReopenJumpWindow();
				SetPage(0);
			} else {
				System.Windows.MessageBox.Show("'" + name + "' が見つかりません");
				return false;
			}
			return true;
		}
		/// <summary>
		/// Renders page and returns false when it is out of range or unreadable. It does not change
		/// currentPage. Callers set it first, because the title and preview calls at the end read
		/// currentPage.
		/// </summary>
		bool SetPage(int page) {
			this.Focus();
			if (page < 0) {
				return false;
			}
			if (theSlide == null) {
				return false;
			}
			if (page >= theSlide.GetMaxPage()) {
				return false; ;
			}
			CSlideElement se = null;
			if (!theSlide.GetSlideElement(page, ref se)) {
				return false;
			}

			currentPen = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(se.pencolor.A, se.pencolor.R, se.pencolor.G, se.pencolor.B));
			currentPenSize = se.penSize;
			// A GOTO element jumps to the first page whose label equals its text. If no page has
			// that label, or the label is on this same page, the GOTO element itself is rendered.
			if (se.type == CSlideElement.TYPE.TYPE_GOTO) {
				int gotoPage = SearchLabel(se.text);
				if (gotoPage != -1) {
					if (gotoPage != page) {
						currentPage = gotoPage;
						SetPage(gotoPage);
						return true;
					}
				}
			}

			switch (se.type) {
				case CSlideElement.TYPE.TYPE_LOAD:
					// LOAD opens another deck named relative to the current directory, which
					// DoOpen set to the present deck's folder. That deck then shows its first
					// page.
					string nextFileName = System.IO.Directory.GetCurrentDirectory() + "\\" + se.text;
					DoOpen(nextFileName, true);
					return true;
				default:
					break;
			}
			if (se.wavFileName != "") {
				PlaySound(se.wavFileName);
			}
			double xoffset = page;
			bool bFadeOut = false;
			// A fresh canvas is made on every render, so pen strokes on the previous page are
			// thrown away.
			if (!bBgOnly) {
				baseCanvas = new System.Windows.Controls.Canvas();
				baseCanvas.Width = currentWinWidth;
				baseCanvas.Height = currentWinHeight;
				Card card = new Card();
				card.Create(xoffset, se, bFadeOut, curPath, currentWinWidth, currentWinHeight);
				switch (se.type) {
					case CSlideElement.TYPE.TYPE_TEXT:
						this.Content = baseCanvas;
						baseCanvas.Children.Add(card.canvas);
						break;
					case CSlideElement.TYPE.TYPE_IMAGE:
						this.Content = baseCanvas;
						baseCanvas.Children.Add(card.image);
						break;
					case CSlideElement.TYPE.TYPE_VIDEO:
						this.Content = baseCanvas;
						baseCanvas.Children.Add(card.mediaElement);
						card.mediaElement.Play();
						break;
					case CSlideElement.TYPE.TYPE_WEB:
						{
							DockPanel dp = new DockPanel();
							dp.LastChildFill = true;

							WrapPanel wp = new WrapPanel();
							wp.Height = 29;
							wp.Background = new LinearGradientBrush(System.Windows.Media.Color.FromRgb(10, 30, 90), Colors.LightGray, 45.0);
							Button but = new Button();
							but.Content = "前スライド";
							but.Margin = new Thickness(2);
							but.Click += new System.Windows.RoutedEventHandler(this.prevslide_Click);
							wp.Children.Add(but);

							Button but2 = new Button();
							but2.Content = "次スライド";
							but2.Margin = new Thickness(2);
							but2.Click += new System.Windows.RoutedEventHandler(this.nextslide_Click);
							wp.Children.Add(but2);

							DockPanel.SetDock(wp, Dock.Bottom);
							dp.Children.Add(wp);

							dp.Children.Add(card.frame);
							this.Content = dp;
							break;
						}
					case CSlideElement.TYPE.TYPE_NONE:
						this.Content = null;
						break;
					default:
						break;
				}
			} else {
				this.Content = null;
			}
			// Without a background image, the background is a vertical gradient between the two
			// background colors with alpha forced to 255.
			if (se.bgImageFile != "") {
				ImageBrush myVB = new ImageBrush(new BitmapImage(new Uri(curPath + "\\" + se.bgImageFile)));
				myVB.Stretch = System.Windows.Media.Stretch.Uniform;
				this.Background = myVB;
			} else {
				System.Windows.Media.Color c0 = new System.Windows.Media.Color();
				c0.R = se.bgcolor.R;
				c0.G = se.bgcolor.G;
				c0.B = se.bgcolor.B;
				c0.A = 255;
				System.Windows.Media.Color c1 = new System.Windows.Media.Color();
				c1.R = se.bgcolor2.R;
				c1.G = se.bgcolor2.G;
				c1.B = se.bgcolor2.B;
				c1.A = 255;
				this.Background = new LinearGradientBrush(c0, c1, 90.0);
			}

			// A page flagged as timekeeper start shows and starts the timer only the first time.
			// Once it is running, every page change is recorded with the page count.
			if (se.isTimeKeeperStart) {
				if (!timeKeeper.isStarted()) {
					timeKeeper.Show();
					timeKeeper.Start();
					this.Focus();
				}
			}
			if (timeKeeper.isStarted()) {
				timeKeeper.RecSlideStart(page, theSlide.GetMaxPage());
			}
			jumpWin.SetPage(page);
			SetTitleBar();
			SetNextWindow(currentPage);
			SetNextWindowSideShow(currentPage);

			return true;
		}
		/// <summary>
		/// Handlers for the buttons under a web page, which step one page.
		/// </summary>
		private void nextslide_Click(object sender,
RoutedEventArgs e) {
			PagePlus(1);
		}
		private void prevslide_Click(object sender,
RoutedEventArgs e) {
			PagePlus(-1);
		}
		/// <summary>
		/// Shows the next page in the preview window, skipping pages whose treeMode is not NONE. On
		/// the last page the window shows its end state. If no later page qualifies, the window
		/// keeps its old contents.
		/// </summary>
		void SetNextWindow(int page) {
			if (page < 0) {
				return;
			}
			if (page >= theSlide.GetMaxPage()) {
				return;
			}
			if (page == theSlide.GetMaxPage() - 1) {
				nextWindow.WriteEnd();
				return;
			}
			CSlideElement se = null;
			int ss = page + 1;
			while (ss < theSlide.GetMaxPage()) {
				if (theSlide.GetSlideElement(ss, ref se)) {
					if (se.treeMode == CSlideElement.TREEMODE.NONE) {
						nextWindow.Write(se, GetText2(ss));
						break;
					}
				}
				ss++;
			}
		}
		/// <summary>
		/// Uses the same scan as SetNextWindow but sends the next page to the side-show writer,
		/// together with the current page for its header. It does nothing on the last page.
		/// </summary>
		void SetNextWindowSideShow(int page) {
			if (theSlide == null) {
				return;
			}
			if (page < 0) {
				return;
			}
			if (page >= theSlide.GetMaxPage()) {
				return;
			}
			if (page == theSlide.GetMaxPage() - 1) {
				return;
			}
			CSlideElement se_current = null;
			theSlide.GetSlideElement(currentPage, ref se_current);
			CSlideElement se = null;
			int ss = page + 1;
			while (ss < theSlide.GetMaxPage()) {
				if (theSlide.GetSlideElement(ss, ref se)) {
					if (se.treeMode == CSlideElement.TREEMODE.NONE) {
						WriteToSideShow(se, GetText2(ss), se_current);
						break;
					}
				}
				ss++;
			}
		}
		/// <summary>
		/// Plain text of a page for previews. One past the last page gives "END". Markup is removed
		/// by deleting every "]]" and then each "[[" up to and including the next space. For
		/// example, "a[[red xy]]b" becomes "axyb". A "[[" with no later space stops the stripping.
		/// </summary>
		string GetText2(int page) {
			string ret = "";
			if (page < 0) {
				return ret;
			}
			if (page == theSlide.GetMaxPage()) {
				ret = "END";
				return ret;
			}
			if (page >= theSlide.GetMaxPage()) {
				return "";
			}
			CSlideElement se = null;
			theSlide.GetSlideElement(page, ref se);
			ret = se.text;
			ret = ret.Replace("\\n", " ");
			ret = ret.Replace("]]", "");
			int i = 0;
			while (true) {
				i = ret.IndexOf("[[", 0);
				if (i == -1) {
					break;
				}
				int dest = ret.IndexOf(" ", i);
				if (dest == -1) {
					break;
				}
				string strout = ret.Remove(i, dest - i + 1);
				ret = strout;
			}
			return ret;
		}
		/// <summary>
		/// Relative names resolve against the current directory that DoOpen set. SoundPlayer.Play
		/// plays asynchronously, and a new sound replaces one still playing.
		/// </summary>
		private void PlaySound(string wavFileName) {
			if (soundPlayer == null)
				return;
			if (System.IO.File.Exists(wavFileName) == false)
				return;
			soundPlayer.SoundLocation = wavFileName;
			soundPlayer.Play();
		}

		/// <summary>
		/// Moves by dir pages, clamped to the deck. For example, on page 3 of 5, +10 lands on page
		/// 4 (the last one), and -10 on page 0.
		/// </summary>
		private void PagePlus(int dir) {
			if (theSlide == null) {
				return;
			}
			int oldPage = currentPage;
			int newPage = oldPage + dir;
			if (newPage < 0) {
				newPage = 0;
			}
			if (newPage >= theSlide.GetMaxPage()) {
				newPage = theSlide.GetMaxPage() - 1;
			}
			currentPage = newPage;
			SetPage(currentPage);
		}
		void DoSwitchFullScreen()
		{
			if (_bScreenMode == false) {
				this.WindowStyle = System.Windows.WindowStyle.None;
				this.ResizeMode = System.Windows.ResizeMode.NoResize;
				this.WindowState = System.Windows.WindowState.Maximized;
				_bScreenMode = true;
			} else {
				this.WindowStyle = System.Windows.WindowStyle.SingleBorderWindow;
				this.ResizeMode = System.Windows.ResizeMode.CanResize;
				this.WindowState = System.Windows.WindowState.Normal;
				_bScreenMode = false;

			}
		}
		void DoFullScreen()
		{
			DoSwitchFullScreen();
		}
		/// <summary>
		/// DoOpen resets to page 0, so the page number is saved first and restored afterwards. If
		/// the reloaded deck is shorter, SetPage rejects that page and the screen keeps the first
		/// page.
		/// </summary>
		void DoReload()
		{
			int page = currentPage;
			DoOpen(lastOpenedFileName, false);
			currentPage = page;
			SetPage(currentPage);
		}
		void DoLoad() {
			openFileDialog.FileName = lastOpenedFileName;
			openFileDialog.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
			System.Windows.Forms.DialogResult ret = openFileDialog.ShowDialog();
			if (ret == System.Windows.Forms.DialogResult.OK) {
				DoOpen(openFileDialog.FileName, true);
			}
		}
		/// <summary>
		/// Reads the saved window rectangles and visibility flags. Each read gives a default
		/// rectangle or flag. If Ctrl and Shift are held at startup, a message is shown and the
		/// read session is ended before the reads.
		/// </summary>
		void LoadSettings()
		{
			theIni.beginRead();
			if ((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Control) == System.Windows.Forms.Keys.Control
			  && (System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Shift) == System.Windows.Forms.Keys.Shift) {
				System.Windows.MessageBox.Show("Ctrl + Shift キーが起動時に押されていたので、デフォルト設定で起動します");
				theIni.endRead();
			}
			theIni.readRect("mainFormRect", new System.Drawing.Rectangle(0, 0, 800, 600), ref mainFormRect);
			theIni.readRect("mirrorFormRect", new System.Drawing.Rectangle(152, 152, 800, 576), ref mirrorFormRect);
			theIni.readRect("timeKeeperRect", new System.Drawing.Rectangle(664, 400, 360, 200), ref timeKeeperRect);
			theIni.readRect("nextWindowRect", new System.Drawing.Rectangle(0, 600, 1024, 150), ref nextWindowRect);
			theIni.readRect("jumpWinRect", new System.Drawing.Rectangle(664, 0, 360, 400), ref jumpWinRect);
			mirror_IsFullScreenMode = theIni.readBool("mirror_IsFullScreenMode", false);
			bMirrorTool = theIni.readBool("bMirrorTool", false);
			bTimeKeeper = theIni.readBool("bTimeKeeper", false);
			bNextWindow = theIni.readBool("bNextWindow", false);
			bJumpWin = theIni.readBool("bJumpWin", false);
			theIni.endRead();
		}
		/// <summary>
		/// Captures the live position, size and visibility of the main window and the three helper
		/// windows, and writes them between beginWrite and endWrite. The main window rectangle
		/// comes from Left, Top, Width and Height truncated to int.
		/// </summary>
		void SaveSettings()
		{
			theIni.beginWrite();
			mainFormRect = new System.Drawing.Rectangle((int)this.Left, (int)this.Top, (int)this.Width, (int)this.Height);
			theIni.writeRect("mainFormRect", mainFormRect);
			theIni.write("mirror_IsFullScreenMode", mirror_IsFullScreenMode);
			theIni.write("bMirrorTool", bMirrorTool);
			theIni.writeRect("mirrorFormRect", mirrorFormRect);
			if (timeKeeper != null) {
				timeKeeperRect = new System.Drawing.Rectangle(timeKeeper.Location, timeKeeper.Size);
			}
			bTimeKeeper = timeKeeper.Visible;
			theIni.write("bTimeKeeper", bTimeKeeper);
			theIni.writeRect("timeKeeperRect", timeKeeperRect);
			if (nextWindow != null) {
				nextWindowRect = new System.Drawing.Rectangle(nextWindow.Location, nextWindow.Size);
			}
			bNextWindow = nextWindow.Visible;
			theIni.write("bNextWindow", bNextWindow);
			theIni.writeRect("nextWindowRect", nextWindowRect);
			if (jumpWin != null) {
				jumpWinRect = new System.Drawing.Rectangle(jumpWin.Location, jumpWin.Size);
			}
			bJumpWin = jumpWin.Visible;
			theIni.write("bJumpWin", bJumpWin);
			theIni.writeRect("jumpWinRect", jumpWinRect);
			theIni.endWrite();
		}
		void DoMirror()
		{
			System.Windows.MessageBox.Show("すみません。まだミラーを作っていません");
		}
		/// <summary>
		/// Ctrl+F toggles full screen. Ctrl+K, Ctrl+J and Ctrl+N show or hide the timekeeper, jump
		/// list and next-slide window. Ctrl+R reloads, Ctrl+O opens and Ctrl+M mirrors. Ctrl+Left
		/// and Ctrl+Right jump between label groups, and Shift+arrows move 10 pages. Other Ctrl
		/// combinations do nothing.
		/// </summary>
		private void OnKeyDownHandler(Object sender, System.Windows.Input.KeyEventArgs e) {
			if ((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Control) == System.Windows.Forms.Keys.Control) {
				Console.WriteLine("CKey " + e.Key);
				if (e.Key == System.Windows.Input.Key.F) {
					DoFullScreen();
					return;
				}
				if (e.Key == System.Windows.Input.Key.K) {
					if (timeKeeper.Visible) {
						timeKeeper.Hide();
					} else {
						timeKeeper.Show();
					}
					return;
				}
				if (e.Key == System.Windows.Input.Key.J) {
					if (jumpWin.Visible) {
						jumpWin.Hide();
					} else {
						jumpWin.Show();
					}
					return;
				}
				if (e.Key == System.Windows.Input.Key.N) {
					if (nextWindow.Visible) {
						nextWindow.Hide();
					} else {
						nextWindow.Show();
					}
					return;
				}
				if (e.Key == System.Windows.Input.Key.R) {
					DoReload();
					return;
				}
				if (e.Key == System.Windows.Input.Key.O) {
					DoLoad();
					return;
				}
				if (e.Key == System.Windows.Input.Key.M) {
					DoMirror();
					return;
				}
				if (e.Key == System.Windows.Input.Key.Left) {
					int label = NextLabel(false);
					if (label != -1) {
						currentPage = label;
						SetPage(currentPage);
						return;
					}
				} else if (e.Key == System.Windows.Input.Key.Right) {
					int label = NextLabel(true);
					if (label != -1) {
						currentPage = label;
						SetPage(currentPage);
						return;
					}
				}
				return;
			} else if ((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Shift) == System.Windows.Forms.Keys.Shift) {
				if (e.Key == System.Windows.Input.Key.Left) {
					PagePlus(-10);
					return;
				}
				if (e.Key == System.Windows.Input.Key.Right) {
					PagePlus(10);
					return;
				}
			} else {
				Console.WriteLine("AKey " + e.Key);
				if (theSlide == null) {
					return;
				}
				if (e.Key == System.Windows.Input.Key.Left) {
					PagePlus(-1);
					return;
				}
				if (e.Key == System.Windows.Input.Key.Back) {
					PagePlus(-1);
					return;
				}
				if (e.Key == System.Windows.Input.Key.Right) {
					PagePlus(1);
					return;
				}
				if (e.Key == System.Windows.Input.Key.Space) {
					PagePlus(1);
					return;
				}
				if (e.Key == System.Windows.Input.Key.Home) {
					currentPage = 0;
					SetPage(currentPage);
					return;
				}
				if (e.Key == System.Windows.Input.Key.End) {
					currentPage = theSlide.GetMaxPage() - 1;
					SetPage(currentPage);
					return;
				}
				if (e.Key == System.Windows.Input.Key.Tab) {
					bBgOnly = !bBgOnly;
					SetPage(currentPage);
					return;
				}
				// Key names of one character are the letter keys ("A" to "Z"). The uppercase
				// character code is matched against the first character of the labels. For
				// example, key A gives 65, which matches the label "Intro"? No: it matches "A1"
				// but not "a1".
				string keyStr = e.Key.ToString();
				if (keyStr.Length == 1) {
					GotoLabel((int)keyStr[0]);
				}
			}
		}
		/// <summary>
		/// Finds the next page whose label starts with the given character. It searches forward
		/// from the page after the current one to the end, then wraps from page 0 up to the page
		/// before the current one. The current page is never matched.
		/// </summary>
		bool GotoLabel(int keyValue) {
			if (theSlide == null) {
				return false;
			}
			CSlideElement se = null;
			int startPage = currentPage + 1;
			for (int i = startPage; i < theSlide.GetMaxPage(); i++) {
				if (theSlide.GetSlideElement(i, ref se)) {
					if (se.label != "") {
						if (se.label.Length > 0) {
							if (se.label[0] == keyValue) {
								currentPage = i;
								SetPage(i);
								return true;
							}
						}
					}
				}
			}
			for (int i = 0; i < startPage - 1; i++) {
				if (theSlide.GetSlideElement(i, ref se)) {
					if (se.label != "") {
						if (se.label.Length > 0) {
							if (se.label[0] == keyValue) {
								currentPage = i;
								SetPage(i);
								return true;
							}
						}
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Returns the first page whose label equals gotoLabel exactly, or -1. An empty gotoLabel
		/// never matches.
		/// </summary>
		int SearchLabel(string gotoLabel) {
			if (theSlide == null) {
				return -1;
			}
			CSlideElement se = null;
			for (int i = 0; i < theSlide.GetMaxPage(); i++) {
				if (theSlide.GetSlideElement(i, ref se)) {
					if (se.label != "") {
						if (se.label == gotoLabel) {
							return i;
						}
					}
				}
			}
			return -1;
		}
		/// <summary>
		/// Walks in one direction to the first page whose label is non-empty and differs from the
		/// current page's label, and returns -1 if it reaches the deck's end. Example: labels "A",
		/// "", "A", "B" searched forward from page 0 skip pages 1 and 2 and return 3.
		/// </summary>
		int NextLabel(bool bNext)
		{
			int step = bNext ? 1 : -1;

			int destPage = currentPage;
			CSlideElement se = null;
			if (theSlide.GetSlideElement(destPage, ref se) == false) {
				return -1;
			}
			string curLabel = se.label;
			while (true) {
				destPage += step;
				if (destPage < 0 || destPage >= theSlide.GetMaxPage()) {
					return -1;
				}
				if (theSlide.GetSlideElement(destPage, ref se) == false) {
					return -1;
				}
				if (se.label != curLabel && se.label != "") {
					break;
				}
			}
			return destPage;
		}
		enum MouseModes {
			NONE = 0
			, READYTOPEN
			, PEN
		}
		enum SS_MODE {
			NONE = 0
			, TEXT
			, IMAGE
		}
		/// <summary>
		/// Draws a 308x208 preview of the next page to _out.bmp in the side-show folder, then
		/// starts DXPSideShow.exe with the argument "start". If that launch throws, all later calls
		/// are disabled. A header strip shows the current page's note, or position and remaining
		/// time.
		/// </summary>
		public void WriteToSideShow(CSlideElement se, string text_in, CSlideElement se_current) {
			if (bSideShow == false) {
				return;
			}
			System.Drawing.Color col;
			System.Drawing.Color bgcolor_in;
			System.Drawing.Color bgcolor2_in;
			string text = "";
			System.Drawing.Font font = null;
			SS_MODE mode = SS_MODE.NONE;
			System.Drawing.Bitmap wBitmap = null;

			text = text_in;
			col = se.color;
			bgcolor_in = se.bgcolor;
			bgcolor2_in = se.bgcolor2;

			int height = 208;
			mode = SS_MODE.NONE;
			// For image pages, text_in (the page text) is used as the image path. The image is
			// scaled to 208 pixels high keeping its aspect ratio. For example, a 1600x1200 image
			// becomes 277x208.
			if (se.type == CSlideElement.TYPE.TYPE_IMAGE) {
				Bitmap bitmap = null;
				try {
					bitmap = new System.Drawing.Bitmap(text);
				} catch {
					return;
				}

				if (bitmap.Width != 0 || bitmap.Height != 0) {
					double aspect = (double)bitmap.Width / (double)bitmap.Height;
					int width = (int)(height * aspect);
					wBitmap = new Bitmap(width, height);
					Graphics g = Graphics.FromImage(wBitmap);
					g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
					g.DrawImage(bitmap, new System.Drawing.Rectangle(0, 0, width, height));
					mode = SS_MODE.IMAGE;
				}
				bitmap.Dispose();
			} else {
				// The text font size is 208 / 7, which integer division makes 29.
				font = new System.Drawing.Font(
					se.fontName,
					height / 7);
				mode = SS_MODE.TEXT;
			}

			int winWidth = 308;
			int noteHeight = 53;
			int winHeight = 208;

			// The header is 14 pixels tall, or 53 when the current page has a note. Content starts
			// 3 pixels below it and is clipped at the bitmap's 208-pixel bottom edge.
			int yofs;
			if (se_current.note == "") {
				yofs = 14;
			} else {
				yofs = noteHeight;
			}

			System.Drawing.Rectangle targetRectangle = new System.Drawing.Rectangle(0, yofs + 3, winWidth, winHeight);
			System.Drawing.Rectangle targetRectangle2 = new System.Drawing.Rectangle(0, 0, winWidth, yofs);

			System.Drawing.Bitmap mapOut = new System.Drawing.Bitmap(winWidth, winHeight);
			System.Drawing.Graphics graphOut = System.Drawing.Graphics.FromImage(mapOut);
			graphOut.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
			System.Drawing.Drawing2D.LinearGradientBrush brushBackground = new System.Drawing.Drawing2D.LinearGradientBrush(targetRectangle, bgcolor_in, bgcolor2_in, 90);
			graphOut.FillRectangle(brushBackground, targetRectangle);
			brushBackground.Dispose();

			switch (mode) {
				case SS_MODE.IMAGE:
					if (wBitmap != null) {
						// The scaled image is drawn at the top-left, over the header strip area.
						graphOut.DrawImage(wBitmap, 0, 0);
						wBitmap.Dispose();
					}
					break;
				case SS_MODE.TEXT:
					System.Drawing.StringFormat format = new System.Drawing.StringFormat();
					System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(col);
					graphOut.DrawString(text, font, brush, targetRectangle, format);
					brush.Dispose();
					break;
			}
			if (font != null) {
				font.Dispose();
			}
			System.Drawing.Font noteFont = new System.Drawing.Font("Meiryo", 9f);
			if (se_current.note == "") {
				int currentPage_wk = currentPage;
				int maxPage_wk = theSlide.GetMaxPage();
				// Uses the zero-based currentPage, so the first page of a 10-page deck reads
				// "0/10". While the timekeeper runs, the remaining time is appended in minutes and
				// seconds.
				string st = currentPage_wk + "/" + maxPage_wk;
				if (timeKeeper != null) {
					if (timeKeeper.isStarted()) {
						int seconds = timeKeeper.GetRemainSeconds();
						int minute = seconds / 60;
						int second = seconds % 60;
						st = st + " 残" + minute + "分" + second + "秒" ;
					}
				}
				graphOut.DrawString(st, noteFont, System.Drawing.Brushes.White, targetRectangle2);
			} else {
				graphOut.DrawString(se_current.note, noteFont, System.Drawing.Brushes.White, targetRectangle2);
			}
			noteFont.Dispose();
            mapOut.Save(SideShowDirectory + "\\_out.bmp", ImageFormat.Bmp);
			mapOut.Dispose();
			graphOut.Dispose();
			// Disposing the previous Process object only releases its handle, and a program it
			// started keeps running.
			if (pSideShow != null) {
				pSideShow.Dispose();
			}
			pSideShow = new Process();
			try {
				pSideShow.StartInfo.FileName = exePath + "\\DXPSideShow.exe";
				pSideShow.StartInfo.Arguments = "start";
				pSideShow.StartInfo.CreateNoWindow = true;
				pSideShow.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
				pSideShow.EnableRaisingEvents = true;
				pSideShow.Start();
			} catch {
				bSideShow = false;
			}
		}
		/// <summary>
		/// Left press arms the pen and records the press point, right press moves to the next page,
		/// and middle press redraws the current page, which also clears its ink. Only events whose
		/// source is a Control are handled.
		/// </summary>
		public void MouseButtonDownHandler(object sender, MouseButtonEventArgs e)
		{
			Control source;
			source = e.Source as Control;
			if (source != null) {
				switch (e.ChangedButton) {
					case MouseButton.Left:
						mouseMode = MouseModes.READYTOPEN;
						lastPenPoint = lastClickPoint = e.GetPosition(this);
						break;
					case MouseButton.Right:
						this.PagePlus(1);
						break;
					case MouseButton.Middle:
						this.SetPage(currentPage);
						break;
					default:
						break;
				}
			}
		}
		public void MouseButtonUpHandler(object sender, MouseButtonEventArgs e)
		{
			Control source;
			source = e.Source as Control;
			if (source != null) {
				System.Windows.Point released = e.GetPosition(this);
				switch (e.ChangedButton) {
					case MouseButton.Left:
						// Still being ready to draw means no move event came in between. If the
						// release is at the press point, this counts as a click and goes back one
						// page.
						if (mouseMode == MouseModes.READYTOPEN) {
							if (released == lastClickPoint) {
								PagePlus(-1);
							}
						}
						mouseMode = MouseModes.NONE;
						break;
					case MouseButton.Right:
					case MouseButton.Middle:
					default:
						break;
				}
			}
		}
		/// <summary>
		/// The first move after a left press only switches to pen mode and resets the start point,
		/// so it draws nothing. Later moves with the button held add a round-capped line segment to
		/// baseCanvas. Moving with the button released ends pen mode.
		/// </summary>
		public void MouseMoveHandler(object sender, MouseEventArgs e)
		{
			switch (mouseMode) {
				case MouseModes.NONE:
					break;
				case MouseModes.READYTOPEN:
					mouseMode = MouseModes.PEN;
					lastPenPoint = e.GetPosition(this);
					return;
				case MouseModes.PEN:
					if (e.LeftButton == MouseButtonState.Pressed) {
						System.Windows.Point newPoint = e.GetPosition(this);
						System.Console.WriteLine(e.GetPosition(this).ToString());
						if (baseCanvas != null) {
							Line ellipse = new Line();
							ellipse.Stroke = currentPen;
                            ellipse.StrokeThickness = currentPenSize;
							ellipse.X1 = lastPenPoint.X;
							ellipse.Y1 = lastPenPoint.Y;
							ellipse.X2 = newPoint.X;
							ellipse.Y2 = newPoint.Y;
							ellipse.StrokeEndLineCap = PenLineCap.Round;
							ellipse.StrokeStartLineCap = PenLineCap.Round;

							baseCanvas.Children.Add(ellipse);
							lastPenPoint = newPoint;
						}
					} else {
						mouseMode = MouseModes.NONE;
					}
					break;
			}
		}
		/// <summary>
		/// Stores the new client size and rerenders the page, so text is refitted to it.
		/// </summary>
		public void SizeChangedEventHandler(Object sender, SizeChangedEventArgs e) {
			currentWinWidth = (int)(e.NewSize.Width);
			currentWinHeight = (int)(e.NewSize.Height);
			SetPage(currentPage);
		}
		private void frameTimer_Tick(Object sender, EventArgs e) {

		}
		/// <summary>
		/// Creates the side-show output folder under the executable's directory if it is missing.
		/// </summary>
		void makeDirForSideShow() {
			SideShowDirectory = exePath + "\\" + SideShowDirectoryBase;
			if (System.IO.Directory.Exists(SideShowDirectory))
				return;
			System.IO.Directory.CreateDirectory(SideShowDirectory);
		}
		bool DoLaunchSideShow() {
			RemoveSideShowExitFile();
			return false;
		}
		bool DoKillSideShow() {
			return false;
		}
		/// <summary>
		/// Deletes the quit-request file next to the executable. File.Delete does not throw when
		/// the file is absent.
		/// </summary>
		void RemoveSideShowExitFile() {
			string fileName = exePath + "\\_REQUEST_SIDESHOW_QUIT";
			System.IO.File.Delete(fileName);
		}
	}
}
