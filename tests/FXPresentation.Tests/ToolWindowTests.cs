/*
 * Drives the tool windows and the settings file directly, without a script. Elements come from a
 * helper that sets only text and label, and each window's one child control is read back through
 * Controls[0]. The settings test writes the real FXPresentation.ini beside the test assembly and
 * deletes it at the end.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using FXPresentation;
using Xunit;

namespace FXPresentation.Tests
{
    public class ToolWindowTests
    {
        private static CSlideElement Element(string text, string label)
        {
            CSlideElement se = new CSlideElement();
            se.text = text;
            se.label = label;
            return se;
        }

        [Fact]
        public void TimeKeeperCountsDownFromStartAndShowsTheSlideReached()
        {
            using (TimeKeeper timeKeeper = new TimeKeeper())
            {
                timeKeeper.SetMinutes(3);
                Assert.False(timeKeeper.isStarted());
                timeKeeper.Start();
                Assert.True(timeKeeper.isStarted());
                // Three minutes is 180 seconds; 179 is allowed in case a second boundary passes
                // between Start and the check.
                Assert.InRange(timeKeeper.GetRemainSeconds(), 179, 180);
                timeKeeper.RecSlideStart(2, 10);
                // Page 2 is zero-based, so the label's last line ends with 3/10.
                Assert.EndsWith("3/10", timeKeeper.Controls[0].Text);
                timeKeeper.SetMinutes(0);
                // Zero minutes gives zero even though time has passed, because the result is
                // clamped.
                Assert.Equal(0, timeKeeper.GetRemainSeconds());
            }
        }

        [Fact]
        public void JumpWinCallsBackForAChosenRowButNotForSetPage()
        {
            using (JumpWin jumpWin = new JumpWin())
            {
                List<int> pages = new List<int>();
                // pages.Add records each page number the window reports.
                jumpWin.pageCallBack += new JumpWin.PageCallback(pages.Add);
                jumpWin.Clear();
                jumpWin.AddData(Element("はじめに", "INTRO"), 1);
                jumpWin.AddData(Element("一行\\n二行", ""), 2);
                jumpWin.AddData(Element("おわり", "END"), 3);
                ListBox list = (ListBox)jumpWin.Controls[0];
                // A row is the number, the label in brackets (empty here) and the text with the \n
                // escape turned into a space.
                Assert.Equal("2 [] 一行 二行", list.Items[1]);

                jumpWin.SetPage(1);
                Assert.Equal(1, list.SelectedIndex);
                // SetPage selects the row without calling back.
                Assert.Empty(pages);

                // Setting SelectedIndex on the list directly counts as a user choice and calls
                // back with 2.
                list.SelectedIndex = 2;
                Assert.Equal(new[] { 2 }, pages);
            }
        }

        [Fact]
        public void NextWindowShowsTextInTheSlideColoursThenEnd()
        {
            using (NextWindow nextWindow = new NextWindow())
            {
                CSlideElement se = Element("次", "");
                se.color = Color.Yellow;
                se.bgcolor = Color.Navy;
                nextWindow.Write(se, "次のスライド");
                Control label = nextWindow.Controls[0];
                Assert.Equal("次のスライド", label.Text);
                Assert.Equal(Color.Yellow, label.ForeColor);
                Assert.Equal(Color.Navy, label.BackColor);

                nextWindow.WriteEnd();
                Assert.Equal("END", label.Text);
            }
        }

        [Fact]
        public void SettingsWrittenByOneIniAreReadByAnother()
        {
            // The file will hold only the two values set after beginWrite.
            taldeviaIni writer = new taldeviaIni();
            writer.beginWrite();
            writer.writeRect("jumpWinRect", new Rectangle(10, 20, 300, 400));
            writer.write("bJumpWin", true);
            writer.endWrite();

            taldeviaIni reader = new taldeviaIni();
            Rectangle rect = Rectangle.Empty;
            reader.beginRead();
            reader.readRect("jumpWinRect", new Rectangle(0, 0, 1, 1), ref rect);
            Assert.Equal(new Rectangle(10, 20, 300, 400), rect);
            Assert.True(reader.readBool("bJumpWin", false));
            // A name missing from the file gives the default.
            Assert.False(reader.readBool("bTimeKeeper", false));
            reader.readRect("timeKeeperRect", new Rectangle(1, 2, 3, 4), ref rect);
            Assert.Equal(new Rectangle(1, 2, 3, 4), rect);

            // endRead empties the values, so later reads fall back to the defaults until beginRead
            // runs again.
            reader.endRead();
            Assert.False(reader.readBool("bJumpWin", false));
            reader.readRect("jumpWinRect", new Rectangle(0, 0, 1, 1), ref rect);
            Assert.Equal(new Rectangle(0, 0, 1, 1), rect);
            // The file lives beside the assembly, so it is removed to leave later runs unaffected.
            File.Delete(Path.Combine(Path.GetDirectoryName(typeof(taldeviaIni).Assembly.Location), "FXPresentation.ini"));
        }
    }
}
