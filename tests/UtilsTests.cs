/*
 * Checks colour and filter helpers by direct calls with no engine boot: colour remapping, the text
 * form of colours and gradients, and kernel blurs. Each expected value is worked out by hand from
 * the inputs.
 */
using System.Globalization;
using ArtColoringBook.Utils;
using UnityEngine;
using Xunit;

namespace ArtColoringBook.Tests
{
    public class UtilsTests
    {
        private static readonly Color Red = new Color(1f, 0f, 0f);

        [Fact]
        public void ChangeGrey_MapsEachChannelIntoReferenceRedToOne()
        {
            // The result fits ref + 0.5 · (1 − ref) per channel, with 0.5 from the second colour:
            // red 0.2 + 0.5 · 0.8 = 0.6, green 0 + 0.5 = 0.5, blue stays 1.
            Color result = ColorTools.ChangeGrey(new Color(0.2f, 0f, 1f), new Color(0.5f, 0.9f, 0.1f));

            TestKit.SameColor(new Color(0.6f, 0.5f, 1f, 1f), result);
        }

        [Fact]
        public void ChangeHue_KeepsTheLumaAndTakesTheReferenceChroma_Unclamped()
        {
            // Luma of (0.2, 0.4, 0.6) is 0.363; red has U -0.147, V 0.615.
            Color result = ColorTools.ChangeHue(new Color(0.2f, 0.4f, 0.6f), Red);

            // With the BT.601 weights, R = 0.363 + 1.14 · 0.615 = 1.0641 and B = 0.363 + 2.032 ·
            // (−0.147) = 0.0643; R above 1 shows there is no clamping.
            TestKit.SameColor(new Color(1.0641f, 0.06375f, 0.0643f, 1f), result);
        }

        [Theory]
        [InlineData(0.95f, 1f, 0f, 0f)]
        [InlineData(0.5f, 1.2011f, 0.20075f, 0.2013f)]
        public void ChangeBlackAndWhite_KeepsBrightReferences_ElseUsesTheIntensityAsLuma(float intensity, float r, float g, float b)
        {
            // At 0.95 red comes back unchanged; at 0.5 the intensity is the luma, so R = 0.5 +
            // 1.14 · 0.615 = 1.2011.
            TestKit.SameColor(new Color(r, g, b, 1f), ColorTools.ChangeBlackAndWhite(Red, intensity));
        }

        [Fact]
        public void Colour_EncodesAsCommaSeparatedChannels_AndDecodesBack()
        {
            // The invariant culture makes the decimal point '.', which cannot clash with the comma
            // between channels.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Color color = new Color(0.25f, 0.5f, 0.75f, 1f);

            string text = CFillUtils.EncodeColor(color);

            Assert.Equal("0.25,0.5,0.75,1", text);
            TestKit.SameColor(color, CFillUtils.DecodeColor(text), 0f);
            // A text with only three channels decodes to Color.clear.
            TestKit.SameColor(Color.clear, CFillUtils.DecodeColor("1,1,1"), 0f);
        }

        [Fact]
        public void Gradient_EncodesColourAndAlphaKeys_AndDecodesBack()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Gradient gradient = new Gradient();
            gradient.SetKeys(new[] { new GradientColorKey(Red, 0f), new GradientColorKey(new Color(0f, 0f, 1f), 1f) },
                new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(0.5f, 1f) });

            string text = CFillUtils.EncodeGradient(gradient);
            Gradient decoded = CFillUtils.DecodeGradient(text);

            // Each key is written as channels-time+; the colour keys come first, then ';', then
            // the alpha keys as alpha-time+.
            Assert.Equal("1,0,0,1-0+0,0,1,1-1+;1-0+0.5-1+", text);
            Assert.Equal(2, decoded.colorKeys.Length);
            Assert.Equal(2, decoded.alphaKeys.Length);
            // Halfway between red and blue is (0.5, 0, 0.5), and alpha halfway from 1 to 0.5 is
            // 0.75.
            TestKit.SameColor(new Color(0.5f, 0f, 0.5f, 0.75f), decoded.Evaluate(0.5f));
            // A text with no ';' and alpha part decodes to null.
            Assert.Null(CFillUtils.DecodeGradient("1,0,0,1-0+"));
        }

        [Fact]
        public void LFFilter_WeighsNeighboursByTheKernel_MirroringPastTheEdge()
        {
            LFFilter filter = new LFFilter();
            float[][] impulse = { new float[3], new[] { 0f, 1f, 0f }, new float[3] };

            float[][] result = filter.ApplyMask(impulse, filter.LF20);

            // LF20 sums to 64; an edge pixel sees the centre twice (6 + 6), a corner four times.
            Assert.Equal(36f / 64f, result[1][1], 5);
            Assert.Equal(12f / 64f, result[0][1], 5);
            Assert.Equal(4f / 64f, result[0][0], 5);
            Assert.Equal(4f / 64f, result[2][2], 5);
            // The input is left unchanged, so ApplyMask writes its result into new arrays.
            Assert.Equal(1f, impulse[1][1]);
        }

        [Fact]
        public void LFFilter_ZeroSumKernel_GivesTheRawSum()
        {
            LFFilter filter = new LFFilter();
            // The weights sum to zero, so there is no division, and the result is the raw weighted
            // sum.
            LFFilter.Mask difference = new LFFilter.Mask(new[] { new[] { 1f, -1f } });

            float[][] result = filter.ApplyMask(new[] { new[] { 1f, 3f, 7f } }, difference);

            // Next minus current; past the end, index 3 mirrors to index 1.
            Assert.Equal(new[] { 2f, 4f, -4f }, result[0]);
        }

        [Fact]
        public void ImageFilter_BlursTheMaskOfOneZone_IndexedXPlusYTimesWidth()
        {
            // 3x2 image, only (1,0) is zone 7.
            ImageFilter filter = new ImageFilter(new[] { 5, 7, 5, 5, 5, 5 }, 3, 2, 7);

            filter.Do();

            Assert.True(filter.IsReady());
            // With the LF20 weights above, mirroring at a 2-row height maps rows −1 and 2 back
            // onto rows 1 and 0. So (1,1) sees the centre twice (12), and (0,1) sees it at all
            // four diagonals (4).
            float[] expected = { 12f / 64f, 36f / 64f, 12f / 64f, 4f / 64f, 12f / 64f, 4f / 64f };
            float[] result = filter.GetResult();
            for (int i = 0; i < expected.Length; i++)
            {
                Assert.Equal(expected[i], result[i], 5);
            }
        }
    }
}
