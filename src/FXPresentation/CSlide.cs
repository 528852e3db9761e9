/*
 * Reads a Shift_JIS presentation script into an ordered list of CSlideElement slides and hands
 * them out by page index. DoLoad keeps one running element whose style and media settings are
 * changed by dot-commands. Each text line or content command passes that element to AddSlide,
 * which stores a copy, so a setting carries forward to every later slide until it is changed.
 * After reading, DoLoad links indented slides between .begintree and .endtree into parent and
 * child indices, then shows all collected errors in one message box. The page accessors,
 * InsertTextSlide and DoOffsetTreeButtonIndex work on the list built by DoLoad; only GetMaxPage
 * and DoOffsetTreeButtonIndex check for a list that has not been created yet.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace FXPresentation
{
    /// <summary>
    /// Holds both file-wide settings and the per-slide list. A new DoLoad replaces the list and
    /// resets most file-wide settings, but it keeps skipCounter.
    /// </summary>
    class CSlide
    {
        /// <summary>
        /// Ordered slides stored as CSlideElement objects; the page number taken by every accessor
        /// is an index into this list. It stays null until DoLoad runs.
        /// </summary>
        private System.Collections.ArrayList SlideList = null;

        /// <summary>
        /// Full-screen choice read from .fullscreen. AUTO is 0 and the other members follow as 1 to
        /// 3.
        /// </summary>
        public enum FullScreenModes
        {
            AUTO = 0,
            OFF,
            PRIMARY,
            MIRROR,
        }

        /// <summary>
        /// Assigned only by the constructor, by the reset at the start of DoLoad and by
        /// .fullscreen, so the last .fullscreen in a script wins.
        /// </summary>
        private FullScreenModes fullScreenModes;
        /// <summary>
        /// True when the script turned the navigation bar off; the .navigationbar branch stores the
        /// inverse of the on/off word.
        /// </summary>
        private bool bIsExistHideNavigationBar;

        /// <summary>
        /// Value from .mirrorwait, returned by GetMirrorWait. It starts at 4 and, unlike the other
        /// file-wide settings, DoLoad does not reset it, so a later load without .mirrorwait keeps
        /// the earlier value.
        /// </summary>
        private int skipCounter;

        /// <summary>
        /// Minutes from .settimekeeper, returned by GetTimekeeperMinutes; 5 by default and set back
        /// to 5 at every DoLoad.
        /// </summary>
        private int timekeeperMinutes;

        // full screen
        public FullScreenModes getFullScreenModes(){
            // Reflects the last .fullscreen command of the most recent load, or OFF.
            return fullScreenModes;
        }

        public CSlide()
        {
            // No slide list is created here, so the page accessors other than GetMaxPage need a
            // DoLoad first.
            fullScreenModes = FullScreenModes.OFF;
            bIsExistHideNavigationBar = false;
            skipCounter = 4;
            timekeeperMinutes = 5;

        }

        /// <summary>
        /// Parses the script at name in one pass, then builds the tree in three passes over
        /// SlideList. Problems such as missing files or unknown commands do not stop the load; they
        /// are collected with a 'file:line:' prefix and reported together at the end. Returns true
        /// whenever it completes. A non-numeric argument to a numeric command makes int.Parse or
        /// float.Parse throw, and that exception leaves DoLoad. name is passed by ref but never
        /// changed.
        /// </summary>
        public bool DoLoad(ref string name)
        {
            // Relative paths inside the script are checked with File.Exists against the process's
            // current directory, not against the folder of the script.
            System.IO.StreamReader stream = new System.IO.StreamReader(name, System.Text.Encoding.GetEncoding("Shift_JIS"));

            fullScreenModes = FullScreenModes.OFF;
            bIsExistHideNavigationBar = false;
            timekeeperMinutes = 5;


            // Each load starts a fresh list and discards the slides of any earlier load.
            SlideList = new System.Collections.ArrayList();

            string str;

            // EF is the running template: commands change it, and AddSlide stores a snapshot of
            // it. Its starting values are whatever the CSlideElement constructor gives.
            CSlideElement EF = new CSlideElement(); 
            // Counts every physical line, including blank and comment lines, so reported positions
            // match lines in the script file.
            int line = 0;
            System.Text.StringBuilder errorString = new System.Text.StringBuilder("");
            
            
            // Each pass handles one line: a comment or blank line is skipped, a dot line changes
            // EF or emits slides, and any other line becomes a text slide.
            while ((str = stream.ReadLine()) != null)
            {
                line++;
                EF.line = line;

                // Indentation depth is measured only while a tree is open, from the raw line
                // before trimming. Each leading space or tab counts as one, so a tab and a single
                // space both give depth 1, and four spaces give 4.
                if (EF.treeMode == CSlideElement.TREEMODE.STARTTREE)
                {
                    EF.treeDepth = 0;
                    for (int i = 0; i < str.Length; i++)
                    {
                        if (str[i] == ' ')
                        {
                            EF.treeDepth++;
                        }
                        else if (str[i] == '\t')
                        {
                            EF.treeDepth++;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                else
                {
                    // Slides outside a tree get depth -1, which DoOffsetTreeButtonIndex uses to
                    // skip them.
                    EF.treeDepth = -1;
                }

                // Trimming comes after the depth count, so indented commands, comments and text
                // are still recognised.
                str = str.Trim();
                if (str == "")
                    continue;

                // Comment lines are recognised after trimming, so an indented '#' line is skipped
                // too.
                if (str.StartsWith("#"))
                    continue;

                if (str.StartsWith("."))
                {
                    // A dot line may hold several commands separated by ';', and only the first
                    // needs its leading dot: '.w; font Arial' runs .w and then .font.
                    char[] cc = new char[] { ';' };
                    string[] strResult = str.Split(cc);
                    foreach (string _str in strResult)
                    {
                        string strTmp = _str.Trim();

                        char[] sep = new char[] { ' ', '\t' };
                        // Splitting on single spaces and tabs keeps empty tokens. So '.color  red'
                        // with two spaces yields '.color', '' and 'red': exp1 becomes empty and
                        // the colour lands in exp2.
                        string[] result = strTmp.Split(sep);


                        string cmd = result[0];
                        if (cmd.Length == 0)
                        {
                            continue;
                        }

                        if (cmd[0] != '.')
                        {
                            cmd = "." + cmd;
                        }
                        string exp1 = "", exp2 = "", exp3 = "", exp4 = "";
                        // exp1 to exp4 hold the first four arguments. A command with six or more
                        // tokens sets none of them, so only exp carries its arguments.
                        switch (result.GetLength(0))
                        {
                            case 2:
                                exp1 = result[1];
                                break;
                            
                            case 3:
                                exp1 = result[1];
                                exp2 = result[2];
                                break;
                            
                            case 4:
                                exp1 = result[1];
                                exp2 = result[2];
                                exp3 = result[3];
                                break;

                            case 5:
                                exp1 = result[1];
                                exp2 = result[2];
                                exp3 = result[3];
                                exp4 = result[4];
                                break;

                            case 1:
                                break;
                        }

                        // exp joins all arguments back with single spaces, so file names and font
                        // names that contain spaces survive; a run of spaces inside is kept
                        // because empty tokens add their own separator.
                        string exp = "";
                        for (int i = 1; i < result.GetLength(0); i++)
                        {
                            exp += result[i] + " ";
                        }
                        exp = exp.Trim();

                        // Only cmd, exp1 and exp2 are lower-cased. exp3, exp4 and exp keep the
                        // case used in the file, which matters for paths and for the exp3 test in
                        // .camera.
                        cmd = cmd.ToLower();
                        exp1 = exp1.ToLower();
                        exp2 = exp2.ToLower();

                        if (cmd == ".color")
                        {
                            // '.color' sets both text colours to one value; '.gbgcolor a b' gives
                            // the background two different colours, while '.bgcolor' sets both to
                            // one.
                            EF.color2 = EF.color = color2color(exp1);
                        }
                        else if (cmd == ".bgcolor")
                        {
                            EF.bgcolor = EF.bgcolor2 = color2color(exp1);
                        }
                        else if (cmd == ".gbgcolor")
                        {
                            EF.bgcolor = color2color(exp1);
                            EF.bgcolor2 = color2color(exp2);
                        }
                        else if (cmd == ".w")
                        {
                            // The presets .w (black on white) and .b (white on black) set color
                            // but leave color2 unchanged.
                            EF.color = Color.Black;
                            EF.bgcolor = EF.bgcolor2 = Color.White;
                        }
                        else if (cmd == ".b")
                        {
                            EF.color = Color.White;
                            EF.bgcolor = EF.bgcolor2 = Color.Black;
                        }
                        else if (cmd == ".font")
                        {
                            // Uses the full argument text, so a font name with spaces works.
                            EF.fontName = exp;
                        }
                        else if (cmd == ".fontbold")
                        {
                            // onoroff treats any word except 'off' as on, so '.fontbold' with no
                            // argument turns bold on.
                            EF.fontBold = onoroff(exp1);
                        }
                        else if (cmd == ".s" || cmd == ".swapcolor")
                        {
                            // Swaps the foreground pair with the background pair; applying .s
                            // twice restores the original colours.
                            Color cTmp = EF.color;
                            Color cTmp2 = EF.color2;

                            EF.color = EF.bgcolor;
                            EF.color2 = EF.bgcolor2;

                            EF.bgcolor = cTmp;
                            EF.bgcolor2 = cTmp2;
                        }
                        else if ((cmd == ".note") || (cmd == ".n"))
                        {
                            // The note applies only to the next slide created, because AddSlide
                            // clears it afterwards.
                            EF.note = exp;
                        }
                        // オフセットＹの設定
                        else if (cmd == ".offsety")
                        {
                            EF.offsety = float.Parse(exp1);
                            // default < 0 But i want from 0.
                            if (EF.offsety < 0f)
                            {
                                EF.offsety = 0f;
                            }
                        }
                        // 検査するタイムの設定
                        else if (cmd == ".settimekeeper")
                        {
                            // File-wide setting rather than per slide; the last occurrence wins.
                            this.timekeeperMinutes = int.Parse(exp1);
                        }
                        // 検査スタート
                        else if (cmd == ".starttimekeeper")
                        {
                            // Marks only the next slide created; AddSlide resets the flag
                            // afterwards.
                            EF.isTimeKeeperStart = true;
                        }
                        // 左右の幅の設定
                        else if (cmd == ".pagewidth")
                        {
                            // Persists on every later slide until another .pagewidth.
                            EF.pageWidth = float.Parse(exp1);
                        }
                        // テキスト揃え
                        else if (cmd == ".textalign")
                        {
                            // Any value other than 'center' or 'right', including a missing one,
                            // gives LEFT.
                            if (exp1 == "center")
                            {
                                EF.textAlign = CSlideElement.TextAligns.CENTER;
                            }
                            else if (exp1 == "right")
                            {
                                EF.textAlign = CSlideElement.TextAligns.RIGHT;
                            }
                            else
                            {
                                EF.textAlign = CSlideElement.TextAligns.LEFT;
                            }
                        }
                        // テキスト高さの設定
                        else if (cmd == ".textheight")
                        {
                            EF.textHeight = float.Parse(exp1);
                        }
                        // ツリー開始
                        else if (cmd == ".begintree")
                        {
                            // Only the mode changes here. Depth counting starts with the next
                            // line, because the indentation check for this line ran before the
                            // command was seen.
                            EF.treeMode = CSlideElement.TREEMODE.STARTTREE;
                        }
                        // ツリー終了
                        else if (cmd == ".endtree")
                        {
                            EF.treeMode = CSlideElement.TREEMODE.NONE;
                        }
                        else if (cmd == ".bgimage")
                        {
                            // bgImageFile persists onto later slides. A missing file logs an error
                            // and clears it, with the same effect as .nobgimage.
                            if (System.IO.File.Exists(exp))
                            {
                                EF.bgImageFile = exp;
                            }
                            else
                            {
                                errorString.AppendLine(name + ":" + line.ToString() + ": bgimage '" + exp + "' is not exists.");
                                EF.bgImageFile = "";
                            }
                        }
                        else if (cmd == ".nobgimage")
                        {
                            EF.bgImageFile = "";
                        }
                        else if (cmd == ".bgimagecolor")
                        {
                            // One colour fills both entries, two set them separately, and a third
                            // argument adds a speed. Any other argument count leaves all three
                            // values unchanged.
                            if (result.GetLength(0) == 2)
                            {
                                EF.bgImageColor = EF.bgImageColor2 = color2color(exp1);
                            }
                            else if (result.GetLength(0) == 3)
                            {
                                EF.bgImageColor = color2color(exp1);
                                EF.bgImageColor2 = color2color(exp2);
                            }
                            else if (result.GetLength(0) == 4)
                            {
                                EF.bgImageColor = color2color(exp1);
                                EF.bgImageColor2 = color2color(exp2);
                                EF.bgImageColorSpeed = int.Parse(exp3);
                            }

                        }
                        else if (cmd == ".header" || cmd == ".subtext")
                        {
                            // The header text persists on every later slide until .noheader or
                            // .nosubtext.
                            EF.headerText = exp;
                        }
                        else if (cmd == ".noheader" || cmd == ".nosubtext")
                        {
                            EF.headerText = "";
                        }
                        else if (cmd == ".headerattr" || cmd == ".subtextattr")
                        {
                            // Format is '.headerattr size align color bgcolor'. A size of 5 or
                            // less is raised to 5, and an unknown or missing alignment falls back
                            // to centre through align2align.
                            EF.headerSize = int.Parse(exp1);
                            if (EF.headerSize <= 5)
                            {
                                EF.headerSize = 5;
                            }
                            EF.headerAlign = align2align(exp2);
                            EF.headerColor = color2color(exp3);
                            EF.headerBgColor = color2color(exp4);
                        }
                        else if (cmd == ".headerfont" || cmd == ".subtextfont")
                        {
                            EF.headerFont = exp;
                        }
                        else if (cmd == ".footeralign" || cmd == ".subimagepos")
                        {
                            // Alignment words match those of .headerattr, because both go through
                            // align2align.
                            EF.footerAlign = align2align(exp1);
                        }
                        else if (cmd == ".footerimage" || cmd == ".subimage")
                        {
                            // A missing file logs an error and clears the footer image, with the
                            // same effect as .nofooter.
                            if (System.IO.File.Exists(exp))
                            {
                                EF.footerImageFile = exp;
                            }
                            else
                            {
                                errorString.AppendLine(name + ":" + line.ToString() + ": subimage '" + exp + "' is not exists.");
                                EF.footerImageFile = "";
                            }
                        }
                        else if (cmd == ".subtextblink")
                        {
                            // Stored as given; a non-numeric value makes int.Parse throw.
                            EF.subtextblink = int.Parse(exp1);
                        }
                        else if (cmd == ".nofooter" || cmd == ".nosubimage")
                        {
                            EF.footerImageFile = "";
                        }
                        else if (cmd == ".fontratio")
                        {
                        }
                        else if (cmd == ".montacolor")
                        {
                            EF.montaColor = color2color(exp1);
                        }
                        else if (cmd == ".montablockcolor")
                        {
                            EF.montaBlockColor = color2color(exp1);
                        }
                        else if (cmd == ".capimage" || cmd == ".capfontsize")
                        {
                        }
                        else if (cmd == ".fullscreen")
                        {
                            // 'on' and 'primary' map to PRIMARY, and 'mirror' and 'secondary' map
                            // to MIRROR. Any unrecognised word gives OFF, the same as 'off'.
                            if (exp1 == "on" || exp1 == "primary")
                            {
                                fullScreenModes = FullScreenModes.PRIMARY;
                            }
                            else if (exp1 == "auto")
                            {
                                fullScreenModes = FullScreenModes.AUTO;
                            }
                            else if (exp1 == "mirror" || exp1 == "secondary")
                            {
                                fullScreenModes = FullScreenModes.MIRROR;
                            }
                            else if (exp1 == "off")
                            {
                                fullScreenModes = FullScreenModes.OFF;
                            }
                            else
                            {
                                fullScreenModes = FullScreenModes.OFF;
                            }
                        }
                        // NavigationBar
                        else if (cmd == ".navigationbar")
                        {
                            // The stored flag is the inverse of onoroff: '.navigationbar off' sets
                            // it to true, while 'on' or any other word sets it to false, because
                            // onoroff treats unknown words as on.
                            bIsExistHideNavigationBar = (onoroff(exp1)==true ? false : true);
                        }
                        else if (cmd == ".goto")
                        {
                            // Both .goto targets and .label names are upper-cased at this point,
                            // so a target and a label that differ only in case end up as the same
                            // string.
                            EF.text = exp.ToUpper();
                            EF.type = CSlideElement.TYPE.TYPE_GOTO;
                            AddSlide(EF);
                        }
                        else if (cmd == ".bgimagemode")
                        {
                            exp1 = exp1.ToLower();
                            if (exp1 == "normal" || exp1 == "")
                            {
                                // exp1 is already lower-case here. An empty mode counts as NORMAL;
                                // an unknown mode also gives NORMAL but is logged.
                                EF.bgMode = CSlideElement.BGMODE.NORMAL;
                            }
                            else if (exp1 == "stretch")
                            {
                                EF.bgMode = CSlideElement.BGMODE.STRETCH;
                            }
                            else if (exp1 == "tile")
                            {
                                EF.bgMode = CSlideElement.BGMODE.TILE;
                            }
                            else
                            {
                                EF.bgMode = CSlideElement.BGMODE.NORMAL;
                                errorString.AppendLine(name + ":" + line.ToString() + ": unknown bgimagemode '" + exp1 + "'.");
                            }
                        }
                        else if (cmd == ".pencolor")
                        {
                            EF.pencolor = color2color(exp1);
                        }
                        else if (cmd == ".pensize")
                        {
                            EF.penSize = int.Parse(exp1);
                        }
                        else if (cmd == ".texture")
                        {
                            // Unlike .bgimage, a missing texture file leaves the previous texture
                            // in place.
                            if (System.IO.File.Exists(exp))
                            {
                                EF.fontTextureName = exp;
                            }
                            else
                            {
                                errorString.AppendLine(name + ":" + line.ToString() + ": Texture '" + exp + "' is not exists.");
                            }
                        }
                        else if (cmd == ".notexture")
                        {
                            EF.fontTextureName = "";
                        }
                        else if (cmd == ".texturemappingmode")
                        {
                            // An unknown mode is logged and leaves the previous mapping mode
                            // unchanged.
                            if (exp1 == "sphere")
                            {
                                EF.mappingMode = CSlideElement.MAPPINGMODE.SPHERE;
                            }
                            else if (exp1 == "normal")
                            {
                                EF.mappingMode = CSlideElement.MAPPINGMODE.NORMAL;
                            }
                            else
                            {
                                errorString.AppendLine(name + ":" + line.ToString() + ": Unknown Mapping Mode :" + exp1);
                            }
                        }
                        // label
                        else if (cmd == ".label")
                        {
                            // A label applies to one slide only, because AddSlide clears it after
                            // the next slide is stored.
                            EF.label = exp.ToUpper();
                        }
                        else if (cmd == ".image" || cmd == ".file" || cmd == ".i")
                        {
                            // The three synonyms each emit one image slide. A missing file is
                            // logged and no slide is emitted, so later page numbers shift down by
                            // one.
                            if (System.IO.File.Exists(exp))
                            {
                                EF.text = exp;
                                EF.type = CSlideElement.TYPE.TYPE_IMAGE;
                                AddSlide(EF);
                            }
                            else
                            {
                                errorString.AppendLine(name + ":" + line.ToString() + ": Image '" + exp + "' is not exists.");
                            }
                        }
                        else if (cmd == ".ii")
                        {
                            // Format is '.ii color path'. It emits one image slide with a one-off
                            // background colour; the previous colours are restored right after
                            // AddSlide, so following slides keep the earlier background. The path
                            // is the single lower-cased token exp2, so it cannot contain spaces.
                            if (System.IO.File.Exists(exp2))
                            {
                                EF.text = exp2;
                                EF.type = CSlideElement.TYPE.TYPE_IMAGE;

                                Color orig_bgcol = EF.bgcolor;
                                Color orig_bgcol2 = EF.bgcolor2;

                                EF.bgcolor = color2color(exp1);
                                EF.bgcolor2 = color2color(exp1);
                                AddSlide(EF);

                                EF.bgcolor = orig_bgcol;
                                EF.bgcolor2 = orig_bgcol2;

                            }
                            else
                            {
                                errorString.AppendLine(name + ":" + line.ToString() + ": Imagee '" + exp + "' is not exists.");
                            }
                        }
                        else if (cmd == ".bilinearfilter")
                        {
                            // Persists until changed; any word except 'off' turns it on.
                            EF.bilinearFilter = onoroff(exp1);
                        }
                        else if (cmd == ".video2")
                        {
                            // Like .video, but typed TYPE_VIDEO_USETEXTURE, with repeat off and
                            // the path kept exactly as written.
                            if (System.IO.File.Exists(exp))
                            {
                                EF.text = exp;
                                EF.videoRepeatMode = CSlideElement.VideoRepeatModes.OFF;
                                EF.type = CSlideElement.TYPE.TYPE_VIDEO_USETEXTURE;
                                AddSlide(EF);
                            }
                            else
                            {
                                errorString.AppendLine(name + ":" + line.ToString() + ": Video2 '" + exp + "' is not exists.");
                            }
                        }
                        else if (cmd == ".video")
                        {
                            if (System.IO.File.Exists(exp))
                            {
                                EF.text = exp;

                                if (exp.IndexOf(':') == -1)
                                {
                                    if (System.IO.File.Exists(exp) == true)
                                    {
                                        string curdir = System.IO.Directory.GetCurrentDirectory().Replace('\\', '/');
                                        EF.text = EF.text.Replace('\\', '/');
                                        EF.text = "file:///" + curdir + "/" + EF.text;
                                    }
                                }
                                EF.videoRepeatMode = CSlideElement.VideoRepeatModes.OFF;
                                EF.type = CSlideElement.TYPE.TYPE_VIDEO;
                                AddSlide(EF);
                            }
                            else
                            {
                                errorString.AppendLine(name + ":" + line.ToString() + ": Video '" + exp + "' is not exists.");
                            }
                        }
                        else if (cmd == ".videor")
                        {
                            if (System.IO.File.Exists(exp))
                            {
                                // .videor and .videoc differ from .video only in repeat mode
                                // (REPEAT or CONTINUE), and they keep the path as written instead
                                // of turning it into a file URL.
                                EF.text = exp;
                                EF.videoRepeatMode = CSlideElement.VideoRepeatModes.REPEAT;
                                EF.type = CSlideElement.TYPE.TYPE_VIDEO;
                                AddSlide(EF);
                            }
                            else
                            {
                                errorString.AppendLine(name + ":" + line.ToString() + ": Video '" + exp + "' is not exists.");

                            }
                        }
                        else if (cmd == ".videoc")
                        {
                            if (System.IO.File.Exists(exp))
                            {
                                EF.text = exp;
                                EF.videoRepeatMode = CSlideElement.VideoRepeatModes.CONTINUE;
                                EF.type = CSlideElement.TYPE.TYPE_VIDEO;
                                AddSlide(EF);
                            }
                            else
                            {
                                errorString.AppendLine(name + ":" + line.ToString() + ": Video '" + exp + "' is not exists.");
                            }
                        }
                        else if (cmd == ".startslideshow")
                        {
                            // Stored as the argument plus one, so '.startslideshow 0' gives 1 and
                            // stays distinct from the 0 that .stopslideshow writes.
                            EF.waitTime = (int.Parse(exp1) + 1);
                        }
                        else if (cmd == ".stopslideshow")
                        {
                            EF.waitTime = 0;
                        }
                        else if (cmd == ".pen")
                        {
                        }
                        else if (cmd == ".noeffect")
                        {
                            EF.effect = 0;
                        }
                        else if (cmd == ".effectset")
                        {
                            // '.effectset fade+spin' or '.effectset fade,spin' clears every bit
                            // and then sets one bit per known name. An unknown name is logged and
                            // the remaining names are still applied.
                            EF.effect = 0;
                            char[] cs = new char[] { ',', '+' };
                            string[] strResult2 = exp1.Split(cs);
                            for (int i = 0; i < strResult2.Length; i++)
                            {
                                int bit = GetEffectBit(strResult2[i]);
                                if (bit != -1)
                                {
                                    EF.effect |= (1 << bit);
                                }
                                else
                                {
                                    errorString.AppendLine(name + ":" + line.ToString() + ": Unknown Effect :" + strResult2[i]);
                                }
                            }
                        }
                        else if (cmd == ".effect")
                        {
                            int onoff = -1;
                            // Format is '.effect name [on|off]'. Only 'off' clears the bit; 'on',
                            // a missing word or any other word sets it. After this block onoff is
                            // never -1, so only an unknown effect name reaches the error branch.
                            if (exp2 == "off")
                            {
                                onoff = 0;
                            }
                            else if (exp2 == "on")
                            {
                                onoff = 1;
                            }
                            else
                            {
                                onoff = 1;
                            }


                            int bit = GetEffectBit(exp1);
                            if (onoff != -1 && bit != -1)
                            {
                                if (onoff == 1)
                                {
                                    EF.effect |= (1 << bit);
                                }
                                else if (onoff == 0)
                                {
                                    EF.effect &= ~(1 << bit);
                                }
                            }
                            else
                            {
                                errorString.AppendLine(name + ":" + line.ToString() + ": Unknown Effect :" + exp1);
                            }
                        }
                        else if (cmd == ".blank")
                        {
                            // Emits an empty text slide that still carries the current colours,
                            // background and other settings.
                            EF.text = "";
                            EF.type = CSlideElement.TYPE.TYPE_TEXT;
                            AddSlide(EF);
                        }
                        else if (cmd == ".load")
                        {
                            // Emits a slide of type TYPE_LOAD whose text is the path; a missing
                            // file is logged and no slide is emitted.
                            if (System.IO.File.Exists(exp))
                            {
                                EF.text = exp;
                                EF.type = CSlideElement.TYPE.TYPE_LOAD;
                                AddSlide(EF);
                            }
                            else
                            {
                                errorString.AppendLine(name + ":" + line.ToString() + ": .load '" + exp + "' is not exists.");
                            }
                        }
                        else if (cmd == ".web")
                        {
                            // A value that contains ':' (a URL with a scheme, or a drive path) is
                            // stored unchanged and not checked. A value without one must exist
                            // locally and is turned into a file URL in the same way as .video.
                            EF.text = exp;

                            if (exp.IndexOf(':') == -1)
                            {
                                if (System.IO.File.Exists(exp) == true)
                                {
                                    // file:///...
                                    string curdir = System.IO.Directory.GetCurrentDirectory().Replace('\\', '/');
                                    EF.text = EF.text.Replace('\\', '/');
                                    EF.text = "file:///" + curdir + "/" + EF.text;
                                    EF.type = CSlideElement.TYPE.TYPE_WEB;
                                    AddSlide(EF);
                                }
                                else
                                {
                                    errorString.AppendLine(name + ":" + line.ToString() + ": file is not exists :" + exp);
                                }
                            }
                            else
                            {
                                EF.type = CSlideElement.TYPE.TYPE_WEB;
                                AddSlide(EF);
                            }

                        }
                        else if (cmd == ".buttoncolor")
                        {
                            // The visited colour changes only when a second argument is given;
                            // otherwise the earlier visited colour persists.
                            EF.buttonColor = color2color(exp1);
                            if (exp2 != "")
                            {
                                EF.visitedButtonColor = color2color(exp2);
                            }
                        }
                        else if (cmd == ".submesh")
                        {
                            EF.subMeshName = exp;
                        }
                        else if (cmd == ".nosubmesh")
                        {
                            EF.subMeshName = "";
                        }
                        else if (cmd == ".mesh")
                        {
                            // exp becomes the slide text; meshName itself is not assigned by any
                            // command here.
                            if (System.IO.File.Exists(exp))
                            {
                                EF.text = exp;
                                EF.type = CSlideElement.TYPE.TYPE_MESH;
                                AddSlide(EF);
                            }
                            else
                            {
                                errorString.AppendLine(name + ":" + line.ToString() + ": Mesh file is not exists :" + exp);
                            }
                        }
                        else if (cmd == ".meshrot")
                        {
                            // An unknown axis leaves NONE. The speed comes from exp2, or is 0 when
                            // missing, so '.meshrot y 1.5' selects Y at speed 1.5 and '.meshrot y'
                            // selects Y at speed 0.
                            EF.meshRotMode = CSlideElement.MeshRotMode.NONE;
                            if (exp1 == "x")
                            {
                                EF.meshRotMode = CSlideElement.MeshRotMode.X;
                            }
                            else if (exp1 == "y")
                            {
                                EF.meshRotMode = CSlideElement.MeshRotMode.Y;
                            }
                            else if (exp1 == "z")
                            {
                                EF.meshRotMode = CSlideElement.MeshRotMode.Z;
                            }
                            else if (exp1 == "none")
                            {
                                EF.meshRotMode = CSlideElement.MeshRotMode.NONE;
                            }

                            if (exp2 == "")
                            {
                                EF.meshRotSpeed = 0;
                            }
                            else
                            {
                                EF.meshRotSpeed = float.Parse(exp2);
                            }
                        }
                        else if (cmd == ".meshnorot")
                        {
                            EF.meshRotMode = CSlideElement.MeshRotMode.NONE;
                            EF.meshRotSpeed = 0;
                        }
                        else if ((cmd == ".noaudio") || (cmd == ".stopsound"))
                        {
                            EF.wavFileName = "";
                        }
                        else if ((cmd == ".audio") || (cmd == ".sound"))
                        {
                            // The sound file name persists on every later slide until .noaudio or
                            // .stopsound; a missing file clears it.
                            if (System.IO.File.Exists(exp))
                            {
                                EF.wavFileName = exp;
                            }
                            else
                            {
                                errorString.AppendLine(name + ":" + line.ToString() + ": .se '" + exp + "' is not exists.");
                                EF.wavFileName = "";
                            }
                        }
                        else if (cmd == ".startaudio")
                        {
                            // The background music name persists on later slides until .stopaudio.
                            // For a missing file the name is cleared, but the repeat flag is still
                            // set: false here and true for .startaudiorepeat.
                            if (System.IO.File.Exists(exp))
                            {
                                EF.bgmFileName = exp;
                                EF.bgmRepeat = false;
                            }
                            else
                            {
                                errorString.AppendLine(name + ":" + line.ToString() + ": .startaudio '" + exp + "' is not exists.");
                                EF.bgmFileName = "";
                                EF.bgmRepeat = false;
                            }
                        }
                        else if (cmd == ".startaudiorepeat")
                        {
                            if (System.IO.File.Exists(exp))
                            {
                                EF.bgmFileName = exp;
                                EF.bgmRepeat = true;
                            }
                            else
                            {
                                errorString.AppendLine(name + ":" + line.ToString() + ": .startaudiowithrepeat '" + exp + "' is not exists.");
                                EF.bgmFileName = "";
                                EF.bgmRepeat = true;
                            }
                        }
                        // BGM
                        else if (cmd == ".stopaudio")
                        {
                            EF.bgmFileName = "";
                            EF.bgmRepeat = false;
                        }
                        else if (cmd == ".mirrorwait")
                        {
                            // File-wide setting read by GetMirrorWait; the last occurrence wins.
                            skipCounter = int.Parse(exp1);
                        }
                        else if (cmd == ".camera" || cmd == ".cameraspeed")
                        {
                            if (exp1 != "")
                            {
                                // Format is '.camera a [b [linear]]': a sets both magnitudes and b
                                // overrides the look-at one. Without any argument both magnitudes
                                // keep their earlier values.
                                EF.cameraMagLookAtPos = EF.cameraMagCamPos = float.Parse(exp1);
                                if (exp2 != "")
                                {
                                    EF.cameraMagLookAtPos = float.Parse(exp2);
                                }
                            }
                            // exp3 is not lower-cased, so only a lowercase 'linear' selects
                            // LINEAR; anything else, including no third argument, selects SPLINE.
                            if (exp3 == "linear")
                            {
                                EF.cameraMode = CSlideElement.CameraModes.LINEAR;
                            }
                            else
                            {
                                EF.cameraMode = CSlideElement.CameraModes.SPLINE;
                            }
                        }
                        else if (cmd == ".cameratrans")
                        {
                            // Needs exactly three numbers; any other argument count resets the
                            // offsets to zero.
                            if (result.GetLength(0) == 4)
                            {
                                EF.cameraTx = float.Parse(exp1);
                                EF.cameraTy = float.Parse(exp2);
                                EF.cameraTz = float.Parse(exp3);
                            }
                            else
                            {
                                EF.cameraTx = 0;
                                EF.cameraTy = 0;
                                EF.cameraTz = 0;
                            }
                        }
                        else if (cmd == ".textspeed")
                        {
                            // Needs exactly one number; with none or several the speed resets to
                            // 1.
                            if (result.GetLength(0) == 2)
                            {
                                EF.textSpeed = float.Parse(exp1);
                            }
                            else
                            {
                                EF.textSpeed = 1;
                            }
                        }
                        // Error
                        else
                        {
                            errorString.AppendLine(name + ":" + line.ToString() + ": Unknown Command :" + cmd);
                        }
                    }
                }
                else
                {
                    // Any non-blank line that is not a comment and has no leading dot becomes a
                    // text slide carrying the current EF settings.
                    EF.text = str;
                    EF.type = CSlideElement.TYPE.TYPE_TEXT;
                    AddSlide(EF);
                }
            }
            stream.Close();

            // build tree
            int tree = 0;
            // First tree pass: tree is 0 outside a block and 1 inside one. The first slide of a
            // block keeps STARTTREE, which the next pass uses as the block head. Later slides
            // become TREE, and the last slide before a non-tree slide becomes ENDTREE; a block
            // that runs to the end of the list keeps TREE on its last slide. An .endtree followed
            // directly by .begintree, with no slide between, leaves no NONE slide, so both parts
            // form one block.
            for (int i = 0; i < SlideList.Count; i++)
            {
                CSlideElement e = (CSlideElement)SlideList[i];

                switch (tree)
                {
                    case 0:
                        if (e.treeMode == CSlideElement.TREEMODE.NONE)
                        {
                            continue;
                        }
                        else if (e.treeMode == CSlideElement.TREEMODE.STARTTREE)
                        {
                            tree = 1;
                        }
                        else
                        {
                            // Reached when a slide outside a block carries a mode other than NONE
                            // or STARTTREE.
                            MessageBox.Show("BUILD TREE ERROR");
                        }
                        continue;

                }

                if (e.treeMode == CSlideElement.TREEMODE.NONE)
                {
                    tree = 0;
                    if (i == 0)
                    {
                        errorString.AppendLine(name + ":" + e.line.ToString() + ": begintree command is not found");
                    }
                    else
                    {
                        CSlideElement pe = (CSlideElement)SlideList[i - 1];
                        // A block made of only its head slide fails here: the head is still
                        // STARTTREE rather than TREE, so it gets the 'no slides in the tree'
                        // error.
                        if (pe.treeMode != CSlideElement.TREEMODE.TREE)
                        {
                            errorString.AppendLine(name + ":" + e.line.ToString() + ": no slides in the tree");
                        }
                        else
                        {
                            pe.treeMode = CSlideElement.TREEMODE.ENDTREE;
                        }
                    }
                }

                if (e.treeMode == CSlideElement.TREEMODE.STARTTREE)
                    e.treeMode = CSlideElement.TREEMODE.TREE;
            }

            // start holds the most recent block head. Each tree slide searches backwards as far as
            // that head for the nearest slide with a smaller depth and becomes its child. Example:
            // head A at depth 0, then B at 2, C at 2 and D at 4, at indices 0 to 3. B and C get
            // parent 0 and D gets parent 2, so A's children are [1, 2] and C's are [3]. The head,
            // and any slide with no shallower slide before it, gets no parentIndex here.
            int start = -1;
            for (int i = 0; i < SlideList.Count; i++)
            {
                CSlideElement e = (CSlideElement)SlideList[i];
                // The child list is recreated for each slide in this forward pass. A parent always
                // has a lower index, so its list already exists before children are added to it.
                e.childrenIndex = new System.Collections.ArrayList();
                if (e.treeMode != CSlideElement.TREEMODE.NONE)
                {
                    if (e.treeMode == CSlideElement.TREEMODE.STARTTREE)
                    {
                        start = i;
                    }
                    if (start != -1)
                    {
                        for (int j = i - 1; j >= start; j--)
                        {
                            CSlideElement pe = (CSlideElement)SlideList[j];
                            if (pe.treeMode == CSlideElement.TREEMODE.NONE)
                            {
                                errorString.AppendLine(name + ":" + e.line.ToString() + ": fatal tree error: " + e.text);
                                break; ;
                            }
                            if (pe.treeDepth < e.treeDepth)
                            {
                                e.parentIndex = j;
                                pe.childrenIndex.Add(i);
                                break;
                            }
                        }
                    }
                    else
                    {
                        errorString.AppendLine(name + ":" + e.line.ToString() + ": can't find parent node: " + e.text);
                    }
                }
            }


            // Third pass: on slides that have children, each two-character sequence of a backslash
            // followed by n in the text becomes a space.
            for (int i = 0; i < SlideList.Count; i++)
            {
                CSlideElement e = (CSlideElement)SlideList[i];
                if (e.treeMode == CSlideElement.TREEMODE.NONE)
                    continue;
                if (e.childrenIndex.Count == 0)
                    continue;

                e.text = e.text.Replace("\\n", " ");
            }

            // All problems are shown together in one box, and the slides that did load are kept.
            if (errorString.Length > 0)
                MessageBox.Show(errorString.ToString());

            return true;
        }

        /// <summary>
        /// Field-by-field copy of slide settings. graf, parentIndex and childrenIndex are not
        /// copied: AddSlide moves graf, and DoLoad fills the tree links afterwards. A CSlideElement
        /// field that is not assigned here does not carry from EF onto stored slides.
        /// </summary>
        private CSlideElement CopySlide(CSlideElement tmp)
        {
            CSlideElement e = new CSlideElement();

            e.textHeight = tmp.textHeight;

             e.videoRepeatMode = tmp.videoRepeatMode;
             e.bgmRepeat = tmp.bgmRepeat;
            e.bgmFileName = tmp.bgmFileName;
            // SE
            e.wavFileName = tmp.wavFileName;
            // pagedepth
            e.treeDepth = tmp.treeDepth;
            // tree mode
            e.treeMode = tmp.treeMode;
            // line
            e.line = tmp.line;
            e.label = tmp.label;
            e.bgcolor2 = tmp.bgcolor2;
            e.bgcolor = tmp.bgcolor;
            e.color = tmp.color;
            e.color2 = tmp.color2;
            e.fontName = tmp.fontName;

            e.text = tmp.text;
            // data type
            e.type = tmp.type;
            e.penSize = tmp.penSize;
            e.pencolor = tmp.pencolor;
            e.effect = tmp.effect;
            e.waitTime = tmp.waitTime;
            e.mappingMode = tmp.mappingMode;
            e.fontTextureName = tmp.fontTextureName;
            e.bgImageFile = tmp.bgImageFile;

            e.headerText = tmp.headerText;
            e.headerSize = tmp.headerSize;
            e.headerFont = tmp.headerFont;
            e.headerColor = tmp.headerColor;
            e.headerBgColor = tmp.headerBgColor;
            e.headerAlign = tmp.headerAlign;

            e.footerAlign = tmp.footerAlign;
            e.footerImageFile = tmp.footerImageFile;

            e.montaBlockColor = tmp.montaBlockColor;
            e.montaColor = tmp.montaColor;

            e.bgMode = tmp.bgMode;
            e.bgImageColor = tmp.bgImageColor;
            e.bgImageColor2 = tmp.bgImageColor2;
            e.bgImageColorSpeed = tmp.bgImageColorSpeed;

            e.buttonColor = tmp.buttonColor;
            e.visitedButtonColor = tmp.visitedButtonColor;

            e.fontBold = tmp.fontBold;

            e.meshName = tmp.meshName;
            e.subMeshName = tmp.subMeshName;
            e.meshRotMode = tmp.meshRotMode;
            e.meshRotSpeed = tmp.meshRotSpeed;

            e.pageWidth = tmp.pageWidth;

            e.cameraMode = tmp.cameraMode;
            e.cameraMagCamPos = tmp.cameraMagCamPos;
            e.cameraMagLookAtPos = tmp.cameraMagLookAtPos;
            e.subtextblink = tmp.subtextblink;
            e.offsety = tmp.offsety;
            e.textAlign = tmp.textAlign;

            e.bilinearFilter = tmp.bilinearFilter;

            // note
            e.note = tmp.note;

            e.cameraTx = tmp.cameraTx;
            e.cameraTy = tmp.cameraTy;
            e.cameraTz = tmp.cameraTz;
            e.textSpeed = tmp.textSpeed;

            e.isTimeKeeperStart = tmp.isTimeKeeperStart;



            return e;
        }

        private void AddSlide(CSlideElement tmp)
        {
            // Stores a copy of the running element, so later commands that change EF do not alter
            // slides already stored.
            CSlideElement e = CopySlide(tmp);
            // graf items move to the new slide: the list is cloned shallowly and then emptied on
            // tmp, so each batch belongs to one slide only.
            if ((int)tmp.graf.Count != 0)
            {
                e.graf = (System.Collections.ArrayList)tmp.graf.Clone();
                tmp.graf.Clear();
            }
            SlideList.Add(e);
            // Clearing these after each stored slide makes label, note and the timekeeper start
            // flag apply to the next slide only, while every other setting carries on.
            tmp.label = "";
            tmp.note = "";
            tmp.isTimeKeeperStart = false;

        }

        /// <summary>
        /// Inserts a text slide right after page, copying all of that slide's settings, including
        /// its label, note, tree mode and depth, but not its tree links or graf. Slides after it
        /// move up one index; their stored parentIndex and childrenIndex values are not adjusted
        /// here, and DoOffsetTreeButtonIndex can shift them. Returns false when page is out of
        /// range, which includes an empty list.
        /// </summary>
        public bool InsertTextSlide(int page, string text)
        {
            if (page < 0) return false;
            if (page >= SlideList.Count) return false;
            if (SlideList.Count == 0) return false;
            CSlideElement e = CopySlide((CSlideElement)SlideList[page]);
            e.type = CSlideElement.TYPE.TYPE_TEXT;
            e.text = text.Trim();
            SlideList.Insert(page + 1, e);
            return true;
        }

        /// <summary>
        /// Maps an effect keyword to its CEffect.EFFECT value, which callers use as a bit position;
        /// an unknown name gives -1. Matching is exact, so names must already be lower-case, as
        /// exp1 is. Note that 'rand' maps to RRAND.
        /// </summary>
        private int GetEffectBit(string arg1)
        {
            int effectIdx = -1;
            if (arg1 == "slide")
            {
                effectIdx = (int)CEffect.EFFECT.SLIDE;
            }
            else if (arg1 == "trans")
            {
                effectIdx = (int)CEffect.EFFECT.TRANS;
            }
            else if (arg1 == "spin")
            {
                effectIdx = (int)CEffect.EFFECT.SPIN;
            }
            else if (arg1 == "smoke")
            {
                effectIdx = (int)CEffect.EFFECT.SMOKE;
            }
            else if (arg1 == "point2")
            {
                effectIdx = (int)CEffect.EFFECT.POINT2;
            }
            else if (arg1 == "point")
            {
                effectIdx = (int)CEffect.EFFECT.POINT;
            }
            else if (arg1 == "fade")
            {
                effectIdx = (int)CEffect.EFFECT.FADE;
            }
            else if (arg1 == "away")
            {
                effectIdx = (int)CEffect.EFFECT.AWAY;
            }
            else if (arg1 == "rand")
            {
                effectIdx = (int)CEffect.EFFECT.RRAND;
            }
            else if (arg1 == "blur")
            {
                effectIdx = (int)CEffect.EFFECT.BLUR;
            }
            else if (arg1 == "revcam")
            {
                effectIdx = (int)CEffect.EFFECT.REVERSECAMERA;
            }
            else if (arg1 == "pancam")
            {
                effectIdx = (int)CEffect.EFFECT.PAN_CAMERA;
            }
            else if (arg1 == "spincam")
            {
                effectIdx = (int)CEffect.EFFECT.SPINCAMERA;
            }
            else if (arg1 == "slow")
            {
                effectIdx = (int)CEffect.EFFECT.SLOW;
            }
            else if (arg1 == "dissolve")
            {
                effectIdx = (int)CEffect.EFFECT.DISSOLVE;
            }
            else if (arg1 == "shadow")
            {
                effectIdx = (int)CEffect.EFFECT.SHADOW;
            }
            else if (arg1 == "trick1")
            {
                effectIdx = (int)CEffect.EFFECT.TRICK1;
            }
            else if (arg1 == "swingcam")
            {
                effectIdx = (int)CEffect.EFFECT.SWINGCAMERA;
            }
            else if (arg1 == "cutswingcam")
            {
                effectIdx = (int)CEffect.EFFECT.CUTSWINGCAMERA;
            }
            else if (arg1 == "dollyupcam")
            {
                effectIdx = (int)CEffect.EFFECT.DOLLYUPCAMERA;
            }
            else if (arg1 == "randomwords")
            {
                effectIdx = (int)CEffect.EFFECT.RANDOMWORDS;
            }
            else if (arg1 == "blast")
            {
                effectIdx = (int)CEffect.EFFECT.BLAST;
            }
            else if (arg1 == "backlight")
            {
                effectIdx = (int)CEffect.EFFECT.BACKLIGHT;
            }
            return effectIdx;
        }


        /// <summary>
        /// Returns the value of one hex digit in either case. Any other character counts as 0, so
        /// '#GG0000' reads as black.
        /// </summary>
        private static int hex2dec(char h)
        {
            if ((h >= '0') && (h <= '9'))
            {
                return h - '0';
            }
            else if ((h >= 'A') && (h <= 'F'))
            {
                return h - 'A' + 10;
            }
            else if ((h >= 'a') && (h <= 'f'))
            {
                return h - 'a' + 10;
            }
            return 0;
        }

        /// <summary>
        /// Exact lower-case match. Any other text, including an empty string, gives ALIGN_CENTER.
        /// </summary>
        public FXPresentation.CSlideElement.ALIGN align2align(string text)
        {
            if (text == "left")
            {
                return CSlideElement.ALIGN.ALIGN_LEFT;
            }
            else if (text == "center")
            {
                return CSlideElement.ALIGN.ALIGN_CENTER;
            }
            else if (text == "right")
            {
                return CSlideElement.ALIGN.ALIGN_RIGHT;
            }
            else if (text == "top-left")
            {
                return CSlideElement.ALIGN.ALIGN_TOPLEFT;
            }
            else if (text == "top-center")
            {
                return CSlideElement.ALIGN.ALIGN_TOPCENTER;
            }
            else if (text == "top-right")
            {
                return CSlideElement.ALIGN.ALIGN_TOPRIGHT;
            }
            else if (text == "bottom-left")
            {
                return CSlideElement.ALIGN.ALIGN_BOTTOMLEFT;
            }
            else if (text == "bottom-center")
            {
                return CSlideElement.ALIGN.ALIGN_BOTTOMCENTER;
            }
            else if (text == "bottom-right")
            {
                return CSlideElement.ALIGN.ALIGN_BOTTOMRIGHT;
            }
            else if (text == "screen-center")
            {
                return CSlideElement.ALIGN.ALIGN_SCREENCENTER;
            }

            return CSlideElement.ALIGN.ALIGN_CENTER;
        }

        // on/off
        public bool onoroff(string text)
        {
            // Only 'off' gives false; 'on', an empty string and any other word all give true.
            if (text == "on")
            {
                return true;
            }
            else if (text == "off")
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Accepts '#rrggbb', or '#rrggbbaa' with alpha last: '#FF8000' gives r 255, g 128, b 0,
        /// and '#FF800080' adds alpha 128. A '#' value of any other length gives Gray. Text without
        /// '#' goes to Color.FromName, and an unknown name there yields a colour whose ARGB value
        /// is 0.
        /// </summary>
        public static Color color2color(string text)
        {
            Color retColor;

            if (text.StartsWith("#"))
            {
                if (text.Length == 7)
                {
                    int r = hex2dec(text[1]) * 16 + hex2dec(text[2]);
                    int g = hex2dec(text[3]) * 16 + hex2dec(text[4]);
                    int b = hex2dec(text[5]) * 16 + hex2dec(text[6]);
                    retColor = Color.FromArgb(r, g, b);
                    return retColor;
                }
                else if (text.Length == 9)
                {
                    // Alpha
                    int r = hex2dec(text[1]) * 16 + hex2dec(text[2]);
                    int g = hex2dec(text[3]) * 16 + hex2dec(text[4]);
                    int b = hex2dec(text[5]) * 16 + hex2dec(text[6]);
                    int a = hex2dec(text[7]) * 16 + hex2dec(text[8]);
                    retColor = Color.FromArgb(a, r, g, b);
                    return retColor;
                }
                else
                {
                    return Color.Gray;
                }

            }
            else
            {
                return Color.FromName(text);
            }
        }

        public bool IsExistHideNavigationBarCommand()
        {
            // True only when the last .navigationbar in the loaded script said 'off'.
            return bIsExistHideNavigationBar;
        }

        public int GetMaxPage()
        {
            // Returns 0 before any DoLoad, so callers can ask for the page count safely at that
            // point.
            if (SlideList == null) return 0;
            return SlideList.Count;
        }

        public bool GetText(int page, ref string text)
        {
            // On an out-of-range page the method returns false and leaves text unchanged.
            if (page < 0 || page >= SlideList.Count)
                return false;

            CSlideElement e = (CSlideElement)SlideList[page];
            text = e.text;

            return true;
        }

        public bool GetSlideElement(int page, ref CSlideElement e)
        {
            if (page < 0 || page >= SlideList.Count)
                return false;

            CSlideElement tmp = (CSlideElement)SlideList[page];
            // Hands out the stored object itself, not a copy, so changes made by the caller alter
            // the slide in the list.
            e = tmp;
            return true;
        }

        public int GetSlideEffect(int page)
        {
            // Returns 0 both for a slide with no effects and for an out-of-range page.
            if (page < 0 || page >= SlideList.Count)
                return 0;

            CSlideElement e = (CSlideElement)SlideList[page];
            return e.effect;
        }

        public int GetMirrorWait()
        {
            // The value of .mirrorwait, or 4 when no load has set it.
            return skipCounter;
        }

        public int GetTimekeeperMinutes()
        {
            return timekeeperMinutes;
        }

        /// <summary>
        /// Adds offset to parentIndex and to every childrenIndex entry of each tree slide from
        /// start to the end. Slides with depth -1, or with a treeMode whose numeric value is 0, are
        /// skipped. Every such link is shifted, even one that points before start. Example: offset
        /// 1 turns childrenIndex [5, 6] into [6, 7] and parentIndex 4 into 5.
        /// </summary>
        public void DoOffsetTreeButtonIndex(int start, int offset)
        {
            if (SlideList == null) return;

            for (int i = start; i < SlideList.Count; i++)
            {
                CSlideElement e = (CSlideElement)SlideList[i];
                if (e.treeDepth != -1 && (int)e.treeMode != 0)
                {
                    e.parentIndex += offset;
                    if (e.childrenIndex != null)
                    {
                        for (int j = 0; j < e.childrenIndex.Count; j++)
                        {
                            int idx = (int)e.childrenIndex[j];
                            e.childrenIndex[j] = idx + offset;
                        }
                    }
                }
            }

        }
    }
}
