/*
 * Turns bracketed, comma-separated text, such as the printed form of Unity's Vector2, Vector3,
 * Vector4, Color and Rect, back into those values. Each method cuts off the outer characters,
 * splits on commas and parses each piece with the invariant culture. Spaces after commas are
 * accepted because float.Parse allows surrounding white space. Components past the needed count
 * are ignored, too few raise IndexOutOfRangeException, and a piece that isn't a number raises
 * FormatException.
 */
using System.Globalization;
using UnityEngine;

namespace Summoner
{
    public class UnityStrcutParse
    {
        /// <summary>
        /// 例: (0,1)
        /// </summary>
        /// <param name="v2string"></param>
        /// <returns></returns>
        public static Vector2 Vector2Parse(string v2string)
        {
            // Drops the first and last characters (the brackets) and splits on commas. Numbers are
            // read with a dot, as Unity writes them, whatever the device's culture.
            string[] components = v2string.Substring(1, v2string.Length - 2).Split(',');
            float x = float.Parse(components[0], CultureInfo.InvariantCulture);
            float y = float.Parse(components[1], CultureInfo.InvariantCulture);

            return new Vector2(x, y);
        }

        /// <summary>
        /// 例: (0,0,0)
        /// </summary>
        /// <param name="v3string"></param>
        /// <returns></returns>
        public static Vector3 Vector3Parse(string v3string)
        {
            // E.g. "(1.5, 2, -3)" splits into "1.5", " 2" and " -3", giving (1.5, 2, -3).
            string[] components = v3string.Substring(1, v3string.Length - 2).Split(',');
            float x = float.Parse(components[0], CultureInfo.InvariantCulture);
            float y = float.Parse(components[1], CultureInfo.InvariantCulture);
            float z = float.Parse(components[2], CultureInfo.InvariantCulture);

            return new Vector3(x, y, z);
        }

        /// <summary>
        /// 例: (0,0,0,0)
        /// </summary>
        /// <param name="v4string"></param>
        /// <returns></returns>
        public static Vector4 Vector4Parse(string v4string)
        {
            string[] components = v4string.Substring(1, v4string.Length - 2).Split(',');
            float x = float.Parse(components[0], CultureInfo.InvariantCulture);
            float y = float.Parse(components[1], CultureInfo.InvariantCulture);
            float z = float.Parse(components[2], CultureInfo.InvariantCulture);
            float w = float.Parse(components[3], CultureInfo.InvariantCulture);

            return new Vector4(x, y, z, w);
        }

        /// <summary>
        /// 例: RGBA(0.0,1.0,0.0,1.0)
        /// </summary>
        /// <param name="colorstring"></param>
        /// <returns></returns>
        public static Color ColorParse(string colorstring)
        {
            // Anything before the first "(" is skipped and the last character dropped:
            // "RGBA(0.0,1.0,0.0,1.0)" has length 21 with "(" at index 4, so the 15 characters from
            // index 5 are kept. With no "(", IndexOf gives -1 and only the last character is
            // removed.
            int startIndex = colorstring.IndexOf("(");
            string[] components = colorstring.Substring(startIndex + 1, colorstring.Length - startIndex - 2).Split(',');
            float r = float.Parse(components[0], CultureInfo.InvariantCulture);
            float g = float.Parse(components[1], CultureInfo.InvariantCulture);
            float b = float.Parse(components[2], CultureInfo.InvariantCulture);
            float a = float.Parse(components[3], CultureInfo.InvariantCulture);

            return new Color(r, g, b, a);
        }

        /// <summary>
        /// 例: (x:0,y:0,width:0,height:0)
        /// </summary>
        /// <param name="rectstring"></param>
        /// <returns></returns>
        public static Rect RectParse(string rectstring)
        {
            string[] components = rectstring.Substring(1, rectstring.Length - 2).Split(',');
            // Each piece keeps only the text after its colon; labels aren't checked, so values are
            // taken by position in x, y, width, height order.
            float x = float.Parse(components[0].Split(':')[1], CultureInfo.InvariantCulture);
            float y = float.Parse(components[1].Split(':')[1], CultureInfo.InvariantCulture);
            float width = float.Parse(components[2].Split(':')[1], CultureInfo.InvariantCulture);
            float height = float.Parse(components[3].Split(':')[1], CultureInfo.InvariantCulture);

            return new Rect(x, y, width, height);
        }
    }
}
