/*
 * Holds every setting of one slide element as public fields, with integer effect codes and enums
 * for the content kind, alignment, tree position, mesh rotation, video repeat and camera mode. The
 * class has no logic beyond its constructor, which gives each field a starting value: empty
 * strings for file names and text, white or fixed colours for drawing, -1 for tree links and a new
 * empty list for graf. Any code that reads an element before filling it in therefore sees these
 * defaults rather than nulls, except childrenIndex.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;

namespace FXPresentation
{
	/// <summary>
	/// One instance describes one element; fields are written and read directly, with no validation
	/// of ranges or combinations.
	/// </summary>
	public class CSlideElement
	{
        //  エフェクト
        public const int EFF_SLIDE = 0; //  スライド
        public const int EFF_TRANS = 1; //  叩きつける
        public const int EFF_ROT = 2;   //  回転カメラ
        public const int EFF_SPARK = 3; //  火花
        public const int EFF_SMOKE = 4; //  けむり
        public const int EFF_POINT = 5; //  ひかるてん
        public const int EFF_FADE = 6;  //  ふぇーど
        public const int EFF_AWAY = 7;  //  とおざかる
        public const int EFF_RAND = 8;  //  ぺーじがすっとぶ
        public const int EFF_BLUR = 9;  //  ブラー移動
        public const int EFF_REVCAM = 10;//  カメラにてんめつ
        public const int EFF_PANCAM = 11;//  パンカメラ
        public const int EFF_SPINCAM = 12;//  スピンカメラ
        public const int EFF_SLOW = 13; // スローかめら
        public const int EFF_DISSOLVE = 14; // ディゾルブ
        public const int EFF_SHADOW = 15;   // かげ
        public const int EFF_TRICK1 = 16;   // とりっく１
        public const int EFF_SWINGCAM = 17; //  ゆすりかめら
        public const int EFF_DOLLYUPCAM = 18;       // だんだん近づいてくる
        public const int EFF_CUTSWINGCAM = 19;      // スイッチングしてくれるかめら
        public const int EFF_RANDOMWORDS = 20;      // 文字がランダムにでてくる
        public const int EFF_BLAST = 21;            // 吹き飛ばす
        public const int EFF_BACKLIGHT = 22;        // 背景から丸く登場
        /// <summary>
        /// color defaults to White and color2 to Wheat in the constructor.
        /// </summary>
        public Color color,color2;

        public Color bgcolor, bgcolor2;
        public Color bgImageColor, bgImageColor2;
        /// <summary>
        /// Defaults to 100; no unit or range is checked here.
        /// </summary>
        public int bgImageColorSpeed;

        public string fontName;
        public bool fontBold;

        public string text;

        /// <summary>
        /// Kind of content shown; the constructor starts every element as TYPE_NONE until a type is
        /// assigned.
        /// </summary>
        public enum TYPE { TYPE_NONE, TYPE_TEXT, TYPE_IMAGE, TYPE_VIDEO,TYPE_VIDEO_USETEXTURE,TYPE_GOTO ,TYPE_MESH,TYPE_WEB,TYPE_LOAD};
        public TYPE type;
        public int waitTime;
        /// <summary>
        /// Stores one of the EFF_ constants above (0 to 22, consecutive); nothing restricts it to
        /// that range, and the default is EFF_TRANS (1).
        /// </summary>
        public int effect;
        public string label;

        public int line;

        public Color pencolor;
        public int penSize;

        /// <summary>
        /// Created as a new empty ArrayList per instance in the constructor, so elements never
        /// share one list.
        /// </summary>
        public ArrayList graf;

        public enum BGMODE { TILE, STRETCH, NORMAL };
        public BGMODE bgMode;

        public float pageWidth;

        public string bgImageFile;

        public string headerText;
        public int headerSize;
        public string headerFont;
        /// <summary>
        /// ALIGN_NONE is the first member, so an unset ALIGN is ALIGN_NONE, but the constructor
        /// sets headerAlign and footerAlign to ALIGN_CENTER.
        /// </summary>
        public enum ALIGN { ALIGN_NONE,ALIGN_LEFT, ALIGN_CENTER, ALIGN_RIGHT, ALIGN_TOPLEFT, ALIGN_TOPCENTER, ALIGN_TOPRIGHT, ALIGN_BOTTOMLEFT, ALIGN_BOTTOMCENTER, ALIGN_BOTTOMRIGHT,ALIGN_SCREENCENTER };
        public ALIGN headerAlign;
        public Color headerColor, headerBgColor;

        public string footerImageFile; 
        public ALIGN footerAlign;

        public string fontTextureName;

        public enum MAPPINGMODE{ NORMAL,SPHERE };
        public MAPPINGMODE mappingMode;

        public Color montaBlockColor;
        public Color montaColor;
        public enum TREEMODE { NONE,STARTTREE, TREE, ENDTREE };
        public TREEMODE treeMode;
        /// <summary>
        /// parentIndex and treeDepth start at -1, alongside treeMode NONE, to mark an element that
        /// is not placed in a tree.
        /// </summary>
        public int parentIndex;
        /// <summary>
        /// Unlike graf, this list starts as null rather than empty, so readers must check for null
        /// before iterating.
        /// </summary>
        public ArrayList childrenIndex;
        public int treeDepth;
        public Color buttonColor;
        public Color visitedButtonColor;
        public Boolean bVisited;

        public string meshName;
        public string subMeshName;
        public enum MeshRotMode { NONE ,X,Y , Z };
        public MeshRotMode meshRotMode;
        public float meshRotSpeed;
        public string wavFileName;

        // BGM : 関連
        public string bgmFileName;
        public Boolean bgmRepeat;       // 繰り返し

        // ビデオ関連
        public enum VideoRepeatModes { OFF,REPEAT,CONTINUE };       // OFF : 何もなし , REPEAT : 繰り返す , CONTINUE : ハンドル以外のスライドが開かれたとき続行する.

        public VideoRepeatModes videoRepeatMode;

        // カメラ関係
        public enum CameraModes { LINEAR,SPLINE};
        public CameraModes cameraMode;
        /// <summary>
        /// Both camera factors default to 1.0, with cameraMode SPLINE.
        /// </summary>
        public float cameraMagCamPos;
        public float cameraMagLookAtPos;


        // For Main Text: 表示速度
        public float textSpeed;
        // SubText がブリンクするか？ 0なら通常, 100なら高速, -100なら低速
        public int subtextblink;

        // Voice-Text付きアニメーション用
        public float offsety;  // ストローク分のずれ
        
        public enum TextAligns { LEFT,CENTER,RIGHT};
        public TextAligns textAlign;
        public float textHeight;
        public bool bilinearFilter;

        public string note;

        public float cameraTx;
        public float cameraTy;
        public float cameraTz;

        public bool isTimeKeeperStart;

        /// <summary>
        /// Sets a default for every field declared above, so a freshly built element is usable
        /// without further setup.
        /// </summary>
        public CSlideElement()
		{
            isTimeKeeperStart = false;

            cameraTx = cameraTy = cameraTz = 0;
            note = "";

            bilinearFilter = true;

            textHeight = 1.2f;
            textAlign = TextAligns.LEFT;

            offsety = 0.1f;
            subtextblink = 0;


            videoRepeatMode = VideoRepeatModes.OFF;
            // ビデオ関連

            wavFileName = "";

            bgmFileName = "";
            bgmRepeat = false;

            bVisited = false;

            treeMode = TREEMODE.NONE;
            // Left null on purpose; no list is allocated until children are recorded.
            childrenIndex = null;
            parentIndex = -1;
            treeDepth = -1;

            fontBold = false;

            fontTextureName = "";
            bgImageColor = Color.White;
            bgImageColor2 = Color.White;
            bgImageColorSpeed = 100;

			pencolor = Color.Red;
			penSize = 8;

            color = Color.White;
            color2 = Color.Wheat;
            bgcolor = Color.Black;
            // Second background colour is RGB (0, 0, 30), while the first is Black.
            bgcolor2 = Color.FromArgb(0, 0, 30);
            buttonColor = Color.Green;
            // Visited buttons default to RGB (0, 128, 128); unvisited ones use Green.
            visitedButtonColor = Color.FromArgb(0,128,128);
            fontName = "MSUIゴシック";

			text = "";

			type = TYPE.TYPE_NONE;
			waitTime = 0;
			label = "";

            line = 0;

            // Fresh list per element, matching the per-instance rule on the field.
            graf = new ArrayList();

			bgImageFile = "";

			headerText = "";
            headerFont = "MSUIゴシック";
			headerSize = 16;
			headerAlign = ALIGN.ALIGN_CENTER;
			headerColor = Color.White;
			headerBgColor = Color.Blue;

			footerImageFile = "";
			footerAlign = ALIGN.ALIGN_CENTER;

            /* 0.4 から継続 */
            montaBlockColor = Color.Yellow;
            montaColor = Color.Red;

            /* 0.4新版 にて追加 */
            bgMode = BGMODE.NORMAL;
            // EFF_TRANS (1) is the default effect for a new element.
            effect = EFF_TRANS;
            mappingMode = MAPPINGMODE.NORMAL;
                  

            meshName = "";
            subMeshName = "";
            meshRotMode = MeshRotMode.NONE;
            meshRotSpeed = 0.0f;
            pageWidth = 8.0f;

            cameraMode = CameraModes.SPLINE;
            cameraMagCamPos = 1.0f;
            cameraMagLookAtPos = 1.0f;

            textSpeed = 1;

        }
	}
}
