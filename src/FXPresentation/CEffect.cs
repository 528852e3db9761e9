/*
 * Gives each effect bit number from CSlideElement a name of its own. Each member has the same
 * value as its constant, so a member cast to int can serve as a shift count on an effect mask, as
 * in 1 << EFF_FADE.
 */
namespace FXPresentation
{
    class CEffect
    {
        //  エフェクトのビット番号 (CSlideElement.EFF_* と同じ)
        public enum EFFECT
        {
            SLIDE = CSlideElement.EFF_SLIDE,
            TRANS = CSlideElement.EFF_TRANS,
            SPIN = CSlideElement.EFF_ROT,
            /// <summary>
            /// Some names differ from their constants: SPIN is EFF_ROT, POINT2 is EFF_SPARK and
            /// RRAND is EFF_RAND. Match bits by the constant on the right, not by the name.
            /// </summary>
            POINT2 = CSlideElement.EFF_SPARK,
            SMOKE = CSlideElement.EFF_SMOKE,
            POINT = CSlideElement.EFF_POINT,
            FADE = CSlideElement.EFF_FADE,
            AWAY = CSlideElement.EFF_AWAY,
            RRAND = CSlideElement.EFF_RAND,
            BLUR = CSlideElement.EFF_BLUR,
            REVERSECAMERA = CSlideElement.EFF_REVCAM,
            PAN_CAMERA = CSlideElement.EFF_PANCAM,
            SPINCAMERA = CSlideElement.EFF_SPINCAM,
            SLOW = CSlideElement.EFF_SLOW,
            DISSOLVE = CSlideElement.EFF_DISSOLVE,
            SHADOW = CSlideElement.EFF_SHADOW,
            TRICK1 = CSlideElement.EFF_TRICK1,
            SWINGCAMERA = CSlideElement.EFF_SWINGCAM,
            DOLLYUPCAMERA = CSlideElement.EFF_DOLLYUPCAM,
            CUTSWINGCAMERA = CSlideElement.EFF_CUTSWINGCAM,
            RANDOMWORDS = CSlideElement.EFF_RANDOMWORDS,
            BLAST = CSlideElement.EFF_BLAST,
            BACKLIGHT = CSlideElement.EFF_BACKLIGHT,
        }
    }
}
