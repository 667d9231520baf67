/*
 * Converts fill data between objects and text. Loading parses Filling JSON into a map from fill id
 * to FillType. Saving turns a MapBuilder's fill map back into a Filling. Colors and gradients use
 * a plain text form: commas between channels, "-" before a key's time, "+" after each key, and ";"
 * between color keys and alpha keys.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Collections.Generic;
using ArtColoringBook.Coloring;
using ArtColoringBook.Model;

namespace ArtColoringBook.Utils
{
    public class CFillUtils : MonoBehaviour
    {
        public static Dictionary<int, FillType> ReadFilling(string text)
        {
            Filling filling = null;
            // Malformed JSON is logged, not thrown, and gives an empty dictionary.
            try
            {
                filling = JsonUtility.FromJson<Filling>(text);
            }
            catch (Exception e)
            {
                Debug.Log("Courier: Exception " + e);
                Debug.Log("Courier: Exception on reading json " + text);
            }

            Dictionary<int, FillType> dicFilling = new Dictionary<int,FillType>();
            if (filling != null)
            {
                foreach (Filling.Fill fill in filling.fills)
                {
                    // Dictionary.Add throws on a repeated id, and that is outside the try. The
                    // fill's type field is not read here; FillType is rebuilt from the color text
                    // only.
                    dicFilling.Add(fill.id, new FillType(fill.color));
                }
            }

            return dicFilling;
        }

        public static string EncodeColor(Color clr)
        {
            // E.g. Color(1, 0.5, 0, 1) becomes "1,0.5,0,1".
            return string.Empty + clr.r + "," + clr.g + "," + clr.b + "," + clr.a;
        }
        public static Color DecodeColor(string clr)
        {
            string[] channels = clr.Split(new char[]{','});
            // Fewer than four parts give transparent black. Parts after the fourth are ignored.
            if (channels.Length < 4) return new Color(0f, 0f, 0f, 0f);
            return new Color(float.Parse(channels[0]), float.Parse(channels[1]), float.Parse(channels[2]), float.Parse(channels[3]));
        }

        /// <summary>
        /// E.g. red at time 0 and blue at time 1, both fully opaque, give
        /// "1,0,0,1-0+0,0,1,1-1+;1-0+1-1+". Each key ends in "+", so splitting leaves an empty last
        /// piece.
        /// </summary>
        public static string EncodeGradient(Gradient gradient)
        {
            string text = string.Empty;
            for (int a = 0; a < gradient.colorKeys.Length; a++)
            {
                text += string.Empty + EncodeColor(gradient.colorKeys[a].color) + "-" + gradient.colorKeys[a].time + "+";
            }
            text += ";";

            for (int a = 0; a < gradient.alphaKeys.Length; a++)
            {
                text += string.Empty + gradient.alphaKeys[a].alpha + "-" + gradient.alphaKeys[a].time + "+";
            }
            return text;
        }
        public static Gradient DecodeGradient(string grd)
        {
            string[] values = grd.Split(new char[]{';'});
            // Text without a ";" gives null, not an empty gradient.
            if (values.Length < 2) return null;
            List<GradientColorKey> colorKeys = new List<GradientColorKey>();
            string[] colors = values[0].Split(new char[]{'+'});
            for (int a = 0; a < colors.Length; a++)
            {
                string[] vals = colors[a].Split(new char[]{'-'});
                // Pieces without a "-", such as the empty one after the trailing "+", are skipped.
                if (vals.Length < 2) continue;
                colorKeys.Add(new GradientColorKey(DecodeColor(vals[0]), float.Parse(vals[1])));
            }

            List<GradientAlphaKey> alphaKeys = new List<GradientAlphaKey>();
            string[] alphas = values[1].Split(new char[]{'+'});
            for (int a = 0; a < alphas.Length; a++)
            {
                string[] vals = alphas[a].Split(new char[]{'-'});
                if (vals.Length < 2) continue;
                alphaKeys.Add(new GradientAlphaKey(float.Parse(vals[0]), float.Parse(vals[1])));
            }

            Gradient gradient = new Gradient();
            gradient.SetKeys(colorKeys.ToArray(), alphaKeys.ToArray());
            return gradient;
        }

        /// <summary>
        /// Each map entry keeps its id, its type as an int and its color as FillType's text
        /// description.
        /// </summary>
        public static Filling ExtractFilling(MapBuilder map)
        {
            Filling filling = new Filling();
            List<Filling.Fill> fillings = new List<Filling.Fill>();
            Dictionary<int, FillType> dicFilling = map.GetFilling();
            foreach (KeyValuePair<int, FillType> fill in dicFilling)
            {
                Filling.Fill item  = new Filling.Fill();
                item.id            = fill.Key;
                item.type          = (int)fill.Value.Type;
                item.color         = fill.Value.GetTextDescription();
                fillings.Add(item);
            }
            filling.fills          = fillings.ToArray();
            return filling;
        }
    }
}
