/*
 * Checks how CSlide reads a script. Each test writes script lines into a fresh temporary folder
 * that is made current, loads them through DoLoad and inspects pages through GetSlideElement and
 * the other getters. The cases cover text slides with colours, labels, notes and goto, colour
 * parsing, media commands that need their files, effect bits, time keeper commands and tree
 * blocks.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using FXPresentation;
using Xunit;

// Tests change the current folder, as Window1.DoOpen does, and make Windows Forms windows.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FXPresentation.Tests
{
    public class CSlideTests : IDisposable
    {
        /// <summary>
        /// A new GUID for each test instance gives every test its own folder, because xUnit builds
        /// a new class instance for each test.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "fxp-" + Guid.NewGuid().ToString("N"));
        private readonly string oldDir = Directory.GetCurrentDirectory();

        public CSlideTests()
        {
            Directory.CreateDirectory(dir);
            Directory.SetCurrentDirectory(dir);
        }

        public void Dispose()
        {
            // The old folder is made current again before the delete, so the folder being removed
            // is no longer current.
            Directory.SetCurrentDirectory(oldDir);
            Directory.Delete(dir, true);
        }

        // Writes the script as Shift_JIS into the script's folder and reads it as DoOpen does.
        private CSlide Load(params string[] lines)
        {
            string name = Path.Combine(dir, "script.txt");
            // DoLoad takes the name by ref and must report success, so a script it rejects fails
            // the test here.
            File.WriteAllLines(name, lines, Encoding.GetEncoding("Shift_JIS"));
            CSlide slide = new CSlide();
            Assert.True(slide.DoLoad(ref name));
            return slide;
        }

        private static CSlideElement Slide(CSlide slide, int page)
        {
            CSlideElement se = null;
            // The result is asserted, so a page that does not exist fails here rather than later
            // as a null element.
            Assert.True(slide.GetSlideElement(page, ref se));
            return se;
        }

        [Fact]
        public void TextSlidesKeepTheirColoursLabelsAndGoto()
        {
            CSlide slide = Load(
                "# コメント",
                ".color red",
                ".bgcolor #000080",
                ".label intro",
                "はじめに\\n二行目",
                "",
                ".gbgcolor white black; .note 話すこと",
                "次のスライド",
                ".goto intro");

            // The comment, the commands and the blank line make no pages, so two text slides and
            // the goto give 3.
            Assert.Equal(3, slide.GetMaxPage());
            CSlideElement first = Slide(slide, 0);
            Assert.Equal(CSlideElement.TYPE.TYPE_TEXT, first.type);
            Assert.Equal("はじめに\\n二行目", first.text);
            // Labels come back upper-cased, so intro becomes INTRO.
            Assert.Equal("INTRO", first.label);
            Assert.Equal(Color.Red.ToArgb(), first.color.ToArgb());
            // A single colour after .color sets both color and color2.
            Assert.Equal(Color.Red.ToArgb(), first.color2.ToArgb());
            // #000080 reads as red 0, green 0, blue 0x80.
            Assert.Equal(Color.FromArgb(0, 0, 0x80).ToArgb(), first.bgcolor.ToArgb());
            // line is the one-based script line of the slide's text, which is the fifth line here.
            Assert.Equal(5, first.line);

            CSlideElement second = Slide(slide, 1);
            Assert.Equal("次のスライド", second.text);
            // The label and the note apply to one slide only, while .color stays in force, so the
            // second slide is still red.
            Assert.Equal("", second.label);
            // Two commands on one line are split at '; ' and both apply.
            Assert.Equal("話すこと", second.note);
            Assert.Equal(Color.Red.ToArgb(), second.color.ToArgb());
            // Two colours after .gbgcolor set bgcolor and bgcolor2.
            Assert.Equal(Color.White.ToArgb(), second.bgcolor.ToArgb());
            Assert.Equal(Color.Black.ToArgb(), second.bgcolor2.ToArgb());

            CSlideElement jump = Slide(slide, 2);
            Assert.Equal(CSlideElement.TYPE.TYPE_GOTO, jump.type);
            // The goto target is stored upper-cased in text, so it matches the label INTRO.
            Assert.Equal("INTRO", jump.text);
            Assert.Equal("", jump.note);
        }

        [Fact]
        public void ColourWithAlphaIsReadAsRedGreenBlueAlpha()
        {
            // Eight hex digits are read as red, green, blue, then alpha, so ff804020 gives alpha
            // 0x20, red 0xff, green 0x80 and blue 0x40.
            Color c = CSlide.color2color("#ff804020");
            Assert.Equal(Color.FromArgb(0x20, 0xff, 0x80, 0x40), c);
            // Three hex digits are not read as white; #fff gives Color.Gray.
            Assert.Equal(Color.Gray, CSlide.color2color("#fff"));
        }

        [Fact]
        public void MediaSlidesNeedTheirFileAndVideoAndWebBecomeUris()
        {
            // Empty files are enough for these slides to be accepted.
            File.WriteAllText(Path.Combine(dir, "pic.png"), "");
            File.WriteAllText(Path.Combine(dir, "movie.wmv"), "");
            File.WriteAllText(Path.Combine(dir, "page.html"), "");
            File.WriteAllText(Path.Combine(dir, "next.txt"), "");
            // The mistakes come up in a modal box; a timer closes it and notes that it was there.
            bool boxShown = false;
            // A Windows Forms timer ticks through this thread's message loop, which the modal box
            // keeps running, so the lambda can close the box while Load is still blocked.
            System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 100 };
            closer.Tick += (s, e) =>
            {
                // A tick that comes before the box opens finds no form and waits for the next one.
                if (System.Windows.Forms.Application.OpenForms.Count == 0)
                    return;
                boxShown = true;
                System.Windows.Forms.Application.OpenForms[0].Close();
            };
            closer.Start();
            CSlide slide = Load(
                ".image missing.png",
                ".image pic.png",
                ".ii red missing.png",
                ".video movie.wmv",
                ".web page.html",
                ".web http://localhost/",
                ".web nothere.html",
                ".load next.txt",
                ".submesh head",
                ".mesh pic.png");

            closer.Dispose();
            Assert.True(boxShown);
            // The three lines that name missing files make no page: missing.png twice and
            // nothere.html. .submesh makes no page either but names the part for the .mesh slide
            // after it, which leaves six pages.
            Assert.Equal(6, slide.GetMaxPage());
            Assert.Equal(CSlideElement.TYPE.TYPE_IMAGE, Slide(slide, 0).type);
            // Image and load slides keep the file name as written.
            Assert.Equal("pic.png", Slide(slide, 0).text);
            string folder = "file:///" + dir.Replace('\\', '/') + "/";
            Assert.Equal(CSlideElement.TYPE.TYPE_VIDEO, Slide(slide, 1).type);
            Assert.Equal(folder + "movie.wmv", Slide(slide, 1).text);
            Assert.Equal(CSlideElement.TYPE.TYPE_WEB, Slide(slide, 2).type);
            Assert.Equal(folder + "page.html", Slide(slide, 2).text);
            // An http address is kept as given.
            Assert.Equal("http://localhost/", Slide(slide, 3).text);
            Assert.Equal(CSlideElement.TYPE.TYPE_LOAD, Slide(slide, 4).type);
            Assert.Equal("next.txt", Slide(slide, 4).text);
            Assert.Equal(CSlideElement.TYPE.TYPE_MESH, Slide(slide, 5).type);
            Assert.Equal("head", Slide(slide, 5).subMeshName);
        }

        [Fact]
        public void EffectShadowSetsAndClearsItsBit()
        {
            CSlide slide = Load(
                ".noeffect",
                ".effect shadow",
                "影あり",
                ".effect shadow off",
                "影なし",
                ".effectset fade+shadow",
                "二つ");

            // After .noeffect clears everything, .effect shadow sets just the shadow bit, which
            // reads back as 0x8000.
            Assert.Equal(0x8000, slide.GetSlideEffect(0));
            // Adding off after the name clears that one bit, leaving 0.
            Assert.Equal(0, slide.GetSlideEffect(1));
            // .effectset takes names joined by '+' and sets the bit for each of them.
            Assert.Equal(0x8000 | (1 << CSlideElement.EFF_FADE), slide.GetSlideEffect(2));
        }

        [Fact]
        public void TimeKeeperCommandsSetMinutesAndTheStartSlide()
        {
            CSlide slide = Load(
                ".settimekeeper 20",
                "一枚目",
                ".starttimekeeper",
                "二枚目",
                "三枚目");

            // .settimekeeper gives the minutes for the whole script.
            Assert.Equal(20, slide.GetTimekeeperMinutes());
            Assert.False(Slide(slide, 0).isTimeKeeperStart);
            // .starttimekeeper marks only the slide that follows it.
            Assert.True(Slide(slide, 1).isTimeKeeperStart);
            Assert.False(Slide(slide, 2).isTimeKeeperStart);

            // Ctrl+R and Ctrl+O read another script into the same CSlide, as DoOpen does.
            string other = Path.Combine(dir, "other.txt");
            File.WriteAllText(other, "next");
            Assert.True(slide.DoLoad(ref other));
            // The second script has no .settimekeeper, and the minutes fall back to 5, so the
            // setting does not survive a reload.
            Assert.Equal(5, slide.GetTimekeeperMinutes());
        }

        [Fact]
        public void TreeBlockGetsParentAndChildrenIndexes()
        {
            CSlide slide = Load(
                "前",
                ".begintree",
                "目次",
                " 第一章",
                "  第一節",
                " 第二章",
                ".endtree",
                "後");

            // The tree commands make no pages, so the six text lines give 6.
            Assert.Equal(6, slide.GetMaxPage());
            Assert.Equal(CSlideElement.TREEMODE.NONE, Slide(slide, 0).treeMode);
            Assert.Equal(CSlideElement.TREEMODE.STARTTREE, Slide(slide, 1).treeMode);
            // A page's children are the pages indented one space deeper: 第一章 at 2 and 第二章 at 4
            // hang under 目次 at 1.
            Assert.Equal(new object[] { 2, 4 }, Slide(slide, 1).childrenIndex.ToArray());
            Assert.Equal(1, Slide(slide, 2).parentIndex);
            Assert.Equal(new object[] { 3 }, Slide(slide, 2).childrenIndex.ToArray());
            // 第一節, with two spaces, hangs under 第一章 at 2.
            Assert.Equal(2, Slide(slide, 3).parentIndex);
            Assert.Equal(1, Slide(slide, 4).parentIndex);
            // The last page inside the block is marked ENDTREE, as the first is marked STARTTREE.
            Assert.Equal(CSlideElement.TREEMODE.ENDTREE, Slide(slide, 4).treeMode);
            Assert.Equal(CSlideElement.TREEMODE.NONE, Slide(slide, 5).treeMode);
            // Pages outside any tree have parentIndex -1.
            Assert.Equal(-1, Slide(slide, 5).parentIndex);
        }
    }
}
