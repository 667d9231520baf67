/*
 * Builds small zone maps and checks how DirectTextureProcessor paints them: each fill kind (plain
 * colour, gradient, tiled pattern, default) is applied to the zone under a hit point, written into
 * the canvas texture and recorded in the MapBuilder. FillType carries the fill and its equality
 * rules, and its kind follows the Sample component it was made from. Each test that creates
 * GameObjects calls Runtime.Reset first, then sets up a map through Map and a processor through
 * Prepared. Pixel indices follow storage order, row by row from the bottom, so index = y * width +
 * x.
 */
using System;
using ArtColoringBook.Coloring;
using ArtColoringBook.Coloring.Palettes;
using ArtColoringBook.JSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ArtColoringBook.Tests
{
    public class FillTests
    {
        private static readonly Color Red = new Color(1f, 0f, 0f);
        private static readonly Color Green = new Color(0f, 1f, 0f);
        private static readonly Color Blue = new Color(0f, 0f, 1f);

        /// <summary>
        /// runs is read as (zone, count) pairs laid out in storage order; for example 4x2 with
        /// 0,1,1,3,2,4 gives bottom row 0 1 1 1 and top row 2 2 2 2.
        /// </summary>
        private static MapBuilder Map(int width, int height, params int[] runs)
        {
            MapBuilder builder = new MapBuilder();
            builder.Load(new Map { map = runs, width = width, height = height });
            return builder;
        }

        /// <summary>
        /// Opaque at both ends, so the gradient checks compare only the grey level.
        /// </summary>
        private static Gradient BlackToWhite()
        {
            Gradient gradient = new Gradient();
            gradient.SetKeys(new[] { new GradientColorKey(Color.black, 0f), new GradientColorKey(Color.white, 1f) },
                new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });
            return gradient;
        }

        /// <summary>
        /// A 2x2 pattern: (0,0) red, (1,0) green, (0,1) blue, (1,1) black.
        /// </summary>
        private static Texture2D Pattern()
        {
            Texture2D pattern = new Texture2D(2, 2);
            pattern.SetPixels(new[] { Red, Green, Blue, Color.black });
            pattern.Apply();
            return pattern;
        }

        /// <summary>
        /// The processor is attached to a TextureProcessor parent that holds a RawImage; Prepare
        /// then sizes the canvas from the builder's map and, when progress is given, starts from
        /// its pixels.
        /// </summary>
        private static DirectTextureProcessor Prepared(MapBuilder builder, Texture2D progress = null)
        {
            GameObject go = new GameObject("target");
            TextureProcessor parent = go.AddComponent<TextureProcessor>();
            parent.image = go.AddComponent<RawImage>();
            DirectTextureProcessor processor = new DirectTextureProcessor();
            processor.SetParent(parent);
            processor.Prepare(builder, progress);
            return processor;
        }

        [Theory]
        [InlineData("color", SampleType.FILL, typeof(ColorFillImpl))]
        [InlineData("gradient", SampleType.GRADIENT_FILL, typeof(GradientFillImpl))]
        [InlineData("pattern", SampleType.TEXTURE_FILL, typeof(TextureFillImpl))]
        [InlineData("pastel", SampleType.PASTEL, typeof(PastelImpl))]
        [InlineData("picked", SampleType.NONE, null)]
        public void FillTypeFromSample_TakesTheSampleKind(string kind, SampleType type, Type impl)
        {
            Runtime.Reset();
            GameObject go = new GameObject(kind);
            Sample sample;
            switch (kind)
            {
                case "color": sample = go.AddComponent<SampleColor>(); break;
                case "gradient": sample = go.AddComponent<SampleGradient>(); ((SampleGradient)sample).SetGradient(BlackToWhite()); break;
                case "pattern": sample = go.AddComponent<SampleTexture>(); ((SampleTexture)sample).SetTexture(Pattern(), Color.white); break;
                case "pastel": sample = go.AddComponent<SamplePastel>(); break;
                default: sample = go.AddComponent<SamplePicked>(); break;
            }

            // The fill kind and its implementation come from the sample's class; a picked sample
            // gives NONE and no implementation, so GetImpl returns null.
            FillType fill = new FillType(sample);

            Assert.Equal(type, fill.Type);
            Assert.Equal(impl, fill.GetImpl() == null ? null : fill.GetImpl().GetType());
        }

        [Fact]
        public void DefaultFill_IsASharedTransparentWhiteColourFill()
        {
            // Default is one shared instance, and a fresh FillType() counts as equal to it: a
            // colour fill of fully transparent white.
            Assert.Same(FillType.Default, FillType.Default);
            Assert.Equal(SampleType.FILL, new FillType().Type);
            TestKit.SameColor(new Color(1f, 1f, 1f, 0f), new FillType().Evaluate());
            Assert.True(new FillType().IsEqual(FillType.Default));
            // Built from a colour string, the fill reports NONE rather than FILL.
            Assert.Equal(SampleType.NONE, new FillType("1,0,0,1").Type);
        }

        [Fact]
        public void ColourFills_AreEqualByColour()
        {
            // new Color(r, g, b) sets alpha to 1, so both colours are identical and the fills
            // match.
            Assert.True(new FillType(Red).IsEqual(new FillType(new Color(1f, 0f, 0f, 1f))));
            Assert.False(new FillType(Red).IsEqual(new FillType(Blue)));
        }

        [Fact]
        public void GradientFills_AreEqualOnlyForTheSameGradientObject()
        {
            Gradient gradient = BlackToWhite();

            Assert.True(new FillType(gradient).IsEqual(new FillType(gradient)));
            // The second gradient has the same keys but is a separate object, so the fills do not
            // match.
            Assert.False(new FillType(gradient).IsEqual(new FillType(BlackToWhite())));
        }

        [Fact]
        public void FillsOfDifferentKinds_AreNotEqual()
        {
            // Checked from both sides, since the comparison can start from either kind of fill.
            Assert.False(new FillType(Color.white).IsEqual(new FillType(BlackToWhite())));
            Assert.False(new FillType(BlackToWhite()).IsEqual(new FillType(Color.white)));
        }

        [Fact]
        public void Prepare_WithoutProgress_GivesAWhiteCanvasOfTheMapSize()
        {
            Runtime.Reset();
            DirectTextureProcessor processor = Prepared(Map(4, 2, 0, 1, 1, 3, 2, 4));

            Assert.True(processor.IsReady());
            Assert.Equal(4, processor.GetWidth());
            Assert.Equal(2, processor.GetHeight());
            Assert.All(processor.GetTexture().GetPixels(), c => TestKit.SameColor(Color.white, c));
        }

        [Fact]
        public void Prepare_WithProgress_StartsFromItsPixels()
        {
            Runtime.Reset();
            DirectTextureProcessor processor = Prepared(Map(2, 2, 0, 1, 1, 3), Pattern());

            Color[] pixels = processor.GetTexture().GetPixels();
            TestKit.SameColor(Red, pixels[0]);
            TestKit.SameColor(Green, pixels[1]);
            TestKit.SameColor(Blue, pixels[2]);
            TestKit.SameColor(Color.black, pixels[3]);
        }

        [Fact]
        public void ColourFill_PaintsTheZoneUnderTheHitAndRecordsIt()
        {
            Runtime.Reset();
            MapBuilder builder = Map(4, 2, 0, 1, 1, 3, 2, 4);
            DirectTextureProcessor processor = Prepared(builder);
            FillType red = new FillType(Red);

            // The hit (1.7, 0.2) lies in pixel (1,0), zone 1, so indices 1 to 3 turn red and the
            // top row stays white.
            processor.Fill(red, new Vector2(1.7f, 0.2f), new Vector2(1.7f, 0.2f));

            Color[] pixels = processor.GetTexture().GetPixels();
            for (int i = 0; i < pixels.Length; i++)
            {
                TestKit.SameColor(i >= 1 && i <= 3 ? Red : Color.white, pixels[i]);
            }
            // The builder keeps the very FillType instance passed in for the filled zone, and null
            // for zone 2, which was never filled.
            Assert.Same(red, builder.GetFillType(3, 0));
            Assert.Null(builder.GetFillType(0, 1));
        }

        [Fact]
        public void DefaultFill_ForgetsTheZoneAndPaintsItTransparentWhite()
        {
            Runtime.Reset();
            MapBuilder builder = Map(4, 2, 0, 1, 1, 3, 2, 4);
            DirectTextureProcessor processor = Prepared(builder);
            processor.Fill(new FillType(Red), new Vector2(1f, 0f), new Vector2(1f, 0f));

            // A default fill on the already red zone 1 removes its record instead of storing a new
            // one, and its pixels turn transparent; pixel 0 keeps the opaque white of the fresh
            // canvas.
            processor.Fill(new FillType(), new Vector2(2f, 0f), new Vector2(2f, 0f));

            Assert.Null(builder.GetFillType(2, 0));
            Color[] pixels = processor.GetTexture().GetPixels();
            TestKit.SameColor(Color.white, pixels[0]);
            for (int i = 1; i <= 3; i++)
            {
                TestKit.SameColor(new Color(1f, 1f, 1f, 0f), pixels[i]);
            }
        }

        [Fact]
        public void GradientFill_RunsThroughTheZoneInStorageOrder()
        {
            Runtime.Reset();
            // 3x2: bottom row 2 2 0, top row 2 2 2; zone 2 has 5 pixels.
            MapBuilder builder = Map(3, 2, 2, 2, 0, 1, 2, 3);
            DirectTextureProcessor processor = Prepared(builder);

            // The hit (0,1) lies in zone 2.
            processor.Fill(new FillType(BlackToWhite()), new Vector2(0f, 1f), new Vector2(0f, 1f));

            // The n-th pixel of the zone, counted from the bottom row, gets ratio n/5.
            Color[] pixels = processor.GetTexture().GetPixels();
            int[] zonePixels = { 0, 1, 3, 4, 5 };
            for (int n = 0; n < zonePixels.Length; n++)
            {
                // (n + 1) / 5 makes the first zone pixel 0.2 grey and the fifth pure white; index
                // 3, the third zone pixel, gets 0.6.
                float grey = (n + 1) / 5f;
                TestKit.SameColor(new Color(grey, grey, grey, 1f), pixels[zonePixels[n]]);
            }
            // Pixel 2 belongs to zone 0 and keeps the white canvas.
            TestKit.SameColor(Color.white, pixels[2]);
        }

        [Fact]
        public void PatternFill_TilesThePatternOverTheZoneOnly()
        {
            Runtime.Reset();
            // 4x2: bottom row 0 1 1 1, top row (zone 2) 2 2 2 2.
            DirectTextureProcessor processor = Prepared(Map(4, 2, 0, 1, 1, 3, 2, 4));
            Texture2D pattern = Pattern();
            SampleTexture sample = new GameObject("pattern").AddComponent<SampleTexture>();
            sample.SetTexture(pattern, Color.white);

            processor.Fill(new FillType(sample), new Vector2(0f, 1f), new Vector2(0f, 1f));

            Color[] pixels = processor.GetTexture().GetPixels();
            for (int x = 0; x < 4; x++)
            {
                // Bottom row pixels 0 to 3 are zones 0 and 1 and keep the white canvas.
                TestKit.SameColor(Color.white, pixels[x]);
                // The pattern tiles in x and y: the top row (y = 1) reads pattern pixels
                // (x % 2, 1), blue and black.
                TestKit.SameColor(pattern.GetPixel(x % 2, 1), pixels[4 + x]);
            }
            // Fixed colours as well, so the check does not rest only on reads from the pattern
            // itself.
            TestKit.SameColor(Blue, pixels[4]);
            TestKit.SameColor(Color.black, pixels[5]);
        }

        [Fact]
        public void Clear_WhitensTheCanvasAndForgetsAllZones()
        {
            Runtime.Reset();
            MapBuilder builder = Map(4, 2, 0, 1, 1, 3, 2, 4);
            DirectTextureProcessor processor = Prepared(builder);
            processor.Fill(new FillType(Red), new Vector2(1f, 0f), new Vector2(1f, 0f));
            processor.Fill(new FillType(Blue), new Vector2(0f, 1f), new Vector2(0f, 1f));

            // Clear works on both sides: it empties the builder's zone records and repaints every
            // pixel white.
            processor.Clear();

            Assert.Empty(builder.GetFilling());
            Assert.All(processor.GetTexture().GetPixels(), c => TestKit.SameColor(Color.white, c));
        }
    }
}
