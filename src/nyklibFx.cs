/*
 * Colour helpers for System.Windows.Media.Color that work channel by channel in double precision.
 * ColorMag scales red, green and blue by a factor and keeps alpha unchanged. ColorLerp blends two
 * colours linearly, alpha included. Both clamp each result to 0–255 before casting to byte.
 */
using System.Windows.Media;
namespace FXPresentation
{
	    //  FX用に拡張
    class taldeviaLibFx{
        /*-------------------------------------------------------------------
            カラー倍率
        --------------------------------------------------------------------*/
        static public Color ColorMag(Color col , double mag){
            double r = col.R;
            double g = col.G;
            double b = col.B;

            // A factor above 1 brightens and can overflow: with mag 1.5, R=200 gives 300, which
            // the check below clamps to 255. A negative factor gives values below 0, which clamp
            // to 0.
            r *= mag;
            g *= mag;
            b *= mag;

            Color ret = new Color();
            byte cr,cg,cb;

            // In range values are truncated by the byte cast, so 127.9 becomes 127.
            if(r>255)cr=255;
            else if(r<0)cr=0;
            else cr=(byte)r;

            if(g>255)cg=255;
            else if(g<0)cg=0;
            else cg=(byte)g;

            if(b>255)cb=255;
            else if(b<0)cb=0;
            else cb=(byte)b;

            ret.R=cr;
            ret.G=cg;
            ret.B=cb;
            // Alpha is copied unscaled, so only colour brightness changes.
            ret.A=col.A;
            return ret;
        }
            
        /*-------------------------------------------------------------------
            カラー補完
        --------------------------------------------------------------------*/
        static public Color ColorLerp(Color col1, Color col2, double v){
            Color ret = new Color();
            // With v from 0 to 1 each channel moves from col1 to col2; for example R 100 to 200 at
            // v=0.25 gives 125. A v outside 0 to 1 extrapolates, and the clamps below keep the
            // result within byte range.
            double r = col1.R+(col2.R-col1.R)*v;
            double g = col1.G+(col2.G-col1.G)*v;
            double b = col1.B+(col2.B-col1.B)*v;
            double a = col1.A+(col2.A-col1.A)*v;

            byte cr,cg,cb,ca;

            if(r>255)cr=255;
            else if(r<0)cr=0;
            else cr=(byte)r;

            if(g>255)cg=255;
            else if(g<0)cg=0;
            else cg=(byte)g;

            if(b>255)cb=255;
            else if(b<0)cb=0;
            else cb=(byte)b;

            if(a>255)ca=255;
            else if(a<0)ca=0;
            else ca=(byte)a;

            ret.R=cr;
            ret.G=cg;
            ret.B=cb;
            ret.A=ca;

            return ret;
        }
    }
}
