/*
 * Each method returns a copy of a color with one channel replaced. Color is a struct, so the
 * original stays unchanged and the result must be assigned back, as in c = c.SetA(0.5f).
 */
using UnityEngine;

namespace Extensions
{
    public static class ColorExtensions
    {
        public static Color SetR(this Color color, float r)
        {
            return new Color(r, color.g, color.b, color.a);
        }
        
        public static Color SetG(this Color color, float g)
        {
            return new Color(color.r, g, color.b, color.a);
        }
        
        public static Color SetB(this Color color, float b)
        {
            return new Color(color.r, color.g, b, color.a);
        }
        
        public static Color SetA(this Color color, float a)
        {
            return new Color(color.r, color.g, color.b, a);
        }
    }
}
